// HDR look: local contrast from the blurred copy blurTexture (detail boosted, tones pulled to the middle).
//texture blurTexture
void main()
{
    vec4 c = texture2D(Texture, vTexCoord0.xy);
    vec3 b = texture2D(blurTexture, vTexCoord0.xy).rgb;
    vec3 r = c.rgb + (c.rgb - b) * 1.5 + (vec3(0.5) - b) * 0.3;
    gl_FragColor = vec4(clamp(r, 0.0, c.a), c.a) * vFrontColor;
}
