// blendTexture blended over the image, one pass per BlendingModes value in its order (Normal, Darken, Multiply,
// ColorBurn, Lighten, Screen, LinearDodge, Overlay, SoftLight, HardLight, Difference, Exclusion);
// intensity x maskTexture.r is its opacity.
//param float intensity
//texture blendTexture
//texture maskTexture
//pass Normal
//pass Darken
//pass Multiply
//pass ColorBurn
//pass Lighten
//pass Screen
//pass LinearDodge
//pass Overlay
//pass SoftLight
//pass HardLight
//pass Difference
//pass Exclusion
vec3 blend(vec3 a, vec3 b, int m)
{
    if (m == 1) return min(a, b);                                                  // Darken
    if (m == 2) return a * b;                                                      // Multiply
    if (m == 3) return 1.0 - min((1.0 - a) / max(b, 1e-4), 1.0);                   // ColorBurn
    if (m == 4) return max(a, b);                                                  // Lighten
    if (m == 5) return 1.0 - (1.0 - a) * (1.0 - b);                                // Screen
    if (m == 6) return min(a + b, 1.0);                                            // LinearDodge
    if (m == 7) return mix(2.0 * a * b, 1.0 - 2.0 * (1.0 - a) * (1.0 - b), step(0.5, a)); // Overlay
    if (m == 8) return mix(2.0 * a * b + a * a * (1.0 - 2.0 * b), sqrt(a) * (2.0 * b - 1.0) + 2.0 * a * (1.0 - b), step(0.5, b)); // SoftLight
    if (m == 9) return mix(2.0 * a * b, 1.0 - 2.0 * (1.0 - a) * (1.0 - b), step(0.5, b)); // HardLight
    if (m == 10) return abs(a - b);                                                // Difference
    if (m == 11) return a + b - 2.0 * a * b;                                       // Exclusion
    return b;                                                                      // Normal
}
void main()
{
    vec2 uv = vTexCoord0.xy;
    vec4 c = texture2D(Texture, uv);
    vec4 t = texture2D(blendTexture, uv);
    vec3 a = c.rgb / max(c.a, 1e-4), b = t.rgb / max(t.a, 1e-4);
    int mode = PASS;
    float k = clamp(intensity, 0.0, 1.0) * t.a * texture2D(maskTexture, uv).r;
    float oa = max(c.a, k);
    gl_FragColor = vec4(mix(a, blend(a, b, mode), k) * oa, oa) * vFrontColor;
}
