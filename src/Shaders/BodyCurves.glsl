// Body curves: inside Radius (image heights) around Center, the image is stretched sideways (Strength > 0 widens,
// < 0 slims) along the axis turned by rotation (radians); side -1 = left half only, 1 = right half only, 0 = both.
// ImageAspectRatio = image width/height, ScaleAspectRatio = the area's width/height.
//param float2 Center
//param float ImageAspectRatio
//param float Radius
//param float ScaleAspectRatio
//param float Strength
//param float rotation
//param float side
void main()
{
    vec2 uv = vTexCoord0.xy;
    vec2 d = (uv - Center) * vec2(ImageAspectRatio, 1.0);
    float s = sin(-rotation), c = cos(-rotation);
    vec2 l = vec2(d.x * c - d.y * s, d.x * s + d.y * c);
    vec2 e = l / vec2(max(ScaleAspectRatio, 1e-4), 1.0);
    float pct = length(e) / max(Radius, 1e-4);
    if (pct < 1.0 && (side == 0.0 || side * l.x > 0.0))
    {
        l.x *= 1.0 - Strength * 0.5 * (1.0 - pct * pct);
        vec2 b = vec2(l.x * c + l.y * s, -l.x * s + l.y * c);
        uv = Center + b / vec2(ImageAspectRatio, 1.0);
    }
    gl_FragColor = texture2D(Texture, uv) * vFrontColor;
}
