// Pyramid step of the fill: each transparent pixel takes the alpha-weighted mean of its neighbours ra pixels away
// (rxa, rya = one pixel in uv), up to dMax away.
//param float dMax
//param float ra
//param float rxa
//param float rya
void main()
{
    vec2 uv = vTexCoord0.xy;
    vec4 c = texture2D(Texture, uv);
    float r = min(ra, max(dMax, 1.0));
    vec4 s = vec4(0.0);
    for (int y = -1; y <= 1; y++)
        for (int x = -1; x <= 1; x++)
            s += texture2D(Texture, uv + vec2(float(x) * rxa, float(y) * rya) * r);
    vec4 m = s.a > 1e-4 ? s / s.a : vec4(0.0);
    gl_FragColor = (c + m * (1.0 - c.a) * min(s.a, 1.0)) * vFrontColor;
}
