// TextureBlend's list preview with a directional blur away from Center by BlurAmount (see FastBlur);
// passes = blend modes as in TextureBlend.
//param float BlurAmount
//param float2 Center
//param float2 FlipVH
//param float intensity
//texture BlendTexture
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
    vec2 dir = uv - Center;
    vec4 c = vec4(0.0), t = vec4(0.0);
    for (int i = 0; i < 10; i++)
    {
        vec2 p = uv - dir * BlurAmount * float(i);
        c += texture2D(Texture, p);
        t += texture2D(BlendTexture, mix(p, 1.0 - p, step(0.5, FlipVH)));
    }
    c /= 10.0; t /= 10.0;
    vec3 a = c.rgb / max(c.a, 1e-4), b = t.rgb / max(t.a, 1e-4);
    float k = clamp(intensity, 0.0, 1.0) * t.a;
    gl_FragColor = vec4(mix(a, blend(a, b, PASS), k) * c.a, c.a) * vFrontColor;
}
