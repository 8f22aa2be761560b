// Rectangle outline (selection frame) along the quad's border; feather = line width in uv of the longer side.
//param float3 Color
//param float aspectRatio
//param float feather
void main()
{
    vec2 uv = vTexCoord0.xy;
    vec2 s = aspectRatio >= 1.0 ? vec2(1.0, 1.0 / aspectRatio) : vec2(aspectRatio, 1.0);
    vec2 e = min(uv, 1.0 - uv) * s;
    float d = min(e.x, e.y);
    float a = (1.0 - smoothstep(feather, feather * 2.0, d)) * vFrontColor.a;
    gl_FragColor = vec4(Color * a, a);
}
