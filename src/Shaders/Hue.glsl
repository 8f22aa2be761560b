// Turns the hue by hue (degrees; a value in -1..1 counts as turns).
//param float hue
void main()
{
    vec4 c = texture2D(Texture, vTexCoord0.xy);
    float a = radians(abs(hue) <= 1.0 ? hue * 360.0 : hue);
    vec3 k = vec3(0.57735);
    float ca = cos(a);
    vec3 rgb = c.rgb * ca + cross(k, c.rgb) * sin(a) + k * dot(k, c.rgb) * (1.0 - ca);
    gl_FragColor = vec4(clamp(rgb, 0.0, c.a), c.a) * vFrontColor;
}
