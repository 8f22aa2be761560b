// Liquify push: the image near p1 is pushed to p2 (uv), fading out with the distance from p2.
//param float2 p1
//param float2 p2
void main()
{
    vec2 uv = vTexCoord0.xy;
    vec2 mv = p2 - p1;
    float r = max(length(mv) * 1.5, 0.05);
    float w = 1.0 - smoothstep(0.0, r, distance(uv, p2));
    gl_FragColor = texture2D(Texture, uv - mv * w) * vFrontColor;
}
