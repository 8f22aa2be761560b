// Seamless clone: the drawn clip plus the difference of the blurred destination (sourceTexture) and the blurred clip
// (blendBlurTexture), both blurs normalised by their alpha; inside maskTexture.r, at opacity. res = 1/size.
//param float opacity
//param float2 res
//texture blendBlurTexture
//texture maskTexture
//texture sourceTexture
void main()
{
    vec2 uv = vTexCoord0.xy;
    vec4 c = texture2D(Texture, uv);
    vec4 s = texture2D(sourceTexture, uv);
    vec4 b = texture2D(blendBlurTexture, uv);
    vec3 rgb = c.rgb / max(c.a, 1e-4) + s.rgb / max(s.a, 1e-4) - b.rgb / max(b.a, 1e-4);
    float m = (texture2D(maskTexture, uv).r + texture2D(maskTexture, uv + vec2(res.x, 0.0)).r
             + texture2D(maskTexture, uv - vec2(res.x, 0.0)).r + texture2D(maskTexture, uv + vec2(0.0, res.y)).r
             + texture2D(maskTexture, uv - vec2(0.0, res.y)).r) / 5.0;
    float a = c.a * m * opacity;
    gl_FragColor = vec4(clamp(rgb, 0.0, 1.0) * a, a) * vFrontColor;
}
