// Round brush dab: opaque up to Hardness of the radius, then falling off to the edge; Zoom scales the dab, Alpha its opacity.
//param float Alpha
//param float Hardness
//param float Zoom
void main()
{
    float d = length(vTexCoord0.xy - 0.5) * 2.0 / max(Zoom, 1e-4);
    float h = clamp(Hardness, 0.0, 0.999);
    float a = (1.0 - smoothstep(h, 1.0, d)) * Alpha;
    gl_FragColor = vFrontColor * a;
}
