// Circle outline (brush cursor) in the drawn quad: ring of width Thickness (in units of the radius) at radius Zoom.
//param float Alpha
//param float3 Color
//param float Thickness
//param float Zoom
void main()
{
    float d = length(vTexCoord0.xy - 0.5) * 2.0 / max(Zoom, 1e-4);
    float aa = max(fwidth(d), 1e-4);
    float ring = smoothstep(1.0 - Thickness - aa, 1.0 - Thickness, d) * (1.0 - smoothstep(1.0 - aa, 1.0, d));
    float a = ring * Alpha * vFrontColor.a;
    gl_FragColor = vec4(Color * a, a);
}
