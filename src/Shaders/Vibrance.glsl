// Vibrance: saturation raised by intensity, most for the least saturated colours; mixed in by inputTextureMask.r.
//param float intensity
//texture inputTextureMask
void main()
{
    vec4 c = texture2D(Texture, vTexCoord0.xy);
    vec3 rgb = c.rgb / max(c.a, 1e-4);
    float mx = max(rgb.r, max(rgb.g, rgb.b));
    float sat = mx - min(rgb.r, min(rgb.g, rgb.b));
    float l = dot(rgb, vec3(0.299, 0.587, 0.114));
    vec3 r = clamp(mix(vec3(l), rgb, 1.0 + intensity * (1.0 - sat)), 0.0, 1.0);
    gl_FragColor = vec4(mix(rgb, r, texture2D(inputTextureMask, vTexCoord0.xy).r) * c.a, c.a) * vFrontColor;
}
