// 4-corner warp: the image corners go to Values_0 (top-left), Values_1 (top-right), Values_2 (bottom-left),
// Values_3 (bottom-right) in uv; the output quad spans -Scale .. 1 + Scale (the sprite is drawn 2 x Scale + 1 large).
//param float Scale
//param float2 Values_0
//param float2 Values_1
//param float2 Values_2
//param float2 Values_3
float cross2(vec2 a, vec2 b) { return a.x * b.y - a.y * b.x; }
void main()
{
    vec2 q = vTexCoord0.xy * (1.0 + 2.0 * Scale) - Scale;
    vec2 e = Values_1 - Values_0, f = Values_2 - Values_0, g = Values_0 - Values_1 - Values_2 + Values_3, h = q - Values_0;
    float k2 = cross2(g, f), k1 = cross2(e, f) + cross2(h, g), k0 = cross2(h, e);
    float v;
    if (abs(k2) < 1e-5) v = -k0 / k1;
    else
    {
        float w = k1 * k1 - 4.0 * k0 * k2;
        if (w < 0.0) { gl_FragColor = vec4(0.0); return; }
        w = sqrt(w);
        v = (-k1 - w) / (2.0 * k2);
        if (v < 0.0 || v > 1.0) v = (-k1 + w) / (2.0 * k2);
    }
    vec2 den = e + g * v;
    float u = abs(den.x) > abs(den.y) ? (h.x - f.x * v) / den.x : (h.y - f.y * v) / den.y;
    gl_FragColor = (u < 0.0 || u > 1.0 || v < 0.0 || v > 1.0) ? vec4(0.0) : texture2D(Texture, vec2(u, v)) * vFrontColor;
}
