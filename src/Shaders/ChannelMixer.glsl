// Channel mixer: RedShift/GreenShift/BlueShift add to each channel (-1..1), mixed in by inputTextureMask.r.
//param float BlueShift
//param float GreenShift
//param float RedShift
//texture inputTextureMask
void main()
{
    vec4 c = texture2D(Texture, vTexCoord0.xy);
    vec3 rgb = c.rgb / max(c.a, 1e-4);
    vec3 r = clamp(rgb + vec3(RedShift, GreenShift, BlueShift), 0.0, 1.0);
    gl_FragColor = vec4(mix(rgb, r, texture2D(inputTextureMask, vTexCoord0.xy).r) * c.a, c.a) * vFrontColor;
}
