// Separable triangle-filter blur along delta (uv step per tap; one axis per draw).
//param float2 delta
void main()
{
    vec4 c = vec4(0.0); float total = 0.0;
    for (int i = -8; i <= 8; i++)
    {
        float w = 9.0 - abs(float(i));
        c += texture2D(Texture, vTexCoord0.xy + delta * float(i) / 8.0) * w;
        total += w;
    }
    gl_FragColor = c / total * vFrontColor;
}
