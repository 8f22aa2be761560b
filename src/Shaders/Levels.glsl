// Levels: per channel then RGB, input black (levelMinimum*), white (levelMaximum*) and gamma (levelMiddle*, 1 = linear),
// then the output range minOutput..maxOutput; mixed in by inputTextureMask.r.
//param float levelMaximumB
//param float levelMaximumG
//param float levelMaximumR
//param float levelMaximumRGB
//param float levelMiddleB
//param float levelMiddleG
//param float levelMiddleR
//param float levelMiddleRGB
//param float levelMinimumB
//param float levelMinimumG
//param float levelMinimumR
//param float levelMinimumRGB
//param float maxOutput
//param float minOutput
//texture inputTextureMask
vec3 lv(vec3 c, vec3 lo, vec3 mid, vec3 hi)
{
    return pow(clamp((c - lo) / max(hi - lo, vec3(1e-4)), 0.0, 1.0), 1.0 / max(mid, vec3(1e-4)));
}
void main()
{
    vec4 c = texture2D(Texture, vTexCoord0.xy);
    vec3 rgb = c.rgb / max(c.a, 1e-4);
    vec3 r = lv(rgb, vec3(levelMinimumR, levelMinimumG, levelMinimumB), vec3(levelMiddleR, levelMiddleG, levelMiddleB),
                vec3(levelMaximumR, levelMaximumG, levelMaximumB));
    r = lv(r, vec3(levelMinimumRGB), vec3(levelMiddleRGB), vec3(levelMaximumRGB));
    r = mix(vec3(minOutput), vec3(maxOutput), r);
    gl_FragColor = vec4(mix(rgb, r, texture2D(inputTextureMask, vTexCoord0.xy).r) * c.a, c.a) * vFrontColor;
}
