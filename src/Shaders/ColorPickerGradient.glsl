// Saturation (x) / brightness (1 - y) square of the colour picker for hue (0..1 or degrees).
//param float hue
void main()
{
    float h = fract((hue > 1.0 ? hue / 360.0 : hue)) * 6.0;
    vec3 rgb = clamp(vec3(abs(h - 3.0) - 1.0, 2.0 - abs(h - 2.0), 2.0 - abs(h - 4.0)), 0.0, 1.0);
    vec3 c = mix(vec3(1.0), rgb, vTexCoord0.x) * (1.0 - vTexCoord0.y);
    float a = texture2D(Texture, vTexCoord0.xy).a;
    gl_FragColor = vec4(c * a, a) * vFrontColor;
}
