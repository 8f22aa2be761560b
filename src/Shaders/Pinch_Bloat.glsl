// Pinch (Strength < 0) or bloat (Strength > 0, -1..1) inside Radius (in image heights) around Center (uv);
// HAspectRatio = image width/height, WAspectRatio = the ellipse's width/height.
//param float2 Center
//param float HAspectRatio
//param float Radius
//param float Strength
//param float WAspectRatio
void main()
{
    vec2 uv = vTexCoord0.xy;
    vec2 d = (uv - Center) * vec2(HAspectRatio / max(WAspectRatio, 1e-4), 1.0);
    float pct = length(d) / max(Radius, 1e-4);
    if (pct < 1.0)
        uv = Center + (uv - Center) * (1.0 - Strength * 0.5 * (1.0 - pct) * (1.0 - pct));
    gl_FragColor = texture2D(Texture, uv) * vFrontColor;
}
