// Shadows and highlights (sliders 0..2, 1 = unchanged): above 1 lightens, below 1 darkens, weighted by luminance; masked.
//param float intensityHighlights
//param float intensityShadow
//texture inputTextureMask
void main()
{
    vec4 c = texture2D(Texture, vTexCoord0.xy);
    vec3 rgb = c.rgb / max(c.a, 1e-4);
    float l = dot(rgb, vec3(0.299, 0.587, 0.114));
    float sh = (1.0 - smoothstep(0.0, 0.5, l)) * (intensityShadow - 1.0);
    float hi = smoothstep(0.5, 1.0, l) * (intensityHighlights - 1.0);
    vec3 r = clamp(rgb + sh * (1.0 - rgb) * 0.5 + hi * rgb * 0.5, 0.0, 1.0);
    gl_FragColor = vec4(mix(rgb, r, texture2D(inputTextureMask, vTexCoord0.xy).r) * c.a, c.a) * vFrontColor;
}
