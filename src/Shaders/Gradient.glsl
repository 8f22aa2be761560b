// 3-stop gradient (colours c1..c3, non-premultiplied, at s1..s3) along gradientStartPos -> gradientEndPos, in the drawn shape.
//param float4 c1
//param float4 c2
//param float4 c3
//param float2 gradientEndPos
//param float2 gradientStartPos
//param float s1
//param float s2
//param float s3
void main()
{
    vec2 dir = gradientEndPos - gradientStartPos;
    float t = dot(vTexCoord0.xy - gradientStartPos, dir) / max(dot(dir, dir), 1e-6);
    vec4 c = t < s2 ? mix(c1, c2, clamp((t - s1) / max(s2 - s1, 1e-6), 0.0, 1.0))
                    : mix(c2, c3, clamp((t - s2) / max(s3 - s2, 1e-6), 0.0, 1.0));
    float a = texture2D(Texture, vTexCoord0.xy).a * c.a;
    gl_FragColor = vec4(c.rgb * a, a) * vFrontColor;
}
