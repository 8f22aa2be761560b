// Clips a (square) thumbnail to rounded corners: radius = RoundAmount/2 of the side (1 = circle).
//param float RoundAmount
void main()
{
    vec2 uv = vTexCoord0.xy;
    float r = clamp(RoundAmount, 0.0, 1.0) * 0.5;
    vec2 q = abs(uv - 0.5) - vec2(0.5 - r);
    float d = length(max(q, 0.0)) + min(max(q.x, q.y), 0.0) - r;
    float aa = max(fwidth(d), 1e-4);
    gl_FragColor = texture2D(Texture, uv) * vFrontColor * (1.0 - smoothstep(-aa, 0.0, d));
}
