// The drawn colour image with the alpha of alphaTexture (its red channel), premultiplied.
//texture alphaTexture
void main()
{
    vec4 c = texture2D(Texture, vTexCoord0.xy);
    float a = texture2D(alphaTexture, vTexCoord0.xy).r;
    gl_FragColor = vec4(c.rgb * a, a) * vFrontColor;
}
