// Spray: each pixel takes a neighbour picked by NoiseTexture, up to PixelX/PixelY pixels away (texture width x height),
// noise tiled Freq times.
//param float Freq
//param float PixelX
//param float PixelY
//param float height
//param float width
//texture NoiseTexture
void main()
{
    vec2 uv = vTexCoord0.xy;
    vec2 n = texture2D(NoiseTexture, fract(uv * Freq * vec2(width, height) / 64.0)).rg * 2.0 - 1.0;
    gl_FragColor = texture2D(Texture, uv + n * vec2(PixelX / max(width, 1.0), PixelY / max(height, 1.0))) * vFrontColor;
}
