// Dodge (intensity > 0 brightens) or burn (intensity < 0 darkens), strongest in the midtones.
//param float intensity
void main()
{
    vec4 c = texture2D(Texture, vTexCoord0.xy);
    vec3 rgb = c.rgb / max(c.a, 1e-4);
    vec3 r = intensity >= 0.0 ? rgb + (1.0 - rgb) * rgb * intensity : rgb + rgb * (1.0 - rgb) * intensity;
    gl_FragColor = vec4(clamp(r, 0.0, 1.0) * c.a, c.a) * vFrontColor;
}
