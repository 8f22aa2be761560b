// Polar coordinates ("little planet"): the image's bottom at the centre, its columns around the circle.
// rotate (degrees) turns it, latitude (-90..90) shifts the rows, longitude (degrees) is the image width used around
// the circle, wrap (-2..2) how many times it goes around, zoom (0.1..1) the radius, bulge (0..1) swells the middle.
//param float bulge
//param float latitude
//param float longitude
//param float rotate
//param float wrap
//param float zoom
void main()
{
    vec2 p = vTexCoord0.xy - 0.5;
    float r = length(p) * 2.0;
    r = mix(r, sqrt(r), bulge);
    float a = atan(p.y, p.x) + radians(rotate);
    float u = fract(wrap * a / 6.2831853) * longitude / 360.0;
    float v = 1.0 - r * 0.25 / max(zoom, 0.01) - (latitude + 90.0) / 180.0;
    gl_FragColor = texture2D(Texture, vec2(u, clamp(v, 0.0, 1.0))) * vFrontColor;
}
