/*
 * Shows an image in a screen rectangle and lets touch input do one of three things: paint particle
 * effects onto it, wipe a mask over those particles through a UIPaintView, or pan and pinch-zoom
 * the view. The caller's texture is the committed result, and two clones sit beside it:
 * Text2DResultBackup keeps the image before any particles, and Text2DEff holds the result with the
 * current particles drawn in. Update reads the shared touch collection and mostly records work as
 * flags through UpdateLayoutInDraw and RenderParticleInDraw. Draw then does the render-target
 * work, compositing backup, particles and mask into RT2dControl before drawing that to the screen.
 * LoadContent must run before Update, Draw or most public methods, because it creates the render
 * targets, the paint view, the before/after button and the particle effect.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

using ProjectMercury;
using ProjectMercury.Emitters;
using ProjectMercury.Renderers;

using SharedClasses;
using XNAAnimation;

namespace XnaUI
{
    public class UIImageParticleMaskView : DrawableGameComponent
    {
        #region Fields
        
        /// <summary>
        /// Fetched from the game services in LoadContent and shared by every draw and render-target
        /// pass in this component.
        /// </summary>
        private SpriteBatch SBatch;
        /// <summary>
        /// Control-sized target holding the composed view, with the image at SpritePos scaled by
        /// SpriteScale; Draw copies it to the screen at Rectf_Location every frame.
        /// </summary>
        private RenderTarget2D RT2dControl;
        /// <summary>
        /// Control-sized target holding only the backup image at the current pan and zoom; Draw
        /// lays it over the view while the before/after button is held.
        /// </summary>
        private RenderTarget2D RT2dControlResultBackup;
        /// <summary>
        /// One render target per clip cut from the particle sheet by LoadParticleEffect; emitters
        /// pick entries by index, and UnloadParticleEffect disposes them.
        /// </summary>
        private RenderTarget2D[] ParticleTextures;
        /// <summary>
        /// Committed result. The code casts it to RenderTarget2D whenever it draws into it, so the
        /// caller must pass a render target.
        /// </summary>
        private Texture2D Text2DResult;
        /// <summary>
        /// Clone of the caller's texture made at construction; masking reveals it, and ClearResult
        /// and SaveResult draw it back into the result.
        /// </summary>
        public Texture2D Text2DResultBackup;
        /// <summary>
        /// Clone that RenderParticle refills with Text2DResult plus the live particles; the masked
        /// layout, the previews and SaveResult all read from it.
        /// </summary>
        public Texture2D Text2DEff;
        private ParticleEffect ParticleEff;
        private Particles ParticleLibrary = new Particles();
        /// <summary>
        /// 1x1 transparent texture passed to the fade effect as its TextureTransform parameter.
        /// </summary>
        private Texture2D Text2DFade;
        /// <summary>
        /// 1x1 white texture stretched into filled rectangles and used as the quad that the
        /// circle-outline effect shades.
        /// </summary>
        private Texture2D Text2DPoint;
        private UIButtonView BtnBeforeAfter;
        private UIPaintView PaintView;

        private Effect EffFade;
        private Effect EffMask;
        private Effect EffCircleOutline;

        private SpriteFont FontS;
        private SpriteFont FontB;

        private Vector2 Rectf_Location;
        private Vector2 ItemsRectf_Location;
        
        private String StringLczBrushSize;
        private String StringLczHardness;
        private String StringLczAlpha;
        private string DrawValues;

        private Vector2 FullTextSize;
        private float TextScale;
        private Vector2 TextSize;
        private Vector2 TextSizeOrigin;

        private float SourceRectX;
        private float SourceRectY;
        private float SourceRectWidth;
        private float SourceRectHeight;
        private Rectanglef SourceRect;

        private TouchCollection TCollection;
        private TouchLocation TouchLoc;
        private TouchLocation PrevLoc;
        /// <summary>
        /// Last seen LoaddedEffects.TCollectionIndex; Update compares it with the shared index to
        /// tell a new touch collection from one it already handled.
        /// </summary>
        private int TCollectionIndex = -1;

        private Vector2 LastMin;
        private Vector2 ScreenCenter;
        private Vector2 PaintViewRectScale;
        private Vector2 SpritePos;
        private Sizef WindowSize;
        private Sizef PaintSize;

        private String ParticleName;
        private float ParticleScale;
        private float PaintViewScale;

        private bool IsSaveParticleTouchUp;

        private Color PaintViewBgColor;
        private float PaintViewHardness;
        private float PaintViewBrushSize;

        private Vector4Animation V4AnimationForResize;
        private FloatAnimation FAnimationForFade;
        
        private bool _IsDontTouch = false;

        /// <summary>
        /// Width of the border drawn around the preview boxes, in scaled pixels.
        /// </summary>
        private float PreviewStroke = 2f * PlatformSpec.Scale;

        private ProjectMercury.Renderers.SpriteBatchRenderer ParticleRenderer;
        #endregion

        #region Properties

        public Vector2 Center { get; private set; }

        public Margin Padding;
        
        private bool IsPaintModeWipe { get { return PaintMode == PaintModes.Eraser; } }
        private bool IsPaintModePaint { get { return PaintMode == PaintModes.Paint; } }

        public bool IsDisposing { get; private set; }

        public bool IsShowBrushCursor;
        public bool IsShowBrushSize;
        public bool IsShowBrushSizeValue;
        public bool IsShowPreview;
        public bool IsShowPreviewOnTouch;
        public bool IsPaintViewVisible;
        public bool IsDisposeSourceAfterUnload;

        public float PaintViewMaxSize;
        public int BrushAlpha;

        public Color ControlBgColor;
        public Color BgColor;

        public Matrix MatrixComponentAnimation;

        public bool IsBeforeAfterVisible;
        public bool IsComponentAnimation;
        public bool IsInitWithFadeAnimation;

        public bool IsDontTouch
        {
            get
            {
                return _IsDontTouch;
            }
            set
            {
                _IsDontTouch = value;

                // TouchCaptureStarted 시 UpdateLayoutInDraw 호출되지 않도록 강제로 TouchCaptured 해제 및 초기화.. 5-24-2024
                if (_IsDontTouch) IsTouchCaptured = false;
            }
        }

        private Vector2Animation TransformAnimationComp;
        private FloatAnimation ScaleAnimationComp;
        private bool IsHide;
        private bool IsDispose;
        
        public bool IsTouchCaptured { get; private set; }
        public bool IsMultiTouchStarted { get; private set; }
        
        /// <summary>
        /// Set once a paint stroke has repainted RT2dControl with the plain result, and cleared by
        /// RenderParticle. While it is set, a queued layout update first re-renders particles into
        /// Text2DEff.
        /// </summary>
        bool IsClearRt2DControl;
        int updateCount, drawCount;
        /// <summary>
        /// Set by each Draw and cleared when Update triggers particles, so particles are triggered
        /// and advanced at most once per drawn frame.
        /// </summary>
        bool IsDrawFinished;
        /// <summary>
        /// One-frame request for Draw to render the live particles straight to the screen over
        /// RT2dControl instead of into a texture.
        /// </summary>
        bool IsFastRenderParticleInDraw;
        bool IsUpdateLayout;
        bool IsUpdateLayoutApplyMask;
        /// <summary>
        /// Set by UpdateLayout. The next paint-stroke step sees it and repaints RT2dControl with
        /// the plain result before particles are drawn over it.
        /// </summary>
        bool IsLayoutUpdated;

        public Rectanglef Rectf { get; private set; }
        public Rectanglef ItemsRectf { get; private set; }

        public float FullScreenScaleWidth { get; private set; }
        public float FullScreenScaleHeight { get; private set; }
        /// <summary>
        /// Fit scale computed by UpdateImageScale; pinch zoom keeps SpriteScale between MinScale
        /// and MinScale * MaxScale, so MaxScale acts as a multiplier on the fit scale.
        /// </summary>
        public float MinScale;
        public float MaxScale;
        public float FullScreenScaledWidth { get; private set; }
        public float FullScreenScaledHeight { get; private set; }
        public float ScaleFactor { get; private set; }
        public float SpriteScale { get; private set; }

        Sizef BrushCursorSize;
        
        public int MaxParticleInScreen { get; private set; }

        bool IsRenderParticleUpdate;
        bool IsRenderParticle;

        /// <summary>
        /// Progress of the fade animation: opening runs it from 1 to 0 and closing from 0 to 1, and
        /// the Finished handler reads it to tell the two apart.
        /// </summary>
        float Fade = 1;

        private PaintModes _PaintMode = PaintModes.Paint;
        public PaintModes PaintMode
        {
            get
            {
                return _PaintMode;
            }
            set
            {
                if (value != _PaintMode)
                {
                    // The setter acts only on a real change. Settings and Paint modes hide and
                    // disable the before/after button, and every other mode shows it.
                    // BtnBeforeAfter must already exist, so a mode change needs LoadContent to
                    // have run.
                    if (value == PaintModes.Settings || value == PaintModes.Paint)
                    {
                        BtnBeforeAfter.Visible = false;
                        BtnBeforeAfter.Enabled = false;
                    }
                    else
                    {
                        BtnBeforeAfter.Visible = true;
                        BtnBeforeAfter.Enabled = true;
                    }
                    _PaintMode = value;
                }
            }
        }

        public float FadeAnimDuralation;

        public SpriteEffects SpriteEffect;

        /// <summary>
        /// Copied into the paint view when LoadContent creates it; changing it later has no effect
        /// on that view.
        /// </summary>
        public float MaxBrushSizeRatio = 6;

        /// <summary>
        /// Setting IsBeforeAfterVisible as well makes the button reappear after each touch release,
        /// not only now.
        /// </summary>
        public void ShowBeforeAfterButton()
        {
            IsBeforeAfterVisible = true;
            BtnBeforeAfter.Visible = true;
            BtnBeforeAfter.Enabled = true;
        }
        #endregion

        #region Lifecycle

        /// <summary>
        /// Rectangles given to this class are in unscaled units and are stored multiplied by
        /// PlatformSpec.Scale; GetRectf converts them back. The texture is held by reference as the
        /// result, and the backup and effect textures are separate clones made by
        /// XnaHelper.FastClone.
        /// </summary>
        public UIImageParticleMaskView(Microsoft.Xna.Framework.Game game, Rectanglef rect, ref Texture2D text2DResult, String particleName, float particleScale, bool isSaveParticleTouchUp, float paintViewHardness, float paintViewBrushSize)
            : base(game)
        {
            this.Rectf = rect.Scale(PlatformSpec.Scale);
            this.Text2DResult = text2DResult; 
            XnaHelper.FastClone(text2DResult, ref this.Text2DResultBackup, true);
            XnaHelper.FastClone(text2DResult, ref this.Text2DEff, true);
            
            this.ParticleName = particleName;
            this.ParticleScale = particleScale;
            this.IsSaveParticleTouchUp = isSaveParticleTouchUp;

            this.PaintViewBgColor = Color.White;
            this.PaintViewHardness = paintViewHardness;
            this.PaintViewBrushSize = paintViewBrushSize;
        }

        /// <summary>
        /// Forwards to the paint view, so it can only be called after LoadContent has created that
        /// view.
        /// </summary>
        public void UpdateBrush(float hardness, float brushSize)
        {
            PaintView.UpdateBrush(hardness, brushSize);
        }

        /// <summary>
        /// The value is truncated to an int; the brush color is black with that alpha, which the
        /// paint view uses as its brush opacity.
        /// </summary>
        public void SetBrushAlpha(float value)
        {
            this.BrushAlpha = (int)value;
            PaintView.SetBrushColor(0, 0, 0, this.BrushAlpha, BrushModes.Null);
        }

        public override void Initialize()
        {
            base.Initialize();
        }
        
        /// <summary>
        /// The order of the steps matters: the geometry must exist before the render targets, the
        /// image scale must exist before the paint view and button, and the first layout must be
        /// queued last, after the particle effect and renderer exist.
        /// </summary>
        protected override void LoadContent()
        {
            // A SpriteBatch must already be registered as a game service; this component does not
            // create one.
            SBatch = (SpriteBatch)Game.Services.GetService(typeof(SpriteBatch));

            // Load Strings
            StringLczBrushSize = Strings.GetString("Brush Size");
            StringLczHardness = Strings.GetString("Hardness");
            StringLczAlpha = Strings.GetString("Opacity");

            FontS = LoaddedEffects.GetFont(PlatformSpec.OnScreenTextHeight);
            FontB = LoaddedEffects.GetFont(PlatformSpec.OnScreenTextHeight * 2);

            // Padding is applied to the already scaled Rectf, so its values are in scaled pixels.
            // ItemsRectf is the area used for touch hit tests and for clamping the pan.
            ItemsRectf = new Rectanglef(
                Padding.Left + Rectf.X,
                Padding.Top + Rectf.Y,
                Rectf.Width - (Padding.Left + Padding.Right),
                Rectf.Height - (Padding.Top + Padding.Bottom));

            Center = new Vector2(Rectf.X + Rectf.Width / 2, Rectf.Y + Rectf.Height / 2);
            
            // Make RenderTargets
            RT2dControl = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)Rectf.Width, (int)Rectf.Height, RenderTargetUsage.DiscardContents);
            RT2dControlResultBackup = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)Rectf.Width, (int)Rectf.Height, RenderTargetUsage.DiscardContents);
           
            // Make Texture2Ds
            Text2DPoint = XnaHelper.CreateTexture2d(GraphicsDevice, 1, 1);
            // Fills the 1x1 texture with opaque white so that tinting and stretching it gives any
            // solid rectangle.
            Text2DPoint.SetData<int>(new int[] { (int)Color.White.PackedValue });

            Text2DFade = XnaHelper.CreateTexture2d(GraphicsDevice, 1, 1);
            Text2DFade.SetData<int>(new int[] { (int)Color.Transparent.PackedValue });

            // Load Effects
            EffFade = LoaddedEffects.TransitionFadeCircle;
            EffFade.Parameters["FuzzyAmount"].SetValue(1f);

            EffMask = LoaddedEffects.Mask;
            EffCircleOutline = LoaddedEffects.CircleOutline;
            EffCircleOutline.Parameters["Zoom"].SetValue(1.0f);
            EffCircleOutline.Parameters["Alpha"].SetValue(1.0f);
            EffCircleOutline.Parameters["Color"].SetValue(new Vector3(1f, 1f, 1f));

            Rectf_Location = Rectf.Location;
            ItemsRectf_Location = ItemsRectf.Location;
            WindowSize = new Sizef(PlatformSpec.RealResolution.Width, PlatformSpec.RealResolution.Height);
            ScreenCenter = new Vector2(Rectf.Width / 2 + Rectf.X, Rectf.Height / 2 + Rectf.Y);
            LastMin = new Vector2((WindowSize.Width - Text2DResult.Width * SpriteScale) / 2, (WindowSize.Height - Text2DResult.Height * SpriteScale) / 2);
            
            // Fits the image into Rectf, sets SpriteScale to the fit scale and centers it; the
            // render targets above stay the size of Rectf.
            UpdateImageScale(new Sizef(Text2DResult.Width, Text2DResult.Height), Rectf, true);
            
            float size = Math.Min(FullScreenScaledWidth, FullScreenScaledHeight);
            float circleSize = size / 10;

            Vector2 circleOrigin = new Vector2(
                FullScreenScaledWidth / 2,
                FullScreenScaledHeight / 1.2f);

            // Animation
            FAnimationForFade = new FloatAnimation();
            // The same handler serves both fade directions; it unloads the component only when a
            // close fade finishes.
            FAnimationForFade.Finished += new EventHandler(FAnimationForFade_Finished);

            V4AnimationForResize = new Vector4Animation();

            // Paint View
            Texture2D sourceTex = Text2DResult;
            // The paint mask is sized so that its longer side equals PaintViewMaxSize while
            // keeping the image's aspect ratio.
            float w = sourceTex.Width;
            float h = sourceTex.Height;

            float ratio = 0;
            // A smaller image lowers the public PaintViewMaxSize to its own longer side, so the
            // mask is never larger than the image. For example, 800x600 under a limit of 1024
            // gives a mask of 800x600.
            if (w < PaintViewMaxSize && h < PaintViewMaxSize)
            {
                PaintViewMaxSize = (float)Math.Max(w, h);
            }

            // Example: a 2000x1000 image with a limit of 1024 takes the else branch with a ratio
            // of 2, giving a 1024x512 mask and a PaintViewScale of 2000/1024, about 1.95.
            if (h > w)
            {
                ratio = h / w;
                PaintSize = new Sizef(PaintViewMaxSize / ratio, PaintViewMaxSize);
            }
            else
            {
                ratio = w / h;
                PaintSize = new Sizef(PaintViewMaxSize, PaintViewMaxSize / ratio);
            }

            PaintViewScale = (float)w / PaintSize.Width;

            // The height is 70 * h / w, so the paint view's rectangle keeps the image's aspect
            // ratio.
            Rectanglef paintViewRect = new Rectanglef(250, 3, 70, 70 * ((float)h / w));

            // Per-axis ratio of the scaled paint-view rectangle to the image's pixels; it is
            // passed with every drag call to the paint view.
            PaintViewRectScale = new Vector2((float)paintViewRect.Width * PlatformSpec.Scale / w, (float)paintViewRect.Height * PlatformSpec.Scale / h);

            // BrushScale maps image-pixel brush sizes onto the smaller mask resolution.
            // IsManuallyUpdate makes the view report changes through
            // IsTex2dPaintChangedForManuallyUpdate, which Update polls.
            PaintView = new UIPaintView(Game, paintViewRect, PaintSize)
            {
                BrushScale = PaintSize.Width / w,
                BrushFlow = PlatformSpec.BrushFlow,
                IsManuallyUpdate = true,
                IsInitWithFadeAnimation = false,
                Text2DPaint = null,
                BgColor = PaintViewBgColor,
                ControlBgColor = Color.White,
                MinScale = 1,
                MaxScale = PlatformSpec.MaxScale,
                Hardness = PaintViewHardness,
                BrushSize = PaintViewBrushSize,
                FadeAnimDuralation = 1,
                MaxBrushSizeRatio = MaxBrushSizeRatio
            };

            // IsPaintViewVisible and BrushAlpha are read here, so they must be set before the
            // component loads.
            PaintView.IsVisible = IsPaintViewVisible;
            Game.Components.Add(PaintView);
            PaintView.Initialize();
            // The brush starts in Remove mode; SetBrushAlpha later passes BrushModes.Null instead.
            PaintView.SetBrushColor(0, 0, 0, BrushAlpha, BrushModes.Remove);

            // Before After Button
            Rectanglef beforeAfterRect = GetRectf();
            
            // The button's rectangle is built from the unscaled GetRectf values and sits in the
            // control's top-right corner, inset by ItemsMargin.
            Rectanglef btnBeforeAfterRect = new Rectanglef(
                beforeAfterRect.X + beforeAfterRect.Width - (PlatformSpec.BeforeAfterButtonSize + PlatformSpec.ItemsMargin),
                beforeAfterRect.Y + PlatformSpec.ItemsMargin,
                PlatformSpec.BeforeAfterButtonSize,
                PlatformSpec.BeforeAfterButtonSize);

            BtnBeforeAfter = new UIButtonView(
                Game, 
                btnBeforeAfterRect,
                SwitchModes.Momentary,
                "Content/ComponentIcons/BeforeAfter.png",
                null,
                ButtonContentModes.IconText, "")
            {
                CornerRadius = 1, // for exact alignment.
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
            // The button stays hidden until PaintMode changes to a mode other than Paint or
            // Settings, or until ShowBeforeAfterButton is called.
            BtnBeforeAfter.Enabled = false;
            BtnBeforeAfter.Visible = false;
            // When the button is pressed, the backup target is rendered right away so Draw can
            // show the original image on the same frame.
            BtnBeforeAfter.TouchCaptureStarted += new EventHandler(BtnBeforeAfter_TouchCaptureStarted);
            // A higher DrawOrder than this component's default makes the button draw after the
            // view.
            BtnBeforeAfter.DrawOrder = 200;
            
            LoadParticleEffect(ParticleName);
            
            ParticleRenderer = new SpriteBatchRenderer(ParticleScale);

            // The first layout is queued without the mask, so the first Draw renders Text2DEff
            // alone into RT2dControl.
            UpdateLayoutInDraw(false);
            
            // IsInitWithFadeAnimation must be set before LoadContent runs to take effect.
            if (IsInitWithFadeAnimation)
            {
                FadeOpenAnimation();
            }

            base.LoadContent();
        }
        
        /// <summary>
        /// Loads the named effect, cuts its sprite sheet into clip textures and binds each emitter
        /// to the clips it lists. The sheet is read from
        /// Content/LiveBrushes/&lt;name&gt;/&lt;name&gt;.png.
        /// </summary>
        public void LoadParticleEffect(String particleName)
        {
            string root = "Content/LiveBrushes/";
            
            ParticleEff = ParticleLibrary.GetParticle(particleName);
            
            ParticleEff.Initialise();

            CultureInfo cultureInfo = CultureInfo.InvariantCulture;
            // TextureClipSize holds three numbers separated by 'x': columns, rows and clip count.
            // Each is parsed with the invariant culture, so a missing or non-numeric part throws.
            String[] stringClipSize = ParticleEff.TextureClipSize.Split('x');
            int xcount = int.Parse(stringClipSize[0], cultureInfo);
            int ycount = int.Parse(stringClipSize[1], cultureInfo);
            int clipcount = int.Parse(stringClipSize[2], cultureInfo);

            Texture2D originTexture = null;
            var path = root + particleName + "/" + particleName + ".png";
            XnaHelper.LoadTexture(out originTexture, path, true, false, false, false, true);
            // Example: a 512x256 sheet described as 4x2x6 gives 128x128 clips, filled row by row,
            // so indices 0 to 3 come from the top row and 4 to 5 from the second.
            int originClipWidth = (int)originTexture.Width / xcount;
            int originClipHeight = (int)originTexture.Height / ycount;

            ParticleTextures = new RenderTarget2D[clipcount];
            int index = 0;
            for (int yi = 0; yi < ycount; yi++)
            {
                for (int xi = 0; xi < xcount; xi++)
                {
                    // This break leaves only the inner loop; on later rows the check fires again
                    // at once, so no more than clipcount clips are made.
                    if (index == clipcount) break;

                    RenderTarget2D tex2dClip = XnaHelper.CreateRenderTarget(GraphicsDevice, originClipWidth, originClipHeight, RenderTargetUsage.DiscardContents);

                    GraphicsDevice.SetRenderTarget(tex2dClip);
                    GraphicsDevice.Clear(Color.Transparent);
                    SBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, null, null, null, null, null);
                    // The whole sheet is drawn shifted by minus the clip's offset, so only that
                    // clip lands inside the clip-sized target.
                    SBatch.Draw(originTexture, new Vector2(-xi * originClipWidth, -yi * originClipHeight), Color.White);
                    SBatch.End();

                    ParticleTextures[index] = tex2dClip;
                    index++;
                }
            }
            GraphicsDevice.SetRenderTarget(null);

            // Only the cut clips are kept; the full sheet is released once they exist.
            originTexture.Dispose();
            originTexture = null;

            // Each emitter's ParticleTextureAssetName is a comma-separated list of clip indices;
            // for example, "0,2" gives that emitter clips 0 and 2.
            foreach (Emitter emitter in ParticleEff)
            {
                //VERY IMPORTANT - link the particle texture to the particle effect

                String[] splitStr = emitter.ParticleTextureAssetName.Split(',');

                Texture2D[] emitterTextures = new Texture2D[splitStr.Length];

                for (int i = 0; i < splitStr.Length; i++)
                {
                    emitterTextures[i] = ParticleTextures[int.Parse(splitStr[i], cultureInfo)];
                }

                emitter.ParticleTextures = emitterTextures;         
            }
        }

        /// <summary>
        /// Disposes the current clips and effect before loading the new one; the renderer and its
        /// scale are kept.
        /// </summary>
        public void ChangeParticleEffect(String particleName)
        {
            UnloadParticleEffect();
            LoadParticleEffect(particleName);
        }

        /// <summary>
        /// The effect is terminated before the first emitter receives the new handicap values.
        /// </summary>
        public void ChangeHandicap(int[] handicap)
        {
            ParticleEff.Terminate();
            ParticleEff[0].UpdateHandicap(handicap);
        }

        /// <summary>
        /// After the effect is terminated, the next Draw rebuilds Text2DEff from the result and
        /// redraws the layout without the mask.
        /// </summary>
        public void ClearParticles()
        {
            ParticleEff.Terminate();
            RenderParticleInDraw(false);
            UpdateLayoutInDraw(false);
        }

        /// <summary>
        /// Needs an effect to be loaded: ParticleTextures and ParticleEff are dereferenced without
        /// checks and are left null afterwards.
        /// </summary>
        private void UnloadParticleEffect()
        {
            // disposing
            for (int i = 0; i < ParticleTextures.Length; i++)
            {
                ParticleTextures[i].Dispose();
                ParticleTextures[i] = null;
            }
            ParticleTextures = null;

            foreach (Emitter emitter in ParticleEff)
            {
                emitter.Particles = null;
                emitter.ParticleTextures = null;
            }
            ParticleEff = null;
        }

        public void UpdateParticleEffectHandicap(int[] handicap, int index = 0)
        {
            ParticleEff[index].UpdateHandicap(handicap);
        }

        /// <summary>
        /// Queues a re-render so Text2DEff shows the particles at the new scale on the next Draw.
        /// </summary>
        public void UpdateParticleScale(float scale)
        {
            ParticleRenderer.UpdateScale(scale);
            RenderParticleInDraw(false);
        }

        /// <summary>
        /// Fills RT2dControlResultBackup as soon as the button is pressed, before Draw lays it over
        /// the view.
        /// </summary>
        void BtnBeforeAfter_TouchCaptureStarted(object sender, EventArgs e)
        {
            UpdateResultBackupLayout();
        }

        /// <summary>
        /// Without animation, the new rectangle is applied at once, the zoom and pan are reset to
        /// the fitted view, and a masked layout is queued. With animation, a 0.2 second tween
        /// starts from the current unscaled rectangle, and Update calls back here each frame
        /// without animation.
        /// </summary>
        public void ReSize(Rectanglef rectf, bool animated = false)
        {
            if (animated == false)
            {
                this.Rectf = rectf.Scale(PlatformSpec.Scale); ;

                ItemsRectf = new Rectanglef(
                    Padding.Left + Rectf.X,
                    Padding.Top + Rectf.Y,
                    Rectf.Width - (Padding.Left + Padding.Right),
                    Rectf.Height - (Padding.Top + Padding.Bottom));

                Rectf_Location = Rectf.Location;
                ItemsRectf_Location = ItemsRectf.Location;

                // The targets are recreated only when the truncated integer size changes; pure
                // moves keep them.
                if (RT2dControl.Width != (int)Rectf.Width || RT2dControl.Height != (int)Rectf.Height)
                {
                    RT2dControl.Dispose();
                    RT2dControl = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)Rectf.Width, (int)Rectf.Height, RenderTargetUsage.DiscardContents);
                    RT2dControlResultBackup.Dispose();
                    RT2dControlResultBackup = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)Rectf.Width, (int)Rectf.Height, RenderTargetUsage.DiscardContents);
                }

                float scale = SpriteScale;
                // The true argument resets SpriteScale to the fit scale, so any pinch zoom is lost
                // on resize.
                UpdateImageScale(new Sizef(Text2DResult.Width, Text2DResult.Height), Rectf, true);

                UpdateLayoutInDraw(true);
            }
            else
            {
                // Animation
                Rectanglef rect = GetRectf();

                V4AnimationForResize.Init(
                    new Vector4(rect.X, rect.Y, rect.Width, rect.Height),
                    new Vector4(rectf.X, rectf.Y, rectf.Width, rectf.Height),
                    Linear.EaseNone, 0.2f);
            }
        }

        /// <summary>
        /// Shows and enables the component and runs Fade from 1 down to 0 over FadeAnimDuralation.
        /// </summary>
        public void FadeOpenAnimation()
        {
            Visible = true;
            Enabled = true;
            FAnimationForFade.Init(1, 0, Linear.EaseNone, FadeAnimDuralation);
        }

        /// <summary>
        /// IsDisposing makes Update stop after advancing the animations, so touch input is ignored
        /// while the component fades out.
        /// </summary>
        public void FadeCloseAnimation()
        {
            Enabled = true;
            IsDisposing = true;
            FAnimationForFade.Init(0, 1, Linear.EaseNone, FadeAnimDuralation);
        }

        void FAnimationForFade_Finished(object sender, EventArgs e)
        {
            // A close fade ends at 1 and an open fade ends at 0, so only the end of a close fade
            // unloads the component.
            if (Fade > 0.5f)
            {
                Visible = false;
                Enabled = false;
                Unload();
            }
        }

        /// <summary>
        /// Undoes the PlatformSpec.Scale factor applied to Rectf, giving the rectangle in the units
        /// callers pass to ReSize.
        /// </summary>
        public Rectanglef GetRectf()
        {
            return new Rectanglef(
                        Rectf.X / PlatformSpec.Scale,
                        Rectf.Y / PlatformSpec.Scale,
                        Rectf.Width / PlatformSpec.Scale,
                        Rectf.Height / PlatformSpec.Scale);
        }

        /// <summary>
        /// Ignored once the component is disposing. Each call creates fresh scale and translation
        /// animations that share a duration and delay; Update then drives them through
        /// ComponentAnimation until the translation ends.
        /// </summary>
        public void SetMatrixAnimation(AnimationFunction sAnimFunc, AnimationFunction tAnimFunc, float sFrom, float sTo, Vector2 tFrom, Vector2 tTo, float duralation, float delay, bool isHide = false, bool isDispose = false)
        {
            if (IsDisposing) return;

            if (isDispose) this.IsDisposing = true;

            Enabled = true; // 0.2.0
            Visible = true;
            
            TransformAnimationComp = new Vector2Animation();
            ScaleAnimationComp = new FloatAnimation();

            IsHide = isHide;
            IsDispose = isDispose;
            IsComponentAnimation = true;
            ScaleAnimationComp.Init(sFrom, sTo, sAnimFunc, duralation, false, false, delay);
            TransformAnimationComp.Init(tFrom, tTo, tAnimFunc, duralation, false, false, delay);
        }

        /// <summary>
        /// Builds MatrixComponentAnimation each frame from the two animations. When the translation
        /// animation ends, it clears the animation flag and applies the hide and dispose requests.
        /// </summary>
        void ComponentAnimation(GameTime gameTime)
        {
            if (TransformAnimationComp.IsAnimation)
            {
                float scale = 0;
                if (ScaleAnimationComp.IsAnimation) scale = ScaleAnimationComp.Update(gameTime);

                // A scale of 0 means the scale animation is no longer running, so only the
                // translation is applied.
                if (scale != 0)
                {
                    Vector2 trans = TransformAnimationComp.Update(gameTime);
                    
                    // The scale pivots on the top-center of Rectf: for a Rectf at X 100, Y 50 with
                    // a width of 200, the pivot is (200, 50), and the animated translation is
                    // added after scaling.
                    Matrix translationToCenter = Matrix.CreateTranslation(new Vector3(-(Rectf.X + Rectf.Width / 2), -Rectf.Y, 0f));
                    Matrix scaling = Matrix.CreateScale(new Vector3(scale, scale, 1f));
                    Matrix translationBack = Matrix.CreateTranslation(new Vector3(Rectf.X + Rectf.Width / 2, Rectf.Y, 0f));
                    MatrixComponentAnimation = translationToCenter * scaling * translationBack * Matrix.CreateTranslation(new Vector3(trans.X, trans.Y, 0f));
                }
                else
                {
                    MatrixComponentAnimation = Matrix.CreateTranslation(new Vector3(TransformAnimationComp.Update(gameTime), 1));
                }
            }
            else
            {
                // End of the translation animation: the hide and dispose requests passed to
                // SetMatrixAnimation take effect here, once.
                IsComponentAnimation = false;

                if (IsHide)
                {
                    Enabled = false;
                    Visible = false;
                }

                if (IsDispose) Unload();
            }
        }

        #endregion

        #region Update and Draw

        /// <summary>
        /// Advances the animations, applies queued resizes and paint-view changes, then handles the
        /// first touch point. Paint mode triggers particles along a captured touch. Other cases
        /// handle touch start and release, eraser drags, and pan or pinch through HandleInput.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            updateCount++;
            if (IsComponentAnimation) ComponentAnimation(gameTime);

            // Fade is advanced before the IsDisposing check so that a close fade still runs to its
            // end.
            if (FAnimationForFade.IsAnimation) Fade = FAnimationForFade.Update(gameTime);

            // Returning here stops all further work during a close fade or a disposing matrix
            // animation.
            if (IsDisposing) return;

            if (V4AnimationForResize.IsAnimation)
            {
                Vector4 animator = V4AnimationForResize.Update(gameTime);
                ReSize(new Rectanglef(animator.X, animator.Y, animator.Z, animator.W));
            }

            // The paint view only flags its changes because it updates manually; this turns those
            // changes into a masked layout on the next Draw.
            if (PaintView.IsTex2dPaintChangedForManuallyUpdate) UpdateLayoutInDraw();

            if (IsShowBrushCursor && PaintView.IsBrushSizeChanged)
            {
                CreateBrushCursor();
            }

            // Touch Handling
            bool IsShowBrushSizeChanged = false;
            // IsShowBrushSizeChanged ends up true when the shared index has not moved since the
            // last Update; that keeps the start, release and gesture branch from handling the same
            // touch collection twice.
            if (TCollectionIndex != LoaddedEffects.TCollectionIndex)
            {
                TCollectionIndex = LoaddedEffects.TCollectionIndex;
            }
            else
            {
                IsShowBrushSizeChanged = true;
            }
            
            TCollection = LoaddedEffects.TCollection;

            // Multi-touch stays set from the moment two points are seen until every finger has
            // lifted, even when one finger remains.
            if (TCollection.Count == 0) IsMultiTouchStarted = false;
            else if (TCollection.Count > 1) IsMultiTouchStarted = true;
            
            // The method leaves early when there is no touch, when touch is disabled, when the
            // button owns the touch, or when an uncaptured touch begins outside ItemsRectf. After
            // capture, points outside ItemsRectf are still processed.
            if (TCollection.Count == 0 || IsDontTouch || BtnBeforeAfter.IsTouchCaptured || (!IsTouchCaptured && ItemsRectf.Contains(TCollection[0].Position) == false))
            {
                return;
            }

            TouchLoc = TCollection[0];
            // Resets PrevLoc so that a stale previous location never leaks into the start and
            // release tests; isUntouch is true only for a release of a captured touch.
            PrevLoc = new TouchLocation();

            // Untouch
            bool isUntouch = TouchLoc.State == TouchLocationState.Released && IsTouchCaptured == true;

            // Single Touch and Draw
            if (IsPaintModePaint && IsMultiTouchStarted == false && IsTouchCaptured)
            {
                // Touch position converted into image pixels, which is where particles are
                // triggered.
                Vector2 posInImage = GetSpriteTouchPos();
                // On release with IsSaveParticleTouchUp set, capture ends, a particle render is
                // queued, and ClearParticles then terminates the effect and queues its own
                // re-render and an unmasked layout.
                if (IsSaveParticleTouchUp & isUntouch)
                {
                    IsTouchCaptured = false;
                    IsFastRenderParticleInDraw = false;
                    RenderParticleInDraw(true);
                    ClearParticles();
                }
                else if (isUntouch)
                {
                    // On release without saving, Text2DEff is rebuilt from the result plus the
                    // particles still alive, and the layout is redrawn on the next Draw.
                    IsTouchCaptured = false;
                    IsFastRenderParticleInDraw = false;
                    RenderParticleInDraw(false);
                }
                else
                {
                    // The first step of a stroke, and the first step after any layout update,
                    // repaints RT2dControl with the plain result and refreshes SourceRect for the
                    // fast particle pass.
                    if (!IsClearRt2DControl || IsLayoutUpdated)
                    {
                        IsClearRt2DControl = true;
                        IsLayoutUpdated = false;
                        ClearRt2DControl_Result();
                    }
                    
                    if (IsDrawFinished)
                    {
                        IsDrawFinished = false;
                        // The trigger uses image-pixel coordinates, and the effect is advanced by
                        // the frame's elapsed seconds.
                        ParticleEff.Trigger(new Vector2(posInImage.X, posInImage.Y));
                        float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;
                        ParticleEff.Update(dt);

                        // Draw then shows the live particles directly over RT2dControl instead of
                        // rendering them into Text2DEff each frame.
                        IsFastRenderParticleInDraw = true;
                    }
                }
            }
            else if (IsShowBrushSizeChanged == false)
            {
                // Single Touch Start
                bool isSingleTouchStart = !TouchLoc.TryGetPreviousLocation(out PrevLoc) && (!BtnBeforeAfter.Enabled || !BtnBeforeAfter.Rectf.Contains(TouchLoc.Position));

                // Single Touch End
                bool isSingleTouchEnd = !isSingleTouchStart && !isUntouch && IsTouchCaptured && (PrevLoc.State == TouchLocationState.Moved || PrevLoc.State == TouchLocationState.Pressed);

                // Start
                if (isSingleTouchStart)
                {
                    // A new touch hides the button, captures the touch and queues a masked layout.
                    // Paint mode reaches this on its first frame and uses the stroke branch above
                    // from then on.
                    BtnBeforeAfter.Visible = false;
                    BtnBeforeAfter.Enabled = false;
                    IsTouchCaptured = true;
                    UpdateLayoutInDraw();
                }

                // End
                if (isUntouch)
                {
                    // The button comes back on release only if it was made visible by
                    // ShowBeforeAfterButton or an earlier eraser stroke.
                    if (IsBeforeAfterVisible) {
                        BtnBeforeAfter.Visible = true;
                        BtnBeforeAfter.Enabled = true;
                    }
                    IsTouchCaptured = false;
                    UpdateLayoutInDraw();
                }

                // MultiTouch
                bool isMultiTouchChanged = false;

                // Eraser strokes map onto the paint view's drag calls: a release completes the
                // drag and reveals the before/after button, and a new touch inside ItemsRectf
                // starts a drag.
                if(!IsMultiTouchStarted && IsPaintModeWipe)
                {
                    if (isUntouch)
                    {
                        // Completing a drag also sets IsBeforeAfterVisible, so the button then
                        // keeps reappearing after every later touch release.
                        PaintView.DragCompleted(GetSpriteTouchPos(), PaintViewRectScale);
                        IsBeforeAfterVisible = true;
                        BtnBeforeAfter.Enabled = true;
                        BtnBeforeAfter.Visible = true;
                    }
                    // A new touch in Eraser mode opens a drag on the paint view, and the moves
                    // that follow reach PaintView.Drag through HandleInput.
                    if (isSingleTouchStart && ItemsRectf.Contains(TouchLoc.Position))
                    {
                        isMultiTouchChanged = true;
                        PaintView.DragStarted(GetSpriteTouchPos(), PaintViewRectScale);
                    }
                }

                // Event Process
                if (isSingleTouchEnd || (IsMultiTouchStarted && isMultiTouchChanged)) HandleInput();

                // Game component update for the base class; Update reaches it only through this
                // branch.
                base.Update(gameTime);
            }
        }

        /// <summary>
        /// Turns the moved touch points into a one-finger drag or a two-finger pinch, applies the
        /// result to the pan and zoom or to the eraser drag, and then clamps the pan.
        /// </summary>
        private void HandleInput()
        {
            TouchCollection TCollection = LoaddedEffects.TCollection;

            TouchLocation LocA = new TouchLocation();
            TouchLocation LocB = new TouchLocation();

            Vector2 newPosA = Vector2.Zero;
            Vector2 newPosB = Vector2.Zero;
            Vector2 deltaA = Vector2.Zero;
            Vector2 deltaB = Vector2.Zero;

            bool isValid = false;
            GestureType gt = new GestureType();
            int count = 0;

            // Only points in the Moved state count, so one finger that has stopped changes a pinch
            // into a drag of TCollection[0].
            for (int i = 0; i < TCollection.Count; i++)
            {
                if (TCollection[i].State == TouchLocationState.Moved) count++;
            }

            // A pinch needs previous locations for both of the first two points; without them,
            // nothing is applied.
            if (count == 2)//Two Touch
            {
                bool LocATouchValid = TCollection[0].TryGetPreviousLocation(out LocA);
                bool LocBTouchValid = TCollection[1].TryGetPreviousLocation(out LocB);

                if (LocATouchValid && LocBTouchValid)
                {
                    newPosA = TCollection[0].Position;
                    newPosB = TCollection[1].Position;

                    deltaA = newPosA - LocA.Position;
                    deltaB = newPosB - LocB.Position;
                    isValid = true;
                    gt = GestureType.Pinch;
                }
            }
            else if (count == 1)
            {
                bool LocATouchValid = TCollection[0].TryGetPreviousLocation(out LocA);

                if (LocATouchValid)
                {
                    newPosA = TCollection[0].Position;
                    deltaA = newPosA - LocA.Position;
                    isValid = true;
                    gt = GestureType.FreeDrag;
                }
            }

            // Execute
            if (isValid)
            {
                switch (gt)
                {
                    case GestureType.FreeDrag:
                        // A one-finger drag pans the image in Settings mode. In Paint mode it
                        // changes nothing, but the pan is still clamped below.
                        if (PaintMode == PaintModes.Settings && IsMultiTouchStarted == false)
                        {
                            SpritePos += deltaA;
                        }
                        else if (IsPaintModeWipe && IsMultiTouchStarted == false)
                        {
                            // Inside ItemsRectf the eraser stroke continues; outside it, a new
                            // drag is started at the current point. The return skips the pan clamp
                            // because the view has not moved.
                            if (ItemsRectf.Contains(TouchLoc.Position))
                            {
                                PaintView.Drag(GetSpriteTouchPos(), PaintViewRectScale);
                            }
                            else
                            {
                                PaintView.DragStarted(GetSpriteTouchPos(), PaintViewRectScale);
                            }
                            return;
                        }
                        break;

                    case GestureType.Pinch:
                        // Example: with MinScale 0.5 and MaxScale 4, SpriteScale 1.9 and a factor
                        // of 1.1 gives 2.09, which is above 2, so SpriteScale becomes 2 and the
                        // factor becomes 1.
                        float origSpriteScale = SpriteScale;
                        Vector2 offset = new Vector2(-Rectf.X, -Rectf.Y);
                        ScaleFactor = PinchZoom.GetScaleFactor(newPosA + offset, newPosB + offset, deltaA, deltaB);
                        // When clamped, the factor is reset to 1 so that the translation below is
                        // computed without any further zoom.
                        if (SpriteScale * ScaleFactor < MinScale) {
                            SpriteScale = MinScale;
                            ScaleFactor = 1;
                        }else if (SpriteScale * ScaleFactor > MinScale * MaxScale) {
                            SpriteScale = MinScale * MaxScale;
                            ScaleFactor = 1;
                        }
                        // Positions are shifted into control-local space before the translation
                        // delta is computed, since SpritePos is measured from Rectf's corner.
                        Vector2 trans = PinchZoom.GetTranslationDelta(newPosA + offset, newPosB + offset, deltaA, deltaB, SpritePos, ScaleFactor);
                        SpriteScale *= ScaleFactor;
                        
                        SpritePos += trans;

                        break;
                }

                // Every valid pinch or Settings pan ends with a clamp, which also queues a masked
                // layout.
                CheckDrawableArea();
            }
        }

        /// <summary>
        /// Keeps the image in view on each axis on its own. When it is no wider than the fit width,
        /// it is held inside the area; when it is larger, no empty gap is allowed at either edge.
        /// Example: area width 800, image 1000 at scale 1, X of -300 gives a right edge of 700, so
        /// X moves to -200.
        /// </summary>
        private void CheckDrawableArea()
        {
            float maxX = SpritePos.X + Text2DResult.Width * SpriteScale;
            // FullScreenScaleWidth is the scale at which the image fills the area's width; it
            // decides which pair of rules applies.
            if (SpritePos.X < 0 && SpriteScale <= FullScreenScaleWidth)
            {
                SpritePos.X = 0;
            }
            else if (maxX > ItemsRectf.Width && SpriteScale <= FullScreenScaleWidth)
            {
                SpritePos.X += ItemsRectf.Width - maxX;
            }
            else if (SpritePos.X > 0 && SpriteScale > FullScreenScaleWidth)
            {
                SpritePos.X = 0;
            }
            else if (maxX < ItemsRectf.Width && SpriteScale > FullScreenScaleWidth)
            {
                SpritePos.X += (ItemsRectf.Width - maxX);
            }

            float maxY = SpritePos.Y + Text2DResult.Height * SpriteScale;
            // The vertical axis follows the same four cases, using FullScreenScaleHeight and the
            // area's height.
            if (SpritePos.Y < 0 && SpriteScale <= FullScreenScaleHeight)
            {
                SpritePos.Y = 0;
            }
            else if (maxY > ItemsRectf.Height && SpriteScale <= FullScreenScaleHeight)
            {
                SpritePos.Y += (ItemsRectf.Height - maxY);
            }
            else if (SpritePos.Y > 0 && SpriteScale > FullScreenScaleHeight)
            {
                SpritePos.Y = 0;
            }
            else if (maxY < ItemsRectf.Height && SpriteScale > FullScreenScaleHeight)
            {
                SpritePos.Y += (ItemsRectf.Height - maxY);
            }

            // The pan or zoom changed, so the view is recomposed with the mask on the next Draw.
            UpdateLayoutInDraw();
        }

        /// <summary>
        /// Maps the first touch point from screen pixels into image pixels. For example, touch X
        /// 300, Rectf.X 100, SpritePos.X 50 at scale 0.5 gives (300 - 100 - 50) / 0.5 = 300.
        /// </summary>
        private Vector2 GetSpriteTouchPos()
        {
            float scale = SpriteScale;
            float windowScale = 1;

            Vector2 keepRatio = new Vector2(1, 1) / scale * windowScale;

            return new Vector2(
                (TouchLoc.Position.X - Rectf.X - SpritePos.X) * keepRatio.X,
                (TouchLoc.Position.Y - Rectf.Y - SpritePos.Y) * keepRatio.Y);
        }

        /// <summary>
        /// Fits the image inside the rectangle and centers it. Example: a 2000x1000 image in an
        /// 800x600 rectangle gives a MinScale of 0.4, a fitted size of 800x400 and SpritePos (0,
        /// 100).
        /// </summary>
        private void UpdateImageScale(Sizef imageSize, Rectanglef rectf, bool update = true)
        {
            float tw = imageSize.Width;
            float th = imageSize.Height;

            float w = rectf.Width;
            float h = rectf.Height;

            MinScale = 0f;
            // The smaller ratio fits both axes; the separate width and height ratios are kept for
            // the pan clamp.
            MinScale = Math.Min(w / tw, h / th);

            FullScreenScaleWidth = w / tw;
            FullScreenScaleHeight = h / th;

            FullScreenScaledWidth = MinScale * tw;
            FullScreenScaledHeight = MinScale * th;

            // SpritePos is always reset to the centered position, and update decides only whether
            // the zoom is reset as well.
            if(update) SpriteScale = MinScale;

            SpritePos = new Vector2((w - FullScreenScaledWidth) / 2, (h - FullScreenScaledHeight) / 2);
        }

        /// <summary>
        /// Unlike the touch path, this renders at once rather than through a Draw flag, so it
        /// switches render targets at the moment it is called and redraws the layout.
        /// </summary>
        public void TriggerParticle(Vector2 pos, GameTime gameTime)
        {
            ParticleEff.Trigger(pos);
            ParticleEff.Update((float)gameTime.ElapsedGameTime.TotalSeconds);
            RenderParticle(false);
        }

        public void InvertMask()
        {
            PaintView.Invert();
            UpdateLayoutInDraw();
        }
        public void ClearMask(Color color)
        {
            PaintView.Clear(color);
            UpdateLayoutInDraw();
        }

        public void FlipMask(SpriteEffects spriteEffect)
        {
            PaintView.FlipVH(spriteEffect);
        }

        /// <summary>
        /// Every pass goes through the Immediate sort mode and the platform blend state; during a
        /// component animation the animated matrix moves the whole view.
        /// </summary>
        private void BeginSBatch()
        {
            if (IsComponentAnimation)
                SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, null, null, null, null, MatrixComponentAnimation);
            else
                SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, null, null, null, null);
        }
        
        /// <summary>
        /// Example: "a\nb" counts 2 lines and scales the text to twice OnScreenTextHeight. The
        /// whole measured size is the origin, so DrawText right-aligns the text at the center X.
        /// </summary>
        void DrawDebugValues(string text)
        {
            int lineCount = text.Count(c => c == '\n') + 1;
            Vector2 fullSize = FontB.MeasureString(text);

            float textScale = (PlatformSpec.OnScreenTextHeight * lineCount) / fullSize.Y;
            Vector2 textSize = fullSize * textScale;
            Vector2 textOrigin = fullSize;

            DrawText(FontB, text, 
                new Vector2(Center.X, ItemsRectf.Y + 5 * PlatformSpec.Scale),  
                PlatformSpec.OnScreenTextHeight * 2, textScale, textOrigin);

            // This changes the shared platform text color, which every later DrawText call then
            // uses.
            PlatformSpec.OnScreenTextColor = Color.Black;
        }

        public override void Draw(GameTime gameTime)
        {
            // This tells Update that a frame has been drawn, so the next particle trigger may run.
            IsDrawFinished = true;

            // The queued particle render runs before the queued layout, so the layout composes the
            // fresh Text2DEff.
            if (IsRenderParticle)
            {
                IsRenderParticle = false;
                RenderParticle(IsRenderParticleUpdate);
            }

            // Queued render-target work runs even when the component is disabled, so nothing
            // queued is lost while it is hidden.
            if (IsUpdateLayout)
            {
                IsFastRenderParticleInDraw = false;
                if (IsClearRt2DControl) RenderParticle(false);
                IsUpdateLayout = false;
                UpdateLayout(IsUpdateLayoutApplyMask);
            }

            drawCount++;

            // A disabled component still has its queued updates applied above, but draws nothing
            // to the screen.
            if (Enabled == false)
            {
                return;
            }

            BeginSBatch();

            // In Immediate mode the applied pass shades the sprites drawn after it in this batch,
            // so the fade covers the control image.
            if (FAnimationForFade.IsAnimation)
            {
                EffFade.Parameters["Progress"].SetValue(Fade);
                EffFade.Parameters["TextureTransform"].SetValue(Text2DFade);
                EffFade.CurrentTechnique.Passes[0].Apply();
            }

            if (IsFastRenderParticleInDraw)
            {
                IsFastRenderParticleInDraw = false;
                SBatch.Draw(RT2dControl, Rectf_Location, null, Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
                SBatch.End();
                // The batch is ended so the particle renderer can draw on its own, at the image's
                // screen position and scale, limited to the visible SourceRect; a new batch is
                // then started for the overlay below.
                ParticleRenderer.RenderEffect(ParticleEff, SBatch, SpritePos + Rectf_Location, SpriteScale, SourceRect);
                BeginSBatch();
            }
            else
            {
                SBatch.Draw(RT2dControl, Rectf_Location, null, Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
            }
            
            // While the before/after button is held, the backup target covers the view and shows
            // the image without particles.
            if (BtnBeforeAfter.IsTouchCaptured)
            {
                SBatch.Draw(RT2dControlResultBackup, Rectf_Location, null, Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
            }
            SBatch.End();

            // The touch preview shows the region of Text2DEff around the finger, twice the brush
            // size across, unscaled, with a circle outline at its center.
            if (IsShowPreviewOnTouch && IsTouchCaptured && PaintMode == PaintModes.Paint)
            {
                Vector2 strokeMargin = new Vector2(PreviewStroke, PreviewStroke);

                // A touch in the left half and near the top moves the preview to the top-right
                // corner so the finger does not cover it; otherwise it sits at the top-left.
                Vector2 prevPos = (TouchLoc.Position.X <= Rectf.X + Rectf.Width / 2) && (TouchLoc.Position.Y <= Rectf.Y + (PaintView.Text2DBrush.Height * 2.5f)) ?
                    new Vector2((Rectf.X + Rectf.Width) - (strokeMargin.X + PaintView.Text2DBrush.Width * 2), Rectf.Y + strokeMargin.Y) :
                    new Vector2(Rectf.X + strokeMargin.X, Rectf.Y + strokeMargin.Y);
                                
                BeginSBatch();
                SBatch.Draw(Text2DPoint, prevPos - strokeMargin, null, PlatformSpec.UIBorderColor, 0f, Vector2.Zero,
                    new Vector2(PaintView.Text2DBrush.Width * 2 + strokeMargin.X * 2, PaintView.Text2DBrush.Height * 2 + strokeMargin.Y * 2), 
                    SpriteEffects.None, 0f);

                // The source rectangle is centered on the touch point in image pixels, so the
                // preview shows image pixels at 1:1.
                SBatch.Draw(Text2DEff, prevPos, new Rectangle((int)(GetSpriteTouchPos().X - PaintView.Text2DBrush.Width), (int)(GetSpriteTouchPos().Y - PaintView.Text2DBrush.Height),
                    PaintView.Text2DBrush.Width * 2, PaintView.Text2DBrush.Height * 2), Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
                SBatch.End();
                
                BeginSBatch();
                // Thickness is 5 divided by the cursor width, which keeps the outline at roughly
                // the same width for any brush size.
                EffCircleOutline.Parameters["Thickness"].SetValue(5f / BrushCursorSize.Width);
                EffCircleOutline.CurrentTechnique.Passes[0].Apply();
                SBatch.Draw(Text2DPoint, prevPos + new Vector2(PaintView.Text2DBrush.Width, PaintView.Text2DBrush.Height), null, Color.White, 0f, new Vector2(.5f, .5f),
                    new Vector2(BrushCursorSize.Width, BrushCursorSize.Height), SpriteEffects.None, 0f);
                SBatch.End();
            }
            else if (IsShowPreview)
            {
                // The static preview draws the whole effect image at half the fit scale in the
                // top-left corner, with a border and a "Preview" label.
                Vector2 strokeMargin = new Vector2(PreviewStroke, PreviewStroke);

                Vector2 prevPos = new Vector2((Rectf.X) + strokeMargin.X, Rectf.Y + strokeMargin.Y);
                
                BeginSBatch();
                SBatch.Draw(Text2DPoint, new Vector2(Rectf.X, Rectf.Y), null, PlatformSpec.UIBorderColor, 0f, Vector2.Zero,
                    new Vector2(FullScreenScaledWidth / 2 + strokeMargin.X * 2, FullScreenScaledHeight / 2 + strokeMargin.Y * 2), 
                    SpriteEffects.None, 0f);

                SBatch.Draw(Text2DEff, prevPos, null, Color.White, 0f, Vector2.Zero, MinScale / 2, SpriteEffects.None, 0f);
                SBatch.End();

                // Automatic text scaling and Show "Preview"
                String value = Strings.GetString("Preview");
                string text = String.Concat(new ReadOnlySpan<String>(ref value));
                Vector2 fullSize = FontB.MeasureString(text);

                // The label is scaled to twice OnScreenTextHeight, and its full measured width is
                // the origin, so it is right-aligned at the preview's center X.
                float textScale = (PlatformSpec.OnScreenTextHeight * 2) / fullSize.Y;
                Vector2 textSize = fullSize * textScale;
                Vector2 textOrigin = fullSize;

                DrawText(FontB, text,
                    new Vector2(ItemsRectf.X + FullScreenScaledWidth / 2, ItemsRectf.Y + FullScreenScaledHeight / 2 - textSize.Y),
                    PlatformSpec.OnScreenTextHeight * 2, textScale, textOrigin);
            }
            
            // Brush overlay: a rounded backdrop and the brush texture at screen center, drawn at
            // the current image zoom, with an optional text panel.
            if (IsShowBrushSize)
            {
                float texSizeW = PaintView.Text2DBrush.Width * SpriteScale;
                float texSizeH = PaintView.Text2DBrush.Height * SpriteScale;

                Vector2 cursorSize = new Vector2(texSizeW + 10 * PlatformSpec.Scale, texSizeH + 10 * PlatformSpec.Scale);
                DrawRoundedRectOnCenter(cursorSize, 0.3f);

                if (IsShowBrushSizeValue)
                {
                    var text = StringLczBrushSize + BrushCursorSize.Width.ToString(" 0. px") + "\n" +
                        StringLczHardness + (PaintView.Hardness * 100).ToString(" 0") + "\n" +
                        StringLczAlpha + BrushAlpha.ToString(" 0");

                    // The text is measured again only when the shown values change, which keeps
                    // MeasureString out of most frames.
                    if (DrawValues != text)
                    {
                        DrawValues = text;
                        float bgHeight = 3f;
                        FullTextSize = FontS.MeasureString(DrawValues);
                        TextScale = (PlatformSpec.OnScreenTextHeight * bgHeight) / FullTextSize.Y;
                        TextSize = FullTextSize * TextScale;
                        TextSizeOrigin = FullTextSize / 2;
                    }

                    // The panel spans the full screen width from the top-left of ItemsRectf and is
                    // as tall as the scaled text plus a margin added by DrawRect.
                    DrawRect(new Vector2(ItemsRectf.X, ItemsRectf.Y), new Vector2(PlatformSpec.RealResolution.Width, TextSize.Y));

                    DrawText(FontS, DrawValues,
                        new Vector2(Center.X, 
                        ItemsRectf.Y + 5 * PlatformSpec.Scale),
                        PlatformSpec.OnScreenTextHeight * 2, TextScale, TextSizeOrigin);
                }
                
                Vector2 drawOrigin = new Vector2(PaintView.Text2DBrush.Width / 2, PaintView.Text2DBrush.Height / 2);

                BeginSBatch();
                // The brush is tinted white with an alpha of 155 plus BrushAlpha and centered on
                // its own midpoint.
                SBatch.Draw(
                    PaintView.Text2DBrush,
                    Center,
                    null, Color.FromNonPremultiplied(255, 255, 255, 155 + BrushAlpha), 0f, drawOrigin,
                    SpriteScale,
                    SpriteEffects.None, 0f);

                SBatch.End();
            }
            base.Draw(gameTime);
        }

        /// <summary>
        /// Draws the shared rounded-rectangle texture centered on ScreenCenter; cornerRadius is not
        /// read.
        /// </summary>
        private void DrawRoundedRectOnCenter(
            Vector2 size, float cornerRadius)
        {
            float width = size.X;
            float height = size.Y;
            // Adds another 10 scaled pixels to the size, on top of the 10 the caller already
            // added, before centering.
            Vector2 advSize = new Vector2(width + 10 * PlatformSpec.Scale, height + 10 * PlatformSpec.Scale);

            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            SBatch.Draw(LoaddedEffects.Text2dRoundedRect,
               new Rectangle((int)(ScreenCenter.X - advSize.X / 2), (int)(ScreenCenter.Y - advSize.Y / 2), (int)advSize.X, (int)advSize.Y),
               PlatformSpec.OnScreenTextBgColor);
            SBatch.End();
        }

        private void DrawRect(Vector2 pos, Vector2 size)
        {
            float width = size.X;
            float height = size.Y;
            // The width is kept, and 10 scaled pixels are added to the height as a bottom margin.
            Vector2 advSize = new Vector2(width, height + 10 * PlatformSpec.Scale);

            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            SBatch.Draw(Text2DPoint, pos, null, PlatformSpec.OnScreenTextBgColor, 0f, Vector2.Zero, advSize, SpriteEffects.None, 0f);

            SBatch.End();
        }

        /// <summary>
        /// Only textOrigin.X is used, so the text is top-aligned at pos.Y and shifted left by
        /// textOrigin.X times the scale; half the width centers it, and the full width right-aligns
        /// it.
        /// </summary>
        private void DrawText(SpriteFont Font, String value, Vector2 pos, float onScreenTextHeight, float textScale, Vector2 textOrigin)
        {
            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            SBatch.DrawString(Font, value, pos, PlatformSpec.OnScreenTextColor, 0f, new Vector2(textOrigin.X, 0), textScale, SpriteEffects.None, 1f);
            SBatch.End();
        }

        /// <summary>
        /// Recomposes RT2dControl: it clears to ControlBgColor, draws the backup image, and then
        /// draws Text2DEff through the mask effect using the paint view's mask. Without the mask,
        /// only Text2DEff is drawn. It also marks the layout as updated and clears the paint view's
        /// change flag.
        /// </summary>
        public void UpdateLayout(bool applyMask = true)
        {
            IsLayoutUpdated = true;
            PaintView.IsTex2dPaintChangedForManuallyUpdate = false;

            GraphicsDevice.SetRenderTarget(RT2dControl);
            GraphicsDevice.Clear(ControlBgColor);

            // The backup goes down first so that the areas the mask removes from Text2DEff show
            // the image before any particles.
            if(applyMask)
            { 
                SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
                SBatch.Draw(Text2DResultBackup, SpritePos, null, Color.White, 0f, Vector2.Zero, SpriteScale, SpriteEffects.None, 0f);
                SBatch.End();
            }
            
            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            if (applyMask)
            { 
                // The mask effect reads the paint view's backup target as its mask for the
                // Text2DEff draw.
                EffMask.Parameters["inputTexture"].SetValue(PaintView.RT2dPaintBackup);
                EffMask.CurrentTechnique.Passes[0].Apply();
            }
            SBatch.Draw(Text2DEff, SpritePos, null, Color.White, 0f, Vector2.Zero, SpriteScale, SpriteEffects.None, 0f);
            SBatch.End();
            
            // The eraser cursor appears only during a captured single-finger touch in Eraser mode,
            // sized to the brush times the current zoom.
            if (IsShowBrushCursor && !IsMultiTouchStarted && IsTouchCaptured && IsPaintModeWipe)
            {
                SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
                EffCircleOutline.Parameters["Thickness"].SetValue(5f / (BrushCursorSize.Width * SpriteScale));
                EffCircleOutline.CurrentTechnique.Passes[0].Apply();
                // Touch positions are in screen space and RT2dControl starts at Rectf_Location, so
                // that offset is removed.
                SBatch.Draw(Text2DPoint, TouchLoc.Position - Rectf_Location, null, Color.White, 0f, new Vector2(.5f, .5f),
                    new Vector2(BrushCursorSize.Width * SpriteScale, BrushCursorSize.Height * SpriteScale), SpriteEffects.None, 0f);

                SBatch.End();
            }

            GraphicsDevice.SetRenderTarget(null);

            // The backup overlay is refreshed so it keeps matching the pan and zoom while the
            // button is held.
            if (BtnBeforeAfter.IsTouchCaptured)
            {
                UpdateResultBackupLayout();
            }
        }

        /// <summary>
        /// Only a flag is set; if it is called more than once before a Draw, the last applyMask
        /// value wins.
        /// </summary>
        private void UpdateLayoutInDraw(bool applyMask = true)
        {
            IsUpdateLayout = true;
            IsUpdateLayoutApplyMask = applyMask;
        }

        /// <summary>
        /// Draws only the backup image, at the current pan and zoom, into the overlay target used
        /// while the button is held.
        /// </summary>
        private void UpdateResultBackupLayout()
        {
            GraphicsDevice.SetRenderTarget(RT2dControlResultBackup);
            GraphicsDevice.Clear(ControlBgColor);

            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            SBatch.Draw(Text2DResultBackup, SpritePos, null, Color.White, 0f, Vector2.Zero, SpriteScale, SpriteEffects.None, 0f);
            SBatch.End();

            GraphicsDevice.SetRenderTarget(null);
        }

        /// <summary>
        /// Replaces the committed result with the backup image, stretched to the result's full
        /// size.
        /// </summary>
        public void ClearResult()
        {
            GraphicsDevice.SetRenderTarget((RenderTarget2D)Text2DResult);
            GraphicsDevice.Clear(Color.Transparent);

            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            SBatch.Draw(Text2DResultBackup, new Rectangle(0, 0, Text2DResult.Width, Text2DResult.Height), Color.White);
            SBatch.End();

            GraphicsDevice.SetRenderTarget(null);
        }

        /// <summary>
        /// Works out the part of the image visible in the control, in image pixels, then repaints
        /// RT2dControl with the plain result. The fast particle pass clips to that region.
        /// </summary>
        public void ClearRt2DControl_Result()
        {
            // A positive SpritePos means the image starts inside the control, so the source region
            // starts at 0; otherwise the hidden part is measured in image pixels. For example, X
            // of -200 at scale 0.5 gives 400.
            SourceRectX = SpritePos.X > 0 ? 0 : -SpritePos.X / SpriteScale;
            SourceRectY = SpritePos.Y > 0 ? 0 : -SpritePos.Y / SpriteScale;
            SourceRectWidth = Rectf.Width / SpriteScale;
            SourceRectHeight = Rectf.Height / SpriteScale;
            // The size is capped to the image: a width of 800 at scale 0.5 gives 1600, which is
            // cut to the image width if that is smaller.
            if (SourceRectWidth > Text2DResult.Width) SourceRectWidth = Text2DResult.Width;
            if (SourceRectHeight > Text2DResult.Height) SourceRectHeight = Text2DResult.Height;

            SourceRect = new Rectanglef(SourceRectX, SourceRectY, SourceRectWidth, SourceRectHeight);

            GraphicsDevice.SetRenderTarget(RT2dControl);
            GraphicsDevice.Clear(ControlBgColor);

            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            SBatch.Draw(Text2DResult, SpritePos, null, Color.White, 0f, Vector2.Zero, SpriteScale, SpriteEffects.None, 0f);
            SBatch.End();

            GraphicsDevice.SetRenderTarget(null);
        }

        /// <summary>
        /// Writes the final image into the result: first the backup, then Text2DEff drawn through
        /// the paint mask, both at the result's full size.
        /// </summary>
        public void SaveResult()
        {
            GraphicsDevice.SetRenderTarget((RenderTarget2D)Text2DResult);
            GraphicsDevice.Clear(Color.Transparent);

            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            SBatch.Draw(Text2DResultBackup, new Rectangle(0, 0, Text2DResult.Width, Text2DResult.Height), Color.White);
            SBatch.End();
            
            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);

            Texture2D tex = Text2DEff;
            Vector2 offset = Vector2.Zero;
            if (SpriteEffect == SpriteEffects.FlipVertically) offset.Y = 1; //Vertical Index + 1
            else if (SpriteEffect == SpriteEffects.FlipHorizontally) offset.X = 1; //Horizontal Index + 1
            else if (SpriteEffect == (SpriteEffects.FlipHorizontally | SpriteEffects.FlipVertically)) offset = Vector2.One; //All Index + 1

            // Same mask input as in UpdateLayout, so the saved image matches what the masked view
            // showed.
            EffMask.Parameters["inputTexture"].SetValue(PaintView.RT2dPaintBackup);
            EffMask.CurrentTechnique.Passes[0].Apply();
            SBatch.Draw(tex, new Rectangle(0, 0, Text2DResult.Width, Text2DResult.Height), Color.White);
            SBatch.End();

            GraphicsDevice.SetRenderTarget(null);
        }

        /// <summary>
        /// The commit happens on the next Draw, which copies Text2DEff into the result.
        /// </summary>
        public void UpdateResult()
        {
            RenderParticleInDraw(true);
        }
        #endregion

        #region Particle UI

        /// <summary>
        /// The cursor size is the brush texture size times BrushSize. Clearing the paint view's
        /// flag means the size is recomputed only after the next change.
        /// </summary>
        void CreateBrushCursor()
        {
            BrushCursorSize = new Sizef(PaintView.Text2DBrush.Width * PaintView.BrushSize, PaintView.Text2DBrush.Height * PaintView.BrushSize);
            PaintView.IsBrushSizeChanged = false;
        }

        /// <summary>
        /// With update set, Text2DEff is copied into the result, which commits the particles.
        /// Without it, Text2DEff is rebuilt as the result plus the live particles, and the layout
        /// is redrawn at once.
        /// </summary>
        void RenderParticle(bool update)
        {
            IsClearRt2DControl = false;

            // Either branch clears IsClearRt2DControl, so the next paint-stroke step repaints
            // RT2dControl before it triggers more particles.
            if (update) //Save
            {
                GraphicsDevice.SetRenderTarget((RenderTarget2D)Text2DResult);
                GraphicsDevice.Clear(Color.Transparent);

                SBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
                SBatch.Draw(Text2DEff, Vector2.Zero, Color.White);
                SBatch.End();

                GraphicsDevice.SetRenderTarget(null);
            }
            else
            {
                GraphicsDevice.SetRenderTarget((RenderTarget2D)Text2DEff);
                GraphicsDevice.Clear(Color.Transparent);

                SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
                SBatch.Draw(Text2DResult, Vector2.Zero, Color.White);
                SBatch.End();

                // The particles are drawn in image-pixel space over the result, matching the
                // coordinates used when they were triggered.
                ParticleRenderer.RenderEffect(ParticleEff, SBatch);

                GraphicsDevice.SetRenderTarget(null);

                // Paint mode composes without the mask so new particles show in full; the other
                // modes hide them where the mask removes them.
                bool isApplyMask = PaintMode == PaintModes.Paint ? false : true;
                UpdateLayout(isApplyMask);


            }
        }

        /// <summary>
        /// Only a flag is set; Draw performs the render, and if it is called more than once before
        /// a Draw, the last update value wins.
        /// </summary>
        void RenderParticleInDraw(bool update)
        {
            IsRenderParticleUpdate = update;
            IsRenderParticle = true;
        }
        #endregion

        #region Misc

        protected override void Dispose(bool disposing)
        {
            // 여기에 Dispose 됨..
            base.Dispose(disposing);
        }

        protected override void UnloadContent()
        {
            base.UnloadContent();
        }

        /// <summary>
        /// Tears the component down completely. Nothing here may be used afterwards, because the
        /// effect, the render targets and the child views are all released.
        /// </summary>
        public void Unload()
        {
            this.Enabled = false;
            this.Visible = false;
            // Removing the component from the game's list first stops the game loop from calling
            // Update or Draw on half-released resources.
            Game.Components.Remove(this);
            FAnimationForFade.Unload();
            V4AnimationForResize.Unload();
            if (TransformAnimationComp != null) TransformAnimationComp.Unload();
            if (ScaleAnimationComp != null) ScaleAnimationComp.Unload();
            BtnBeforeAfter.Unload();
            UnloadParticleEffect();
            PaintView.Unload();
            RT2dControlResultBackup.Dispose();
            RT2dControlResultBackup = null;
            Text2DEff.Dispose();
            Text2DEff = null;
            RT2dControl.Dispose();
            RT2dControl = null;
            Text2DPoint.Dispose();
            Text2DPoint = null;
            Text2DResultBackup.Dispose();
            Text2DResultBackup = null;
            // The caller's texture is disposed only when IsDisposeSourceAfterUnload is set;
            // otherwise it stays with the caller.
            if (IsDisposeSourceAfterUnload)
            {
                Text2DResult.Dispose();
                Text2DResult = null;
            }
            Text2DFade.Dispose();
            Text2DFade = null;

            // The component's own Dispose runs last, after every resource it owned has been
            // released above.
            this.Dispose();
        }

        protected override void OnVisibleChanged(object sender, EventArgs args)
        {
            base.OnVisibleChanged(sender, args);
        }

        protected override void OnEnabledChanged(object sender, EventArgs args)
        {
            base.OnEnabledChanged(sender, args);
        }

        #endregion
    }
}
