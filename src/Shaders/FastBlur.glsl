// Cheap directional (zoom) blur away from Center by BlurAmount, for list slide animations.
//param float BlurAmount
//param float2 Center
void main()
{
    vec2 uv = vTexCoord0.xy;
    vec2 dir = uv - Center;
    vec4 c = vec4(0.0);
    for (int i = 0; i < 10; i++)
        c += texture2D(Texture, uv - dir * BlurAmount * float(i));
    gl_FragColor = c / 10.0 * vFrontColor;
}
