// One fill iteration (iFrame counts them): transparent pixels take the alpha-weighted mean of the pixels d steps
// away (rxa, rya = one pixel in uv, onePxMove = 1/255 alpha step), else the pyramid map inputTexture.
//param float d
//param float iFrame
//param float onePxMove
//param float rxa
//param float rya
//texture inputTexture
void main()
{
    vec2 uv = vTexCoord0.xy;
    vec4 c = texture2D(Texture, uv);
    vec4 s = vec4(0.0);
    for (int y = -1; y <= 1; y++)
        for (int x = -1; x <= 1; x++)
            s += texture2D(Texture, uv + vec2(float(x) * rxa, float(y) * rya) * max(d, 1.0));
    vec4 p = texture2D(inputTexture, uv);
    vec4 m = s.a > onePxMove ? s / s.a : (p.a > 0.0 ? p / p.a : vec4(0.0));
    gl_FragColor = (c.a >= 1.0 - onePxMove ? c : c + m * (1.0 - c.a)) * vFrontColor;
}
