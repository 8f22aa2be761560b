// Whitening: yellow removed (saturation down) and brightness up.
void main()
{
    vec4 c = texture2D(Texture, vTexCoord0.xy);
    vec3 rgb = c.rgb / max(c.a, 1e-4);
    float l = dot(rgb, vec3(0.299, 0.587, 0.114));
    vec3 r = clamp(mix(vec3(l), rgb, 0.5) * 1.15 + 0.05, 0.0, 1.0);
    gl_FragColor = vec4(r * c.a, c.a) * vFrontColor;
}
