// Light leak: a glow of hue (0..1 or degrees) at lightLeakPosition (uv) with lightLeakRadius, added (screen) at lightLeakOpacity.
//param float hue
//param float lightLeakOpacity
//param float2 lightLeakPosition
//param float lightLeakRadius
void main()
{
    vec4 c = texture2D(Texture, vTexCoord0.xy);
    float h = fract(hue > 1.0 ? hue / 360.0 : hue) * 6.0;
    vec3 col = mix(vec3(1.0), clamp(vec3(abs(h - 3.0) - 1.0, 2.0 - abs(h - 2.0), 2.0 - abs(h - 4.0)), 0.0, 1.0), 0.6);
    float g = 1.0 - smoothstep(0.0, max(lightLeakRadius, 1e-4), distance(vTexCoord0.xy, lightLeakPosition));
    vec3 l = col * g * g * lightLeakOpacity;
    gl_FragColor = vec4(c.rgb + (c.a - c.rgb) * l, c.a) * vFrontColor;
}
