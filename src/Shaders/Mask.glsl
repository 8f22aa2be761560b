// Pass 0 keeps the drawn image where inputTexture is white (its red channel), pass 1 where it is black.
//texture inputTexture
//pass Inside
//pass Outside
void main()
{
    float m = texture2D(inputTexture, vTexCoord0.xy).r;
    if (PASS == 1) m = 1.0 - m;
    gl_FragColor = texture2D(Texture, vTexCoord0.xy) * m * vFrontColor;
}
