// Brightness (added) and Contrast (0 = unchanged, -1..1) mixed in by Opacity x inputTextureMask.r.
//param float Brightness
//param float Contrast
//param float Opacity
//texture inputTextureMask
void main()
{
    vec4 c = texture2D(Texture, vTexCoord0.xy);
    vec3 rgb = c.rgb / max(c.a, 1e-4);
    vec3 r = clamp((rgb - 0.5) * (1.0 + Contrast) + 0.5 + Brightness, 0.0, 1.0);
    float k = Opacity * texture2D(inputTextureMask, vTexCoord0.xy).r;
    gl_FragColor = vec4(mix(rgb, r, k) * c.a, c.a) * vFrontColor;
}
