// Mosaic: BlockCount blocks across (BlockSize = 1/BlockCount), only inside uv Min..Max.
//param float BlockCount
//param float BlockSize
//param float Max
//param float Min
void main()
{
    vec2 uv = vTexCoord0.xy;
    vec2 b = (floor(uv * BlockCount) + 0.5) * BlockSize;
    bool inside = uv.x >= Min && uv.x <= Max && uv.y >= Min && uv.y <= Max;
    gl_FragColor = texture2D(Texture, inside ? b : uv) * vFrontColor;
}
