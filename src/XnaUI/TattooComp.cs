/*
 * Overlays a tattoo image on a source photo and lets the user move, scale, rotate, mask and blend
 * it, then bakes the result back into the source texture. LoadContent runs LoadComponents to build
 * and lay out the child controls, fits the photo with UpdateImageScale, and loads the first
 * tattoo, which creates RT2dTattoo, RT2dSourceClip and a hidden UIPaintView whose painted mask
 * feeds the blend shader. Update polls the sliders, the list and the shared touch snapshot in
 * LoaddedEffects, and routes gestures through HandleInput. Changes only raise
 * IsUpdateTattooImageInDraw and IsUpdateLayoutInDraw, and Draw consumes them by re-rendering
 * RT2dSourceClip and then RT2dControl, so all render-target work happens during Draw. Cancel and
 * Ok start ComponentCloseAnimation, whose fade ends in Unload.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Graphics;
using SharedClasses;
using XNAAnimation;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace XnaUI
{
    public class TattooComp : DrawableGameComponent
    {
        /// <summary>
        /// Shared SpriteBatch taken from Game.Services; this component uses it but does not dispose
        /// it.
        /// </summary>
        SpriteBatch SBatch;
        /// <summary>
        /// RT2dControl holds the composed preview, sized to ImageBgRectf and blitted each Draw.
        /// RT2dSourceClip has the tattoo's pixel size and holds the part of the photo under the
        /// tattoo, counter-rotated into tattoo space. RT2dTattoo is the tattoo fitted to half of
        /// the photo's shorter side.
        /// </summary>
        RenderTarget2D RT2dControl, RT2dSourceClip, RT2dTattoo;
        /// <summary>
        /// UseAsTexture is set only by the second constructor and becomes list entry 0. Text2DPoint
        /// is a 1x1 white pixel that is stretched into quads for outlines and backgrounds.
        /// Text2DFade is a 1x1 texture bound to the fade effect.
        /// </summary>
        Texture2D UseAsTexture, Text2DSource, Text2DFade, Text2DPoint;
        Effect EffTattoo, EffFade, EffCircleOutline, EffRectangleOutLine;

        public bool IsDemoFinished = false;
        /// <summary>
        /// In demo mode the Ok button is neither animated in nor animated out;
        /// ComponentCloseAnimation unloads it directly.
        /// </summary>
        public bool IsDemo = false;
        UIPaintView PaintView;
        bool _IsDontTouch = false;
        UIButtonView BtnBeforeAfter, HInvertButton;
        UISwitchView SwitchFuncButtons;
        UISliderView SliderHardness, SliderBrushSize, SliderBrushAlpha, SliderOpacity;
        UIListView_TextureList ListViewTattoos;
        UISwitchButtonView SwitchMaskButtons;

        Text2d SelectedText2d, Text2DLTArrow, Text2DRTArrow, Text2DLBArrow, Text2DRBArrow, text2d_Mouse;

        /// <summary>
        /// Cached copies of Rectf.Location and ItemsRectf.Location, taken after Rectf has been
        /// scaled to pixels.
        /// </summary>
        Vector2 Rectf_Location, ItemsRectf_Location, OriginSource;
        string StringLczBrushSize, StringLczHardness, StringLczAlpha, DrawValues;
        Vector2 FullTextSize;
        float TextScale;
        Vector2 TextSize;
        Vector2 TextSizeOrigin;
        SpriteFont Font;
        /// <summary>
        /// Touch state copied from LoaddedEffects each time a new snapshot appears; TouchLoc is
        /// always the first touch.
        /// </summary>
        TouchCollection TCollection;
        TouchLocation TouchLoc, PrevLoc;
        string[] LstTexturePaths;
        /// <summary>
        /// Index the list view should show as selected. It starts at 2 and becomes 0 when
        /// UseAsTexture exists, because that texture is then prepended to the list.
        /// </summary>
        int ListViewSelectedIndex = 2;


        Vector2 LastMin = new Vector2();

        Sizef WindowSize;
        Vector2 ScreenCenter;
        /// <summary>
        /// Lower bound of the brush size slider; the slider runs from this value to 1.
        /// </summary>
        float BrushSizeMin = 0.05f;
        float MaxBrushSizeRatio = 5.5f;
        float BrushSizeValue = 1f, HardnessValue = 0f;
        /// <summary>
        /// Brush alpha in the 1 to 100 range of SliderBrushAlpha; Draw also uses it to tint the
        /// brush preview.
        /// </summary>
        int BrushAlphaValue = 20;
        /// <summary>
        /// OpacityValue is the tattoo shader intensity, kept between 0.3 and 1 by its slider.
        /// Duralation and Delay drive the slide-in animations of the child controls.
        /// </summary>
        float OpacityValue = 1f, Duralation = 1f, Delay;

        /// <summary>
        /// Top-left corner of the scaled photo inside RT2dControl. Tattoo and handle positions are
        /// stored relative to it, so panning the photo moves them along.
        /// </summary>
        Vector2 SpritePos;
        /// <summary>
        /// Brush footprint in paint-view pixels, set by CreateBrushCursor. Half of it widens the
        /// hit area when painting near the tattoo's edges.
        /// </summary>
        Sizef BrushCursorSize = new Sizef(), BrushCursorSizeOrigin = new Sizef();
        /// <summary>
        /// Last index chosen on the function switch; 4 means the settings panel is open.
        /// </summary>
        int SwitchButtonIndex;

        /// <summary>
        /// Upper bound for the paint view's longer side. It shrinks to the tattoo's larger side
        /// when both tattoo sides are smaller, and nothing in this class raises it again.
        /// </summary>
        float PaintViewMaxSize = PlatformSpec.PaintViewMaxSize;
        Rectanglef ImageBgRectf;
        Sizef PaintViewSize;
        float PaintViewScale;
        /// <summary>
        /// Factors that map tattoo-pixel coordinates onto the 150-wide paint view rectangle; they
        /// are passed with every drag call to PaintView.
        /// </summary>
        Vector2 PaintViewRectScale;
        /// <summary>
        /// Top of the bottom control block in unscaled units; ImageBgRectf ends one margin above
        /// it.
        /// </summary>
        float ComponentsStartY;

        /// <summary>
        /// Fade progress from FAnimationForFade. Opening runs it from 1 to 0 and closing from 0 to
        /// 1, which is how the Finished handler tells them apart.
        /// </summary>
        float Fade = 1f;
        bool IsDrawValues = false;
        /// <summary>
        /// True while any brush settings slider is held. Draw then shows the brush preview, and
        /// Update skips the tap that would close the settings panel.
        /// </summary>
        bool IsShowBrushSize;
        public bool IsShowBrushCursor = true;

        /// <summary>
        /// Decides how touches are routed: panning the photo, moving the tattoo, or painting the
        /// mask.
        /// </summary>
        PaintModes PaintMode = PaintModes.Move;

        /// <summary>
        /// ScaleFrameColor as 0 to 1 floats for the outline shaders; for example an R of 255
        /// becomes 1.
        /// </summary>
        Vector3 ScaleFrameColorV3;
        public FrameTypes FrameType = FrameTypes.Circle;
        /// <summary>
        /// Chosen on touch begin by CheckDragMode. Null makes a one-finger drag translate the
        /// tattoo, and any other value makes it scale and rotate.
        /// </summary>
        DragModes DragMode = DragModes.Null;

        /// <summary>
        /// Snapshot taken by DragStarted so FrameScaleRotate can compute scale and angle relative
        /// to the start of the gesture rather than frame to frame.
        /// </summary>
        Vector2 StartScale = Vector2.Zero, StartPos = Vector2.Zero;

        float StartAngle = 0f, StartDistance = 0f, StartDiagonal;


        /// <summary>
        /// Height-to-width and width-to-height ratios of the scaled tattoo at drag start. For a
        /// 200x100 item at scale 1 they are 0.5 and 2.
        /// </summary>
        float wAspectRatio, hAspectRatio;
        /// <summary>
        /// Set once a second finger touches down and cleared only when every touch is released, so
        /// a pinch never turns into a stray one-finger drag.
        /// </summary>
        bool IsMultiTouchStarted = false;
        /// <summary>
        /// Last seen LoaddedEffects.TCollectionIndex. Update handles touches only when this
        /// changes, so one snapshot is never processed twice.
        /// </summary>
        int TCollectionIndex = -1;

        Vector4Animation V4AnimationForResize = new Vector4Animation();
        FloatAnimation FAnimationForFade = new FloatAnimation();

        bool IsShowBrushSizeValue = true;

        /// <summary>
        /// Degrees to radians; for example 90 gives about 1.5708.
        /// </summary>
        public float ConvertToRadian(float degree)
        {
            return degree * (float)Math.PI / 180;
        }

        /// <summary>
        /// Inset applied to Rectf to get ItemsRectf; it is read in LoadComponents and again in
        /// ReSize.
        /// </summary>
        public Margin Padding;
        /// <summary>
        /// Transform built by ComponentAnimation; Draw uses it for the preview blit while
        /// IsComponentAnimation is set.
        /// </summary>
        public Matrix MatrixComponentAnimation;
        public bool IsComponentAnimation = false;

        public bool IsInitWithFadeAnimation = false;
        /// <summary>
        /// When true, Unload also disposes Text2DSource; otherwise the caller keeps ownership.
        /// </summary>
        public bool IsDisposeSourceAfterUnload = false;

        public Color ControlBgColor;
        public Color BgColor;
        public Color BrushColor;
        public Color ScaleArrowColor;
        public Color ScaleFrameColor;
        /// <summary>
        /// UpdateImageScale overwrites MinScale with the fit-to-area scale. MaxScale is a
        /// multiplier on it, so the pinch zoom limit is MinScale times MaxScale.
        /// </summary>
        public float MinScale;
        public float MaxScale;
        /// <summary>
        /// Extra size added to the tattoo's scaled size when the outline frame and corner handles
        /// are drawn.
        /// </summary>
        public float FrameDistance;
        public float FadeAnimDuralation = 0f;

        public UIButtonView CancelButton { get; private set; }
        public UIButtonView OkButton { get; private set; }

        bool IsPaintModeMove
        {
            get
            {
                return PaintMode == PaintModes.Move || PaintMode == PaintModes.MoveLayer;
            }
        }

        /// <summary>
        /// True for the modes whose touches paint the mask; it gates stroke start and end, drag
        /// painting, and the brush ring in Draw.
        /// </summary>
        bool IsPaintModePaint
        {
            get
            {
                return PaintMode == PaintModes.Paint || PaintMode == PaintModes.PaintMore || PaintMode == PaintModes.Eraser;
            }
        }

        /// <summary>
        /// Function index restored when the user taps above the settings panel; the Clear and Fill
        /// buttons can also change it.
        /// </summary>
        int LastSelectedIndex = 0;


        /// <summary>
        /// Keeps the rectangle in unscaled units until LoadComponents scales Rectf to pixels. The
        /// source texture reference is kept and later drawn into by SaveResult.
        /// </summary>
        public TattooComp(Game game, Rectanglef rect, ref Texture2D text2DSource) : base(game)
        {
            Rectf = rect;
            Text2DSource = text2DSource;
        }

        /// <summary>
        /// Also converts the given tattoo through ConvertToTransparent. That call disposes the
        /// caller's texture and clears the caller's variable through ref, so the caller must not
        /// use it afterwards.
        /// </summary>
        public TattooComp(Game game, Rectanglef rect, ref Texture2D text2DSource, ref Texture2D text2DTattoo) : base(game)
        {
            Rectf = rect;
            Text2DSource = text2DSource;
            ConvertToTransparent(ref text2DTattoo);
        }

        /// <summary>
        /// Two-pass conversion: the texture is drawn through the Invert effect into rt2d1, then
        /// drawn again through the Mask effect with rt2d1 bound as inputTexture into rt2d2. rt2d2
        /// is kept as UseAsTexture and the rest is released.
        /// </summary>
        void ConvertToTransparent(ref Texture2D text2d)
        {
            SBatch = (SpriteBatch)Game.Services.GetService(typeof(SpriteBatch));

            Effect effBalck2Transparent = LoaddedEffects.Invert;
            Effect effMask = LoaddedEffects.Mask;

            RenderTarget2D rt2d1 = XnaHelper.CreateRenderTarget(GraphicsDevice, text2d.Width, text2d.Height, RenderTargetUsage.DiscardContents);
            RenderTarget2D rt2d2 = XnaHelper.CreateRenderTarget(GraphicsDevice, text2d.Width, text2d.Height, RenderTargetUsage.DiscardContents);


            GraphicsDevice.SetRenderTarget(rt2d1);
            {
                GraphicsDevice.Clear(Color.Transparent);

                SBatch.Begin(
                    SpriteSortMode.Immediate,
                    BlendState.AlphaBlend,
                    null,
                    null,
                    null,
                    null);


                // With Immediate sort mode, the pass applied here stays active for the following
                // Draw call; with deferred sorting the effect would not be applied in time.
                effBalck2Transparent.CurrentTechnique.Passes[0].Apply();

                SBatch.Draw(text2d, new Vector2(0, 0), Color.White);

                SBatch.End();
            }
            GraphicsDevice.SetRenderTarget(rt2d2);
            {
                GraphicsDevice.Clear(Color.Transparent);

                SBatch.Begin(
                    SpriteSortMode.Immediate,
                    BlendState.AlphaBlend,
                    null,
                    null,
                    null,
                    null);

                // Binds the first-pass result so the mask pass can sample it while the original
                // texture is drawn again.
                effMask.Parameters["inputTexture"].SetValue(rt2d1);
                effMask.CurrentTechnique.Passes[0].Apply();
                SBatch.Draw(text2d, new Vector2(0, 0), Color.White);

                SBatch.End();
            }

            GraphicsDevice.SetRenderTarget(null);

            rt2d1.Dispose();
            rt2d1 = null;

            // Disposing here also clears the caller's variable through ref; only rt2d2 survives,
            // and this component then owns it.
            text2d.Dispose();
            text2d = null;

            UseAsTexture = rt2d2;
        }




        public override void Initialize()
        {
            base.Initialize();

        }

        /// <summary>
        /// Order matters here. LoadComponents must run first because it sets ComponentsStartY and
        /// ItemsRectf and scales Rectf, and ImageBgRectf, RT2dControl and the fit below depend on
        /// those values.
        /// </summary>
        protected override void LoadContent()
        {
            SBatch = (SpriteBatch)Game.Services.GetService(typeof(SpriteBatch));

            Font = LoaddedEffects.GetFont(PlatformSpec.OnScreenTextHeight);

            StringLczBrushSize = Strings.GetString("Brush Size");
            StringLczHardness = Strings.GetString("Hardness");
            StringLczAlpha = Strings.GetString("Opacity");

            Text2DPoint = XnaHelper.CreateTexture2d(GraphicsDevice, 1, 1);
            Text2DPoint.SetData(new[] { 0xffffffff });

            EffTattoo = LoaddedEffects.TattooEffect;
            // displaceRatio is set once here; the other shader parameters are set for each draw.
            EffTattoo.Parameters["displaceRatio"].SetValue(0.025f);

            // Centre of the photo in texture pixels; UpdateTattooImage and SaveResult use it as a
            // rotation and placement origin.
            OriginSource = new Vector2(Text2DSource.Width / 2f, Text2DSource.Height / 2f);

            LoadComponents();

            // ComponentsStartY is still unscaled, so it is multiplied by Scale before subtracting
            // the already scaled Rectf.Y. For example, with Scale 2, ComponentsStartY 400, margin
            // 10 and Rectf.Y 0, the height is 780 pixels.
            ImageBgRectf = new Rectanglef(ItemsRectf.X, ItemsRectf.Y, Rectf.Width, (ComponentsStartY - PlatformSpec.ItemsMargin) * PlatformSpec.Scale - Rectf.Y);

            RT2dControl = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ImageBgRectf.Width, (int)ImageBgRectf.Height, RenderTargetUsage.DiscardContents);

            Text2DFade = XnaHelper.CreateTexture2d(GraphicsDevice, 1, 1);
            Text2DFade.SetData(new int[1]);
            EffFade = LoaddedEffects.TransitionFadeCircle;
            EffFade.Parameters["FuzzyAmount"].SetValue(1f);

            ScaleFrameColorV3 = new Vector3(ScaleFrameColor.R / 255f, ScaleFrameColor.G / 255f, ScaleFrameColor.B / 255f);

            EffCircleOutline = LoaddedEffects.CircleOutline;
            EffCircleOutline.Parameters["Thickness"].SetValue(0.04f);
            EffCircleOutline.Parameters["Zoom"].SetValue(1f);
            EffCircleOutline.Parameters["Alpha"].SetValue(1f);
            EffCircleOutline.Parameters["Color"].SetValue(ScaleFrameColorV3);

            EffRectangleOutLine = LoaddedEffects.RectangleOutLine;
            EffRectangleOutLine.Parameters["feather"].SetValue(0.003f);
            EffRectangleOutLine.Parameters["Color"].SetValue(ScaleFrameColorV3);

            Rectf_Location = Rectf.Location;
            ItemsRectf_Location = ItemsRectf.Location;

            WindowSize = new Sizef(PlatformSpec.RealResolution.Width, PlatformSpec.RealResolution.Height);

            Sizef renderSize = WindowSize;
            // Centre of the image area in screen pixels; new tattoos are placed here, and the
            // brush preview is drawn here.
            ScreenCenter = new Vector2(ImageBgRectf.Width / 2 + ImageBgRectf.X, ImageBgRectf.Height / 2 + ImageBgRectf.Y);

            LastMin = new Vector2((renderSize.Width - Text2DSource.Width * SpriteScale) / 2, (renderSize.Height - Text2DSource.Height * SpriteScale) / 2);

            // Fits the photo into the image area and centres it, which sets MinScale, SpriteScale
            // and SpritePos before any tattoo is placed.
            UpdateImageScale(new Sizef(Text2DSource.Width, Text2DSource.Height), ImageBgRectf, true);

            float frameSize = PlatformSpec.ScaleFrameSize;

            // All four corner handles share one image. UpdateArrowPosition later sets their
            // positions, origins and rotation.
            Text2DLTArrow = XnaHelper.CreateText2d("Content/ScaleFrame/ScaleFrameS.png", frameSize, ScreenCenter, 0f, 1f, 1f);
            Text2DRTArrow = XnaHelper.CreateText2d("Content/ScaleFrame/ScaleFrameS.png", frameSize, ScreenCenter, 0f, 1f, 1f);
            Text2DLBArrow = XnaHelper.CreateText2d("Content/ScaleFrame/ScaleFrameS.png", frameSize, ScreenCenter, 0f, 1f, 1f);
            Text2DRBArrow = XnaHelper.CreateText2d("Content/ScaleFrame/ScaleFrameS.png", frameSize, ScreenCenter, 0f, 1f, 1f);

            // One-pixel probe that PerPixelCollision uses to hit-test touches against the tattoo
            // and handles, in the same local space as SelectedText2d.Position.
            text2d_Mouse = XnaHelper.CreateText2d("Content/ComponentIcons/1x1.png", frameSize, new Vector2(0, 0), 0f, 1f, 1f);

            FAnimationForFade = new FloatAnimation();
            // When the close fade finishes, the handler unloads the whole component.
            FAnimationForFade.Finished += FAnimationForFade_Finished;


            V4AnimationForResize = new Vector4Animation();

            // Shows the converted custom texture first when there is one; otherwise loads the list
            // entry at ListViewSelectedIndex, which LoadComponents has already adjusted.
            if (UseAsTexture != null)
            {
                LoadTattooTexture(UseAsTexture);
            }
            else
            {
                LoadTattooTexture(LstTexturePaths[ListViewSelectedIndex]);
            }

            // Each click handler removes itself when it runs, so a second tap during the close
            // animation does nothing.
            CancelButton.Clicked += CancelButton_Clicked;
            OkButton.Clicked += OkButton_Clicked;

            base.LoadContent();
        }



        /// <summary>
        /// CreateTattoo copies the loaded image into RT2dTattoo, so the loaded texture can be
        /// disposed right after.
        /// </summary>
        void UpdateSelectedTexture(string path)
        {
            Texture2D text2d = null;

            XnaHelper.LoadTexture(out text2d, "Content/Textures/Tattoo/" + path + ".png", true, false, false, false, true, false);
            UpdateSelectedTexture(text2d);

            text2d.Dispose();
            text2d = null;
        }

        /// <summary>
        /// Swaps the tattoo image while keeping the previous placement. itemScale is the old
        /// on-screen size of the longer side; for example a 200x100 tattoo at scale 0.5 gives 100.
        /// The new item is given that size, position and rotation, then gets a fresh clip target
        /// and paint view, so the mask starts over.
        /// </summary>
        public void UpdateSelectedTexture(Texture2D text2d)
        {
            Vector2 itemPos = SelectedText2d.Position;
            float itemRot = SelectedText2d.Rotation;
            float itemScale = (Math.Max(SelectedText2d.Texture2D.Width, SelectedText2d.Texture2D.Height) * SelectedText2d.Scale.X);

            if (SelectedText2d != null)
            {
                SelectedText2d.Unload();
                SelectedText2d = null;
            }

            CreateTattoo(text2d);

            // Size limits for the item: at least a twentieth of the fitted photo's shorter side
            // and at most all of it.
            SelectedText2d = XnaHelper.CreateText2d(RT2dTattoo, itemScale, itemPos, 0f, Math.Min(FullScreenScaledWidth, FullScreenScaledHeight) / 20f, Math.Min(FullScreenScaledWidth, FullScreenScaledHeight));
            SelectedText2d.Rotation = itemRot;

            if (RT2dSourceClip != null)
            {
                RT2dSourceClip.Dispose();
                RT2dSourceClip = null;
            }
            // The clip must match the new tattoo's pixel size because the blend shader samples it
            // texel for texel with the tattoo.
            RT2dSourceClip = XnaHelper.CreateRenderTarget(GraphicsDevice, SelectedText2d.Texture2D.Width, SelectedText2d.Texture2D.Height, RenderTargetUsage.DiscardContents);


            // Dropping the old PaintView discards the old mask; a mask painted for one tattoo
            // shape would not line up with another.
            if (PaintView != null)
            {
                PaintView.Unload();
                PaintView = null;
            }

            Texture2D text2dInpaint = SelectedText2d.Texture2D;
            float w = text2dInpaint.Width;
            float h = text2dInpaint.Height;
            float aspectRatio = 0f;

            // For example, a 300x200 tattoo with a limit of 1024 lowers the limit to 300. The next
            // branch then gives a 300x200 paint view and a PaintViewScale of 1.
            if (w < PaintViewMaxSize && h < PaintViewMaxSize)
            {
                PaintViewMaxSize = Math.Max(w, h);
            }

            if (h > w)
            {
                aspectRatio = h / w;
                PaintViewSize = new Sizef(PaintViewMaxSize / aspectRatio, PaintViewMaxSize);
            }
            else
            {
                aspectRatio = w / h;
                PaintViewSize = new Sizef(PaintViewMaxSize, PaintViewMaxSize / aspectRatio);
            }

            PaintViewScale = w / PaintViewSize.Width;

            // The paint view rectangle is always 150 units wide, with a height that follows the
            // tattoo's aspect ratio; a 300x200 tattoo gives 150x100.
            Rectanglef paintViewRect = new Rectanglef(6f, 6f, 150f, 150f * (h / w));
            PaintViewRectScale = new Vector2(paintViewRect.Width * PlatformSpec.Scale / w, paintViewRect.Height * PlatformSpec.Scale / h);
            // IsManuallyUpdate means the paint view only raises
            // IsTex2dPaintChangedForManuallyUpdate, and Draw then re-composes the preview.
            // BrushScale is the ratio of paint view width to tattoo width.
            PaintView = new UIPaintView(Game, paintViewRect, PaintViewSize)
            {
                BrushScale = (PaintViewSize.Width / SelectedText2d.Texture2D.Width),
                IsManuallyUpdate = true,
                IsInitWithFadeAnimation = false,

                Text2DPaint = null,
                BgColor = Color.White,
                ControlBgColor = Color.White,
                MinScale = 1f,
                MaxScale = PlatformSpec.MaxScale,
                Hardness = HardnessValue,
                BrushSize = BrushSizeValue,
                MaxBrushSizeRatio = MaxBrushSizeRatio,
                FadeAnimDuralation = 1f
            };
            PaintView.DrawOrder = 100;
            Game.Components.Add(PaintView);
            PaintView.Initialize();
            // The paint view is kept hidden. Only its mask target RT2dPaintBackup is used, bound
            // into EffTattoo by UpdateLayout and SaveResult.
            PaintView.IsVisible = false;

            BrushColor = Color.Black;
            // Starts with the wipe brush (black, Remove), matching what case 3 of the function
            // switch sets.
            PaintView.SetBrushColor(BrushColor.R, BrushColor.G, BrushColor.B, BrushAlphaValue, BrushModes.Remove);

            IsUpdateTattooImageInDraw = true;

            SwitchFuncButtons.SetSelectedIndex(1);

            BtnBeforeAfter.Visible = true;
            BtnBeforeAfter.Enabled = true;

            // Resets opacity to 1 for the new tattoo; Update picks up the slider value while the
            // slider animates or is held.
            if (OpacityValue != 1)
            {
                SliderOpacity.SelectValue(1f, true);
            }

            IsUpdateLayoutInDraw = true;
        }





        /// <summary>
        /// Fits the tattoo's longer side to half of the photo's shorter side. For example, a
        /// 1000x800 photo gives 400; a 600x300 tattoo (wh 2) gets a 400x200 target and a draw scale
        /// of 400/600*0.95, about 0.63. The image is drawn 380x190 and centred, leaving a
        /// transparent border. Square images take the else branch and get both sides equal to
        /// sourceW.
        /// </summary>
        void CreateTattoo(Texture2D text2d)
        {
            float w = text2d.Width;
            float h = text2d.Height;
            float wh = (float)text2d.Width / (float)text2d.Height;
            float sourceW = Math.Min(Text2DSource.Width, Text2DSource.Height) * (0.5f);
            float tattooW = 0f, tattooH = 0f;

            if (w > h)
            {
                tattooW = sourceW;
                tattooH = tattooW / wh;
            }
            else
            {
                tattooH = sourceW;
                tattooW = tattooH * wh;
            }

            // RT2dTattoo is replaced here, not resized; anything still holding the previous target
            // keeps the old one.
            RT2dTattoo = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)tattooW, (int)tattooH, RenderTargetUsage.DiscardContents);



            float scale = tattooW / (float)text2d.Width * 0.95f;


            GraphicsDevice.SetRenderTarget(RT2dTattoo);
            GraphicsDevice.Clear(Color.Transparent);

            SBatch.Begin(
                SpriteSortMode.Immediate,
                PlatformSpec.BlendState,
                null,
                null,
                null,
                null);

            SBatch.Draw(text2d, new Vector2(tattooW / 2f, tattooH / 2f), null, Color.White, 0f, new Vector2(text2d.Width / 2f, text2d.Height / 2f), scale, SpriteEffects.None, 0f);

            SBatch.End();

            GraphicsDevice.SetRenderTarget(null);
        }

        /// <summary>
        /// First placement of a list tattoo. Its longer side is a quarter of the fitted photo's
        /// shorter side, and it is centred in the image area. The position is converted from screen
        /// to photo-relative space by removing the Rectf offset and SpritePos.
        /// </summary>
        void LoadTattooTexture(string path)
        {
            Texture2D text2d = null;
            XnaHelper.LoadTexture(out text2d, "Content/Textures/Tattoo/" + path + ".png", true, false, false, false, true, false);
            CreateTattoo(text2d);

            text2d.Dispose();
            text2d = null;

            float itemScale = (Math.Min(FullScreenScaledWidth, FullScreenScaledHeight) / 4f);
            // ScreenCenter is in screen pixels, while item positions are relative to the photo's
            // corner inside the control, hence the two subtractions.
            Vector2 itemPos = -Rectf_Location + ScreenCenter - (SpritePos);

            SelectedText2d = XnaHelper.CreateText2d(RT2dTattoo, itemScale, itemPos, 0f, Math.Min(FullScreenScaledWidth, FullScreenScaledHeight) / 40f, Math.Min(FullScreenScaledWidth, FullScreenScaledHeight));
            LoadTattooTexture();
        }

        /// <summary>
        /// Same placement as the path overload for an already loaded texture; the caller keeps
        /// ownership of text2d, and it is not disposed here.
        /// </summary>
        void LoadTattooTexture(Texture2D text2d)
        {
            CreateTattoo(text2d);

            float itemScale = (Math.Min(FullScreenScaledWidth, FullScreenScaledHeight) / 4f);
            Vector2 itemPos = -Rectf_Location + ScreenCenter - (SpritePos);

            SelectedText2d = XnaHelper.CreateText2d(RT2dTattoo, itemScale, itemPos, 0f, Math.Min(FullScreenScaledWidth, FullScreenScaledHeight) / 40f, Math.Min(FullScreenScaledWidth, FullScreenScaledHeight));
            LoadTattooTexture();
        }

        /// <summary>
        /// Common tail of both first-load paths. It builds the clip target and the paint view the
        /// same way UpdateSelectedTexture does, then optionally fades in. It subscribes the
        /// function switch here and runs its handler directly with index 1, so PaintMode starts as
        /// MoveLayer.
        /// </summary>
        void LoadTattooTexture()
        {
            RT2dSourceClip = XnaHelper.CreateRenderTarget(GraphicsDevice, SelectedText2d.Texture2D.Width, SelectedText2d.Texture2D.Height, RenderTargetUsage.DiscardContents);

            Texture2D text2dInpaint = SelectedText2d.Texture2D;
            float w = text2dInpaint.Width;
            float h = text2dInpaint.Height;
            float aspectRatio = 0f;

            if (w < PaintViewMaxSize && h < PaintViewMaxSize)
            {
                PaintViewMaxSize = Math.Max(w, h);
            }

            if (h > w)
            {
                aspectRatio = h / w;
                PaintViewSize = new Sizef(PaintViewMaxSize / aspectRatio, PaintViewMaxSize);
            }
            else
            {
                aspectRatio = w / h;
                PaintViewSize = new Sizef(PaintViewMaxSize, PaintViewMaxSize / aspectRatio);
            }

            PaintViewScale = (float)w / PaintViewSize.Width;

            Rectanglef paintViewRect = new Rectanglef(6f, 6f, 150f, 150f * (h / w));
            PaintViewRectScale = new Vector2(paintViewRect.Width * PlatformSpec.Scale / w, paintViewRect.Height * PlatformSpec.Scale / h);
            PaintView = new UIPaintView(Game, paintViewRect, PaintViewSize)
            {
                BrushScale = (PaintViewSize.Width / SelectedText2d.Texture2D.Width),
                IsManuallyUpdate = true,
                IsInitWithFadeAnimation = false,

                Text2DPaint = null,
                BgColor = Color.White,
                ControlBgColor = Color.White,
                MinScale = 1f,
                MaxScale = PlatformSpec.MaxScale,
                Hardness = HardnessValue,
                BrushSize = BrushSizeValue,
                MaxBrushSizeRatio = MaxBrushSizeRatio,
                FadeAnimDuralation = 1f
            };
            PaintView.DrawOrder = 100;
            Game.Components.Add(PaintView);
            PaintView.Initialize();
            PaintView.IsVisible = false;

            BrushColor = Color.Black;
            PaintView.SetBrushColor(BrushColor.R, BrushColor.G, BrushColor.B, BrushAlphaValue, BrushModes.Remove);

            IsUpdateTattooImageInDraw = true;

            SwitchFuncButtons.SetSelectedIndex(1);

            BtnBeforeAfter.Visible = true;
            BtnBeforeAfter.Enabled = true;

            IsUpdateLayoutInDraw = true;

            if (IsInitWithFadeAnimation)
            {
                FadeOpenAnimation();
            }

            SwitchFuncButtons.ItemSelected += SwitchFuncButtons_ItemSelected;
            SwitchFuncButtons_ItemSelected(null, new ItemSelectedEventArgs { Index = 1, LastIndex = 0 });
        }


        /// <summary>
        /// Builds and places every child control in unscaled units, working from the bottom up.
        /// Only at the end are Rectf and ItemsRectf scaled to pixels for this component's own
        /// drawing.
        /// </summary>
        void LoadComponents()
        {
            ItemsRectf = new Rectanglef(Padding.Left + Rectf.X, Padding.Top + Rectf.Y, Rectf.Width - (Padding.Left + Padding.Right), Rectf.Height - (Padding.Top + Padding.Bottom));

            float btnSize = PlatformSpec.PanelHeight;
            float sliderHeight = PlatformSpec.SliderHeight;
            float itemsMargin = PlatformSpec.ItemsMargin;
            float buttonSizes2 = btnSize * 1.5f;
            float cornerRadius = PlatformSpec.ItemsCornerRadius;

            // The bottom block holds the function row, the opacity slider, the list (1.5 button
            // heights) and three margins. For example, with ItemsRectf at Y 0 and height 800,
            // margin 10, button 60 and slider 40, the block starts at 580.
            ComponentsStartY = ItemsRectf.Y + ItemsRectf.Height - ((itemsMargin * 3) + (btnSize) + (sliderHeight) + (buttonSizes2));


            Rectanglef rectf = new Rectanglef(ItemsRectf.X + -btnSize / 2f * cornerRadius, ComponentsStartY, btnSize, btnSize);
            CancelButton = new UIButtonView(Game, rectf, SwitchModes.TextAndIcon, "Content/ComponentIcons/Cancel.png", null, ButtonContentModes.TitleIcon)
            {
                IsBackButton = true,
                CornerRadius = cornerRadius,
                BorderThickness = 1f * PlatformSpec.Scale,
                TextScaleHeightRatio = 0.15f,
                IconCenterIsCornerRadius = true,
                BgColor = Color.Transparent,
                TextColor = PlatformSpec.UITextColor,
                ItemsBgColor = PlatformSpec.UIItemsBgColor,
                BorderColor = PlatformSpec.UIBorderColor,
                ThumbColor = PlatformSpec.UIThumbColor
            };
            CancelButton.Initialize();
            CancelButton.Enabled = false;
            CancelButton.Visible = false;
            CancelButton.DrawOrder = 101;
            Game.Components.Add(CancelButton);

            rectf = new Rectanglef(ItemsRectf.X + ItemsRectf.Width - btnSize, ComponentsStartY, btnSize, btnSize);
            OkButton = new UIButtonView(Game, rectf, SwitchModes.TextAndIcon, "Content/ComponentIcons/Ok.png", null, ButtonContentModes.TitleIcon)
            {
                CornerRadius = cornerRadius,
                BorderThickness = 1f * PlatformSpec.Scale,
                TextScaleHeightRatio = 0.25f,
                IconCenterIsCornerRadius = false,
                BgColor = Color.Transparent,
                TextColor = Color.White,
                ItemsBgColor = PlatformSpec.UIItemsBgColor,
                BorderColor = PlatformSpec.UIBorderColor,
                ThumbColor = PlatformSpec.UIThumbColor
            };
            OkButton.Initialize();
            OkButton.Enabled = false;
            OkButton.Visible = false;
            OkButton.DrawOrder = 102;
            Game.Components.Add(OkButton);

            string move = Strings.GetString("Move");

            // The order of these five entries is the index contract used by
            // SwitchFuncButtons_ItemSelected: 0 Move, 1 Move Blend, 2 Apply, 3 Wipe, 4 Settings.
            List<string> texts = new List<string>
            {
                move,
                move + " " + Strings.GetString("Blend"),
                Strings.GetString("Apply"),
                Strings.GetString("Wipe"),
                Strings.GetString("Settings")
            };

            List<string> paths = new List<string>
            {
                "Content/ComponentIcons/MultiTouch.png",
                "Content/ComponentIcons/MultiTouch.png",
                "Content/ComponentIcons/Apply.png",
                "Content/ComponentIcons/Wipe.png",
                "Content/ComponentIcons/CompSettings.png",
            };

            // The switch gets one button width per entry and is centred; both sliders in this
            // layout reuse this width.
            float w = texts.Count * btnSize;
            rectf = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - w / 2, ComponentsStartY, w, btnSize);


            int startSelectedIndex = 0;

            SwitchFuncButtons = new UISwitchView(Game, rectf, texts, paths, startSelectedIndex)
            {
                BorderThickness = 1f * PlatformSpec.Scale,
                CornerRadius = 0.70f,
                ThumbScale = 0.97f,
                TextScaleHeightRatio = 0.18f,
                RoundCornerMode = RoundCornerModes.One,
                SwitchMode = SwitchModes.TextAndIcon,

                TextColor = PlatformSpec.UITextColor,
                BgColor = Color.Transparent,
                BorderColor = PlatformSpec.UIBorderColor,
                ItemsBgColor = PlatformSpec.UIItemsBgColor,
                ThumbColor = PlatformSpec.UIThumbColor
            };
            SwitchFuncButtons.Initialize();
            SwitchFuncButtons.DrawOrder = 103;

            Game.Components.Add(SwitchFuncButtons);

            //slider

            float sliderWidth = w;
            float sliderStartY = ComponentsStartY + btnSize + PlatformSpec.ItemsMargin;

            rectf = new Rectanglef(ItemsRectf.X + (ItemsRectf.Width / 2) - (sliderWidth / 2), sliderStartY, sliderWidth, sliderHeight);
            // Opacity cannot go below 0.3, so the tattoo never becomes fully invisible through
            // this slider.
            SliderOpacity = new UISliderView(Game, rectf, 0.3f, 1f, OpacityValue)
            {
                FloatingPoint = true,
                IsCalcValueInAnimation = true,
                CenterText = Strings.GetString("Opacity"),

                CornerRadius = 1f,
                ThumbScaleB = 0.95f,
                MaxDuralation = 0.2f,
                BorderThickness = 1f * PlatformSpec.Scale,
                ThumbPosMode = ThumbPosModes.R2dHeight,
                ThumbRenderMode = ThumbRenderModes.Shader,
                IsHuePaint = false,

                BgColor = Color.Transparent,
                BorderColor = PlatformSpec.UIBorderColor,
                ItemsBgColor = PlatformSpec.UIItemsBgColor,
                ThumbColor = PlatformSpec.UIThumbColor,
                CenterTextColor = PlatformSpec.UISliderTextColor
            };
            SliderOpacity.Initialize();
            SliderOpacity.DrawOrder = 104;

            Game.Components.Add(SliderOpacity);


            SliderOpacity.TouchCaptureStarted += SliderOpacity_TouchCaptureStarted;
            SliderOpacity.TouchCaptureFinished += SliderOpacity_TouchCaptureFinished;

            sliderStartY += sliderHeight + PlatformSpec.ItemsMargin;
            float sliderHeight2 = buttonSizes2;
            float sliderWidth2 = ItemsRectf.Width;

            float itemHeight = sliderHeight2;


            rectf = new Rectanglef(ItemsRectf.X + (ItemsRectf.Width / 2) - (sliderWidth2 / 2), sliderStartY, sliderWidth2, sliderHeight2);
            ITextureMap mapSource = new TextureMap_Tattoo();
            TexturesMap texMap = new TexturesMap(mapSource);
            // LstTexturePaths holds the names used to load full textures later. The list view gets
            // only empty labels and the thumbnails, so entries show icons only.
            LstTexturePaths = texMap.GetFileNames(true);
            string[] lstTextures = new string[LstTexturePaths.Length];


            for (int i = 0; i < lstTextures.Length; i++)
            {
                lstTextures[i] = "";
            }
            
            List<Texture2D> lstText2ds = new List<Texture2D>();
            // Prepending the custom texture shifts every list index by one;
            // ListViewTextures_SelectedIndexChanged subtracts it back.
            if (UseAsTexture != null)
            {
                lstText2ds.Add(UseAsTexture);
                ListViewSelectedIndex = 0;
            }

            for (int i = 0; i < LstTexturePaths.Length; i++)
            {
                Texture2D text2d = null;
                texMap.GetTexture(out text2d, LstTexturePaths[i], 1f);
                lstText2ds.Add(text2d);
            }

            texMap.Unload();
            texMap = null;



            ListViewTattoos = new UIListView_TextureList(Game, rectf, lstTextures, lstText2ds, ListViewSelectedIndex)
            {
                FullText = "Light Leaks 999999",

                AnimationBlurEffect = PlatformSpec.AnimationBlurEffect,
                IsUnselectItemIsPointOutSide = false,
                TextCenter = 1f,
                IconCenter = 2f,
                IconScale = 1f,
                BorderThickness = 0f * PlatformSpec.Scale,
                ItemsCornerRadius = 0*PlatformSpec.ItemsCornerRadius,
                MaxDuralation = 0.5f,
                ItemLeftMargin = itemsMargin * ( 1.25f * PlatformSpec.Scale),
                ItemSize = new Sizef(itemHeight * PlatformSpec.Scale, itemHeight * PlatformSpec.Scale),
                ItemBorderMode = ItemBorderModes.Item,
                SliderSelectMode = SliderSelectModes.Near,
                SliderTransformMode = SliderTransformModes.Zero,

                ItemBgColor = Color.Transparent,
                ItemSelectedBgColor = PlatformSpec.UIThumbColor,
                ControlBgColor = PlatformSpec.UIItemsBgColor,
                TextColor = Color.Transparent,
                DrawOrder = 105

            };
            ListViewTattoos.Initialize();
            Game.Components.Add(ListViewTattoos);

            float beforeAfterBtnSize = PlatformSpec.BeforeAfterButtonSize;
            rectf = new Rectanglef(
                ItemsRectf.X + ItemsRectf.Width - beforeAfterBtnSize - PlatformSpec.ItemsMargin,
                ComponentsStartY - beforeAfterBtnSize - (PlatformSpec.ItemsMargin * 2f),
                beforeAfterBtnSize,
                beforeAfterBtnSize);

            HInvertButton = new UIButtonView(Game, rectf, SwitchModes.TextAndIcon, "Content/ComponentIcons/FlipH.png", null, ButtonContentModes.TitleIcon)
            {
                BlockMultiTouchDuralation = 0.25f,
                CornerRadius = 1f,
                BorderThickness = 1f * PlatformSpec.Scale,
                TextScaleHeightRatio = 0.25f,
                IconCenterIsCornerRadius = false,
                BgColor = Color.Transparent,
                TextColor = Color.White,
                ItemsBgColor = PlatformSpec.UIItemsBgColor,
                BorderColor = PlatformSpec.UIBorderColor,
                ThumbColor = PlatformSpec.UIThumbColor

            };
            HInvertButton.Initialize();
            HInvertButton.DrawOrder = 3;
            Game.Components.Add(HInvertButton);

            // While the flip button is held, IsDontTouch stops that touch from also moving the
            // photo or tattoo.
            HInvertButton.Clicked += HInvertButton_Clicked;
            HInvertButton.TouchCaptureStarted += InvertButton_TouchCaptureStarted;
            HInvertButton.TouchCaptureFinished += InvertButton_TouchCaptureFinished;

            //Brush Alpha
            sliderStartY = PlatformSpec.ItemsMargin;

            rectf = new Rectanglef(ItemsRectf.X + (ItemsRectf.Width / 2) - (sliderWidth / 2), ComponentsStartY - sliderHeight - sliderStartY, sliderWidth, sliderHeight);

            SliderBrushAlpha = new UISliderView(Game, rectf, 1f, 100f, BrushAlphaValue)
            {
                FloatingPoint = true,
                IsCalcValueInAnimation = true,
                CenterText = Strings.GetString("Opacity"),

                CornerRadius = 1f,
                ThumbScaleB = 0.95f,
                MaxDuralation = 0.2f,
                BorderThickness = 1f * PlatformSpec.Scale,
                ThumbPosMode = ThumbPosModes.R2dHeight,
                ThumbRenderMode = ThumbRenderModes.Shader,
                IsHuePaint = false,

                BgColor = Color.Transparent,
                BorderColor = PlatformSpec.UIBorderColor,
                ItemsBgColor = PlatformSpec.UIItemsBgColor,
                ThumbColor = PlatformSpec.UIThumbColor,
                CenterTextColor = PlatformSpec.UISliderTextColor
            };
            SliderBrushAlpha.Initialize();
            SliderBrushAlpha.DrawOrder = 106;

            Game.Components.Add(SliderBrushAlpha);

            SliderBrushAlpha.TouchCaptureStarted += Slider_TouchCaptureStarted;
            SliderBrushAlpha.TouchCaptureFinished += Slider_TouchCaptureFinished;

            //Brush Hardness
            sliderStartY += PlatformSpec.ItemsMargin + sliderHeight;
            rectf = new Rectanglef(ItemsRectf.X + (ItemsRectf.Width / 2) - (sliderWidth / 2), ComponentsStartY - sliderHeight - sliderStartY, sliderWidth, sliderHeight);
            SliderHardness = new UISliderView(Game, rectf, 0f, 1f, HardnessValue)
            {
                FloatingPoint = true,
                IsCalcValueInAnimation = true,
                CenterText = Strings.GetString("Hardness"),

                CornerRadius = 1f,
                ThumbScaleB = 0.95f,
                MaxDuralation = 0.2f,
                BorderThickness = 1f * PlatformSpec.Scale,
                ThumbPosMode = ThumbPosModes.R2dHeight,
                ThumbRenderMode = ThumbRenderModes.Shader,
                IsHuePaint = false,

                BgColor = Color.Transparent,
                BorderColor = PlatformSpec.UIBorderColor,
                ItemsBgColor = PlatformSpec.UIItemsBgColor,
                ThumbColor = PlatformSpec.UIThumbColor,
                CenterTextColor = PlatformSpec.UISliderTextColor
            };
            SliderHardness.Initialize();
            SliderHardness.DrawOrder = 107;

            Game.Components.Add(SliderHardness);

            SliderHardness.TouchCaptureStarted += Slider_TouchCaptureStarted;
            SliderHardness.TouchCaptureFinished += Slider_TouchCaptureFinished;

            //Brush Size
            sliderStartY += PlatformSpec.ItemsMargin + sliderHeight;

            rectf = new Rectanglef(ItemsRectf.X + (ItemsRectf.Width / 2) - (sliderWidth / 2), ComponentsStartY - sliderHeight - sliderStartY, sliderWidth, sliderHeight);

            SliderBrushSize = new UISliderView(Game, rectf, BrushSizeMin, 1f, BrushSizeValue)
            {
                FloatingPoint = true,
                IsCalcValueInAnimation = true,
                CenterText = Strings.GetString("Brush Size"),

                CornerRadius = 1f,
                ThumbScaleB = 0.95f,
                MaxDuralation = 0.2f,
                BorderThickness = 1f * PlatformSpec.Scale,
                ThumbPosMode = ThumbPosModes.R2dHeight,
                ThumbRenderMode = ThumbRenderModes.Shader,
                IsHuePaint = false,

                BgColor = Color.Transparent,
                BorderColor = PlatformSpec.UIBorderColor,
                ItemsBgColor = PlatformSpec.UIItemsBgColor,
                ThumbColor = PlatformSpec.UIThumbColor,
                CenterTextColor = PlatformSpec.UISliderTextColor
            };
            SliderBrushSize.Initialize();
            SliderBrushSize.DrawOrder = 108;

            Game.Components.Add(SliderBrushSize);

            SliderBrushSize.TouchCaptureStarted += Slider_TouchCaptureStarted;
            SliderBrushSize.TouchCaptureFinished += Slider_TouchCaptureFinished;



            //Invert, Clear, Fill
            sliderStartY += PlatformSpec.ItemsMargin + btnSize;

            rectf = new Rectanglef(ItemsRectf.X + (ItemsRectf.Width / 2) - (sliderWidth / 2),
                ComponentsStartY - sliderHeight - sliderStartY,
                sliderWidth,
                btnSize);

            List<string> maskBtnTexts = new List<string>
            {
                Strings.GetString("Invert"),
                Strings.GetString("Clear"),
                Strings.GetString("Fill")
            };

            List<string> maskBtnPaths = new List<string>
            {
                "Content/ComponentIcons/Invert.png",
                "Content/ComponentIcons/Clear.png",
                "Content/ComponentIcons/Fill.png"
            };


            // Starting at index -1 and unselecting after capture makes these act as one-shot
            // buttons rather than a persistent choice.
            SwitchMaskButtons = new UISwitchButtonView(Game, rectf, maskBtnTexts, maskBtnPaths, -1)
            {
                BorderThickness = 1f * PlatformSpec.Scale,
                CornerRadius = 0.70f,
                ThumbScale = 1f,
                TextScaleHeightRatio = 0.18f,
                RoundCornerMode = RoundCornerModes.One,
                SwitchMode = SwitchModes.TextAndIcon,
                BorderMode = BorderModes.Single,
                UnselectItemAfterMouseCaptureFinished = true,

                BgColor = Color.Transparent,
                BorderColor = PlatformSpec.UIBorderColor,
                ItemsBgColor = PlatformSpec.UIItemsBgColor,
                ThumbColor = PlatformSpec.UIThumbColor,
                TextColor = PlatformSpec.UITextColor

            };
            SwitchMaskButtons.Initialize();
            SwitchMaskButtons.DrawOrder = 109;

            Game.Components.Add(SwitchMaskButtons);
            SwitchMaskButtons.ItemSelected += SwitchMaskButtons_ItemSelected;


            // Sits at the top-right of the control. While it is held, UpdateLayout draws the photo
            // without the tattoo.
            Rectanglef beforeAfterRectf = new Rectanglef(
                    Rectf.X + Rectf.Width - (beforeAfterBtnSize + PlatformSpec.ItemsMargin),
                    Rectf.Y + PlatformSpec.ItemsMargin,
                    beforeAfterBtnSize, beforeAfterBtnSize);

            BtnBeforeAfter = new UIButtonView(Game, beforeAfterRectf, SwitchModes.TextAndIcon, "Content/ComponentIcons/BeforeAfter.png", null, ButtonContentModes.TitleIcon)
            {
                CornerRadius = 1f,
                BorderThickness = 1f * PlatformSpec.Scale,
                TextScaleHeightRatio = 0.25f,
                IconCenterIsCornerRadius = false,
                BgColor = Color.Transparent,
                TextColor = Color.White,
                ItemsBgColor = PlatformSpec.UIItemsBgColor,
                BorderColor = PlatformSpec.UIBorderColor,
                ThumbColor = PlatformSpec.UIThumbColor

            };
            BtnBeforeAfter.Initialize();
            Game.Components.Add(BtnBeforeAfter);

            BtnBeforeAfter.TouchCaptureStarted += BtnBeforeAfter_TouchCaptureStarted;
            BtnBeforeAfter.TouchCaptureFinished += BtnBeforeAfter_TouchCaptureFinished;

            BtnBeforeAfter.Enabled = false;
            BtnBeforeAfter.Visible = false;
            BtnBeforeAfter.DrawOrder = 300;

            #region enlarge

            // From here on, Rectf and ItemsRectf are in screen pixels, while child rectangles and
            // ComponentsStartY stay in unscaled units.
            Rectf = Rectf.Scale(PlatformSpec.Scale);
            ItemsRectf = ItemsRectf.Scale(PlatformSpec.Scale);

            #endregion


            ComponentOpenAnimation();

            // Settings controls start disabled; SettingOpenAnimation brings them in when index 4
            // is chosen.
            SwitchMaskButtons.Enabled = false;
            SliderBrushSize.Enabled = false;
            SliderHardness.Enabled = false;
            SliderBrushAlpha.Enabled = false;
        }

        /// <summary>
        /// Each control slides up from below the screen: the translation starts at the screen
        /// height minus the control's Y and ends at zero, while the scale grows from 0 to 1 with an
        /// elastic ease.
        /// </summary>
        void ComponentOpenAnimation()
        {
            SwitchFuncButtons.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1f, new Vector2(0, PlatformSpec.RealResolution.Height - SwitchFuncButtons.Rectf.Y), Vector2.Zero, Duralation, Delay);
            HInvertButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1f, new Vector2(0, PlatformSpec.RealResolution.Height - HInvertButton.Rectf.Y), Vector2.Zero, Duralation, Delay);

            if (!IsDemo)
            {
                OkButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1f, new Vector2(0, PlatformSpec.RealResolution.Height - OkButton.Rectf.Y), Vector2.Zero, Duralation, Delay);
            }

            CancelButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1f, new Vector2(0, PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y), Vector2.Zero, Duralation, Delay);

            SliderOpacity.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1f, new Vector2(0, PlatformSpec.RealResolution.Height - SliderOpacity.Rectf.Y), Vector2.Zero, Duralation, Delay);
            ListViewTattoos.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1f, new Vector2(0, PlatformSpec.RealResolution.Height - ListViewTattoos.Rectf.Y), Vector2.Zero, Duralation, Delay);
        }

        /// <summary>
        /// Reverses the open animation over 0.4 seconds with hide and dispose set, so each control
        /// unloads itself when its animation ends. Controls that were never animated in are
        /// unloaded at once. The fade close then ends in unloading this component.
        /// </summary>
        public void ComponentCloseAnimation()
        {
            float duralation = 0.4f;


            SwitchFuncButtons.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1f, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - SwitchFuncButtons.Rectf.Y), duralation, Delay, true, true);
            HInvertButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1f, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - HInvertButton.Rectf.Y), duralation, Delay, true, true);

            if (!IsDemo)
            {
                OkButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1f, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - OkButton.Rectf.Y), duralation, Delay, true, true);
            }
            else
            {
                OkButton.Unload();
            }

            CancelButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1f, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y), duralation, Delay, true, true);
            SliderOpacity.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1f, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - SliderOpacity.Rectf.Y), duralation, Delay, true, true);

            ListViewTattoos.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1f, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - ListViewTattoos.Rectf.Y), duralation, Delay, true, true);

            if (SelectedText2d != null)
            {
                BtnBeforeAfter.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1f, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - ListViewTattoos.Rectf.Y), duralation, Delay, true, true);
            }
            else
            {
                BtnBeforeAfter.Unload();
            }

            // The settings controls are only animated out when the panel is open; otherwise they
            // are unloaded immediately.
            if (SwitchFuncButtons.SelectedIndex == 4)
            {
                SettingCloseAnimation(true);
            }
            else
            {
                SliderBrushSize.Unload();
                SliderHardness.Unload();
                SliderBrushAlpha.Unload();
                SwitchMaskButtons.Unload();
            }

            FadeCloseAnimation();
        }

        void SettingOpenAnimation()
        {
            SliderBrushSize.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1f, new Vector2(0, PlatformSpec.RealResolution.Height - SliderBrushSize.Rectf.Y), Vector2.Zero, Duralation, Delay);
            SliderHardness.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1f, new Vector2(0, PlatformSpec.RealResolution.Height - SliderHardness.Rectf.Y), Vector2.Zero, Duralation, Delay);
            SliderBrushAlpha.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1f, new Vector2(0, PlatformSpec.RealResolution.Height - SliderBrushAlpha.Rectf.Y), Vector2.Zero, Duralation, Delay);
            SwitchMaskButtons.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1f, new Vector2(0, PlatformSpec.RealResolution.Height - SwitchMaskButtons.Rectf.Y), Vector2.Zero, Duralation, Delay);
        }

        /// <summary>
        /// isDispose decides whether the settings controls unload after sliding out (when closing
        /// the component) or only hide (when switching tools).
        /// </summary>
        void SettingCloseAnimation(bool isDispose = false)
        {
            float duralation = 0.4f;

            SliderBrushSize.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1f, 0.6f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - SliderBrushSize.Rectf.Y), duralation, Delay, true, isDispose);
            SliderHardness.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1f, 0.6f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - SliderHardness.Rectf.Y), duralation, Delay, true, isDispose);
            SliderBrushAlpha.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1f, 0.6f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - SliderBrushAlpha.Rectf.Y), duralation, Delay, true, isDispose);
            SwitchMaskButtons.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1f, 0.6f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - SwitchMaskButtons.Rectf.Y), duralation, Delay, true, isDispose);

        }


        /// <summary>
        /// Pressing and releasing the before/after button both force a recompose, so the tattoo
        /// hides and reappears at once.
        /// </summary>
        void BtnBeforeAfter_TouchCaptureFinished(object sender, EventArgs e)
        {
            IsUpdateLayoutInDraw = true;
        }

        void BtnBeforeAfter_TouchCaptureStarted(object sender, EventArgs e)
        {
            IsUpdateLayoutInDraw = true;
        }

        void SliderOpacity_TouchCaptureStarted(object sender, EventArgs e)
        {
            IsDrawValues = true;
        }

        void SliderOpacity_TouchCaptureFinished(object sender, EventArgs e)
        {
            IsDrawValues = false;
        }



        void Slider_TouchCaptureFinished(object sender, EventArgs e)
        {
            IsShowBrushSize = false;
        }

        /// <summary>
        /// Builds the value text when a slider is grabbed, so Draw has text before any value
        /// changes.
        /// </summary>
        void Slider_TouchCaptureStarted(object sender, EventArgs e)
        {
            IsShowBrushSize = true;
            PrepareDrawValues();
        }

        /// <summary>
        /// Three-line readout of brush size, hardness in percent (0.35 shows 35) and alpha.
        /// TextScale makes the whole block three OnScreenTextHeight tall; for example, a measured
        /// height of 90 with a text height of 20 gives 60/90, about 0.67.
        /// </summary>
        void PrepareDrawValues()
        {
            DrawValues = StringLczBrushSize + BrushCursorSize.Width.ToString(" 0. px") + "\n" + StringLczHardness + (PaintView.Hardness * 100).ToString(" 0") + "\n" + StringLczAlpha + BrushAlphaValue.ToString(" 0");
            float scale = 3f;

            FullTextSize = Font.MeasureString(DrawValues);
            TextScale = (PlatformSpec.OnScreenTextHeight * scale) / FullTextSize.Y;
            TextSize = FullTextSize * TextScale;
            TextSizeOrigin = FullTextSize / 2f;
        }

        /// <summary>
        /// The text is rebuilt first, from BrushCursorSize and PaintView.Hardness as they stand
        /// before this change is passed to the paint view.
        /// </summary>
        void SliderBrushSizeChanged()
        {
            PrepareDrawValues();
            BrushSizeValue = SliderBrushSize.Value;
            PaintView.UpdateBrush(HardnessValue, BrushSizeValue);
        }

        void SliderBrushAlphaChanged()
        {
            PrepareDrawValues();
            // The slider is floating point, so the cast truncates; for example 37.8 becomes 37.
            BrushAlphaValue = (int)SliderBrushAlpha.Value;
            PaintView.SetBrushColor(BrushColor.R, BrushColor.G, BrushColor.B, BrushAlphaValue, BrushModes.Null);
        }

        void SliderHardnessChanged()
        {
            PrepareDrawValues();
            HardnessValue = SliderHardness.Value;
            PaintView.UpdateBrush(HardnessValue, BrushSizeValue);
        }
        void SliderOpacityChanged()
        {
            OpacityValue = SliderOpacity.Value;
            IsUpdateLayoutInDraw = true;
        }

        /// <summary>
        /// Maps the list selection to a texture path. With a custom texture, list index 0 is that
        /// texture and path index = list index - 1; for example, list 3 loads path 2.
        /// </summary>
        void ListViewTextures_SelectedIndexChanged()
        {
            int listIndex = (UseAsTexture != null) ? ListViewSelectedIndex - 1 : ListViewSelectedIndex;

            if (UseAsTexture != null && ListViewSelectedIndex == 0)
            {
                UpdateSelectedTexture(UseAsTexture);
                return;
            }
            UpdateSelectedTexture(LstTexturePaths[listIndex]);
        }

        /// <summary>
        /// One-shot mask actions: 0 inverts the mask, 1 clears it to black, 2 fills it with white.
        /// When LastSelectedIndex is not 0, Clear sets it to 1 and Fill sets it to 2, which decides
        /// the tool restored after leaving settings.
        /// </summary>
        void SwitchMaskButtons_ItemSelected(object sender, ItemSelectedEventArgs e)
        {
            switch (e.Index)
            {
                case 0:
                    PaintView.Invert();
                    IsUpdateLayoutInDraw = true;
                    break;
                case 1:
                    PaintView.Clear(Color.Black);
                    IsUpdateLayoutInDraw = true;
                    if (LastSelectedIndex != 0)
                    {
                        LastSelectedIndex = 1;
                    }
                    break;
                case 2:
                    PaintView.Clear(Color.White);
                    IsUpdateLayoutInDraw = true;
                    if (LastSelectedIndex != 0)
                    {
                        LastSelectedIndex = 2;
                    }
                    break;
            }
        }

        /// <summary>
        /// Leaving index 4 slides the settings panel out without disposing it, so it can reopen.
        /// Apply paints white with Add, Wipe paints black with Remove, and both use the current
        /// alpha.
        /// </summary>
        void SwitchFuncButtons_ItemSelected(object sender, ItemSelectedEventArgs e)
        {
            SwitchButtonIndex = e.Index;

            if (e.Index != 4 && e.LastIndex == 4)
            {
                SettingCloseAnimation(false);
            }

            switch (e.Index)
            {
                case 0:
                    PaintMode = PaintModes.Move;
                    LastSelectedIndex = 0;
                    break;
                case 1:
                    PaintMode = PaintModes.MoveLayer;
                    LastSelectedIndex = 1;
                    break;
                case 2:
                    PaintMode = PaintModes.Paint;
                    BrushColor = Color.White;
                    PaintView.SetBrushColor(BrushColor.R, BrushColor.G, BrushColor.B, BrushAlphaValue, BrushModes.Add);
                    LastSelectedIndex = 2;
                    break;
                case 3:
                    BrushColor = Color.Black;
                    PaintView.SetBrushColor(BrushColor.R, BrushColor.G, BrushColor.B, BrushAlphaValue, BrushModes.Remove);
                    PaintMode = PaintModes.Eraser;
                    LastSelectedIndex = 3;
                    break;
                case 4:
                    PaintMode = PaintModes.Settings;
                    SettingOpenAnimation();
                    break;
            }

            IsUpdateLayoutInDraw = true;
        }

        void InvertButton_TouchCaptureFinished(object sender, EventArgs e)
        {
            IsDontTouch = false;
        }
        void InvertButton_TouchCaptureStarted(object sender, EventArgs e)
        {
            IsDontTouch = true;
        }

        /// <summary>
        /// Flips the mask and the tattoo together so they stay aligned. RT2dTattoo is drawn
        /// mirrored into a new target, swapped in, and the old one is disposed. The Text2d object
        /// is kept, so position, rotation and scale do not change.
        /// </summary>
        void HInvertButton_Clicked(object sender, EventArgs e)
        {
            PaintView.FlipVH(SpriteEffects.FlipHorizontally);

            RenderTarget2D copy = XnaHelper.CreateRenderTarget(GraphicsDevice, SelectedText2d.Texture2D.Width, SelectedText2d.Texture2D.Height, RenderTargetUsage.DiscardContents);
            GraphicsDevice.SetRenderTarget(copy);
            GraphicsDevice.Clear(Color.Transparent);

            SBatch.Begin(
                SpriteSortMode.Immediate,
                PlatformSpec.BlendState,
                null,
                null,
                null,
                null);

            SBatch.Draw(RT2dTattoo, new Rectangle(0, 0, SelectedText2d.Texture2D.Width, SelectedText2d.Texture2D.Height), null, Color.White, 0f, Vector2.Zero, SpriteEffects.FlipHorizontally, 0f);
            SBatch.End();

            GraphicsDevice.SetRenderTarget(null);

            RenderTarget2D tempRT2d = RT2dTattoo;
            RT2dTattoo = copy;
            SelectedText2d.Texture2D = RT2dTattoo;
            tempRT2d.Dispose();

            IsUpdateTattooImageInDraw = true;
            IsUpdateLayoutInDraw = true;
        }

        /// <summary>
        /// Resets the tattoo to the centre with no rotation, its longer side half of the fitted
        /// photo's shorter side. For example, a fitted 800x600 photo gives 300, and a 400x200
        /// tattoo gets scale 0.75. The mask becomes fully white, opacity goes back to 1, and the
        /// mode goes back to Move Blend.
        /// </summary>
        public void Clean()
        {
            if (IsDemo)
            {
                IsDemoFinished = true;
            }

            float itemScale = (Math.Min(FullScreenScaledWidth, FullScreenScaledHeight) / 2f);
            Vector2 itemPos = -Rectf_Location + ScreenCenter - (SpritePos);
            SelectedText2d.Position = itemPos;
            SelectedText2d.Rotation = 0f;
            float cornerScale = itemScale / Math.Max(SelectedText2d.Texture2D.Width, SelectedText2d.Texture2D.Height);
            SelectedText2d.Scale = new Vector2(cornerScale, cornerScale);
            this.UpdateArrowPosition();

            SwitchFuncButtons.SetSelectedIndex(1);

            PaintView.Clear(Color.White);

            SliderOpacity.SelectValue(1f, true);

            // Called directly rather than deferred, so the clip is already current when the
            // deferred layout pass runs.
            UpdateTattooImage();

            IsUpdateLayoutInDraw = true;
        }

        /// <summary>
        /// Closes without writing anything into the source texture.
        /// </summary>
        void CancelButton_Clicked(object sender, EventArgs e)
        {
            CancelButton.Clicked -= CancelButton_Clicked;

            ComponentCloseAnimation();
            if (SwitchFuncButtons.SelectedIndex == 4)
            {
                SettingCloseAnimation(false);
            }
        }
        void OkButton_Clicked(object sender, EventArgs e)
        {
            // Bakes the tattoo into Text2DSource before the controls start to close.
            SaveResult();

            OkButton.Clicked -= OkButton_Clicked;

            ComponentCloseAnimation();
            if (SwitchFuncButtons.SelectedIndex == 4)
            {
                SettingCloseAnimation(false);
            }
        }




        /// <summary>
        /// Takes an unscaled rectangle. Without animation it rebuilds the image area and
        /// RT2dControl and refits the photo. With animation it starts a 0.5-second tween from the
        /// current rectangle, and Update calls this method again without animation each frame.
        /// </summary>
        public void ReSize(Rectanglef rectf, bool animated = false)
        {
            if (!animated)
            {
                Rectf = rectf.Scale(PlatformSpec.Scale);
                ItemsRectf = new Rectanglef(Padding.Left + Rectf.X, Padding.Top + Rectf.Y, Rectf.Width - (Padding.Left + Padding.Right), Rectf.Height - (Padding.Top + Padding.Bottom));

                // ComponentsStartY is not recomputed, so the bottom controls keep their positions
                // and only the image area changes.
                ImageBgRectf = new Rectanglef(ItemsRectf.X, ItemsRectf.Y, Rectf.Width, (ComponentsStartY - PlatformSpec.ItemsMargin) * PlatformSpec.Scale - Rectf.Y);
                RT2dControl.Dispose();
                RT2dControl = null;
                RT2dControl = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ImageBgRectf.Width, (int)ImageBgRectf.Height, RenderTargetUsage.DiscardContents);
                Rectf_Location = Rectf.Location;
                ItemsRectf_Location = ItemsRectf.Location;

                // UpdateImageScale resets SpriteScale to the new fit. If it differs from the old
                // scale, ApplyZoom rescales the tattoo so it keeps its place on the photo.
                float spriteScale = SpriteScale;
                UpdateImageScale(new Sizef(Text2DSource.Width, Text2DSource.Height), ImageBgRectf, true);

                SelectedText2d.MinSize = Math.Min(FullScreenScaledWidth, FullScreenScaledHeight) / 20f;
                SelectedText2d.MaxSize = Math.Min(FullScreenScaledWidth, FullScreenScaledHeight) / 1.2f;
                if (SpriteScale != spriteScale)
                {
                    ApplyZoom(spriteScale, SpriteScale);
                }

                UpdateLayout();
            }
            else
            {
                // The tween starts from GetRectf because ReSize expects unscaled input.
                Rectanglef old = GetRectf();
                V4AnimationForResize.Init(new Vector4(old.X, old.Y, old.Width, old.Height), new Vector4(rectf.X, rectf.Y, rectf.Width, rectf.Height), Linear.EaseNone, 0.5f);
            }

        }


        /// <summary>
        /// Fade runs from 1 to 0; FadeAnimDuralation defaults to 0.
        /// </summary>
        public void FadeOpenAnimation()
        {
            this.Visible = true;
            this.Enabled = true;
            FAnimationForFade.Init(1f, 0f, Linear.EaseNone, FadeAnimDuralation);
        }

        /// <summary>
        /// IsDisposing makes Update stop handling input and blocks new matrix animations while the
        /// fade runs from 0 to 1.
        /// </summary>
        public void FadeCloseAnimation()
        {
            this.Enabled = true;
            this.Enabled = true;
            IsDisposing = true;
            FAnimationForFade.Init(0f, 1f, Linear.EaseNone, FadeAnimDuralation);
        }

        /// <summary>
        /// Only the close fade ends above 0.5 (it ends at 1), so only closing unloads the
        /// component.
        /// </summary>
        void FAnimationForFade_Finished(object sender, EventArgs e)
        {
            if (Fade > 0.5f)
            {
                Unload();
            }
        }


        public bool IsDisposing { get; private set; }
        /// <summary>
        /// Setting this to true also drops touch capture, so a drag in progress ends instead of
        /// continuing after the block is lifted.
        /// </summary>
        public bool IsDontTouch
        {
            get
            {
                return _IsDontTouch;
            }
            set
            {
                _IsDontTouch = value;
                if (_IsDontTouch)
                {
                    IsTouchCaptured = false;
                }
            }
        }
        public bool IsTouchCaptured { get; private set; }

        public Rectanglef Rectf { get; private set; }
        public Rectanglef ItemsRectf { get; private set; }

        #region [Get and Draw]

        /// <summary>
        /// Converts Rectf back to unscaled units; with Scale 2, (0,100,800,1200) becomes
        /// (0,50,400,600).
        /// </summary>
        public Rectanglef GetRectf()
        {
            return new Rectanglef(Rectf.X / PlatformSpec.Scale, Rectf.Y / PlatformSpec.Scale, Rectf.Width / PlatformSpec.Scale, Rectf.Height / PlatformSpec.Scale);
        }

        /// <summary>
        /// Ignored once disposing. With isDispose, the disposing state starts right away, so later
        /// calls cannot override the closing animation. ComponentAnimation reads the new scale and
        /// translation animations.
        /// </summary>
        public void SetMatrixAnimation(AnimationFunction sAnimFunc, AnimationFunction tAnimFunc, float sFrom, float sTo, Vector2 tFrom, Vector2 tTo, float duralation, float delay, bool isHide = false, bool isDispose = false)
        {
            if (IsDisposing)
            {
                return;
            }

            if (isDispose)
            {
                IsDisposing = true;
            }
            Enabled = true;
            Visible = true;

            TransformAnimation = new Vector2Animation();
            ScaleAnimation = new FloatAnimation();
            IsHide = isHide;
            IsDispose = isDispose;

            IsComponentAnimation = true;

            ScaleAnimation.Init(sFrom, sTo, sAnimFunc, duralation, false, false, delay);
            TransformAnimation.Init(tFrom, tTo, tAnimFunc, duralation, false, false, delay);
        }
        bool IsHide = false;
        bool IsDispose = false;
        XNAAnimation.Vector2Animation TransformAnimation;
        XNAAnimation.FloatAnimation ScaleAnimation;

        /// <summary>
        /// While the translation runs, the scale is applied around the top-centre of Rectf, then
        /// the offset is added. u stays 0 when the scale animation has stopped or returns 0, and
        /// then only the translation is used. When the translation ends, the hide and dispose flags
        /// take effect.
        /// </summary>
        void ComponentAnimation(GameTime gameTime)
        {
            if (TransformAnimation.IsAnimation)
            {
                float u = 0f;

                if (ScaleAnimation.IsAnimation)
                {
                    u = ScaleAnimation.Update(gameTime);
                }
                if (u != 0)
                {
                    Vector2 t = TransformAnimation.Update(gameTime);

                    MatrixComponentAnimation = Matrix.CreateTranslation(new Vector3(-(Rectf.X + Rectf.Width / 2f), -(Rectf.Y), 0))
                                               * Matrix.CreateScale(new Vector3(u, u, 1))
                                               * Matrix.CreateTranslation(new Vector3((Rectf.X + Rectf.Width / 2f), (Rectf.Y), 0))
                                               * Matrix.CreateTranslation(new Vector3(t.X, t.Y, 0));
                }
                else
                {
                    Vector2 t = TransformAnimation.Update(gameTime);
                    MatrixComponentAnimation = Matrix.CreateTranslation(new Vector3(t, 1));
                }
            }
            else
            {
                IsComponentAnimation = false;

                if (IsHide)
                {
                    Enabled = false;
                    Visible = false;
                }
                if (IsDispose)
                {
                    Unload();
                }
            }
        }

        #endregion




        #region [ Updating ]

        /// <summary>
        /// Animations advance before the IsDisposing check, so close and fade keep running while
        /// all input handling below is skipped.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            if (IsComponentAnimation)
            {
                ComponentAnimation(gameTime);
            }

            if (FAnimationForFade.IsAnimation)
            {
                Fade = FAnimationForFade.Update(gameTime);
            }

            if (IsDisposing)
            {
                return;
            }


            if (V4AnimationForResize.IsAnimation)
            {
                Vector4 vector = V4AnimationForResize.Update(gameTime);
                ReSize(new Rectanglef(vector.X, vector.Y, vector.Z, vector.W));
            }

            if (IsShowBrushCursor && PaintView.IsBrushSizeChanged)
            {
                CreateBrushCursor();
            }

            // The list view is polled each frame, and a change triggers a tattoo swap.
            if (ListViewTattoos.SelectedIndex != ListViewSelectedIndex)
            {
                ListViewSelectedIndex = ListViewTattoos.SelectedIndex;
                ListViewTextures_SelectedIndexChanged();
            }

            // Slider values are copied only while a slider is held or animating and the value
            // actually changed, so idle frames do no work.
            if ((SliderOpacity.IsTouchCaptured || SliderOpacity.TAnimation.IsAnimation) && (OpacityValue != SliderOpacity.Value))
            {
                SliderOpacityChanged();
            }

            if (SliderBrushSize.IsTouchCaptured || SliderBrushSize.TAnimation.IsAnimation)
            {
                if (BrushSizeValue != SliderBrushSize.Value)
                {
                    SliderBrushSizeChanged();
                }
            }
            if (SliderBrushAlpha.IsTouchCaptured || SliderBrushAlpha.TAnimation.IsAnimation)
            {
                if (BrushAlphaValue != SliderBrushAlpha.Value)
                {
                    SliderBrushAlphaChanged();
                }
            }
            if (SliderHardness.IsTouchCaptured || SliderHardness.TAnimation.IsAnimation)
            {
                if (HardnessValue != SliderHardness.Value)
                {
                    SliderHardnessChanged();
                }
            }

            if (TCollectionIndex != LoaddedEffects.TCollectionIndex)
            {
                TCollectionIndex = LoaddedEffects.TCollectionIndex;
            }
            else
            {
                return;
            }

            TCollection = LoaddedEffects.TCollection;

            // While settings are open, a tap above the mask buttons returns to the tool in
            // LastSelectedIndex, unless a slider or the flip button holds the touch.
            if (!IsShowBrushSize && !IsDontTouch)
            {
                if (TCollection.Count > 0 && SwitchButtonIndex == 4)
                {
                    if (TCollection[0].Position.Y < SwitchMaskButtons.Rectf.Y - PlatformSpec.ItemsMargin)
                    {
                        SwitchFuncButtons.SetSelectedIndex(LastSelectedIndex);
                    }
                }
            }

            if (TCollection.Count == 0)
            {
                IsTouchCaptured = false;
                IsMultiTouchStarted = false;
                DragMode = DragModes.Null;
            }
            else if (TCollection.Count > 1)
            {
                IsMultiTouchStarted = true;
            }

            // Touches are taken if they start inside the image area or continue a captured
            // gesture, so a drag may leave the area. Touches are ignored while the before/after
            // button is held.
            if (TCollection.Count > 0 && !IsDontTouch && !BtnBeforeAfter.IsTouchCaptured && (IsTouchCaptured || ImageBgRectf.Contains(TCollection[0].Position)))
            {
                TouchLoc = TCollection[0];
                PrevLoc = new TouchLocation();

                // A touch with no previous location has just begun. Release and move count only
                // for a captured touch, and a move also needs the previous state to be pressed or
                // moved.
                bool IsTouchLocBegan = !TouchLoc.TryGetPreviousLocation(out PrevLoc);
                bool IsTouchLocReleased = (TouchLoc.State == TouchLocationState.Released && IsTouchCaptured);
                bool IsTouchLocMoved = (!IsTouchLocBegan && !IsTouchLocReleased && IsTouchCaptured) && (PrevLoc.State == TouchLocationState.Pressed || PrevLoc.State == TouchLocationState.Moved);

                if (IsTouchLocBegan)
                {
                    IsTouchCaptured = true;
                }
                if (IsTouchLocReleased)
                {
                    DragMode = DragModes.Null;
                    IsTouchCaptured = false;
                }

                bool paintIsUpdated = false;

                // Brush strokes start and end in tattoo pixel coordinates: the probe is moved to
                // the touch in photo-relative space, and GetTouchPos maps it onto the tattoo's
                // rotated and scaled texture.
                if (SelectedText2d != null)
                {
                    if (!IsMultiTouchStarted && IsPaintModePaint)
                    {

                        // Release is handled before begin, so a stroke is closed before a new one
                        // can start in the same frame.
                        if (IsTouchLocReleased)
                        {
                            text2d_Mouse.Position = new Vector2(TouchLoc.Position.X - Rectf.X - SpritePos.X, TouchLoc.Position.Y - Rectf.Y - SpritePos.Y);
                            Vector2 p = PerPixelCollision.GetTouchPos(text2d_Mouse, SelectedText2d);
                            PaintView.DragCompleted(p, PaintViewRectScale);
                        }

                        if (IsTouchLocBegan && IsPaintModePaint)
                        {
                            text2d_Mouse.Position = new Vector2(TouchLoc.Position.X - Rectf.X - SpritePos.X, TouchLoc.Position.Y - Rectf.Y - SpritePos.Y);
                            paintIsUpdated = true;
                            DragMode = DragModes.Texture;
                            Vector2 p = PerPixelCollision.GetTouchPos(text2d_Mouse, SelectedText2d);
                            PaintView.DragStarted(p, PaintViewRectScale);
                        }
                    }

                    if (!IsMultiTouchStarted && PaintMode == PaintModes.MoveLayer)
                    {
                        if (IsTouchLocBegan)
                        {
                            DragStarted();
                        }
                        else
                        if (TCollection.Count < 2 && PaintMode == PaintModes.MoveLayer && IsTouchLocMoved)
                        {
                            text2d_Mouse.Position = new Vector2(TouchLoc.Position.X - Rectf.X - SpritePos.X, TouchLoc.Position.Y - Rectf.Y - SpritePos.Y);
                        }

                    }

                }

                // Movement drives HandleInput; begin and release were fully handled above.
                if (IsTouchLocMoved || (IsMultiTouchStarted && (PaintMode == PaintModes.Move || PaintMode == PaintModes.MoveLayer || PaintMode == PaintModes.Paint) && paintIsUpdated))
                {
                    HandleInput();
                }
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// Records the gesture start. StartPos is the tattoo centre in screen pixels. StartAngle is
        /// the PointToPoint angle in degrees minus the current rotation, so later angle changes add
        /// to the existing rotation without a jump.
        /// </summary>
        void DragStarted()
        {
            StartScale = SelectedText2d.Scale;
            StartPos = SelectedText2d.Position + new Vector2(Rectf.X + SpritePos.X, Rectf.Y + SpritePos.Y);

            PointToPoint center2Touch = new PointToPoint(StartPos, TouchLoc.Position);
            PointToPoint center2TouchReverse = new PointToPoint(center2Touch.GetPointReverse(center2Touch.Distance), TouchLoc.Position);

            StartAngle = center2TouchReverse.Degree - XnaHelper.ConvertToDegree(SelectedText2d.Rotation);

            //StartDiagonal - 아이템 사각형의 대각선 여부에 따른 계수값.
            StartDiagonal = SelectedText2d.Texture2D.Width / (float)Math.Sqrt(SelectedText2d.Texture2D.Width * SelectedText2d.Texture2D.Width + SelectedText2d.Texture2D.Height * SelectedText2d.Texture2D.Height);
            StartDistance = center2TouchReverse.Distance;

            wAspectRatio = SelectedText2d.Rect.Height * SelectedText2d.Scale.Y / (SelectedText2d.Rect.Width * SelectedText2d.Scale.X);
            hAspectRatio = SelectedText2d.Rect.Width * SelectedText2d.Scale.X / (SelectedText2d.Rect.Height * SelectedText2d.Scale.Y);

            text2d_Mouse.Position = new Vector2(TouchLoc.Position.X - Rectf.X - SpritePos.X, TouchLoc.Position.Y - Rectf.Y - SpritePos.Y);
            CheckDragMode();
        }

        /// <summary>
        /// Hit-test priority: tattoo body, then the LB, LT, RB and RT handles; if nothing is hit,
        /// DragMode is Null, which makes HandleInput translate the tattoo.
        /// </summary>
        void CheckDragMode()
        {
            if (PerPixelCollision.IntersectWithMouse(text2d_Mouse, SelectedText2d, false))
            {
                DragMode = DragModes.Texture;
                return;
            }

            if (PerPixelCollision.IntersectWithMouse(text2d_Mouse, Text2DLBArrow, false))
            {
                DragMode = DragModes.LB;
                return;
            }

            if (PerPixelCollision.IntersectWithMouse(text2d_Mouse, Text2DLTArrow, false))
            {
                DragMode = DragModes.LT;
                return;
            }

            if (PerPixelCollision.IntersectWithMouse(text2d_Mouse, Text2DRBArrow, false))
            {
                DragMode = DragModes.RB;
                return;
            }

            if (PerPixelCollision.IntersectWithMouse(text2d_Mouse, Text2DRTArrow, false))
            {
                DragMode = DragModes.RT;
                return;
            }

            DragMode = DragModes.Null;
        }


        /// <summary>
        /// Counts the touches that moved this frame: two become a pinch and one becomes a
        /// single-finger drag (labelled HorizontalDrag but moving in any direction). Each delta is
        /// the current minus the previous touch position.
        /// </summary>
        void HandleInput()
        {
            TouchCollection touchCollection = LoaddedEffects.TCollection;
            TouchLocation touchLocation1, touchLocation2;

            Vector2 pos1 = Vector2.Zero, pos2 = Vector2.Zero, posd1 = Vector2.Zero, posd2 = Vector2.Zero;
            bool HasInput = false;

            GestureType gestureType = GestureType.None;

            int motionCount = 0;
            for (int i = 0; i < touchCollection.Count; i++)
            {
                if (touchCollection[i].State == TouchLocationState.Moved)
                {
                    motionCount++;
                }
            }


            if (motionCount == 2)

            {
                bool bTouchLocation1 = touchCollection[0].TryGetPreviousLocation(out touchLocation1);
                bool bTouchLocation2 = touchCollection[1].TryGetPreviousLocation(out touchLocation2);

                if (bTouchLocation1 && bTouchLocation2)
                {
                    pos1 = touchCollection[0].Position;
                    pos2 = touchCollection[1].Position;
                    posd1 = pos1 - touchLocation1.Position;
                    posd2 = pos2 - touchLocation2.Position;

                    HasInput = true;
                    gestureType = GestureType.Pinch;
                }

            }
            else if (motionCount == 1)
            {
                bool bTouchLocation = touchCollection[0].TryGetPreviousLocation(out touchLocation1);
                if (bTouchLocation)
                {
                    pos1 = touchCollection[0].Position;

                    posd1 = pos1 - touchLocation1.Position;
                    HasInput = true;
                    gestureType = GestureType.HorizontalDrag;
                }
            }

            if (HasInput)
            {
                switch (gestureType)
                {
                    case GestureType.HorizontalDrag:
                        // Move pans the photo. MoveLayer moves the tattoo or scales and rotates
                        // it, then returns early so no area clamping is applied. Paint modes
                        // forward the stroke to PaintView.
                        if (PaintMode == PaintModes.Move && !IsMultiTouchStarted)
                        {
                            SpritePos += posd1;
                        }
                        else if (PaintMode == PaintModes.MoveLayer && !IsMultiTouchStarted)
                        {
                            if (SelectedText2d != null && !IsMultiTouchStarted)
                            {
                                switch (DragMode)
                                {
                                    case DragModes.Null:
                                        SelectedText2d.Position += posd1;
                                        break;
                                    case DragModes.Texture:
                                    case DragModes.LT:
                                    case DragModes.RT:
                                    case DragModes.LB:
                                    case DragModes.RB:
                                        FrameScaleRotate();

                                        break;
                                }

                                IsUpdateTattooImageInDraw = true;

                                IsUpdateLayoutInDraw = true;
                                return;
                            }
                        }
                        else if (IsPaintModePaint && !IsMultiTouchStarted)
                        {
                            text2d_Mouse.Position = new Vector2(TouchLoc.Position.X - Rectf.X - SpritePos.X, TouchLoc.Position.Y - Rectf.Y - SpritePos.Y);
                            Vector2 p = PerPixelCollision.GetTouchPos(text2d_Mouse, SelectedText2d);

                            // Strokes are accepted up to half a brush beyond the tattoo edges.
                            // With a 40-pixel brush, a tattoo 300 wide accepts x from -20 to 320,
                            // so edge strokes still reach the rim.
                            if (p.X > -BrushCursorSizeOrigin.Width && p.Y > -BrushCursorSizeOrigin.Height && p.X < SelectedText2d.Texture2D.Width + BrushCursorSizeOrigin.Width && p.Y < SelectedText2d.Texture2D.Height + BrushCursorSizeOrigin.Height)
                            {
                                PaintView.Drag(p, PaintViewRectScale);
                            }
                            return;
                        }

                        break;

                    case GestureType.Pinch:

                        float prevScale = SpriteScale;
                        // offset turns screen touches into control-local coordinates for
                        // PinchZoom.
                        Vector2 offset = new Vector2() - new Vector2(Rectf.X, Rectf.Y);
                        ScaleFactor = PinchZoom.GetScaleFactor(pos1 + offset, pos2 + offset, posd1, posd2);

                        // Ensure that our image does not decrease less than initial scale and 
                        // does not increase more that 3x current window size
                        if ((SpriteScale * ScaleFactor) < MinScale)
                        {
                            SpriteScale = MinScale;
                            ScaleFactor = 1;

                        }
                        else
                            if ((MinScale * MaxScale) < (SpriteScale * ScaleFactor))
                        {
                            SpriteScale = MinScale * MaxScale;
                            ScaleFactor = 1;

                        }
                        // The translation is computed with the factor that will be applied, so the
                        // zoom stays anchored between the two fingers.
                        Vector2 imageScalePos = PinchZoom.GetTranslationDelta(pos1 + offset, pos2 + offset, posd1, posd2, SpritePos, ScaleFactor);

                        SpriteScale *= ScaleFactor;
                        if (SpriteScale != prevScale)
                        {
                            ApplyZoom(prevScale, SpriteScale);
                        }

                        SpritePos += imageScalePos;

                        break;
                }

                CheckDrawableArea();
            }
        }

        /// <summary>
        /// Per axis: when the photo is no larger than the area, it is kept fully inside; when it is
        /// larger, its edges must cover the area. For example, a 1000-wide photo at 1.2 in an 800
        /// area with SpritePos.X -450 has its right edge at 750, so it shifts by 50 to -400.
        /// </summary>
        void CheckDrawableArea()
        {
            float right = SpritePos.X + Text2DSource.Width * SpriteScale;
            if (SpritePos.X < 0 && SpriteScale <= FullScreenScaleWidth)
            {
                SpritePos.X = 0;
            }
            else if (right > ImageBgRectf.Width && SpriteScale <= FullScreenScaleWidth)
            {
                SpritePos.X += ImageBgRectf.Width - right;
            }
            else if (SpritePos.X > 0 && SpriteScale > FullScreenScaleWidth)
            {
                SpritePos.X = 0;
            }
            else if (right < ImageBgRectf.Width && SpriteScale > FullScreenScaleWidth)
            {
                SpritePos.X += (float)ImageBgRectf.Width - right;
            }

            float bottom = SpritePos.Y + Text2DSource.Height * SpriteScale;
            if (SpritePos.Y < 0 && SpriteScale <= FullScreenScaleHeight)
            {
                SpritePos.Y = 0;
            }
            else if (bottom > ImageBgRectf.Height && SpriteScale <= FullScreenScaleHeight)
            {
                SpritePos.Y += (float)ImageBgRectf.Height - bottom;
            }
            else if (SpritePos.Y > 0 && SpriteScale > FullScreenScaleHeight)
            {
                SpritePos.Y = 0;
            }
            else if (bottom < ImageBgRectf.Height && SpriteScale > FullScreenScaleHeight)
            {
                SpritePos.Y += (float)ImageBgRectf.Height - bottom;
            }

            IsUpdateLayoutInDraw = true;
        }



        /// <summary>
        /// Brush footprint is texture size times BrushSize; a 100-pixel brush at 0.4 gives 40 with
        /// an origin of 20. Clearing the flag makes this run once per change.
        /// </summary>
        void CreateBrushCursor()
        {
            BrushCursorSize = new Sizef((PaintView.Text2DBrush.Width * PaintView.BrushSize), (PaintView.Text2DBrush.Height * PaintView.BrushSize));
            BrushCursorSizeOrigin = new Sizef(BrushCursorSize.Width / 2, BrushCursorSize.Height / 2);
            PaintView.IsBrushSizeChanged = false;
        }

        void RenderItems(Sizef renderSize)
        {
            RenderTarget2D target = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)renderSize.Width, (int)renderSize.Height, RenderTargetUsage.DiscardContents);

            float scale = SpriteScale;
            float ratio = 1f;
            Vector2 drawScale = new Vector2(1f, 1f) / scale * (ratio);

            GraphicsDevice.SetRenderTarget(target);
            GraphicsDevice.Clear(Color.Transparent);


            SBatch.Begin(
            SpriteSortMode.Immediate,
            PlatformSpec.BlendState,
            null,
            null,
            null,
            null, null);

            SBatch.Draw(
                SelectedText2d.Texture2D,
                SelectedText2d.Position * drawScale,
                null,
                Color.White,
                SelectedText2d.Rotation,
                SelectedText2d.Origin,
                SelectedText2d.Scale * drawScale,
                SelectedText2d.IsFlip ? SpriteEffects.FlipHorizontally : SpriteEffects.None,
                1f);

            SBatch.End();

            GraphicsDevice.SetRenderTarget(null);
            target.Dispose();
            target = null;
        }


        /// <summary>
        /// Finger distance change times StartDiagonal is added to the starting width, and the
        /// height follows the aspect ratio. For example, a Rect width of 200 at StartScale 0.5 plus
        /// 50 times 0.6 gives 130, and a ratio of 0.5 gives 65. A scale outside the limits is taken
        /// only when it moves back toward them; the rotation is always applied.
        /// </summary>
        void FrameScaleRotate()
        {
            PointToPoint center2Touch = new PointToPoint(StartPos, TouchLoc.Position);
            PointToPoint center2TouchReverse = new PointToPoint(center2Touch.GetPointReverse(center2Touch.Distance), TouchLoc.Position);

            float deg = center2TouchReverse.Degree - StartAngle;

            float calc = (center2TouchReverse.Distance - StartDistance) * StartDiagonal;

            float newHeight = 0f;

            // The size limits are stored at the fitted scale, so they grow by SpriteScale/MinScale
            // when the photo is zoomed.
            float physicalImageEditingScale = SpriteScale / MinScale;

            float calcWidth = (SelectedText2d.Rect.Width) * StartScale.X + calc;
            newHeight = calcWidth * wAspectRatio;

            float limitMin = SelectedText2d.MinSize * physicalImageEditingScale;
            float limitMax = SelectedText2d.MaxSize * physicalImageEditingScale;

            float newWidth = calcWidth;
            float newScaleX = newWidth / SelectedText2d.Rect.Width;
            float newScaleY = newHeight / SelectedText2d.Rect.Height;

            float calcedWidth = Math.Max(newWidth, newHeight);

            if (calcedWidth >= limitMin || newScaleX > SelectedText2d.Scale.X || newScaleY > SelectedText2d.Scale.Y)
            {
                if (calcedWidth <= limitMax || newScaleX < SelectedText2d.Scale.X || newScaleY < SelectedText2d.Scale.Y)
                {
                    SelectedText2d.Scale = new Vector2(newScaleX, newScaleY);
                }
            }

            SelectedText2d.Rotation = ConvertToRadian(deg);
            IsUpdateLayoutInDraw = true;
        }

        /// <summary>
        /// Scale Image Texture to each side
        /// </summary>
        /// <param name="scaleOld">Previous sprite scale</param>
        /// <param name="scaleNew">New sprite scale</param>
        public void ApplyZoom(float scaleOld, float scaleNew)
        {
            Vector2 newScale = new Vector2(1f, 1f) / (float)scaleOld * scaleNew;

            SelectedText2d.Scale = SelectedText2d.Scale * newScale;
            SelectedText2d.Position = SelectedText2d.Position * newScale;


            Text2DLTArrow.Position = Text2DLTArrow.Position * newScale;
            Text2DRTArrow.Position = Text2DRTArrow.Position * newScale;
            Text2DLBArrow.Position = Text2DLBArrow.Position * newScale;
            Text2DRBArrow.Position = Text2DRBArrow.Position * newScale;

        }

        /// <summary>
        /// Fits the image with the smaller axis ratio. For example, 2000x1000 in 800x600 gives 0.4
        /// and 0.6, so MinScale is 0.4, the photo is drawn 800x400, and SpritePos becomes (0,100)
        /// to centre it.
        /// </summary>
        private void UpdateImageScale(Sizef imageSize, Rectanglef rectf, bool update = true)
        {
            float w = imageSize.Width;
            float h = imageSize.Height;

            float rw = rectf.Width;
            float rh = rectf.Height;

            MinScale = 0f;
            MinScale = Math.Min((float)rw / w, (float)rh / h);

            FullScreenScaleWidth = (float)rw / w;
            FullScreenScaleHeight = (float)rh / h;

            FullScreenScaledWidth = MinScale * w;
            FullScreenScaledHeight = MinScale * h;

            if (update)
            {
                SpriteScale = MinScale;
            }


            SpritePos = new Vector2((rw - FullScreenScaledWidth) / 2f, (rh - FullScreenScaledHeight) / 2f);

        }

        public float FullScreenScaleWidth { get; private set; }
        public float FullScreenScaleHeight { get; private set; }
        public float FullScreenScaledWidth { get; private set; }
        public float FullScreenScaledHeight { get; private set; }
        public float ScaleFactor { get; private set; }
        public float SpriteScale { get; private set; }
        public bool IsUpdateTattooImageInDraw { get; private set; }
        public bool IsUpdateLayoutInDraw { get; private set; }

        #endregion


        #region [ Drawing ]
        /// <summary>
        /// Deferred GPU work is done here. The clip is refreshed before the layout because
        /// UpdateLayout samples RT2dSourceClip. A paint change takes precedence and leaves
        /// IsUpdateLayoutInDraw set, so that layout request is handled on the next frame.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            if (!Enabled)
            {
                return;
            }

            if (IsUpdateTattooImageInDraw)
            {
                IsUpdateTattooImageInDraw = false;
                this.UpdateTattooImage();
            }


            if (PaintView.IsTex2dPaintChangedForManuallyUpdate)
            {
                PaintView.IsTex2dPaintChangedForManuallyUpdate = false;
                this.UpdateLayout();
            }
            else if (IsUpdateLayoutInDraw)
            {
                IsUpdateLayoutInDraw = false;
                UpdateLayout();
            }

            if (IsComponentAnimation)
            {
                SBatch.Begin(
                    SpriteSortMode.Immediate,
                    PlatformSpec.BlendState,
                    null,
                    null,
                    null,
                    null, MatrixComponentAnimation);
            }
            else
            {
                SBatch.Begin(
                    SpriteSortMode.Immediate,
                    PlatformSpec.BlendState,
                    null,
                    null,
                    null,
                    null);
            }

            // Immediate mode makes the fade pass apply to the RT2dControl blit below.
            if (FAnimationForFade.IsAnimation)
            {
                EffFade.Parameters["Progress"].SetValue(Fade);
                EffFade.Parameters["TextureTransform"].SetValue(Text2DFade);

                EffFade.CurrentTechnique.Passes[0].Apply();
            }



            SBatch.Draw(
                         RT2dControl,
                         Rectf_Location,
                         null,
                         Color.White);
            SBatch.End();








            // The brush ring follows the finger only during a single-finger paint gesture.
            if (IsShowBrushCursor && !IsMultiTouchStarted && IsTouchCaptured && IsPaintModePaint)
            {
                SBatch.Begin(
                                    SpriteSortMode.Immediate,
                                    PlatformSpec.BlendState,
                                    null,
                                    null,
                                    null,
                                    null,
                                    null);

                // Thickness is divided by the drawn diameter so the ring keeps roughly the same
                // on-screen width at any brush size or zoom.
                EffCircleOutline.Parameters["Thickness"].SetValue(5f / (BrushCursorSize.Width * SelectedText2d.Scale.X));

                EffCircleOutline.CurrentTechnique.Passes[0].Apply();
                // The 1x1 pixel is stretched to the brush's on-screen size; the 0.5 origin centres
                // it on the touch.
                SBatch.Draw(Text2DPoint, TouchLoc.Position, null, Color.White, 0f, new Vector2(0.5f, 0.5f), new Vector2(BrushCursorSize.Width * SelectedText2d.Scale.X, BrushCursorSize.Height * SelectedText2d.Scale.Y), SpriteEffects.None, 0f);
                SBatch.End();
            }

            if (IsShowBrushSize)
            {
                float w = PaintView.Text2DBrush.Width * SelectedText2d.Scale.X;
                float h = PaintView.Text2DBrush.Height * SelectedText2d.Scale.Y;

                Vector2 bgBrushSize = new Vector2(w + (10f * PlatformSpec.Scale), h + (10f * PlatformSpec.Scale));

                DrawRoundedRectOnCenter(bgBrushSize, 0.30f);
                if (IsShowBrushSizeValue)
                {
                    DrawRect(new Vector2(ItemsRectf.X, ItemsRectf.Y), new Vector2(PlatformSpec.RealResolution.Width, TextSize.Y));

                    DrawText(DrawValues, new Vector2(ScreenCenter.X, ItemsRectf.Y + 5f * PlatformSpec.Scale), PlatformSpec.OnScreenTextHeight * 2f, TextScale, TextSizeOrigin);
                }

                Vector2 brushPointOffset = new Vector2(PaintView.Text2DBrush.Width / 2f, PaintView.Text2DBrush.Height / 2f);

                SBatch.Begin(
                    SpriteSortMode.Immediate,
                    PlatformSpec.BlendState,
                    null,
                    null,
                    null,
                    null);
                // Preview alpha is 155 plus the brush alpha, so slider values 1 to 100 map to 156
                // to 255 and the preview never disappears.
                SBatch.Draw(PaintView.Text2DBrush, ScreenCenter, null, Color.FromNonPremultiplied(255, 255, 255, 155 + BrushAlphaValue), 0f, brushPointOffset, SelectedText2d.Scale, SpriteEffects.None, 0f);

                SBatch.End();

            }





            base.Draw(gameTime);
        }


        /// <summary>
        /// Adds another 10*Scale to the given size and centres the background on ScreenCenter.
        /// </summary>
        void DrawRoundedRectOnCenter(Vector2 size, float cornerRadius)
        {
            float wh = size.X;
            float hh = size.Y;

            Vector2 sizeTemp = new Vector2((wh) + (10f * PlatformSpec.Scale), hh + ((10f) * PlatformSpec.Scale));

            SBatch.Begin(
                SpriteSortMode.Immediate,
                PlatformSpec.BlendState,
                null,
                null,
                null,
                null);
            SBatch.Draw(LoaddedEffects.Text2dRoundedRect, new Rectangle((int)(ScreenCenter.X - (sizeTemp.X) / 2), (int)(ScreenCenter.Y - (sizeTemp.Y) / 2), (int)(sizeTemp.X), (int)(sizeTemp.Y)), PlatformSpec.OnScreenTextBgColor);

            SBatch.End();
        }
        /// <summary>
        /// A full-width strip behind the value text; the 10*Scale extra height leaves room below
        /// the last line.
        /// </summary>
        void DrawRect(Vector2 pos, Vector2 size)
        {
            float wh = size.X;
            float hh = size.Y;

            Vector2 sizeTemp = new Vector2((wh), hh + ((10f) * PlatformSpec.Scale));

            SBatch.Begin(
                SpriteSortMode.Immediate,
                PlatformSpec.BlendState,
                null,
                null,
                null,
                null);
            SBatch.Draw(Text2DPoint, pos, null, PlatformSpec.OnScreenTextBgColor, 0f, Vector2.Zero, sizeTemp, SpriteEffects.None, 0f);


            SBatch.End();
        }

        /// <summary>
        /// Only the x origin is used, set to half the text width, so the text is centred
        /// horizontally and hangs down from pos.
        /// </summary>
        void DrawText(string value, Vector2 pos, float onScreenTextHeight, float textScale, Vector2 textOrigin)
        {
            SBatch.Begin(
                SpriteSortMode.Immediate,
                PlatformSpec.BlendState,
                null,
                null,
                null,
                null);


            SBatch.DrawString(Font, value, pos, PlatformSpec.OnScreenTextColor, 0f, new Vector2(textOrigin.X, 0f), textScale, SpriteEffects.None, 1f);

            SBatch.End();
        }

        /// <summary>
        /// With border, it draws the outline quad through the shader chosen by FrameType, sized to
        /// the scaled texture plus FrameDistance and rotated with the item. Otherwise it draws the
        /// sprite itself, tinted. Both paths add SpritePos to turn photo-relative positions into
        /// control positions.
        /// </summary>
        void DrawText2d(Text2d text2d, Color color, bool border = true)
        {
            if (border)
            {
                float wh = text2d.Texture2D.Width * text2d.Scale.X + FrameDistance;
                float hh = text2d.Texture2D.Height * text2d.Scale.Y + FrameDistance;

                Vector2 size = new Vector2(wh, hh);

                SBatch.Begin(
                    SpriteSortMode.Immediate,
                    PlatformSpec.BlendState,
                    null,
                    null,
                    null,
                    null);

                switch (FrameType)
                {
                    case FrameTypes.Rectangle:
                        EffRectangleOutLine.Parameters["aspectRatio"].SetValue(wh / hh);
                        EffRectangleOutLine.Parameters["feather"].SetValue(1f / Math.Max(wh, hh));
                        EffRectangleOutLine.CurrentTechnique.Passes[0].Apply();
                        break;
                    case FrameTypes.Circle:

                        EffCircleOutline.Parameters["Thickness"].SetValue(7f / Math.Max(wh, hh));
                        EffCircleOutline.CurrentTechnique.Passes[0].Apply();
                        break;
                }

                SBatch.Draw(Text2DPoint, text2d.Position + new Vector2(SpritePos.X, SpritePos.Y), null, Color.White, text2d.Rotation, new Vector2(0.5f, 0.5f), size, text2d.IsFlip ? SpriteEffects.FlipHorizontally : SpriteEffects.None, 1f);
                SBatch.End();
            }
            else
            {
                SBatch.Begin(
                    SpriteSortMode.Immediate,
                    PlatformSpec.BlendState,
                    null,
                    null,
                    null,
                    null);

                SBatch.Draw(text2d.Texture2D, text2d.Position + new Vector2(SpritePos.X, SpritePos.Y), null, color, text2d.Rotation, text2d.Origin, text2d.Scale, text2d.IsFlip ? SpriteEffects.FlipHorizontally : SpriteEffects.None, 1f);

                SBatch.End();
            }
        }

        /// <summary>
        /// All four handles share the tattoo's position and rotation; each corner comes from its
        /// origin. The origin is half the frame size divided by the handle scale plus half the
        /// handle texture, so after scaling the handle sits at its frame corner. The other three
        /// origins mirror it on the opposite axes.
        /// </summary>
        void UpdateArrowPosition()
        {
            Text2d s = SelectedText2d;

            float wh = s.Texture2D.Width * s.Scale.X + FrameDistance;
            float hh = s.Texture2D.Height * s.Scale.Y + FrameDistance;

            Vector2 size = new Vector2(wh, hh);

            var size2 = new Vector2(wh / 2, hh / 2);
            Vector2 TLOrigin = new Vector2(Text2DLTArrow.Texture2D.Width / 2, Text2DLTArrow.Texture2D.Height / 2);

            Vector2 TLNew = size2 / Text2DLTArrow.Scale + TLOrigin;
            Vector2 TRNew = new Vector2(-(TLNew.X - Text2DRTArrow.Texture2D.Width), TLNew.Y);
            Vector2 BLNew = new Vector2(TLNew.X, -TRNew.Y + Text2DLBArrow.Texture2D.Height);
            Vector2 BRNew = new Vector2(TRNew.X, BLNew.Y);

            Vector2 TRHalfsize = new Vector2(Text2DLTArrow.Texture2D.Width / 2, Text2DLTArrow.Texture2D.Height / 2);
            Vector2 BLHalfSize = new Vector2(TLNew.X, TRHalfsize.Y);
            Vector2 BRHalfSize = new Vector2(TRHalfsize.X, BLNew.Y);


            Text2DLTArrow.Position = s.Position;
            Text2DLTArrow.Origin = TLNew;
            Text2DLTArrow.Rotation = s.Rotation;

            Text2DRTArrow.Position = s.Position;
            Text2DRTArrow.Origin = TRNew;
            Text2DRTArrow.Rotation = s.Rotation;

            Text2DLBArrow.Position = s.Position;
            Text2DLBArrow.Origin = BLNew;
            Text2DLBArrow.Rotation = s.Rotation;

            Text2DRBArrow.Position = s.Position;
            Text2DRBArrow.Origin = BRNew;
            Text2DRBArrow.Rotation = s.Rotation;



        }

        /// <summary>
        /// Renders the photo into the tattoo-sized clip, counter-rotated and scaled by SpriteScale
        /// divided by the tattoo scale. For example, 0.4/0.5 = 0.8. When UpdateLayout draws the
        /// clip at scale 0.5 and the tattoo's rotation, the net 0.4 puts each clip pixel back on
        /// the photo pixel beneath it.
        /// </summary>
        void UpdateTattooImage()
        {
            GraphicsDevice.SetRenderTarget(RT2dSourceClip);
            GraphicsDevice.Clear(Color.Transparent);

            float spriteScale = SpriteScale / SelectedText2d.Scale.X;
            // itemPos is the tattoo centre and spritePos the photo centre, both in screen pixels.
            Vector2 itemPos = SelectedText2d.Position + new Vector2(Rectf.X + SpritePos.X, Rectf.Y + SpritePos.Y);
            Vector2 spritePos = new Vector2(Rectf.X + SpritePos.X + (Text2DSource.Width * SpriteScale) / 2, Rectf.Y + SpritePos.Y + (Text2DSource.Height * SpriteScale) / 2);

            PointToPoint p1top2 = new PointToPoint(spritePos, itemPos);
            // The PointToPoint steps remove the tattoo rotation from the offset between the two
            // centres. cornerPoint2 adds half the scaled tattoo size so the result is measured
            // from the clip's top-left, and the later division by the tattoo scale converts it
            // into clip pixels.
            Vector2 cornerPoint1 = p1top2.GetPointAngle(p1top2.Distance, p1top2.Rad - SelectedText2d.Rotation);
            Vector2 cornerPoint2 = spritePos - cornerPoint1 + new Vector2(((float)SelectedText2d.Rect.Width * SelectedText2d.Scale.X) / 2, ((float)SelectedText2d.Rect.Height * SelectedText2d.Scale.Y) / 2);

            SBatch.Begin(
                SpriteSortMode.BackToFront,
                PlatformSpec.BlendState,
                null,
                null,
                null,
                null);

            SBatch.Draw(
                            Text2DSource,
                            (cornerPoint2) / SelectedText2d.Scale,
                            null,
                            Color.White,
                            -SelectedText2d.Rotation,
                            OriginSource,
                            spriteScale,
                            SpriteEffects.None,
                            0f);

            SBatch.End();

            GraphicsDevice.SetRenderTarget(null);
        }

        /// <summary>
        /// Composes the preview: background, then the photo at SpritePos and SpriteScale, then the
        /// clip through EffTattoo with the paint mask and the tattoo texture at the tattoo's
        /// transform. In MoveLayer mode the frame and handles are added. With isInRenderTarget
        /// false it draws into whatever target is current.
        /// </summary>
        void UpdateLayout(bool isInRenderTarget = true)
        {
            if (isInRenderTarget)
            {
                GraphicsDevice.SetRenderTarget(RT2dControl);
                GraphicsDevice.Clear(ControlBgColor);
            }

            SBatch.Begin(
                SpriteSortMode.Immediate,
                PlatformSpec.BlendState,
                null,
                null,
                null,
                null);


            SBatch.Draw(
                Text2DSource,
                SpritePos,
                null,
                Color.White, 0, Vector2.Zero,
                SpriteScale,
                SpriteEffects.None, 0);

            SBatch.End();


            // While the before/after button is held, only the bare photo is drawn.
            if (SelectedText2d != null && !BtnBeforeAfter.IsTouchCaptured)
            {
                SBatch.Begin(
                    SpriteSortMode.Immediate,
                    PlatformSpec.BlendState,
                    null,
                    null,
                    null,
                    null);


                EffTattoo.Parameters["maskTexture"].SetValue(PaintView.RT2dPaintBackup);
                EffTattoo.Parameters["blendTexture"].SetValue(SelectedText2d.Texture2D);
                EffTattoo.Parameters["intensity"].SetValue(OpacityValue);

                EffTattoo.CurrentTechnique.Passes[0].Apply();

                SBatch.Draw(
                    RT2dSourceClip,
                    SelectedText2d.Position + new Vector2(SpritePos.X, SpritePos.Y),
                    null,
                    Color.White,
                    SelectedText2d.Rotation,
                    SelectedText2d.Origin,
                    SelectedText2d.Scale, SpriteEffects.None, 0);


                SBatch.End();

                if (PaintMode == PaintModes.MoveLayer)
                {
                    UpdateArrowPosition();


                    DrawText2d(SelectedText2d, Color.White, true);
                    DrawText2d(Text2DLTArrow, ScaleArrowColor, false);
                    DrawText2d(Text2DRTArrow, ScaleArrowColor, false);
                    DrawText2d(Text2DLBArrow, ScaleArrowColor, false);
                    DrawText2d(Text2DRBArrow, ScaleArrowColor, false);
                }
            }





            if (isInRenderTarget)
            {
                GraphicsDevice.SetRenderTarget(null);
            }

        }

        /// <summary>
        /// Renders at full photo resolution. drawScale is 1/SpriteScale (ratio is 1), so a scale of
        /// 0.4 gives 2.5 and converts preview positions and scales back into photo pixels. The
        /// composite goes to a temporary target first because Text2DSource is drawn as input and
        /// cannot also be the bound target.
        /// </summary>
        public void SaveResult()
        {
            Sizef srcUVs = new Sizef(Text2DSource.Width, Text2DSource.Height);
            Sizef renderSize = new Sizef(Text2DSource.Width, Text2DSource.Height);
            RenderTarget2D target = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)renderSize.Width, (int)renderSize.Height, RenderTargetUsage.DiscardContents);

            float scale = SpriteScale;
            float ratio = renderSize.Width / srcUVs.Width;
            Vector2 drawScale = new Vector2(1f, 1f) / scale * (ratio);

            GraphicsDevice.SetRenderTarget(target);
            GraphicsDevice.Clear(Color.Transparent);


            SBatch.Begin(
                SpriteSortMode.Immediate,
                PlatformSpec.BlendState,
                SamplerState.PointClamp,
                null,
                null,
                null,
                null);


            SBatch.Draw(Text2DSource, new Vector2(renderSize.Width / 2f, renderSize.Height / 2f), null, Color.White, 0f, OriginSource, ratio, SpriteEffects.None, 0);

            EffTattoo.Parameters["maskTexture"].SetValue(PaintView.RT2dPaintBackup);
            EffTattoo.Parameters["blendTexture"].SetValue(SelectedText2d.Texture2D);
            EffTattoo.Parameters["intensity"].SetValue(OpacityValue);

            EffTattoo.CurrentTechnique.Passes[0].Apply();

            SBatch.Draw(
                RT2dSourceClip,
                SelectedText2d.Position * drawScale,
                null,
                Color.White,
                SelectedText2d.Rotation,
                SelectedText2d.Origin,
                SelectedText2d.Scale * drawScale,
                SelectedText2d.IsFlip ? SpriteEffects.FlipHorizontally : SpriteEffects.None,
                0);
            SBatch.End();

            GraphicsDevice.SetRenderTarget(null);

            // The cast requires Text2DSource to be a RenderTarget2D; any other texture throws
            // InvalidCastException here.
            GraphicsDevice.SetRenderTarget((RenderTarget2D)Text2DSource);
            GraphicsDevice.Clear(Color.Transparent);


            SBatch.Begin(
                SpriteSortMode.Immediate,
                PlatformSpec.BlendState,
                SamplerState.PointClamp,
                null,
                null,
                null,
                null);


            SBatch.Draw(target, Vector2.Zero, Color.White);


            SBatch.End();

            GraphicsDevice.SetRenderTarget(null);
            target.Dispose();
            target = null;


        }
        #endregion

        #region [ Dispose ]

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        protected override void UnloadContent()
        {
            base.UnloadContent();
        }

        /// <summary>
        /// Releases what this component owns and removes it from Game.Components. The child
        /// controls are unloaded by their own close animations. The paint view and clip are
        /// released only when a tattoo exists, and the photo only when IsDisposeSourceAfterUnload
        /// is set.
        /// </summary>
        public void Unload()
        {
            Enabled = false;
            Visible = false;
            Game.Components.Remove(this);

            FAnimationForFade.Unload();
            V4AnimationForResize.Unload();
            if (TransformAnimation != null)
            {
                TransformAnimation.Unload();
            }
            if (ScaleAnimation != null)
            {
                ScaleAnimation.Unload();
            }

            if (SelectedText2d != null)
            {
                PaintView.Unload();

                RT2dSourceClip.Dispose();
                RT2dSourceClip = null;

                SelectedText2d.Unload();
            }


            RT2dControl.Dispose();
            RT2dControl = null;
            Text2DPoint.Dispose();
            Text2DPoint = null;

            if (IsDisposeSourceAfterUnload)
            {
                Text2DSource.Dispose();
                Text2DSource = null;
            }

            Text2DFade.Dispose();
            Text2DFade = null;

            Text2DLTArrow.Unload();
            Text2DLTArrow = null;
            Text2DRTArrow.Unload();
            Text2DRTArrow = null;
            Text2DLBArrow.Unload();
            Text2DLBArrow = null;
            Text2DRBArrow.Unload();
            Text2DRBArrow = null;

            text2d_Mouse.Unload();
            text2d_Mouse = null;

            base.Dispose();
        }

        #endregion


        protected override void OnVisibleChanged(object sender, EventArgs args)
        {
            base.OnVisibleChanged(sender, args);
        }

        protected override void OnEnabledChanged(object sender, EventArgs args)
        {
            base.OnEnabledChanged(sender, args);
        }
    }
}
