// Pixelate transition from the drawn texture (Progress 0) to TextureTransform (Progress 1), blockiest half way.
//param float Progress
//texture TextureTransform
void main()
{
    float k = 1.0 - abs(Progress * 2.0 - 1.0);
    float cells = mix(512.0, 10.0, k);
    vec2 uv = (floor(vTexCoord0.xy * cells) + 0.5) / cells;
    if (k < 0.02) uv = vTexCoord0.xy;
    gl_FragColor = mix(texture2D(Texture, uv), texture2D(TextureTransform, uv), smoothstep(0.4, 0.6, Progress)) * vFrontColor;
}
