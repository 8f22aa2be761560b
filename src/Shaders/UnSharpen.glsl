// Unsharp mask: image + intensity x (image - blurTexture).
//param float intensity
//texture blurTexture
void main()
{
    vec4 c = texture2D(Texture, vTexCoord0.xy);
    vec4 b = texture2D(blurTexture, vTexCoord0.xy);
    gl_FragColor = vec4(clamp(c.rgb + (c.rgb - b.rgb) * intensity, 0.0, c.a), c.a) * vFrontColor;
}
