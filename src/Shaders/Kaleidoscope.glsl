// Kaleidoscope: the angle folded into segments mirrored wedges around the centre. rotate (degrees) turns them,
// zoom (0.1..1) scales the pattern, latitude/longitude (degrees) move the sampled point over the image, wrap twists
// the wedges with the radius, bulge (0..1) swells the middle.
//param float bulge
//param float latitude
//param float longitude
//param float rotate
//param float wrap
//param float zoom
//param float segments
void main()
{
    vec2 p = vTexCoord0.xy - 0.5;
    float r = length(p) * 2.0;
    r = mix(r, sqrt(r), bulge);
    float seg = 6.2831853 / max(floor(segments), 1.0);
    float a = mod(atan(p.y, p.x) + radians(rotate) + wrap * r, seg);
    a = abs(a - seg * 0.5);
    vec2 centre = vec2(longitude / 360.0, (latitude + 90.0) / 180.0);
    vec2 uv = centre + vec2(cos(a), sin(a)) * r * 0.5 * zoom;
    gl_FragColor = texture2D(Texture, abs(1.0 - abs(1.0 - fract(uv * 0.5) * 2.0))) * vFrontColor;
}
