// The drawn mask minus blendTexture's mask: the border ring between the outer and inner rounded rects.
//texture blendTexture
void main()
{
    gl_FragColor = texture2D(Texture, vTexCoord0.xy) * (1.0 - texture2D(blendTexture, vTexCoord0.xy).a) * vFrontColor;
}
