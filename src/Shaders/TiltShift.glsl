// Tilt-shift mask: lineColor with alpha 1 within width/2 of the segment point1-point2, falling to 0 over feather.
//param float feather
//param float3 lineColor
//param float2 point1
//param float2 point2
//param float width
void main()
{
    vec2 uv = vTexCoord0.xy;
    vec2 dir = point2 - point1;
    float t = clamp(dot(uv - point1, dir) / max(dot(dir, dir), 1e-10), 0.0, 1.0);
    float d = length(uv - (point1 + dir * t));
    float a = (1.0 - smoothstep(width * 0.5, width * 0.5 + max(feather, 1e-4), d)) * vFrontColor.a;
    gl_FragColor = vec4(lineColor * a, a);
}
