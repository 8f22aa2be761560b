/*
 * Loads textures and shaders through PlatformSpec, builds positioned and scaled Text2d sprites,
 * and draws rounded-rectangle item backgrounds by layering shader passes across temporary render
 * targets. Every GPU step uses the shared LoaddedEffects.GraphicsDevice, LoaddedEffects.SBatch and
 * effects, so each step binds a render target, clears it, runs one Begin/Draw/End batch and
 * unbinds again before the next step. Intermediate targets come from CreateRenderTarget and are
 * disposed by the method that made them. Results handed back through out or ref arguments belong
 * to the caller. The static Index counter is shared by all CreateText2d overloads.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Graphics.PackedVector;
using System.IO;
using Color = Microsoft.Xna.Framework.Color;

namespace SharedClasses
{
    public static class XnaHelper
    {
        /// <summary>
        /// Running id stamped onto each Text2d by the CreateText2d overloads, which then increment
        /// it, so ids follow creation order across all overloads.
        /// </summary>
        public static int Index = 0;
        #region Min & Max
        /// <summary>
        /// Delegates to LINQ Min over the params array; an empty call throws
        /// InvalidOperationException when T is a non-nullable value type, and T must be comparable.
        /// </summary>
        public static T Min<T>(params T[] values)
        {
            return values.Min();
        }

        /// <summary>
        /// Same rules as Min: LINQ Max over the params array, throwing on an empty array of a
        /// non-nullable value type.
        /// </summary>
        public static T Max<T>(params T[] values)
        {
            return values.Max();
        }
        #endregion

        #region Disposables
        /// <summary>
        /// Writes only red, green and blue as source times source alpha plus zero destination, so
        /// the RGB that lands is premultiplied by the source alpha and replaces what was there; the
        /// alpha settings have no visible effect because the alpha channel is masked off.
        /// </summary>
        static BlendState BlendColor = new BlendState
        {
            ColorWriteChannels = ColorWriteChannels.Red | ColorWriteChannels.Green | ColorWriteChannels.Blue,
            AlphaDestinationBlend = Blend.Zero,
            ColorDestinationBlend = Blend.Zero,
            AlphaSourceBlend = Blend.SourceAlpha,
            ColorSourceBlend = Blend.SourceAlpha,
        };
        /// <summary>
        /// Writes only the alpha channel as source times one plus destination times zero, copying
        /// the source alpha unchanged into the target after a BlendColor pass has filled RGB.
        /// </summary>
        static BlendState BlendAlpha = new BlendState
        {
            ColorWriteChannels = ColorWriteChannels.Alpha,
            AlphaDestinationBlend = Blend.Zero,
            ColorDestinationBlend = Blend.Zero,
            AlphaSourceBlend = Blend.One,
            ColorSourceBlend = Blend.One,
        };
        #endregion


        /// <summary>
        /// Builds a texture from a color image plus a separate alpha image by drawing the color
        /// image through the ImageFromAlpha shader into a new render target; both inputs are loaded
        /// with the other overload's defaults and disposed here, and the caller owns the returned
        /// target.
        /// </summary>
        public static void LoadTexture(out Texture2D text2d, string inputImage, string inputAlpha)
        {
            Texture2D colorImage = null, alpha = null;
            LoadTexture(out colorImage, inputImage);
            LoadTexture(out alpha, inputAlpha);

            // The result is sized from the color image only; the alpha image's size is not checked
            // against it.
            text2d = CreateRenderTarget(LoaddedEffects.GraphicsDevice, colorImage.Width, colorImage.Height);
            LoaddedEffects.GraphicsDevice.SetRenderTarget((RenderTarget2D)text2d);
            LoaddedEffects.GraphicsDevice.Clear(Color.Transparent);
            // Immediate sort mode is what lets a shader pass applied after Begin stay in effect
            // for the following Draw.
            LoaddedEffects.SBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, null, null, null, null,default);
            // The shader parameter is set before Apply so the pass reads the alpha texture on this
            // draw.
            LoaddedEffects.ImageFromAlpha.Parameters["alphaTexture"].SetValue(alpha);
            LoaddedEffects.ImageFromAlpha.CurrentTechnique.Passes[0].Apply();
            LoaddedEffects.SBatch.Draw(colorImage, colorImage.Bounds, Color.White);
            LoaddedEffects.SBatch.End();
            LoaddedEffects.GraphicsDevice.SetRenderTarget(null);
            // Both source textures are disposed only after End and after the render target is
            // unbound, once their pixels live in text2d.
            alpha.Dispose();
            alpha = null;
            colorImage.Dispose();
            colorImage = null;
        }
        /// <summary>
        /// Reads the file with the asset flag set and builds the Effect from the stream; the using
        /// block disposes the stream once the effect has been created.
        /// </summary>
        public static void LoadEffect(out Effect eff, string path)
        {
            // The second argument true selects asset storage, as in LoadTexture.
            using (Stream stream = PlatformSpec.ReadFile(path, true))
            {
                eff = PlatformSpec.LoadEffectFromStream(stream);
            }
        }

        #region Textures
        private static void DeleteFile(string path)
        {
        }

        /// <summary>
        /// Loads a texture from an asset or a file, falling back to a fixed placeholder image when
        /// the source is missing and to the bytes of Texture2D.GetPngCorrupt when the stream holds
        /// fewer than 3 bytes. Without the two-pass flag the decoded texture is returned directly;
        /// with it, the texture is redrawn into a new render target through BlendColor/BlendAlpha
        /// and the Bgra shader, and the decoded source is disposed.
        /// </summary>
        public static void LoadTexture(out Texture2D text2d, string path, bool isTwoPass = true,
                                            bool backupStream = false, bool isRenderTarget = false,
                                            bool isFlatten = false, bool isAsset = true, bool isDeleteNullFile = false)
        {
            // A plain suffix test with no dot, so any path ending in those three letters matches.
            if (path.EndsWith("jpg"))
            {
                isTwoPass = false;
            }
            // The three local flags copy each other, so all three start with the same value.
            bool isBgr32 = false;
            bool isCccgClippingMaskImages = isBgr32;
            bool isTwoPasses = isCccgClippingMaskImages;

            // A missing asset is swapped for the placeholder image; Path.Combine with one argument
            // returns that path unchanged.
            if (isAsset)
            {
                if (PlatformSpec.IsAssetsExits(path) == false)
                {
                    path = Path.Combine("Content/ComponentIcons/1x1.png");
                }
            }
            else
            {
                // A missing file is also swapped for the placeholder, and isAsset flips to true
                // because the placeholder is read from asset storage.
                if (File.Exists(path) == false)
                {
                    path = Path.Combine("Content/ComponentIcons/1x1.png");
                    isAsset = true;
                }
            }
                
            Texture2D bgrText2d;
            bool isMissedFile = false;
            // The stream is disposed at the end of this block, so decoding has to finish inside
            // it.
            using (Stream stream = PlatformSpec.ReadFile(path,isAsset))
            {
                // Fewer than 3 bytes is treated as an empty or broken source and replaced by the
                // in-memory PNG from Texture2D.GetPngCorrupt.
                if (stream.Length < 3)
                {
                    using (MemoryStream corruptedPng = new MemoryStream(Texture2D.GetPngCorrupt()))
                    {
                        if (backupStream)
                            PlatformSpec.StartNewBackup(corruptedPng);
                        // Rewinds before decoding so the loader starts at the first byte whether
                        // or not the backup step read the stream.
                        corruptedPng.Seek(0, SeekOrigin.Begin);
                        // The render-target decode, with isFlatten passed through, is used only
                        // when isRenderTarget is set and two passes are off; every other case
                        // decodes with both flags false.
                        if (isRenderTarget == true && isTwoPasses == false)
                            bgrText2d = PlatformSpec.LoadTexture2DFromStream(corruptedPng, true, isFlatten);
                        else
                            bgrText2d = PlatformSpec.LoadTexture2DFromStream(corruptedPng, false, false);
                    }
                    // Because a missing file was already redirected to the asset placeholder, this
                    // only marks a file that exists but is shorter than 3 bytes.
                    if (isAsset == false)
                        isMissedFile = true;
                }
                else
                {
                    if (backupStream)
                        PlatformSpec.StartNewBackup(stream);
                    stream.Seek(0, SeekOrigin.Begin);
                    if (isRenderTarget == true && isTwoPasses == false)
                        bgrText2d = PlatformSpec.LoadTexture2DFromStream(stream, true, isFlatten);
                    else
                        bgrText2d = PlatformSpec.LoadTexture2DFromStream(stream, false, false);
                }
            }
            if (isDeleteNullFile && isMissedFile)
                DeleteFile(path);
            // On this path the decoded texture itself is returned, and the caller owns and
            // disposes it.
            if (isTwoPasses == false)
            {
                text2d = bgrText2d;
                return;
            }
            // The copy is sized to the decoded texture and cleared to transparent so untouched
            // channels start at zero.
            text2d = CreateRenderTarget(LoaddedEffects.GraphicsDevice, bgrText2d.Width, bgrText2d.Height);
            LoaddedEffects.GraphicsDevice.SetRenderTarget((RenderTarget2D)text2d);
            LoaddedEffects.GraphicsDevice.Clear(Color.Transparent);

            // The clipping-mask path draws twice: BlendColor lays down premultiplied RGB (through
            // the Bgra shader when isBgr32 is set), and BlendAlpha then copies the source alpha.
            if (isCccgClippingMaskImages)
            {
                LoaddedEffects.SBatch.Begin(SpriteSortMode.Immediate, BlendColor, null, null, null, null,default);
                if (isBgr32)
                {
                    LoaddedEffects.Bgra.CurrentTechnique.Passes[0].Apply();
                }

                LoaddedEffects.SBatch.Draw(bgrText2d, bgrText2d.Bounds, Color.White);
                LoaddedEffects.SBatch.End();

                LoaddedEffects.SBatch.Begin(SpriteSortMode.Immediate, BlendAlpha, null, null, null, null,default);
                LoaddedEffects.SBatch.Draw(bgrText2d, bgrText2d.Bounds, Color.White);
                LoaddedEffects.SBatch.End();
            }
            else
            {
                //BmpBgr
                LoaddedEffects.SBatch.Begin(SpriteSortMode.Immediate, BlendColor, null, null, null, null,default);
                // Only RGB is written here, so the alpha channel keeps the zero left by the
                // transparent clear.
                LoaddedEffects.Bgra.CurrentTechnique.Passes[0].Apply();
                LoaddedEffects.SBatch.Draw(bgrText2d, bgrText2d.Bounds, Color.White);
                LoaddedEffects.SBatch.End();
            }

            // The decoded source is disposed once its pixels have been redrawn, and the target is
            // unbound last so later drawing goes to the back buffer.
            bgrText2d.Dispose();
            bgrText2d = null;
            LoaddedEffects.GraphicsDevice.SetRenderTarget(null);
        }
        internal static void SaveAsPng(RenderTarget2D rt2DItems)
        {
        } 
        #endregion

        /// <summary>
        /// Parses a hex string with an optional leading '#' as ARGB: bits 24 to 31 are alpha, then
        /// red, green and blue. A six-digit string leaves the top byte zero and gives alpha 0. More
        /// than eight digits overflows UInt32 and throws, and non-hex characters throw
        /// FormatException.
        /// </summary>
        public static Color HexColor(string hex)
        {
            uint argb = Convert.ToUInt32(hex.TrimStart('#'), 16);
            // FromNonPremultiplied scales RGB by alpha/255, so "#80FF0000" gives A=128,
            // R=255*128/255=128, G=0, B=0.
            return Color.FromNonPremultiplied((int)(argb >> 16) & 255, (int)(argb >> 8) & 255, (int)argb & 255, (int)(argb >> 24));
        }

        /// <summary>
        /// Multiplies by pi/180, e.g. 180 gives pi.
        /// </summary>
        public static float ConvertToRadian(float degree)
        {
            return degree * (float)(Math.PI / 180);

        }
        /// <summary>
        /// Takes an angle in radians (in the degree parameter) and divides by pi/180, e.g. pi gives
        /// 180.
        /// </summary>
        public static float ConvertToDegree(float degree)
        {
            return degree / (float)(Math.PI / 180);
        }

        #region Scale and Rotation
        /// <summary>
        /// Builds a Text2d from a texture path loaded with LoadTexture's defaults. Rotation is
        /// given in degrees, and the scale fits the texture's longer side to Size.
        /// </summary>
        public static Text2d CreateText2d(string Texture, float Size, Vector2 Position, float Rotation = 0, float MinSize = 1f, float MaxSize = 1f)
        {
            Text2d text2d = new Text2d();
            text2d.Index = Index;
            LoadTexture(out text2d.Texture2D, Texture);
            text2d.Position = Position;
            text2d.Rotation = ConvertToRadian(Rotation);
            // Uniform scale from the longer side: a 200x100 texture with Size 50 gives 50/200 =
            // 0.25, drawn at 50x25.
            float scaleNum = (float)(Size / Math.Max(text2d.Texture2D.Width, text2d.Texture2D.Height));
            text2d.Scale = new Vector2(scaleNum, scaleNum);
            // Rect keeps the unscaled texture size at Position; the scale lives only in Scale.
            text2d.Rect = new Rectanglef
            {
                X = text2d.Position.X,
                Y = text2d.Position.Y,
                Width = text2d.Texture2D.Width,
                Height = text2d.Texture2D.Height
            };
            // Origin at the texture centre, so rotation and scaling pivot around the middle.
            text2d.Origin = new Vector2(text2d.Texture2D.Width / 2f, text2d.Texture2D.Height / 2f);


            // Both ratios come from the unscaled size: a 200x100 texture gives WAspectRatio 0.5
            // and HAspectRatio 2.
            text2d.WAspectRatio = (float)text2d.Rect.Height / (float)text2d.Rect.Width;
            text2d.HAspectRatio = (float)text2d.Rect.Width / (float)text2d.Rect.Height;
            text2d.MinSize = MinSize;
            text2d.MaxSize = MaxSize;
            // Incremented only after the id is copied, so the first object gets the starting
            // value.
            Index++;
            // Called last so the layout sees every field set above.
            text2d.UpdateLayout();
            return text2d;
        }

        /// <summary>
        /// Same setup as the path overload, but it uses the given texture object directly without
        /// loading or copying it, so it stays shared with the caller. Rotation has no default here.
        /// </summary>
        public static Text2d CreateText2d(Texture2D Texture, float Size, Vector2 Position, float Rotation, float MinSize = 1f, float MaxSize = 1f)
        {
            Text2d text2d = new Text2d();
            text2d.Index = Index;
            text2d.Texture2D = Texture;
            text2d.Position = Position;
            text2d.Rotation = ConvertToRadian(Rotation);
            float scaleNum = (float)(Size / Math.Max(text2d.Texture2D.Width, text2d.Texture2D.Height));
            text2d.Scale = new Vector2(scaleNum, scaleNum);
            text2d.Rect = new Rectanglef
            {
                X = text2d.Position.X,
                Y = text2d.Position.Y,
                Width = text2d.Texture2D.Width,
                Height = text2d.Texture2D.Height
            };
            text2d.Origin = new Vector2(text2d.Texture2D.Width / 2f, text2d.Texture2D.Height / 2f);

            text2d.WAspectRatio = (float)text2d.Rect.Height / (float)text2d.Rect.Width;
            text2d.HAspectRatio = (float)text2d.Rect.Width / (float)text2d.Rect.Height;
            text2d.MinSize = MinSize;
            text2d.MaxSize = MaxSize;
            Index++;
            text2d.UpdateLayout();
            return text2d;
        }

        /// <summary>
        /// Same setup as the path overload, with the texture built from a color image and a
        /// separate alpha image by the two-path LoadTexture.
        /// </summary>
        public static Text2d CreateText2d(string Texture, string Alpha, float Size, Vector2 Position, float Rotation, float MinSize = 1f, float MaxSize = 1f)
        {
            Text2d text2d = new Text2d();
            text2d.Index = Index;
            LoadTexture(out text2d.Texture2D, Texture, Alpha);
            text2d.Position = Position;
            text2d.Rotation = ConvertToRadian(Rotation);
            float scaleNum = (float)(Size / Math.Max(text2d.Texture2D.Width, text2d.Texture2D.Height));
            text2d.Scale = new Vector2(scaleNum, scaleNum);
            text2d.Rect = new Rectanglef
            {
                X = text2d.Position.X,
                Y = text2d.Position.Y,
                Width = text2d.Texture2D.Width,
                Height = text2d.Texture2D.Height
            };
            text2d.Origin = new Vector2(text2d.Texture2D.Width / 2f, text2d.Texture2D.Height / 2f);


            text2d.WAspectRatio = (float)text2d.Rect.Height / (float)text2d.Rect.Width;
            text2d.HAspectRatio = (float)text2d.Rect.Width / (float)text2d.Rect.Height;
            text2d.MinSize = MinSize;
            text2d.MaxSize = MaxSize;
            Index++;
            text2d.UpdateLayout();
            return text2d;
        }
        #endregion
        /// <summary>
        /// Draws an inset rectangle into whatever render target the caller has bound, shaped by the
        /// RoundedRectSmooth shader. Its own SpriteBatch Begin/End means it must not be called
        /// inside an open batch.
        /// </summary>
        public static void DrawRoundedRect(Sizef size, float borderThickness, float CornerRadius)
        {

            // Subtracts the border from both sides: a 100x50 size with border 4 gives 92x42, drawn
            // at (4,4) below.
            Sizef rectSize = new Sizef(size.Width - borderThickness * 2, size.Height - borderThickness * 2);
            Sizef corner = new Sizef(rectSize.Width / 2 * CornerRadius, rectSize.Width / 2 * CornerRadius);

            // The shader works in a space where height is 1 and width is this ratio, as set on the
            // Size parameter below.
            float aspectRatio = size.Width / size.Height;


            var effectCorner = aspectRatio;
            // The radius is taken relative to the shorter side: for 200x100 with CornerRadius 0.5
            // the aspect is 2, giving RoundAmount 0.25; a taller-than-wide size passes
            // CornerRadius unchanged.
            effectCorner = size.Width < size.Height ? CornerRadius : CornerRadius / aspectRatio;
            Effect customEffect = LoaddedEffects.RoundedRectSmooth;
            customEffect.Parameters["RoundAmount"].SetValue(effectCorner);
            customEffect.Parameters["Size"].SetValue(new Vector2(aspectRatio, 1));

            customEffect.Parameters["LeftCorner"].SetValue(new Vector2(1, 1));
            customEffect.Parameters["RightCorner"].SetValue(new Vector2(1, 1));
            LoaddedEffects.SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, null, null, null, null,default);
            // With CornerRadius 0 the shader is skipped and a plain rectangle is drawn.
            if (CornerRadius != 0)
                customEffect.CurrentTechnique.Passes[0].Apply();
            // The scale vector is rectSize, so the drawn area is rectSize times Text2dPoint's own
            // size, offset by the border so the inset sits centred.
            LoaddedEffects.SBatch.Draw(LoaddedEffects.Text2dPoint, new Vector2(borderThickness, borderThickness), null,
                Color.White, 0f, Vector2.Zero, new Vector2(rectSize.Width, rectSize.Height),
                SpriteEffects.None, 0);
            
            LoaddedEffects.SBatch.End();
        }

        /// <summary>
        /// Writes fixed values to all eight Gradient parameters; the effect is shared, so they stay
        /// in force for every later gradient draw until changed.
        /// </summary>
        public static void SetDefaultGradintParams()
        {
            LoaddedEffects.Gradient.Parameters["gradientStartPos"].SetValue(new Vector2(0, 1));
            LoaddedEffects.Gradient.Parameters["gradientEndPos"].SetValue(new Vector2(1, 1));
            LoaddedEffects.Gradient.Parameters["s1"].SetValue(-0.9f);
            LoaddedEffects.Gradient.Parameters["s2"].SetValue(0.5f);
            LoaddedEffects.Gradient.Parameters["s3"].SetValue(1.9f);
            LoaddedEffects.Gradient.Parameters["c1"].SetValue(new Vector4(1, 1, 1, 0.5f));
            LoaddedEffects.Gradient.Parameters["c2"].SetValue(new Vector4(0, 0, 0, 0f));
            LoaddedEffects.Gradient.Parameters["c3"].SetValue(new Vector4(1, 1, 1, 0.5f));
        }
        /// <summary>
        /// Writes the given values to the shared Gradient effect; they apply to every later draw
        /// that uses it, including DrawItemsBgGradient.
        /// </summary>
        public static void SetGradintParams(Vector2 gradientStartPos, Vector2 gradientEndPos, float s1, float s2, float s3
        , Vector4 c1, Vector4 c2, Vector4 c3)
        {
            LoaddedEffects.Gradient.Parameters["gradientStartPos"].SetValue(gradientStartPos);
            LoaddedEffects.Gradient.Parameters["gradientEndPos"].SetValue(gradientEndPos);
            LoaddedEffects.Gradient.Parameters["s1"].SetValue(s1);
            LoaddedEffects.Gradient.Parameters["s2"].SetValue(s2);
            LoaddedEffects.Gradient.Parameters["s3"].SetValue(s3);
            LoaddedEffects.Gradient.Parameters["c1"].SetValue(c1);
            LoaddedEffects.Gradient.Parameters["c2"].SetValue(c2);
            LoaddedEffects.Gradient.Parameters["c3"].SetValue(c3);
        }
        /// <summary>
        /// Renders an item background into renderTarget from three temporary targets: the full
        /// rounded shape, the shape inset by the border, and a LerpUnion mask that combines the
        /// two. The mask is drawn tinted with borderColor, then the inset tinted with bgColor on
        /// top. After the temporaries are disposed, addDraw runs while renderTarget is still bound,
        /// and it needs its own Begin/End because the batch has ended.
        /// </summary>
        public static void DrawItemsBg(ref RenderTarget2D renderTarget, float width, float height, float cornerRadius
            , float borderThickness, Color bgColor, Color borderColor, Action addDraw = null)
        {
            // The width and height arguments are replaced by the render target's size, so the
            // background always fills the target.
            width = renderTarget.Width;
            height = renderTarget.Height;
            int iWidth = (int)width;
            int iHeight = (int)height;
            Sizef fixedSize = new Sizef(width, height);

            // Each temporary target has the same size as renderTarget so the layers line up at
            // Vector2.Zero.
            RenderTarget2D rtRounded = CreateRenderTarget(LoaddedEffects.GraphicsDevice, iWidth, iHeight);

            LoaddedEffects.GraphicsDevice.SetRenderTarget(rtRounded);
            LoaddedEffects.GraphicsDevice.Clear(Color.Transparent);

            DrawRoundedRect(fixedSize, 0, cornerRadius);
            LoaddedEffects.GraphicsDevice.SetRenderTarget(null);


            RenderTarget2D rtRoundedBorder = CreateRenderTarget(LoaddedEffects.GraphicsDevice, iWidth, iHeight);

            LoaddedEffects.GraphicsDevice.SetRenderTarget(rtRoundedBorder);
            LoaddedEffects.GraphicsDevice.Clear(Color.Transparent);
            DrawRoundedRect(fixedSize, borderThickness, cornerRadius);
            LoaddedEffects.GraphicsDevice.SetRenderTarget(null);


            // The mask is the full shape passed through LerpUnion with the inset shape as
            // blendTexture, so the border shape must be rendered first.
            RenderTarget2D rtRoundedBgMask = CreateRenderTarget(LoaddedEffects.GraphicsDevice, iWidth, iHeight);

            LoaddedEffects.GraphicsDevice.SetRenderTarget(rtRoundedBgMask);
            LoaddedEffects.GraphicsDevice.Clear(Color.Transparent);

            LoaddedEffects.SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, null, null, null, null, default);
            LoaddedEffects.LerpUnion.Parameters["blendTexture"].SetValue(rtRoundedBorder);
            LoaddedEffects.LerpUnion.CurrentTechnique.Passes[0].Apply();
            LoaddedEffects.SBatch.Draw(rtRounded, Vector2.Zero, Color.White);
            LoaddedEffects.SBatch.End();

            LoaddedEffects.GraphicsDevice.SetRenderTarget(null);

            LoaddedEffects.GraphicsDevice.SetRenderTarget(renderTarget);
            LoaddedEffects.GraphicsDevice.Clear(Color.Transparent);

            LoaddedEffects.SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, null, null, null, null, default);
            // Draw order matters: the border-colored mask goes down first and the bg-colored inset
            // is blended over it.
            LoaddedEffects.SBatch.Draw(rtRoundedBgMask, Vector2.Zero, borderColor);
            LoaddedEffects.SBatch.Draw(rtRoundedBorder, Vector2.Zero, bgColor);
            LoaddedEffects.SBatch.End();

            rtRounded.Dispose();
            rtRounded = null;
            rtRoundedBorder.Dispose();
            rtRoundedBorder = null;
            rtRoundedBgMask.Dispose();
            rtRoundedBgMask = null;
            // Invoked after the temporaries are gone but before unbinding, so extra drawing lands
            // in renderTarget.
            addDraw?.Invoke();
            LoaddedEffects.GraphicsDevice.SetRenderTarget(null);
        }
        /// <summary>
        /// Gradient variant of DrawItemsBg. The full shape is drawn through the Gradient effect
        /// with its current parameters, and the result goes through LerpAlpha with the inset shape
        /// as a fill mask. The LerpUnion mask is built as in DrawItemsBg. Here the fill is drawn
        /// tinted with bgColor and the mask with borderColor on top. Five temporaries are disposed
        /// before addDraw runs on the still-bound renderTarget.
        /// </summary>
        public static void DrawItemsBgGradient(ref RenderTarget2D renderTarget, float width, float height, float cornerRadius
            , float borderThickness, Color bgColor, Color borderColor, Action addDraw)
        {
            // Unlike DrawItemsBg, the given width and height are used as-is and truncated to whole
            // pixels, so they should match renderTarget.
            int iWidth = (int)width;
            int iHeight = (int)height;
            Sizef fixedSize = new Sizef(width, height);

            RenderTarget2D rtRounded = CreateRenderTarget(LoaddedEffects.GraphicsDevice, iWidth, iHeight);

            LoaddedEffects.GraphicsDevice.SetRenderTarget(rtRounded);
            LoaddedEffects.GraphicsDevice.Clear(Color.Transparent);

            DrawRoundedRect(fixedSize, 0, cornerRadius);
            LoaddedEffects.GraphicsDevice.SetRenderTarget(null);


            RenderTarget2D rtRoundedBorder = CreateRenderTarget(LoaddedEffects.GraphicsDevice, iWidth, iHeight);

            LoaddedEffects.GraphicsDevice.SetRenderTarget(rtRoundedBorder);
            LoaddedEffects.GraphicsDevice.Clear(Color.Transparent);

            DrawRoundedRect(fixedSize, borderThickness, cornerRadius);
            LoaddedEffects.GraphicsDevice.SetRenderTarget(null);


            // The gradient reads whatever values SetDefaultGradintParams or SetGradintParams last
            // wrote.
            RenderTarget2D rtRoundedGrad = CreateRenderTarget(LoaddedEffects.GraphicsDevice, iWidth, iHeight);
            LoaddedEffects.GraphicsDevice.SetRenderTarget(rtRoundedGrad);
            LoaddedEffects.GraphicsDevice.Clear(Color.Transparent);

            LoaddedEffects.SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, null, null, null, null, default);
            LoaddedEffects.Gradient.CurrentTechnique.Passes[0].Apply();
            LoaddedEffects.SBatch.Draw(rtRounded, Vector2.Zero, Color.White);
            LoaddedEffects.SBatch.End();
            LoaddedEffects.GraphicsDevice.SetRenderTarget(null);

            // The gradient layer is passed through LerpAlpha with the inset shape as blendTexture
            // to form the fill.
            RenderTarget2D rtRoundedGradBgMask = CreateRenderTarget(LoaddedEffects.GraphicsDevice, iWidth, iHeight);
            LoaddedEffects.GraphicsDevice.SetRenderTarget(rtRoundedGradBgMask);
            LoaddedEffects.GraphicsDevice.Clear(Color.Transparent);

            LoaddedEffects.SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, null, null, null, null, default);
            LoaddedEffects.LerpAlpha.Parameters["blendTexture"].SetValue(rtRoundedBorder);
            LoaddedEffects.LerpAlpha.CurrentTechnique.Passes[0].Apply();
            LoaddedEffects.SBatch.Draw(rtRoundedGrad, Vector2.Zero, Color.White);
            LoaddedEffects.SBatch.End();
            LoaddedEffects.GraphicsDevice.SetRenderTarget(null);

            RenderTarget2D rtRoundedBgMask = CreateRenderTarget(LoaddedEffects.GraphicsDevice, iWidth, iHeight);
            LoaddedEffects.GraphicsDevice.SetRenderTarget(rtRoundedBgMask);
            LoaddedEffects.GraphicsDevice.Clear(Color.Transparent);

            LoaddedEffects.SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, null, null, null, null, default);
            LoaddedEffects.LerpUnion.Parameters["blendTexture"].SetValue(rtRoundedBorder);
            LoaddedEffects.LerpUnion.CurrentTechnique.Passes[0].Apply();
            LoaddedEffects.SBatch.Draw(rtRounded, Vector2.Zero, Color.White);
            LoaddedEffects.SBatch.End();
            LoaddedEffects.GraphicsDevice.SetRenderTarget(null);


            // Fill first, then the border mask over it; this order is the reverse of
            // DrawItemsBg's.
            LoaddedEffects.GraphicsDevice.SetRenderTarget(renderTarget);
            LoaddedEffects.GraphicsDevice.Clear(Color.Transparent);

            LoaddedEffects.SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, null, null, null, null, default);
            LoaddedEffects.SBatch.Draw(rtRoundedGradBgMask, Vector2.Zero, bgColor);
            LoaddedEffects.SBatch.Draw(rtRoundedBgMask, Vector2.Zero, borderColor);
            LoaddedEffects.SBatch.End();

            // The temporaries are disposed only after the final batch has ended, since that batch
            // samples them.
            rtRounded.Dispose();
            rtRounded = null;
            rtRoundedBorder.Dispose();
            rtRoundedBorder = null;
            rtRoundedGrad.Dispose();
            rtRoundedGrad = null;
            rtRoundedGradBgMask.Dispose();
            rtRoundedGradBgMask = null;
            rtRoundedBgMask.Dispose();
            rtRoundedBgMask = null;
            addDraw?.Invoke();
            LoaddedEffects.GraphicsDevice.SetRenderTarget(null);
        }
        /// <summary>
        /// Same five-target pipeline and draw order as DrawItemsBgGradient, with the HueColors
        /// effect in place of Gradient for the color layer.
        /// </summary>
        public static void DrawItemsBgHue(ref RenderTarget2D renderTarget, float width, float height, float cornerRadius
            , float borderThickness, Color bgColor, Color borderColor, Action addDraw)
        {
            int iWidth = (int)width;
            int iHeight = (int)height;
            Sizef fixedSize = new Sizef(width, height);

            RenderTarget2D rtRounded = CreateRenderTarget(LoaddedEffects.GraphicsDevice, iWidth, iHeight);

            LoaddedEffects.GraphicsDevice.SetRenderTarget(rtRounded);
            LoaddedEffects.GraphicsDevice.Clear(Color.Transparent);

            DrawRoundedRect(fixedSize, 0, cornerRadius);
            LoaddedEffects.GraphicsDevice.SetRenderTarget(null);


            RenderTarget2D rtRoundedBorder = CreateRenderTarget(LoaddedEffects.GraphicsDevice, iWidth, iHeight);

            LoaddedEffects.GraphicsDevice.SetRenderTarget(rtRoundedBorder);
            LoaddedEffects.GraphicsDevice.Clear(Color.Transparent);
            DrawRoundedRect(fixedSize, borderThickness, cornerRadius);
            LoaddedEffects.GraphicsDevice.SetRenderTarget(null);


            RenderTarget2D rtRoundedGrad = CreateRenderTarget(LoaddedEffects.GraphicsDevice, iWidth, iHeight);

            LoaddedEffects.GraphicsDevice.SetRenderTarget(rtRoundedGrad);
            LoaddedEffects.GraphicsDevice.Clear(Color.Transparent);

            LoaddedEffects.SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, null, null, null, null, default);
            // HueColors takes no parameters here; it is applied as it stands to the full rounded
            // shape.
            LoaddedEffects.HueColors.CurrentTechnique.Passes[0].Apply();
            LoaddedEffects.SBatch.Draw(rtRounded, Vector2.Zero, Color.White);
            LoaddedEffects.SBatch.End();
            LoaddedEffects.GraphicsDevice.SetRenderTarget(null);

            RenderTarget2D rtRoundedGradBgMask = CreateRenderTarget(LoaddedEffects.GraphicsDevice, iWidth, iHeight);

            LoaddedEffects.GraphicsDevice.SetRenderTarget(rtRoundedGradBgMask);
            LoaddedEffects.GraphicsDevice.Clear(Color.Transparent);

            LoaddedEffects.SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, null, null, null, null, default);
            LoaddedEffects.LerpAlpha.Parameters["blendTexture"].SetValue(rtRoundedBorder);
            LoaddedEffects.LerpAlpha.CurrentTechnique.Passes[0].Apply();
            LoaddedEffects.SBatch.Draw(rtRoundedGrad, Vector2.Zero, Color.White);
            LoaddedEffects.SBatch.End();
            LoaddedEffects.GraphicsDevice.SetRenderTarget(null);

            RenderTarget2D rtRoundedBgMask = CreateRenderTarget(LoaddedEffects.GraphicsDevice, iWidth, iHeight);

            LoaddedEffects.GraphicsDevice.SetRenderTarget(rtRoundedBgMask);
            LoaddedEffects.GraphicsDevice.Clear(Color.Transparent);

            LoaddedEffects.SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, null, null, null, null, default);
            LoaddedEffects.LerpUnion.Parameters["blendTexture"].SetValue(rtRoundedBorder);
            LoaddedEffects.LerpUnion.CurrentTechnique.Passes[0].Apply();
            LoaddedEffects.SBatch.Draw(rtRounded, Vector2.Zero, Color.White);
            LoaddedEffects.SBatch.End();
            LoaddedEffects.GraphicsDevice.SetRenderTarget(null);


            LoaddedEffects.GraphicsDevice.SetRenderTarget(renderTarget);
            LoaddedEffects.GraphicsDevice.Clear(Color.Transparent);

            LoaddedEffects.SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, null, null, null, null, default);
            // The hue fill is tinted with bgColor and then overlaid by the border mask tinted with
            // borderColor.
            LoaddedEffects.SBatch.Draw(rtRoundedGradBgMask, Vector2.Zero, bgColor);
            LoaddedEffects.SBatch.Draw(rtRoundedBgMask, Vector2.Zero, borderColor);
            LoaddedEffects.SBatch.End();

            rtRounded.Dispose();
            rtRounded = null;
            rtRoundedBorder.Dispose();
            rtRoundedBorder = null;
            rtRoundedGrad.Dispose();
            rtRoundedGrad = null;
            rtRoundedGradBgMask.Dispose();
            rtRoundedGradBgMask = null;
            rtRoundedBgMask.Dispose();
            rtRoundedBgMask = null;
            addDraw?.Invoke();
            LoaddedEffects.GraphicsDevice.SetRenderTarget(null);
        }
        #region Create Text2d & Runtime objects 
        /// <summary>
        /// Clamps non-positive sizes to 1 so a zero-sized layout still yields a valid 1x1 target
        /// instead of a constructor exception.
        /// </summary>
        public static RenderTarget2D CreateRenderTarget(GraphicsDevice graphicsDevice, int width, int height, RenderTargetUsage renderTargetUsage = RenderTargetUsage.DiscardContents)
        {
            if (width <= 0)
                width = 1;
            if (height <= 0)
                height = 1;
            // Color format, no depth buffer, PlatformSpec's multisample count; with
            // DiscardContents the contents are not kept when the target is bound again, which is
            // why every caller clears and fully redraws right after binding.
            return new RenderTarget2D(graphicsDevice, width, height, false, SurfaceFormat.Color, DepthFormat.None, PlatformSpec.AntiAlising, renderTargetUsage);
        }
        /// <summary>
        /// Same 1-pixel clamp as CreateRenderTarget, for a plain texture whose contents are left
        /// uninitialised.
        /// </summary>
        public static Texture2D CreateTexture2d(GraphicsDevice graphicsDevice, int width = 1, int height = 1)
        {
            if (width <= 0)
                width = 1;
            if (height <= 0)
                height = 1;
            return new Texture2D(graphicsDevice, width, height);
        }
        /// <summary>
        /// Copies a texture by drawing it into a new render target of the same size; the copy is
        /// returned through the ref argument, and the caller owns and disposes it.
        /// </summary>
        public static void FastClone(this Texture2D text2d, ref Texture2D text2dClone, bool isTransparent = true)
        {
            text2dClone = CreateRenderTarget(LoaddedEffects.GraphicsDevice, text2d.Width, text2d.Height);
            // Unbinds first so the new target is bound from a known state.
            LoaddedEffects.GraphicsDevice.SetRenderTarget(null);
            LoaddedEffects.GraphicsDevice.SetRenderTarget((RenderTarget2D)text2dClone);
            // With isTransparent false the source is blended over white, so transparent areas come
            // out white in the copy.
            LoaddedEffects.GraphicsDevice.Clear(isTransparent ? Color.Transparent : Color.White);
            LoaddedEffects.SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, null, null, null, null, default);
            LoaddedEffects.SBatch.Draw(text2d, Vector2.Zero, Color.White);
            LoaddedEffects.SBatch.End();
            LoaddedEffects.GraphicsDevice.SetRenderTarget(null);
        }

        #endregion


    }
}
