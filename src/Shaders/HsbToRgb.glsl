// The drawn texture read as HSB (hue r, saturation g, brightness b) and written as RGB.
void main()
{
    vec4 c = texture2D(Texture, vTexCoord0.xy);
    float h = fract(c.r) * 6.0;
    vec3 rgb = clamp(vec3(abs(h - 3.0) - 1.0, 2.0 - abs(h - 2.0), 2.0 - abs(h - 4.0)), 0.0, 1.0);
    gl_FragColor = vec4(c.b * mix(vec3(1.0), rgb, c.g) * c.a, c.a) * vFrontColor;
}
