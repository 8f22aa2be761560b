// Swaps red and blue (BGRA pixels to RGBA).
void main()
{
    gl_FragColor = texture2D(Texture, vTexCoord0.xy).bgra * vFrontColor;
}
