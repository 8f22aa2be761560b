// Flips horizontally (FlipVH.x = 1) and/or vertically (FlipVH.y = 1).
//param float2 FlipVH
void main()
{
    vec2 uv = mix(vTexCoord0.xy, 1.0 - vTexCoord0.xy, step(0.5, FlipVH));
    gl_FragColor = texture2D(Texture, uv) * vFrontColor;
}
