// Anti-aliased rounded rectangle (buttons, panels). Size = (width/height, 1); radius = RoundAmount/2 of the width;
// LeftCorner = (top-left, bottom-left), RightCorner = (top-right, bottom-right) corner factors (0 = square corner).
//param float RoundAmount
//param float2 Size
//param float2 LeftCorner
//param float2 RightCorner
void main()
{
    vec2 uv = vTexCoord0.xy;
    vec2 p = uv * Size;
    float f = uv.x < 0.5 ? (uv.y < 0.5 ? LeftCorner.x : LeftCorner.y) : (uv.y < 0.5 ? RightCorner.x : RightCorner.y);
    float r = min(RoundAmount * Size.x * 0.5 * f, 0.5 * min(Size.x, Size.y));
    vec2 q = abs(p - Size * 0.5) - (Size * 0.5 - vec2(r));
    float d = length(max(q, 0.0)) + min(max(q.x, q.y), 0.0) - r;
    float aa = max(fwidth(d), 1e-4);
    gl_FragColor = texture2D(Texture, uv) * vFrontColor * (1.0 - smoothstep(-aa, 0.0, d));
}
