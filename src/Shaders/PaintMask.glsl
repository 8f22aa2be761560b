// Paint strokes kept where the eraser mask inputTexture is white (cleared white, erased black).
//texture inputTexture
void main()
{
    gl_FragColor = texture2D(Texture, vTexCoord0.xy) * texture2D(inputTexture, vTexCoord0.xy).r * vFrontColor;
}
