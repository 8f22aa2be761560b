// Tilt-shift mask: lineColor (opaque) within width of the segment point1-point2, fading out over feather; a point
// pair close together gives a round spot, width 0 with a small feather a guide line.
//param float feather
//param float3 lineColor
//param float2 point1
//param float2 point2
//param float width
void main()
{
    vec2 pa = vTexCoord0.xy - point1;
    vec2 ba = point2 - point1;
    float h = clamp(dot(pa, ba) / max(dot(ba, ba), 1e-10), 0.0, 1.0);
    float d = length(pa - ba * h);
    float a = (1.0 - smoothstep(width, width + max(feather, 1e-4), d)) * vFrontColor.a;
    gl_FragColor = vec4(lineColor * a, a);
}
