// Motion blur along dir (uv per step) over radius x 16 steps.
//param float2 dir
//param float radius
void main()
{
    vec4 c = vec4(0.0);
    for (int i = 0; i < 16; i++)
        c += texture2D(Texture, vTexCoord0.xy + dir * radius * (float(i) - 7.5) / 7.5);
    gl_FragColor = c / 16.0 * vFrontColor;
}
