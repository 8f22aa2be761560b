// Sharpen: the pixel minus its 4 neighbours (texture_size = texture size in pixels), by curve_height; masked.
//param float curve_height
//param float2 texture_size
//texture inputTextureMask
void main()
{
    vec2 uv = vTexCoord0.xy;
    vec2 px = 1.0 / max(texture_size, vec2(1.0));
    vec4 c = texture2D(Texture, uv);
    vec4 n = texture2D(Texture, uv + vec2(px.x, 0.0)) + texture2D(Texture, uv - vec2(px.x, 0.0))
           + texture2D(Texture, uv + vec2(0.0, px.y)) + texture2D(Texture, uv - vec2(0.0, px.y));
    vec3 r = clamp(c.rgb + (c.rgb * 4.0 - n.rgb) * curve_height, 0.0, c.a);
    gl_FragColor = vec4(mix(c.rgb, r, texture2D(inputTextureMask, uv).r), c.a) * vFrontColor;
}
