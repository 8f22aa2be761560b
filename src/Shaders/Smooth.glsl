// Skin smoothing: a surface blur (neighbours of similar colour), AspectRatio = height/width, mixed by Intensity.
//param float AspectRatio
//param float Intensity
void main()
{
    vec2 uv = vTexCoord0.xy;
    vec4 c = texture2D(Texture, uv);
    vec2 st = vec2(0.004 * AspectRatio, 0.004);
    vec3 sum = c.rgb; float wsum = 1.0;
    for (int y = -3; y <= 3; y++)
        for (int x = -3; x <= 3; x++)
        {
            vec3 s = texture2D(Texture, uv + vec2(float(x), float(y)) * st).rgb;
            float w = max(0.0, 1.0 - length(s - c.rgb) * 4.0);
            sum += s * w; wsum += w;
        }
    gl_FragColor = vec4(mix(c.rgb, sum / wsum, Intensity), c.a) * vFrontColor;
}
