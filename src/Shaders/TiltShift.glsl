// Tilt-shift mask: lineColor with alpha 0 within width of the line through point1 and point2, rising over feather.
//param float feather
//param float3 lineColor
//param float2 point1
//param float2 point2
//param float width
void main()
{
    vec2 uv = vTexCoord0.xy;
    vec2 dir = point2 - point1;
    vec2 n = length(dir) > 1e-5 ? normalize(vec2(-dir.y, dir.x)) : vec2(0.0, 1.0);
    float d = abs(dot(uv - point1, n));
    float a = smoothstep(width, width + max(feather, 1e-4), d) * vFrontColor.a;
    gl_FragColor = vec4(lineColor * a, a);
}
