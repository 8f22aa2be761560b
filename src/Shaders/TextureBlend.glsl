// Overlay texture blended over the image; the pass is the blend mode (the digit before ".jpg" in the texture's name):
// 0 Normal, 1 Multiply, 2 Screen, 3 Overlay, 4 SoftLight, 5 HardLight, 6 Darken, 7 Lighten, 8 LinearDodge, 9 Difference.
// FlipVH flips the overlay (x horizontally, y vertically); intensity x inputTextureMask.r is its opacity.
//param float2 FlipVH
//param float intensity
//texture BlendTexture
//texture inputTextureMask
//pass Normal
//pass Multiply
//pass Screen
//pass Overlay
//pass SoftLight
//pass HardLight
//pass Darken
//pass Lighten
//pass LinearDodge
//pass Difference
vec3 blend(vec3 a, vec3 b, int m)
{
    if (m == 1) return a * b;                                                      // Multiply
    if (m == 2) return 1.0 - (1.0 - a) * (1.0 - b);                                // Screen
    if (m == 3) return mix(2.0 * a * b, 1.0 - 2.0 * (1.0 - a) * (1.0 - b), step(0.5, a)); // Overlay
    if (m == 4) return mix(2.0 * a * b + a * a * (1.0 - 2.0 * b), sqrt(a) * (2.0 * b - 1.0) + 2.0 * a * (1.0 - b), step(0.5, b)); // SoftLight
    if (m == 5) return mix(2.0 * a * b, 1.0 - 2.0 * (1.0 - a) * (1.0 - b), step(0.5, b)); // HardLight
    if (m == 6) return min(a, b);                                                  // Darken
    if (m == 7) return max(a, b);                                                  // Lighten
    if (m == 8) return min(a + b, 1.0);                                            // LinearDodge
    if (m == 9) return abs(a - b);                                                 // Difference
    return b;                                                                      // Normal
}
void main()
{
    vec2 uv = vTexCoord0.xy;
    vec4 c = texture2D(Texture, uv);
    vec4 t = texture2D(BlendTexture, mix(uv, 1.0 - uv, step(0.5, FlipVH)));
    vec3 a = c.rgb / max(c.a, 1e-4), b = t.rgb / max(t.a, 1e-4);
    float k = clamp(intensity, 0.0, 1.0) * t.a * texture2D(inputTextureMask, uv).r;
    gl_FragColor = vec4(mix(a, blend(a, b, PASS), k) * c.a, c.a) * vFrontColor;
}
