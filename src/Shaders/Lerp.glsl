// Mixes the drawn image towards blendTexture by intensity x inputTextureMask.r.
//param float intensity
//texture blendTexture
//texture inputTextureMask
void main()
{
    float k = intensity * texture2D(inputTextureMask, vTexCoord0.xy).r;
    gl_FragColor = mix(texture2D(Texture, vTexCoord0.xy), texture2D(blendTexture, vTexCoord0.xy), k) * vFrontColor;
}
