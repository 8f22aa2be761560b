// Circular reveal: Progress 0 = the drawn texture, 1 = TextureTransform; the circle edge is FuzzyAmount soft.
//param float FuzzyAmount
//param float Progress
//texture TextureTransform
void main()
{
    vec2 uv = vTexCoord0.xy;
    float fz = max(FuzzyAmount, 1e-3);
    float d = length(uv - 0.5) * 1.41421356;
    float r = (1.0 - Progress) * (1.0 + fz);
    float t = smoothstep(r - fz, r, d);
    gl_FragColor = mix(texture2D(Texture, uv), texture2D(TextureTransform, uv), t) * vFrontColor;
}
