// Tattoo: blendTexture multiplied onto the skin, shifted by the photo's luminance (displaceRatio), within
// maskTexture.r, at opacity intensity.
//param float displaceRatio
//param float intensity
//texture blendTexture
//texture maskTexture
void main()
{
    vec2 uv = vTexCoord0.xy;
    vec4 c = texture2D(Texture, uv);
    float l = dot(c.rgb, vec3(0.299, 0.587, 0.114));
    vec4 t = texture2D(blendTexture, uv + (l - 0.5) * displaceRatio);
    vec3 tat = mix(vec3(1.0), t.rgb / max(t.a, 1e-4), t.a);
    float k = clamp(intensity, 0.0, 1.0) * texture2D(maskTexture, uv).r;
    gl_FragColor = vec4(mix(c.rgb, c.rgb * tat, k), c.a) * vFrontColor;
}
