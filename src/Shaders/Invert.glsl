// Inverts the colour (opaque result: black becomes white, white black).
void main()
{
    vec4 c = texture2D(Texture, vTexCoord0.xy);
    gl_FragColor = vec4(vec3(1.0) - c.rgb, 1.0) * vFrontColor;
}
