// Horizontal warp: at each row the image spans from the left line to the right line (x of 4 control points each,
// at rows 0, 1/3, 2/3, 1, joined by a smooth curve); left points start at 0, right ones at 1.
//param float LeftControlPoint0
//param float LeftControlPoint1
//param float LeftControlPoint2
//param float LeftControlPoint3
//param float RightControlPoint0
//param float RightControlPoint1
//param float RightControlPoint2
//param float RightControlPoint3
float curve(float p0, float p1, float p2, float p3, float y)
{
    float s = clamp(y, 0.0, 1.0) * 3.0;
    float i = min(floor(s), 2.0), t = s - i;
    float a = i == 0.0 ? p0 : (i == 1.0 ? p1 : p2);
    float b = i == 0.0 ? p1 : (i == 1.0 ? p2 : p3);
    float m0 = i == 0.0 ? p1 - p0 : (i == 1.0 ? (p2 - p0) * 0.5 : (p3 - p1) * 0.5);
    float m1 = i == 0.0 ? (p2 - p0) * 0.5 : (i == 1.0 ? (p3 - p1) * 0.5 : p3 - p2);
    float t2 = t * t, t3 = t2 * t;
    return (2.0 * t3 - 3.0 * t2 + 1.0) * a + (t3 - 2.0 * t2 + t) * m0 + (-2.0 * t3 + 3.0 * t2) * b + (t3 - t2) * m1;
}
void main()
{
    vec2 uv = vTexCoord0.xy;
    float l = curve(LeftControlPoint0, LeftControlPoint1, LeftControlPoint2, LeftControlPoint3, uv.y);
    float r = curve(RightControlPoint0, RightControlPoint1, RightControlPoint2, RightControlPoint3, uv.y);
    float x = (uv.x - l) / max(r - l, 1e-4);
    gl_FragColor = (x < 0.0 || x > 1.0) ? vec4(0.0) : texture2D(Texture, vec2(x, uv.y)) * vFrontColor;
}
