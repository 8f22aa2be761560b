// Colour grading through LookUpTexture, a strip of 16 cells of 16x16 (blue picks the cell, red = x, green = y),
// mixed by intensity x inputTextureMask.r.
//param float intensity
//texture LookUpTexture
//texture inputTextureMask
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
    vec4 c = texture2D(Texture, vTexCoord0.xy);
    vec3 rgb = c.rgb / max(c.a, 1e-4);
    float k = intensity * texture2D(inputTextureMask, vTexCoord0.xy).r;
    gl_FragColor = vec4(mix(rgb, lut(rgb), k) * c.a, c.a) * vFrontColor;
}
