// Hue spectrum from left to right, in the drawn shape.
void main()
{
    float h = vTexCoord0.x * 6.0;
    vec3 rgb = clamp(vec3(abs(h - 3.0) - 1.0, 2.0 - abs(h - 2.0), 2.0 - abs(h - 4.0)), 0.0, 1.0);
    float a = texture2D(Texture, vTexCoord0.xy).a;
    gl_FragColor = vec4(rgb * a, a) * vFrontColor;
}
