// FastBlur of a thumbnail graded through LookUpTexture (the 16-cell LUT strip, see Lookup.glsl).
//param float BlurAmount
//param float2 Center
//texture LookUpTexture
vec3 lut(vec3 c)
{
    float b = clamp(c.b, 0.0, 1.0) * 15.0;
    float b0 = floor(b), b1 = min(b0 + 1.0, 15.0);
    float x = (clamp(c.r, 0.0, 1.0) * 15.0 + 0.5) / 256.0;
    float y = clamp(c.g, 0.0, 1.0) * 15.0 / 16.0 + 0.5 / 16.0;
    return mix(texture2D(LookUpTexture, vec2(x + b0 / 16.0, y)).rgb, texture2D(LookUpTexture, vec2(x + b1 / 16.0, y)).rgb, b - b0);
}
void main()
{
    vec2 uv = vTexCoord0.xy;
    vec2 dir = uv - Center;
    vec4 c = vec4(0.0);
    for (int i = 0; i < 10; i++)
        c += texture2D(Texture, uv - dir * BlurAmount * float(i));
    c /= 10.0;
    gl_FragColor = vec4(lut(c.rgb / max(c.a, 1e-4)) * c.a, c.a) * vFrontColor;
}
