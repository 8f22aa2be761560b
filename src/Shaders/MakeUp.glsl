// Make-up colour: blendColor.rgb laid over the image (soft light on its luminance) at level blendColor.w.
//param float4 blendColor
void main()
{
    vec4 c = texture2D(Texture, vTexCoord0.xy);
    vec3 rgb = c.rgb / max(c.a, 1e-4);
    float l = dot(rgb, vec3(0.299, 0.587, 0.114));
    vec3 r = blendColor.rgb * (l * 2.0);
    r = l < 0.5 ? r : 1.0 - 2.0 * (1.0 - blendColor.rgb) * (1.0 - l);
    gl_FragColor = vec4(mix(rgb, clamp(r, 0.0, 1.0), blendColor.w) * c.a, c.a) * vFrontColor;
}
