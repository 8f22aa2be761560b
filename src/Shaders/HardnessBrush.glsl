// Re-applies Hardness to a brush texture: its alpha fades out from Hardness of the radius to the edge.
//param float Hardness
void main()
{
    float d = length(vTexCoord0.xy - 0.5) * 2.0;
    float h = clamp(Hardness, 0.0, 0.999);
    gl_FragColor = texture2D(Texture, vTexCoord0.xy) * (1.0 - smoothstep(h, 1.0, d)) * vFrontColor;
}
