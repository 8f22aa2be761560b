// Swirl inside Radius (image heights) around Center: turned by Strength x pi, most at the centre.
//param float2 Center
//param float HAspectRatio
//param float Radius
//param float Strength
//param float WAspectRatio
void main()
{
    vec2 uv = vTexCoord0.xy;
    vec2 sc = vec2(HAspectRatio / max(WAspectRatio, 1e-4), 1.0);
    vec2 d = (uv - Center) * sc;
    float pct = length(d) / max(Radius, 1e-4);
    if (pct < 1.0)
    {
        float a = Strength * 3.14159265 * (1.0 - pct) * (1.0 - pct);
        float s = sin(a), c = cos(a);
        uv = Center + vec2(d.x * c - d.y * s, d.x * s + d.y * c) / sc;
    }
    gl_FragColor = texture2D(Texture, uv) * vFrontColor;
}
