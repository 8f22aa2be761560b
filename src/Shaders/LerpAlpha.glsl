// Keeps the drawn texture where blendTexture is opaque (clips a gradient to the inner rounded rect).
//texture blendTexture
void main()
{
    gl_FragColor = texture2D(Texture, vTexCoord0.xy) * texture2D(blendTexture, vTexCoord0.xy).a * vFrontColor;
}
