// Animated indicator of the body-curves area: dashes on the ellipse's left/right arcs (side -1 left, 1 right, 0 both)
// running outwards (pass 0, widening) or inwards (pass 1, slimming) with iTime; thickness sets the dash count,
// aspectRatioW/H the quad's aspect.
//param float aspectRatioH
//param float aspectRatioW
//param float iTime
//param float side
//param float thickness
//pass Out
//pass In
void main()
{
    vec2 p = (vTexCoord0.xy - 0.5) * 2.0;
    float d = length(p);
    float aa = max(fwidth(d), 1e-3) * 2.0;
    float ring = smoothstep(0.9 - aa, 0.9, d) * (1.0 - smoothstep(1.0 - aa, 1.0, d));
    float onSide = side == 0.0 ? abs(p.x) : max(side * p.x, 0.0);
    float dir = PASS == 0 ? -1.0 : 1.0;
    float dash = step(0.5, fract(p.y * clamp(thickness / 200.0, 2.0, 8.0) * aspectRatioW / max(aspectRatioH, 1e-3) + dir * iTime));
    float a = ring * smoothstep(0.3, 0.6, onSide) * dash * vFrontColor.a;
    gl_FragColor = vec4(vFrontColor.rgb * a, a);
}
