/*
 * Hosts a sharpen-editing screen. It renders a fully sharpened copy of a source texture once, then
 * blends the original toward that copy by a slider-driven intensity, and the blend can be limited
 * by a mask painted in a UIImageMaskView. LoadContent builds every child control, registers it
 * with Game.Components and starts the opening animations. Update polls the sliders each frame and
 * forwards changed values to the mask view or to the sharpen preview, which Draw renders while the
 * sharpen slider moves. Shared state (SharpenValue, Text2DEff, Text2DEffLerp and the mask view's
 * backup textures) links these steps. Closing goes through ComponentCloseAnimation, whose final
 * animation ends in Unload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;


using XNAAnimation;

using SharedClasses;
using Microsoft.Xna.Framework.Input;

namespace XnaUI;

public class SharpenCompModMix : DrawableGameComponent
{
    /// <summary>
    /// Fetched from the game's service container in LoadContent rather than created here, and
    /// Unload does not dispose it.
    /// </summary>
    private SpriteBatch SBatch;

    /// <summary>
    /// Assigned in LoadContent, so it is null until the component has loaded.
    /// </summary>
    public UIButtonView CancelButton
    {
        get;
        private set;

    }
    public UIButtonView OkButton
    {
        get;
        private set;

    }
    /// <summary>
    /// Four modes whose indexes are mapped in SwitchFuncButtons_ItemSelected: 0 Move, 1 Paint, 2
    /// Eraser, 3 Settings.
    /// </summary>
    private UISwitchView SwitchFuncButtons = null;

    /// <summary>
    /// These three brush sliders form the settings panel and are only animated in while mode 3 is
    /// selected.
    /// </summary>
    private UISliderView SliderHardness = null;
    private UISliderView SliderBrushSize = null;
    private UISliderView SliderBrushAlpha = null;

    /// <summary>
    /// Range 0 to SliderSharpenMaxValue; its value becomes SharpenValue, the intensity passed to
    /// the lerp shader.
    /// </summary>
    private UISliderView SliderSharpen = null;

    /// <summary>
    /// Invert, Clear and Fill actions on the mask; disabled and hidden when IsStaticTexture is
    /// false.
    /// </summary>
    private UISwitchButtonView SwitchMaskButtons = null;


    private UIImageMaskView ImageMaskView;
    private UITextModBigIcon TextView;

    /// <summary>
    /// The source rendered once with the sharpen shader at curve height 1; every later lerp blends
    /// toward it.
    /// </summary>
    private RenderTarget2D Text2DEff;
    /// <summary>
    /// Output of the lerp pass; it is handed to ImageMaskView by ref in two argument positions and
    /// rewritten in place by ApplyEffect.
    /// </summary>
    private RenderTarget2D Text2DEffLerp;
    /// <summary>
    /// Lower strip of the blurred background, drawn last in DrawEffect so the preview does not show
    /// through the control area.
    /// </summary>
    private RenderTarget2D Rt2dBgClip;

    private Texture2D Text2DSource;
    /// <summary>
    /// A 1x1 texture that serves as the lerp mask in LoadContent and ApplyEffect, and is stretched
    /// into a solid bar in DrawRect.
    /// </summary>
    private Texture2D Text2dPoint;

    private Effect EffSharpen;

    private SpriteFont Font;

    /// <summary>
    /// Drives the repeating "start here" hint; each time it finishes, its Finished handler restarts
    /// it until StartFromHereDialogShowMax is passed.
    /// </summary>
    private XNAAnimation.FloatAnimation StartFromHereAnimation = new();


    /// <summary>
    /// Duration and delay shared by the open animations of all child controls.
    /// </summary>
    private float Duralation = 1.0F;
    private float Delay = 0F;

    /// <summary>
    /// Both ratios are passed to PaintView.GetBrushSize to find the smallest brush; demo mode uses
    /// 80 instead of 100, and Clean divides the slider minimum by 100 / 80 = 1.25 when leaving demo
    /// mode.
    /// </summary>
    private readonly float BrushSizeMinRatioForDemo = 80F;
    private readonly float BrushSizeMinRatio = 100F;

    private float SliderSharpenMaxValue = 1F;
    /// <summary>
    /// Starts as a plain fraction (0.35) and is remapped in LoadContent into the range
    /// [minBrushSizeRatio, 1] used by SliderBrushSize.
    /// </summary>
    private float BrushSizeValue = 0.35F;
    /// <summary>
    /// Kept as an int even though SliderBrushAlpha is a float slider from 1 to 100.
    /// </summary>
    private int BrushAlphaValue = 5;

    /// <summary>
    /// Picks between two behaviours: static shows the mask switch and the value text while dragging
    /// and preselects Wipe; non-static preselects Apply and shows a preview with a cleared mask
    /// while dragging.
    /// </summary>
    private bool IsStaticTexture = true;

    private Vector2 SourceSize;


    /// <summary>
    /// The last mode chosen among 0 to 2, restored when a touch lands above the settings panel.
    /// </summary>
    private int LastSelectedIndex = 0;

    /// <summary>
    /// Set while the sharpen slider is dragged on a static texture, so that Draw overlays the label
    /// with the percentage.
    /// </summary>
    private bool IsDrawValues = false;
    /// <summary>
    /// Starts at 0, so the slider and the first lerp in LoadContent both begin at the minimum
    /// intensity.
    /// </summary>
    private float SharpenValue = 0F;
    private float HardnessValue = 0;

    public float CornerRadius = PlatformSpec.ItemsCornerRadius;

    /// <summary>
    /// Center of the scaled ItemsRectf; Draw uses its X to center the value text.
    /// </summary>
    private Vector2 Center;

    /// <summary>
    /// Snapshot of LoaddedEffects.TCollection, refreshed in Update only when the shared collection
    /// index changes.
    /// </summary>
    private TouchCollection TCollection;

    private string StringLczSharpen;

    private string DrawValues;

    /// <summary>
    /// Text metrics computed by PrepareDrawValues and consumed by Draw, DrawRect and DrawText.
    /// </summary>
    private Vector2 FullTextSize;
    private float TextScale;

    private Vector2 textSize;
    private Vector2 TextSizeOrigin;

    /// <summary>
    /// Y just above the topmost settings control; in settings mode, a touch above this line leaves
    /// the settings panel.
    /// </summary>
    private float CloseSettingsY;
    public bool IsDemoFinished = false;
    public bool IsDemo = false;

    /// <summary>
    /// The hint replays while the counter is at most 50; the Finished event on which the counter
    /// becomes 51 fades it out instead, so it plays 51 times in all.
    /// </summary>
    int StartFromHereDialogShowIndex = 0;
    int StartFromHereDialogShowMax = 50;

    /// <summary>
    /// Starts at -1, so the first Update treats the shared touch collection as new unless the
    /// shared index is also -1.
    /// </summary>
    private int TCollectionIndex = -1;
    private bool _IsDontTouch = false;

    /// <summary>
    /// Copied into ImageMaskView during LoadContent, so it must be set before the component loads.
    /// </summary>
    public bool IsDisposeSourceAfterUnload = false;

    /// <summary>
    /// Holds unscaled units until the end of LoadContent or ReSize, then device pixels after
    /// multiplication by PlatformSpec.Scale.
    /// </summary>
    public Rectanglef Rectf { get; private set; }
    public Rectanglef ItemsRectf { get; private set; }

    /// <summary>
    /// Must be set before LoadContent or ReSize; it shrinks Rectf into ItemsRectf.
    /// </summary>
    public Margin Padding;

    /// <summary>
    /// Top of the bottom control row, in unscaled units; the settings panel stacks upward from it
    /// and the sharpen slider sits below it.
    /// </summary>
    private float ComponentsStartY = 0F;
    /// <summary>
    /// Once set by a disposing SetMatrixAnimation call, further SetMatrixAnimation calls are
    /// ignored and Update stops after advancing its animations.
    /// </summary>
    public bool IsDisposing { get; private set; }

    private Vector2 BgPos = Vector2.Zero;

    /// <summary>
    /// Created fresh by each SetMatrixAnimation call and null before the first one; Unload checks
    /// both for null.
    /// </summary>
    private Vector2Animation TransformAnimation;
    private FloatAnimation ScaleAnimation;


    /// <summary>
    /// Actions to take when the component animation ends: hide the component and/or call Unload.
    /// </summary>
    private bool IsHide = false;
    private bool IsDispose = false;
    /// <summary>
    /// Recomputed every Update while IsComponentAnimation is set.
    /// </summary>
    public Matrix MatrixComponentAnimation = Matrix.Identity;

    public bool IsComponentAnimation = false;
    /// <summary>
    /// True while the sharpen preview is being drawn; Update uses its fall back to false as the
    /// signal that the drag is complete.
    /// </summary>
    public bool IsApplyEffectInDraw { get; private set; } = false;

    public bool IsDontTouch
    {
        get { return _IsDontTouch; }
        set
        {
            _IsDontTouch = value;
        }
    }

    /// <summary>
    /// Only stores the arguments; all content is built in LoadContent. The ref parameter is only
    /// read, so later reassignment of the caller's variable is not seen here.
    /// </summary>
    public SharpenCompModMix(Game game, Rectanglef rect, ref Texture2D text2DSource) : base(game)
    {
        Rectf = rect;
        Text2DSource = text2DSource;
        // Lower DrawOrder draws first, so the mask view (1), the controls (3) and the hint are
        // drawn on top of this component's preview and label.
        DrawOrder = 0;
    }

    public override void Initialize()
    {
        base.Initialize();
    }

    /// <summary>
    /// True from the start of a sharpen drag until its finish handler runs, so that revealing the
    /// switch and stopping the hint happen only after a real drag.
    /// </summary>
    private bool SliderTouchCaptureStart = false;
    #region code


    /// <summary>
    /// Reverses the scaling applied at the end of LoadContent; for example, with Scale 2, a Rectf.X
    /// of 100 returns 50.
    /// </summary>
    public Rectanglef GetRectf()
    {
        return new Rectanglef(Rectf.X / PlatformSpec.Scale,
            Rectf.Y / PlatformSpec.Scale,
            Rectf.Width / PlatformSpec.Scale,
            Rectf.Height / PlatformSpec.Scale);
    }

    /// <summary>
    /// Order matters: the effect textures must exist before the mask view, the mask view before the
    /// brush-size math, the controls before CloseSettingsY, and ComponentsStartY before LoadBgClip.
    /// </summary>
    protected override void LoadContent()
    {
        // The SpriteBatch must be registered as a game service before this component loads.
        SBatch = (SpriteBatch)Game.Services.GetService(typeof(SpriteBatch));
        Font = LoaddedEffects.GetFont(PlatformSpec.OnScreenTextHeight);
        // Feeds the sharpen shader's texture_size parameter.
        SourceSize = new(Text2DSource.Width, Text2DSource.Height);
        Text2dPoint = XnaHelper.CreateTexture2d(GraphicsDevice, 1, 1);
        Text2dPoint.SetData(new int[] { -1 });

        StringLczSharpen = Strings.GetString("Sharpen");


        // Example: Rectf (0, 0, 1080, 1920) with a padding of 10 on each side gives (10, 10, 1060,
        // 1900).
        ItemsRectf = new Rectanglef(Padding.Left + Rectf.X,
            Padding.Top + Rectf.Y,
            Rectf.Width - (Padding.Left + Padding.Right),
            Rectf.Height - (Padding.Top + Padding.Bottom));

        float itemHeight = PlatformSpec.PanelHeight;

        // Reserves one panel row, one slider and two margins at the bottom; for example,
        // PanelHeight 100, SliderHeight 50 and ItemsMargin 10 on the rect above give 10 + 1900 -
        // 170 = 1740.
        ComponentsStartY =
            ItemsRectf.Y + ItemsRectf.Height -
            (PlatformSpec.PanelHeight + PlatformSpec.SliderHeight + PlatformSpec.ItemsMargin * 2);

        EffSharpen = LoaddedEffects.Sharpen;
         Text2DEff = XnaHelper.CreateRenderTarget(
            GraphicsDevice,
            Text2DSource.Width,
            Text2DSource.Height);

        // Immediate sort mode makes the pass applied after Begin act on the following Draw, so the
        // whole source goes through the sharpen shader into Text2DEff.
        GraphicsDevice.SetRenderTarget(Text2DEff);
        GraphicsDevice.Clear(Color.White);
        SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
        EffSharpen.Parameters["texture_size"].SetValue(SourceSize);
        EffSharpen.Parameters["curve_height"].SetValue(1.0f);
        EffSharpen.Parameters["inputTextureMask"].SetValue(Text2dPoint);


        EffSharpen.CurrentTechnique.Passes[0].Apply();
        SBatch.Draw(Text2DSource, Vector2.Zero, Color.White);
        SBatch.End();
        GraphicsDevice.SetRenderTarget(null);



        // First fill of the blended texture, using the current SharpenValue and the 1x1 mask so
        // the whole image is blended evenly.
        Text2DEffLerp = XnaHelper.CreateRenderTarget(
            GraphicsDevice,
            Text2DSource.Width,
            Text2DSource.Height);

        GraphicsDevice.SetRenderTarget(Text2DEffLerp);
        GraphicsDevice.Clear(Color.White);

        SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
        LoaddedEffects.Lerp.Parameters["intensity"].SetValue(SharpenValue);
        LoaddedEffects.Lerp.Parameters["blendTexture"].SetValue(Text2DEff);
        LoaddedEffects.Lerp.Parameters["inputTextureMask"].SetValue(Text2dPoint);
        LoaddedEffects.Lerp.CurrentTechnique.Passes[0].Apply();
        SBatch.Draw(Text2DSource, Vector2.Zero, Color.White);
        SBatch.End();
        GraphicsDevice.SetRenderTarget(null);


        // The mask view spans from the top of the items rect down to one margin above the bottom
        // control row.
        Rectanglef maskRect = new(ItemsRectf.X, ItemsRectf.Y, ItemsRectf.Width,
            ComponentsStartY - ItemsRectf.Y - PlatformSpec.ItemsMargin);

        // Used both as the view's MaxBrushSizeRatio and as the reference for the largest brush
        // size below.
        float maxBrushSizeRatio = 6F;
        ImageMaskView = new UIImageMaskView(Game, maskRect, ref Text2DSource, ref Text2DEffLerp, ref Text2DEffLerp,
            IsStaticTexture ? Color.White : Color.Black, HardnessValue, BrushSizeValue)
        {
            IsShowBrushSizeAfterLoaded = false,
            IsDisposeSourceAfterUnload = IsDisposeSourceAfterUnload,


            IsPaintViewVisible = false,
            IsStaticTexture = IsStaticTexture,
            IsShowBrushSizeValue = true,
            IsInitWithFadeAnimation = true,
            BgColor = Color.Blue,
            ControlBgColor = Color.Transparent,
            BrushColor = Color.White,
            MinScale = 1.0F,
            MaxScale = PlatformSpec.MaxScale,
            FadeAnimDuralation = 1F,
            IsShowBrushCursor = true,
            IsShowBrushSize = false,
            IsShowPreview = false,
            IsShowPreviewOnTouch = !IsStaticTexture,
            PaintViewMaxSize = PlatformSpec.PaintViewMaxSize,
            MaxBrushSizeRatio = maxBrushSizeRatio,
            BrushAlpha = BrushAlphaValue,
        };
        // Initialized by hand and kept untouchable until the first sharpen drag finishes, which
        // sets IsDontTouch back to false.
        Game.Components.Add(ImageMaskView);
        ImageMaskView.Initialize();
        ImageMaskView.DrawOrder = 1;
        ImageMaskView.IsDontTouch = true;

        // Brush range mapping: minBrushSizeRatio is the smallest brush over the largest. For
        // example, if that ratio is 0.1, the default 0.35 becomes 0.1 + 0.9 * 0.35 = 0.415, and
        // this value is also the minimum of SliderBrushSize.
        float minValue = ImageMaskView.PaintView.GetBrushSize(maxBrushSizeRatio);
        float v = IsDemo ? BrushSizeMinRatioForDemo : BrushSizeMinRatio;
        float minBrushSize = ImageMaskView.PaintView.GetBrushSize(v);
        float minBrushSizeRatio = minBrushSize / minValue;
        BrushSizeValue = minBrushSizeRatio + (1 - minBrushSizeRatio) * BrushSizeValue;


        #region buttons

        // Shifts the cancel button left by half a row height scaled by CornerRadius; for example,
        // itemHeight 100 with CornerRadius 0.5 moves it by 25.
        Rectanglef rect = new(ItemsRectf.X + (-itemHeight / 2) * CornerRadius,
            ComponentsStartY, itemHeight, itemHeight);
        CancelButton = new UIButtonView(Game, rect, SwitchModes.Icon, "Content/ComponentIcons/Cancel.png", null,
            ButtonContentModes.Center, "")
        {
            IsBackButton = true,
            CornerRadius = CornerRadius,
            BorderThickness = 1F * PlatformSpec.Scale,
            TextScaleHeightRatio = 0.15F,
            IconCenterIsCornerRadius = true,
            BgColor = Color.Transparent,
            TextColor = PlatformSpec.UITextColor,
            ItemsBgColor = PlatformSpec.UIItemsBgColor,
            BorderColor = PlatformSpec.UIBorderColor,
            ThumbColor = PlatformSpec.UIThumbColor,
        };
        // Starts disabled and hidden; ComponentOpenAnimation later starts its slide-in animation.
        CancelButton.Initialize();
        CancelButton.DrawOrder = 3;
        CancelButton.Enabled = false;
        CancelButton.Visible = false;
        Game.Components.Add(CancelButton);
        CancelButton.Clicked += CancelButton_Clicked;


        // The OK button sits flush against the right edge of the items rect.
        rect = new(ItemsRectf.X + ItemsRectf.Width - itemHeight,
            ComponentsStartY, itemHeight, itemHeight);
        OkButton = new UIButtonView(Game, rect, SwitchModes.Icon, "Content/ComponentIcons/Ok.png", null,
            ButtonContentModes.Center, "")
        {
            CornerRadius = CornerRadius,
            BorderThickness = 1F * PlatformSpec.Scale,
            TextScaleHeightRatio = 0.25F,
            IconCenterIsCornerRadius = false,
            BgColor = Color.Transparent,
            TextColor = Color.White,
            ItemsBgColor = PlatformSpec.UIItemsBgColor,
            BorderColor = PlatformSpec.UIBorderColor,
            ThumbColor = PlatformSpec.UIThumbColor,
        };
        OkButton.Initialize();
        OkButton.DrawOrder = 3;
        OkButton.Enabled = false;
        OkButton.Visible = false;
        Game.Components.Add(OkButton);
        OkButton.Clicked += OkButton_Clicked;


        #endregion buttons


        #region MultiTouchTransform

        // The order of the items must match the index mapping in SwitchFuncButtons_ItemSelected.
        List<string> lstItems = new()
        {
            Strings.GetString("Move"),
            Strings.GetString("Apply"),
            Strings.GetString("Wipe"),
            Strings.GetString("Settings"),
        };

        List<string> lstIcons = new()
        {
            "Content/ComponentIcons/MultiTouch.png",
            "Content/ComponentIcons/Apply.png",
            "Content/ComponentIcons/Wipe.png",
            "Content/ComponentIcons/CompSettings.png",
        };

        // Each item gets a square cell, so four items at height 100 make the switch 400 wide; the
        // sliders reuse this width.
        float sWidth = lstItems.Count * itemHeight;

        Rectanglef swRect = new(ItemsRectf.X + ItemsRectf.Width / 2 - sWidth / 2,
            ComponentsStartY, sWidth, itemHeight);

        // Index 2 (Wipe, Eraser) for static textures and index 1 (Apply, Paint) otherwise.
        int selectedIndex = IsStaticTexture ? 2 : 1;

        SwitchFuncButtons = new UISwitchView(Game, swRect, lstItems, lstIcons, selectedIndex)
        {
            BorderThickness = 1F * PlatformSpec.Scale,
            CornerRadius = 0.7F,
            ThumbScale = 0.97F,
            TextScaleHeightRatio = 0.18F,
            RoundCornerMode = RoundCornerModes.One,
            SwitchMode = SwitchModes.TextAndIcon,
            TextColor = PlatformSpec.UITextColor,
            BgColor = Color.Transparent,
            BorderColor = PlatformSpec.UIBorderColor,
            ItemsBgColor = PlatformSpec.UIItemsBgColor,
            ThumbColor = PlatformSpec.UIThumbColor
        };
        SwitchFuncButtons.Initialize();
        SwitchFuncButtons.DrawOrder = 3;
        Game.Components.Add(SwitchFuncButtons);

        SwitchFuncButtons.ItemSelected += SwitchFuncButtons_ItemSelected;
        // enabled before transform
        SwitchFuncButtons.Enabled = false;
        // Stays hidden until the first sharpen drag finishes, when
        // SliderSharpen_TouchCaptureFinished animates it in.
        SwitchFuncButtons.Visible = false;
        #endregion MultiTouchTransform


        #region Sliders

        float sliderWidth = sWidth;
        float sliderHeight = PlatformSpec.SliderHeight;

        // The sharpen slider sits one margin below the bottom control row.
        float sliderPosY = ComponentsStartY + itemHeight + PlatformSpec.ItemsMargin;
        Rectanglef sliderRectf = new(ItemsRectf.X + ItemsRectf.Width / 2 - sliderWidth / 2,
            sliderPosY, sliderWidth, sliderHeight);
        SliderSharpen = new UISliderView(Game, sliderRectf, 0F, SliderSharpenMaxValue, SharpenValue)
        {
            FloatingPoint = true,
            IsCalcValueInAnimation = true,
            CenterText = Strings.GetString("Sharpen"),
            CornerRadius = 1F,

            ThumbScaleB = 0.95F,
            MaxDuralation = 0.2F,
            BorderThickness = 1F * PlatformSpec.Scale,
            ThumbPosMode = ThumbPosModes.R2dHeight,
            ThumbRenderMode = ThumbRenderModes.Shader,
            IsHuePaint = false,
            BgColor = Color.Transparent,
            BorderColor = PlatformSpec.UIBorderColor,
            ItemsBgColor = PlatformSpec.UIItemsBgColor,
            ThumbColor = PlatformSpec.UIThumbColor,
            CenterTextColor = PlatformSpec.UISliderTextColor
        };
        SliderSharpen.Initialize();
        SliderSharpen.DrawOrder = 3;
        Game.Components.Add(SliderSharpen);
        // Only the capture start is subscribed; the end of a drag is detected in Update by
        // polling.
        SliderSharpen.TouchCaptureStarted += SliderSharpen_TouchCaptureStarted;


        // start animation
        StartFromHereAnimation = new FloatAnimation();
        bool ht_IsInitWithFadeAnimation = true;
        float ht_FadeAnimDuralation = .5f;
        float ht_FadeAnimDelay = 0.0F;
        // The hint's height is derived from its width by a fixed divisor, and the hint is placed
        // just above the sharpen slider.
        float imageWidth = 200 * PlatformSpec.AddFitScale;
        float imageHeight = imageWidth / 6.5494f;

        sliderRectf = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - imageWidth / 2,
            sliderPosY - imageHeight - PlatformSpec.ItemsMargin / 2, imageWidth, imageHeight);
        TextView = new UITextModBigIcon(Game, sliderRectf, SwitchModes.TextAndIcon, "Content/ComponentIcons/StartHereDialog2.png",
            ButtonContentModes.Vertical, Strings.GetString("StartFromHere"))
        {
            IsInitWithFadeAnimation = ht_IsInitWithFadeAnimation,
            FadeAnimDuralation = ht_FadeAnimDuralation,
            FadeAnimDelay = ht_FadeAnimDelay,
            CornerRadius = 0.5F,
            BorderThickness = 1F * PlatformSpec.Scale,
            TextScaleHeightRatio = 0.65F,
            MaxIconHeightRatio = 1F,
            MaxIconWidthRatio = 1F,
            BgColor = Color.Transparent,
            TextColor = PlatformSpec.UITextColor,
            ItemsBgColor = Color.Transparent,
            BorderColor = Color.Transparent,
        };
        // DrawOrder is 100 while Initialize runs and 3 once the view is added to the components.
        TextView.DrawOrder = 100;
        TextView.Initialize();
        TextView.DrawOrder = 3;
        Game.Components.Add(TextView);

        // In demo mode the hint stays hidden and its animation is never started here.
        if (IsDemo)
        {
            TextView.Visible = false;
        }
        else
        {
            float sAnimDLen = 2.0F;
            // Starts the first 2-second hint cycle; later cycles are started by
            // StartFromHereAnimation_Finished.
            StartFromHereAnimation.Init(0, 1F, (AnimationFunction)Elastic.EaseInOut,
                sAnimDLen, false, false, 0);
        }
        StartFromHereAnimation.Finished += StartFromHereAnimation_Finished;

        #endregion Sliders


        #region Mod Settings

        // Settings controls stack upward from ComponentsStartY. With margin 10, slider 50 and row
        // 100, Opacity sits at -60, Hardness at -120, Brush Size at -180, and the mask switch at
        // -290 with height 100, ending 10 above Brush Size.
        sliderPosY = ComponentsStartY;
        float offsetY = PlatformSpec.ItemsMargin;

        sliderRectf = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - sliderWidth / 2,
                sliderPosY - sliderHeight - offsetY, sliderWidth, sliderHeight);
        // The opacity range is 1 to 100; SliderBrushAlphaChanged truncates the value to an int.
        SliderBrushAlpha = new UISliderView(Game, sliderRectf, 1F, 100F, BrushAlphaValue)
        {
            FloatingPoint = true,
            IsCalcValueInAnimation = true,
            CenterText = Strings.GetString("Opacity"),
            CornerRadius = 1F,

            ThumbScaleB = 0.95F,
            MaxDuralation = 0.2F,
            BorderThickness = 1F * PlatformSpec.Scale,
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
        SliderBrushAlpha.DrawOrder = 3;
        Game.Components.Add(SliderBrushAlpha);
        // While any brush slider is held, the mask view shows a brush-size preview.
        SliderBrushAlpha.TouchCaptureStarted += Slider_TouchCaptureStarted;
        SliderBrushAlpha.TouchCaptureFinished += Slider_TouchCaptureFinished;

        offsetY += PlatformSpec.ItemsMargin + sliderHeight;
        sliderRectf = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - sliderWidth / 2,
                sliderPosY - sliderHeight - offsetY, sliderWidth, sliderHeight);
        SliderHardness = new UISliderView(Game, sliderRectf, 0F, 1F, HardnessValue)
        {
            FloatingPoint = true,
            IsCalcValueInAnimation = true,
            CenterText = Strings.GetString("Hardness"),
            CornerRadius = 1F,

            ThumbScaleB = 0.95F,
            MaxDuralation = 0.2F,
            BorderThickness = 1F * PlatformSpec.Scale,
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
        SliderHardness.DrawOrder = 3;
        Game.Components.Add(SliderHardness);
        SliderHardness.TouchCaptureStarted += Slider_TouchCaptureStarted;
        SliderHardness.TouchCaptureFinished += Slider_TouchCaptureFinished;


        offsetY += PlatformSpec.ItemsMargin + sliderHeight;
        sliderRectf = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - sliderWidth / 2,
                sliderPosY - sliderHeight - offsetY, sliderWidth, sliderHeight);
        // The minimum comes from the brush-size mapping above, so the slider never offers a brush
        // smaller than GetBrushSize(v).
        SliderBrushSize = new UISliderView(Game, sliderRectf, minBrushSizeRatio, 1F, BrushSizeValue)
        {
            FloatingPoint = true,
            IsCalcValueInAnimation = true,
            CenterText = Strings.GetString("Brush Size"),
            CornerRadius = 1F,

            ThumbScaleB = 0.95F,
            MaxDuralation = 0.2F,
            BorderThickness = 1F * PlatformSpec.Scale,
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
        SliderBrushSize.DrawOrder = 3;
        Game.Components.Add(SliderBrushSize);
        SliderBrushSize.TouchCaptureStarted += Slider_TouchCaptureStarted;
        SliderBrushSize.TouchCaptureFinished += Slider_TouchCaptureFinished;
        // Pushes the remapped brush size and the hardness to the mask view before any slider
        // moves.
        ImageMaskView.UpdateBrush(HardnessValue, BrushSizeValue);


        offsetY += PlatformSpec.ItemsMargin + itemHeight;
        Rectanglef swbRect = new(ItemsRectf.X + ItemsRectf.Width / 2 - sliderWidth / 2,
                sliderPosY - sliderHeight - offsetY, sliderWidth, itemHeight);

        List<string> listItems = new()
        {
            Strings.GetString("Invert"),
            Strings.GetString("Clear"),
            Strings.GetString("Fill"),
        };

        List<string> listIcons = new()
        {
             "Content/ComponentIcons/Invert.png",
             "Content/ComponentIcons/Clear.png",
             "Content/ComponentIcons/Fill.png",
        };

        SwitchMaskButtons = new UISwitchButtonView(Game, swbRect, listItems, listIcons, -1)
        {
            BorderThickness = 1F * PlatformSpec.Scale,
            CornerRadius = 0.7F,
            ThumbScale = 1F,
            TextScaleHeightRatio = 0.18F,
            RoundCornerMode = RoundCornerModes.One,
            SwitchMode = SwitchModes.TextAndIcon,
            BorderMode = BorderModes.Single,
            UnselectItemAfterMouseCaptureFinished = true,
            BgColor = Color.Transparent,
            BorderColor = PlatformSpec.UIBorderColor,
            ItemsBgColor = PlatformSpec.UIItemsBgColor,
            ThumbColor = PlatformSpec.UIThumbColor,
            TextColor = PlatformSpec.UITextColor,
        };
        SwitchMaskButtons.Initialize();
        SwitchMaskButtons.DrawOrder = 3;
        Game.Components.Add(SwitchMaskButtons);
        SwitchMaskButtons.ItemSelected += SwitchMaskButtons_ItemSelected;

        // CloseSettingsY sits one margin above the topmost visible settings control: Brush Size
        // when the mask switch is hidden, the mask switch otherwise.
        if (!IsStaticTexture)
        {
            SwitchMaskButtons.Enabled = false;
            SwitchMaskButtons.Visible = false;

            CloseSettingsY = SliderBrushSize.Rectf.Y - PlatformSpec.ItemsMargin;

        }
        else
        {
            CloseSettingsY = SwitchMaskButtons.Rectf.Y - PlatformSpec.ItemsMargin;
        }
        #endregion Mod Settings
        // The children were placed in unscaled units; from here on, Rectf, ItemsRectf and Center
        // are in device pixels.
        Rectf = Rectf.Scale(PlatformSpec.Scale);
        ItemsRectf = ItemsRectf.Scale(PlatformSpec.Scale);
        Center = new Vector2(ItemsRectf.X + ItemsRectf.Width / 2, ItemsRectf.Y + ItemsRectf.Height / 2);

        LoadBgClip();

        ComponentOpenAnimation();

        SwitchMaskButtons.Enabled = false;
        SliderBrushSize.Enabled = false;
        SliderHardness.Enabled = false;
        SliderBrushAlpha.Enabled = false;
        // Runs the selection handler directly with LastIndex -1, so no settings close animation
        // fires and the mask view's PaintMode matches the preselected index.
        SwitchFuncButtons_ItemSelected(null, new ItemSelectedEventArgs() { Index = selectedIndex, LastIndex = -1 });

        base.LoadContent();
    }

    /// <summary>
    /// Stretches BGComp.Text2dBlur to the full resolution and keeps only the part from clipY down.
    /// For example, a 270x480 blur on 1080x1920 scales by 4, and with clipY 1730 the target is 190
    /// high; drawing at -BgPos moves row clipY to the target's top.
    /// </summary>
    private void LoadBgClip()
    {
        float clipY = (ComponentsStartY - PlatformSpec.ItemsMargin) * PlatformSpec.Scale;

        float rtW = PlatformSpec.RealResolution.Width;
        float rtH = PlatformSpec.RealResolution.Height - clipY;

        Vector2 scale = new(PlatformSpec.RealResolution.Width / BGComp.Text2dBlur.Width,
            PlatformSpec.RealResolution.Height / BGComp.Text2dBlur.Height);
        BgPos = new Vector2(0, clipY);

        Rt2dBgClip = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)rtW, (int)rtH);
        GraphicsDevice.SetRenderTarget(Rt2dBgClip);
        GraphicsDevice.Clear(Color.Transparent);
        SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
        SBatch.Draw(
              BGComp.Text2dBlur, -BgPos, null, Color.White, 0, Vector2.Zero, scale, SpriteEffects.None, 0
              );
        SBatch.End();
        GraphicsDevice.SetRenderTarget(null);
    }

    /// <summary>
    /// Counts hint cycles and either fades the hint out or restarts a 4-second linear timer with a
    /// bounce of the hint view.
    /// </summary>
    private void StartFromHereAnimation_Finished(object sender, EventArgs e)
    {
        StartFromHereDialogShowIndex++;


        if (StartFromHereDialogShowIndex > StartFromHereDialogShowMax)
        {
            TextView.FadeCloseAnimation();
        }
        else
        {
            StartFromHereAnimation.Init(0F, 1, Linear.EaseNone, 4.0F, false, false, 0F);

            // The hint view bounces up from one of its own heights below to its resting place each
            // cycle.
            TextView.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0.95F, 1F,
                new Vector2(0F, (TextView.Rectf.Height)), Vector2.Zero, Duralation, Delay);
        }

    }

    /// <summary>
    /// Rebuilds the layout from a new unscaled rect. The bottom row is placed at the top of the new
    /// items rect, and the settings controls are stacked above it with the same offsets as
    /// LoadContent.
    /// </summary>
    public void ReSize(Rectanglef rectf)
    {
        ItemsRectf = new Rectanglef(Padding.Left + rectf.X,
            Padding.Top + rectf.Y,
            rectf.Width - (Padding.Left + Padding.Right),
            rectf.Height - (Padding.Top + Padding.Bottom));

        float itemHeight = PlatformSpec.PanelHeight;

        Rectanglef rect = new(ItemsRectf.X + (-itemHeight / 2) * CornerRadius,
            ItemsRectf.Y, itemHeight, itemHeight);
        CancelButton.ReSize(rect);

        rect = new(ItemsRectf.X + ItemsRectf.Width - itemHeight,
            ItemsRectf.Y, itemHeight, itemHeight);
        OkButton.ReSize(rect);


        // The switch width is recomputed from its item count, as in LoadContent.
        float sWidth = SwitchFuncButtons.LstTextItems.Count * itemHeight;

        Rectanglef swRect = new(ItemsRectf.X + ItemsRectf.Width / 2 - sWidth / 2,
            ItemsRectf.Y, sWidth, itemHeight);
        SwitchFuncButtons.ReSize(swRect);


        //sliders
        float sliderWidth = sWidth;
        float sliderHeight = PlatformSpec.SliderHeight;

        float offsetY = PlatformSpec.ItemsMargin;

        Rectanglef sliderRectf = new(ItemsRectf.X + ItemsRectf.Width / 2 - sliderWidth / 2,
               ItemsRectf.Y - sliderHeight - offsetY, sliderWidth, sliderHeight);
        SliderBrushAlpha.ReSize(sliderRectf, false);

        offsetY += PlatformSpec.ItemsMargin + sliderHeight;
        sliderRectf = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - sliderWidth / 2,
                ItemsRectf.Y - sliderHeight - offsetY, sliderWidth, sliderHeight);
        SliderHardness.ReSize(sliderRectf, false);


        offsetY += PlatformSpec.ItemsMargin + sliderHeight;
        sliderRectf = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - sliderWidth / 2,
                ItemsRectf.Y - sliderHeight - offsetY, sliderWidth, sliderHeight);
        SliderBrushSize.ReSize(sliderRectf, false);

        offsetY += PlatformSpec.ItemsMargin + itemHeight;
        Rectanglef swbRect = new(ItemsRectf.X + ItemsRectf.Width / 2 - sliderWidth / 2,
                ItemsRectf.Y - sliderHeight - offsetY, sliderWidth, itemHeight);
        SwitchMaskButtons.ReSize(swbRect);



        // The incoming rect is unscaled; the stored rects end in device pixels, as after
        // LoadContent.
        Rectf = rectf.Scale(PlatformSpec.Scale);
        ItemsRectf = ItemsRectf.Scale(PlatformSpec.Scale);
        Center = new Vector2(ItemsRectf.X + ItemsRectf.Width / 2, ItemsRectf.Y + ItemsRectf.Height / 2);
    }

    /// <summary>
    /// Ignored once disposing has begun; a disposing call sets IsDisposing at once, so a second
    /// close cannot restart the animation. The component is enabled and shown so that Update drives
    /// the animation.
    /// </summary>
    public void SetMatrixAnimation(AnimationFunction sAnimFunc, AnimationFunction tAnimFunc, float sFrom, float sTo, Vector2 tFrom, Vector2 tTo,
      float duralation, float delay, bool isHide = false, bool isDispose = false)
    {
        if (IsDisposing)
        {
            return;
        }
        if (isDispose)
        {
            IsDisposing= true;
        }
        Enabled = true;
        Visible = true;

        TransformAnimation = new Vector2Animation();
        ScaleAnimation = new FloatAnimation();
        IsHide = isHide;
        IsDispose = isDispose;
        IsComponentAnimation = true;
        // Scale and translation share one duration and delay, so they run in step.
        ScaleAnimation.Init(sFrom, sTo, sAnimFunc, duralation, false, false, delay);
        TransformAnimation.Init(tFrom, tTo, tAnimFunc, duralation, false, false, delay);
    }

    /// <summary>
    /// While the translation runs, the component scales about the top center of Rectf and then
    /// moves. For example, with Rectf (0, 0, 1080, h) and scale 0.8, x = 1080 maps to 540 + 0.8 *
    /// 540 = 972 before the offset.
    /// </summary>
    private void ComponentAnimation(GameTime gameTime)
    {
        if (TransformAnimation.IsAnimation)
        {
            float scaleValue = 0;
            if (ScaleAnimation.IsAnimation)
            {
                scaleValue = ScaleAnimation.Update(gameTime);
            }
            if (scaleValue != 0)
            {
                Vector2 values = TransformAnimation.Update(gameTime);


                MatrixComponentAnimation = Matrix.CreateTranslation(new Vector3(-(Rectf.X + Rectf.Width / 2), -Rectf.Y, 0)) *
                     Matrix.CreateScale(new Vector3(scaleValue, scaleValue, 1)) *
                    Matrix.CreateTranslation(new Vector3(Rectf.X + Rectf.Width / 2, Rectf.Y, 0)) *
                    Matrix.CreateTranslation(new Vector3(values.X, values.Y, 0));
            }
            else
            {
                // A scale of 0, which occurs when the scale animation is not running or is exactly
                // at 0, falls back to a translation-only matrix.
                MatrixComponentAnimation = Matrix.CreateTranslation(new Vector3(TransformAnimation.Update(gameTime), 1));
            }
        }
        else
        {
            // After the translation ends, the component is hidden or unloaded as requested by
            // SetMatrixAnimation.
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


    /// <summary>
    /// Slides each control up from the bottom of the screen; for example, with a height of 1920 and
    /// a button at Y 1740, it starts 180 below its resting place. The OK button is skipped in demo
    /// mode.
    /// </summary>
    private void ComponentOpenAnimation()
    {
        if (!IsDemo)
        {
            OkButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0.0F, 1.0F,
            new Vector2(0F, (PlatformSpec.RealResolution.Height - OkButton.Rectf.Y)),
            Vector2.Zero, Duralation, Delay);
        }


        CancelButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0.0F, 1.0F,
          new Vector2(0F, (PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y)),
          Vector2.Zero, Duralation, Delay);



        SliderSharpen.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0.0F, 1.0F,
           new Vector2(0F, (PlatformSpec.RealResolution.Height - SliderSharpen.Rectf.Y)),
           Vector2.Zero, Duralation, Delay);
    }



    /// <summary>
    /// Each child that is shown animates down with hide and dispose set, so it unloads itself;
    /// children that are not enabled are unloaded at once. The component's own disposing animation
    /// comes last and ends in Unload.
    /// </summary>
    public void ComponentCloseAnimation()
    {
        float dlength = 0.4F;
        if (TextView.Enabled)
        {
            TextView.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1F, 0.8F, Vector2.Zero,
              new Vector2(0F, (PlatformSpec.RealResolution.Height - TextView.Rectf.Y)),
              dlength, Delay, true, true);

        }
        else
        {
            TextView.Unload();
        }

        if (SwitchFuncButtons.Enabled)
        {
            SwitchFuncButtons.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1F, 0.8F, Vector2.Zero,
              new Vector2(0F, (PlatformSpec.RealResolution.Height - SwitchFuncButtons.Rectf.Y)),
              dlength, Delay, true, true);

        }
        else
        {
            SwitchFuncButtons.Unload();
        }
        //OkButton
        if (!IsDemo)
        {
            OkButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1.0F, 0.8F,
          Vector2.Zero, new Vector2(0F, (PlatformSpec.RealResolution.Height - OkButton.Rectf.Y)), dlength, Delay, true, true);
        }
        else
        {
            OkButton.Unload();
        }


        CancelButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1.0F, 0.8F,
         Vector2.Zero, new Vector2(0F, (PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y)),
              dlength, Delay, true, true);


        SliderSharpen.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1F, 0.8F, Vector2.Zero,
           new Vector2(0F, (PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y)),
           dlength, Delay, true, true);



        #region Mod Settings

        ImageMaskView.FadeCloseAnimation();
        // Settings controls are animated out and disposed when the panel is open; otherwise they
        // are unloaded directly.
        if (SwitchFuncButtons.SelectedIndex == 3)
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

        #endregion Mod Settings

        SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1F, 0.8F, Vector2.Zero,
            new Vector2(0F, PlatformSpec.RealResolution.Height - Rectf.Y), dlength, Delay, true, true);
    }



    /// <summary>
    /// Brings in the settings panel; the mask switch is animated only for static textures, matching
    /// its visibility in LoadContent.
    /// </summary>
    private void SettingOpenAnimation()
    {
        SliderBrushSize.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0.0F, 1F,
            new Vector2(0, (PlatformSpec.RealResolution.Height - SliderBrushSize.Rectf.Y)),
            Vector2.Zero, Duralation, Delay);



        SliderHardness.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0.0F, 1F,
            new Vector2(0, (PlatformSpec.RealResolution.Height - SliderHardness.Rectf.Y)),
            Vector2.Zero, Duralation, Delay);



        SliderBrushAlpha.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0.0F, 1F,
            new Vector2(0, (PlatformSpec.RealResolution.Height - SliderBrushAlpha.Rectf.Y)),
            Vector2.Zero, Duralation, Delay);


        if (IsStaticTexture)
        {
            SwitchMaskButtons.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0.0F, 1F,
            new Vector2(0, (PlatformSpec.RealResolution.Height - SwitchMaskButtons.Rectf.Y)),
            Vector2.Zero, Duralation, Delay);
        }
    }

    /// <summary>
    /// Without isDispose the controls only hide, as when leaving the settings mode; with it they
    /// unload. A hidden mask switch (non-static) is unloaded directly when disposing.
    /// </summary>
    private void SettingCloseAnimation(bool isDispose = false)
    {
        float dlength = 0.4F;
        SliderBrushSize.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn,
            1F, 0.6F, Vector2.Zero,
            new Vector2(0F, (PlatformSpec.RealResolution.Height - SliderBrushSize.Rectf.Y)),
            dlength, Delay, true, isDispose);



        SliderHardness.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn,
            1F, 0.6F, Vector2.Zero,
            new Vector2(0F, (PlatformSpec.RealResolution.Height - SliderHardness.Rectf.Y)),
            dlength, Delay, true, isDispose);



        SliderBrushAlpha.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1F, 0.6F, Vector2.Zero,
            new Vector2(0F, (PlatformSpec.RealResolution.Height - SliderBrushAlpha.Rectf.Y)),
            dlength, Delay, true, isDispose);


        if (IsStaticTexture)
        {
            SwitchMaskButtons.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1F, 0.6F, Vector2.Zero,
                new Vector2(0F, (PlatformSpec.RealResolution.Height - SwitchMaskButtons.Rectf.Y)),
                dlength, Delay, true, isDispose);

        }
        else if (isDispose)
        {
            SwitchMaskButtons.Unload();
        }

    }





    // Update called by Screen
    public override void Update(GameTime gameTime)
    {
        // The animations advance before the IsDisposing check, so a close animation still runs to
        // the end and triggers Unload.
        base.Update(gameTime);


        if (IsComponentAnimation)
        {
            ComponentAnimation(gameTime);
        }

        if (StartFromHereAnimation.IsAnimation)
        {
            StartFromHereAnimation.Update(gameTime);
        }

        if (IsDisposing)
        {
            return;
        }

        // While the sharpen slider is held or still animating, each value change refreshes the
        // preview. Once it is released and stable, the else branch calls the finish handler, which
        // clears IsApplyEffectInDraw, so it runs only once per drag.
        if ((SliderSharpen.IsTouchCaptured || SliderSharpen.TAnimation.IsAnimation) &&
            SharpenValue != SliderSharpen.Value)
        {
            SliderSharpenChanged();
        }
        else if (IsApplyEffectInDraw && !SliderSharpen.IsTouchCaptured)
        {
            SliderSharpen_TouchCaptureFinished(null, null);
        }

        // Each brush slider is polled the same way, and only a changed value is forwarded to the
        // mask view.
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

        // Touches are handled once per new shared touch collection; an unchanged index ends Update
        // here.
        if (TCollectionIndex != LoaddedEffects.TCollectionIndex)
        {
            TCollectionIndex = LoaddedEffects.TCollectionIndex;
        }
        else
        {
            return;
        }

        TCollection = LoaddedEffects.TCollection;

        // In settings mode, a touch above the panel restores the last drawing mode, which closes
        // the panel through the selection handler.
        if (!ImageMaskView.IsShowBrushSize && !IsDontTouch && TCollection.Count > 0)
        {
            if (ImageMaskView.PaintMode == PaintModes.Settings)
            {
                if (TCollection[0].Position.Y < CloseSettingsY)
                {
                    SwitchFuncButtons.SetSelectedIndex(LastSelectedIndex);
                }
            }
        }
    }

    /// <summary>
    /// Starts the live preview: a non-static texture shows the preview with a cleared mask, a
    /// static one prepares the value label. The mask view is hidden so that DrawEffect's output is
    /// what the user sees.
    /// </summary>
    private void SliderSharpen_TouchCaptureStarted(object sender, EventArgs e)
    {
        if (!ImageMaskView.IsStaticTexture)
        {
            ImageMaskView.IsShowPreview = true;
            ImageMaskView.UpdateResult();
            ImageMaskView.ClearMask(Color.Black);
        }
        else
        {
            PrepareDrawValues();
            IsDrawValues = true;
        }
        // Captures the mask view's pan and zoom once, so the preview uses the same source region
        // for the whole drag.
        CalcSourceRect();
        IsApplyEffectInDraw = true;

        ImageMaskView.Enabled = false;
        ImageMaskView.Visible = false;
        SliderTouchCaptureStart = true;
    }

    /// <summary>
    /// Ends a sharpen drag. The first real drag reveals the function switch, unlocks the mask view
    /// and stops the hint; then the preview is turned off and the chosen intensity is baked into
    /// Text2DEffLerp.
    /// </summary>
    private void SliderSharpen_TouchCaptureFinished(object sender, EventArgs e)
    {
        if (!SwitchFuncButtons.Visible && !SwitchFuncButtons.Enabled && SliderTouchCaptureStart)
        {
            ImageMaskView.IsDontTouch = false;
            SwitchFuncButtons.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0.0F, 1.0F,
            new Vector2(0F, (PlatformSpec.RealResolution.Height - SwitchFuncButtons.Rectf.Y)),
                        Vector2.Zero, Duralation, Delay);
        }
       
        if (StartFromHereAnimation.IsAnimation && SliderTouchCaptureStart)
        {
            StartFromHereAnimation.Stop();
            TextView.FadeCloseAnimation();
        }
        SliderTouchCaptureStart= false;


        ImageMaskView.ShowBeforeAfterButton();
        if (!ImageMaskView.IsStaticTexture)
        {
            SwitchFuncButtons.SetSelectedIndex(1);
            ImageMaskView.IsShowPreview = false;
        }

        IsDrawValues = false; 

        IsApplyEffectInDraw = false;
        ImageMaskView.Enabled = true;
        ImageMaskView.Visible = true;


        // Rewrites Text2DEffLerp, the texture handed to the mask view by ref, from the mask view's
        // result backup at the new intensity.
        ApplyEffect(ref ImageMaskView.Text2DResultBackup);
        if (ImageMaskView.IsStaticTexture)
        {
            // Asks the mask view to refresh its layout on its next draw.
            ImageMaskView.IsUpdateLayoutInDraw = true;
        }
    }

    private void Slider_TouchCaptureFinished(object sender, EventArgs e)
    {
        ImageMaskView.IsShowBrushSize = false;
    }

    /// <summary>
    /// Shows the brush-size preview only while a brush slider is held.
    /// </summary>
    private void Slider_TouchCaptureStarted(object sender, EventArgs e)
    {
        ImageMaskView.IsShowBrushSize = true;
    }

    private void SliderBrushSizeChanged()
    {
        // Hardness and size always go to the mask view together, so each change re-sends both
        // current values.
        BrushSizeValue = SliderBrushSize.Value;
        ImageMaskView.UpdateBrush(HardnessValue, BrushSizeValue);
    }

    /// <summary>
    /// Called from Update only when the value actually changed; it refreshes the label and keeps
    /// the preview on.
    /// </summary>
    private void SliderSharpenChanged()
    {
        SharpenValue = SliderSharpen.Value;

        PrepareDrawValues();
        IsApplyEffectInDraw = true;
    }

    private void PrepareDrawValues()
    {
        // For example, SharpenValue 0.42 formats as " 42" and is appended to the localized label;
        // the format rounds to whole percent.
        DrawValues = StringLczSharpen + (SharpenValue * 100).ToString(" 0");

        float onScreenTextHeight = 1F;

        FullTextSize = Font.MeasureString(DrawValues);

        // The scale makes the text's measured height equal OnScreenTextHeight; for example, target
        // 40 and measured 20 give 2. The origin is half the unscaled size, and DrawText uses only
        // its X to center the text.
        TextScale = PlatformSpec.OnScreenTextHeight * onScreenTextHeight / FullTextSize.Y;

        textSize = FullTextSize * TextScale;

        TextSizeOrigin = FullTextSize / 2;
    }

    private void SliderBrushAlphaChanged()
    {
        // The cast truncates, so 37.8 becomes 37.
        BrushAlphaValue = (int)SliderBrushAlpha.Value;
        ImageMaskView.SetBrushAlpha(BrushAlphaValue);
    }

    private void SliderHardnessChanged()
    {
        HardnessValue = SliderHardness.Value;
        ImageMaskView.UpdateBrush(HardnessValue, BrushSizeValue);
    }


    /// <summary>
    /// Clear and Fill also set the mode restored after settings, to Paint after Clear and Eraser
    /// after Fill, unless Move was the last mode.
    /// </summary>
    private void SwitchMaskButtons_ItemSelected(object sender, ItemSelectedEventArgs e)
    {
        switch (e.Index)
        {
            case 0:
                ImageMaskView.InvertMask();
                break;

            case 1:
                ImageMaskView.ClearMask(Color.Black);
                if (LastSelectedIndex != 0)
                {
                    LastSelectedIndex = 1;
                }
                break;

            case 2:
                ImageMaskView.ClearMask(Color.White);
                if (LastSelectedIndex != 0)
                {
                    LastSelectedIndex = 2;
                }
                break;
        }
    }
    /// <summary>
    /// Leaving index 3 hides the settings panel without disposing it. Modes 0 to 2 are remembered
    /// in LastSelectedIndex, and index 3 does not overwrite it, so the previous mode can be
    /// restored.
    /// </summary>
    private void SwitchFuncButtons_ItemSelected(object sender, ItemSelectedEventArgs e)
    {
        if (e.Index != 3 && e.LastIndex == 3)
        {
            SettingCloseAnimation();
        }

        switch (e.Index)
        {
            case 0:
                ImageMaskView.PaintMode = PaintModes.Move;
                LastSelectedIndex = 0;
                break;

            case 1:
                ImageMaskView.PaintMode = PaintModes.Paint;
                LastSelectedIndex = 1;
                break;

            case 2:
                ImageMaskView.PaintMode = PaintModes.Eraser;
                LastSelectedIndex = 2;
                break;

            case 3:
                ImageMaskView.PaintMode = PaintModes.Settings;
                SettingOpenAnimation();
                break;
        }

    }
    /// <summary>
    /// Resets the screen for another run: after a demo it widens the brush-size minimum to the
    /// non-demo value and hides that slider. It then clears the result, resets the intensity to 0,
    /// hides the function switch, and restarts the hint with its counter at 0.
    /// </summary>
    public void Clean()
    {

        //change params for real effect mod
        if (IsDemo)
        {
            IsDemoFinished = true;

            float oldMinValue = SliderBrushSize.Min;
            // Dividing by 100 / 80 = 1.25 rescales the minimum computed with the demo ratio.
            SliderBrushSize.ReInit(oldMinValue / (BrushSizeMinRatio / BrushSizeMinRatioForDemo), 1F, BrushSizeValue);
            SliderBrushSize.Enabled = false;
            SliderBrushSize.Visible = false;
        }
        ImageMaskView.ClearResult(Color.White);
        SliderSharpen.SelectValue(0F, true);
        SwitchFuncButtons.Enabled = false;
        SwitchFuncButtons.Visible = false;

        TextView.Visible = true;
        TextView.Enabled = true;
        StartFromHereDialogShowIndex = 0;
        StartFromHereAnimation.Init(0, 1F, (AnimationFunction)Elastic.EaseInOut,
            2.0F, false, false, 0.0F);
    }
    /// <summary>
    /// Unsubscribes first, so a second click cannot start another close.
    /// </summary>
    private void CancelButton_Clicked(object sender, EventArgs e)
    {
        if (!IsStaticTexture)
        {
            ImageMaskView.ClearResult(Color.White);
        }
        CancelButton.Clicked -= CancelButton_Clicked;

        ComponentCloseAnimation();

        if (SwitchFuncButtons.SelectedIndex == 4)
        {
            SettingCloseAnimation();
        }

    }
    private void OkButton_Clicked(object sender, EventArgs e)
    {
        // The result is saved before the close animation starts unloading the mask view's
        // controls.
        ImageMaskView.SaveResult();
        OkButton.Clicked -= OkButton_Clicked;

        ComponentCloseAnimation();

        if (SwitchFuncButtons.SelectedIndex == 4)
        {
            SettingCloseAnimation();
        }
    }

    /// <summary>
    /// The preview is drawn before the child components draw above it; the label bar spans the full
    /// screen width at the top of the items rect.
    /// </summary>
    public override void Draw(GameTime gameTime)
    {
        if (IsApplyEffectInDraw)
        {
            DrawEffect();
        }

        if (IsDrawValues)
        {

            DrawRect(new Vector2(ItemsRectf.X, ItemsRectf.Y), new Vector2(PlatformSpec.RealResolution.Width,  textSize.Y));
            DrawText(DrawValues, new Vector2(Center.X, ItemsRectf.Y + 5 * PlatformSpec.Scale),
                PlatformSpec.OnScreenTextHeight * 2F, TextScale, TextSizeOrigin);
        }

        base.Draw(gameTime);
    }

    /// <summary>
    /// Stretches the 1x1 texture by the size in pixels, with 10 * Scale added to the height as
    /// padding below the text.
    /// </summary>
    private void DrawRect(Vector2 pos, Vector2 size)
    {

        float width = size.X;
        float height = size.Y;

        Vector2 scale = new Vector2(width, height + 10 * PlatformSpec.Scale);

        SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
        SBatch.Draw(
              Text2dPoint, pos, null, PlatformSpec.OnScreenTextBgColor, 0, Vector2.Zero, scale, SpriteEffects.None, 0
              );
        SBatch.End();
    }

    /// <summary>
    /// Only the origin's X is used, so the text is centered horizontally on pos and hangs down from
    /// pos.Y.
    /// </summary>
    private void DrawText(string value, Vector2 pos, float onScreenTextHeight, float textScale, Vector2 textOrigin)
    {

        SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
        SBatch.DrawString(Font, value, pos, PlatformSpec.OnScreenTextColor,
            0F, new Vector2(textOrigin.X, 0F), textScale, SpriteEffects.None, 1F);
        SBatch.End();
    }

    /// <summary>
    /// Blends text2d toward Text2DEff at SharpenValue with the 1x1 mask, so the whole image gets
    /// one intensity; the ref parameter is only read.
    /// </summary>
    private void ApplyEffect(ref Texture2D text2d)
    {
        GraphicsDevice.SetRenderTarget(Text2DEffLerp);
        GraphicsDevice.Clear(Color.White);
        SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
        LoaddedEffects.Lerp.Parameters["intensity"].SetValue(SharpenValue);
        LoaddedEffects.Lerp.Parameters["blendTexture"].SetValue(Text2DEff);
        LoaddedEffects.Lerp.Parameters["inputTextureMask"].SetValue(Text2dPoint);
        LoaddedEffects.Lerp.CurrentTechnique.Passes[0].Apply();
        SBatch.Draw(text2d, Vector2.Zero, Color.White);
        SBatch.End();
        GraphicsDevice.SetRenderTarget(null);
    }

    /// <summary>
    /// Three passes with the region from CalcSourceRect: the unsharpened backup, then the same
    /// region blended at SharpenValue through the painted mask, then the background strip on top.
    /// </summary>
    private void DrawEffect()
    {
        Texture2D text = ImageMaskView.Text2DResultBackup;

        SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
        SBatch.Draw(text, SpritePos + Rectf.Location, new Rectangle(SourceRect.X, SourceRect.Y, SourceRect.Width, SourceRect.Height),
            Color.White, 0F, Vector2.Zero, ImageMaskView.SpriteScale, SpriteEffects.None, 0);
        SBatch.End();

        SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
        LoaddedEffects.Lerp.Parameters["intensity"].SetValue(SharpenValue);
        LoaddedEffects.Lerp.Parameters["blendTexture"].SetValue(Text2DEff);
        LoaddedEffects.Lerp.Parameters["inputTextureMask"].SetValue(ImageMaskView.PaintView.RT2dPaintBackup);
        LoaddedEffects.Lerp.CurrentTechnique.Passes[0].Apply();
        SBatch.Draw(text, SpritePos + Rectf.Location, new Rectangle(SourceRect.X, SourceRect.Y, SourceRect.Width, SourceRect.Height),
            Color.White, 0F, Vector2.Zero, ImageMaskView.SpriteScale, SpriteEffects.None, 0);
        SBatch.End();

        SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
        SBatch.Draw(Rt2dBgClip, BgPos, null, Color.White, 0, Vector2.Zero, Vector2.One, SpriteEffects.None, 0
            );
        SBatch.End();
    }

    private Vector2 SpritePos;
    private Rectangle SourceRect;

    /// <summary>
    /// Maps the visible part of the mask view to texture pixels. For example, SpritePos (-200, 50)
    /// at scale 2 gives x = 100 and y = 0, and width 1080 / 2 = 540, clamped to the texture size.
    /// Rounding remainders are added to the draw position, so x = 100.3 gives a source X of 100 and
    /// a position X of -0.3.
    /// </summary>
    private void CalcSourceRect()
    {
        Texture2D text = ImageMaskView.Text2DResultBackup;

        float x = ImageMaskView.SpritePos.X > 0 ? 0 :
            -ImageMaskView.SpritePos.X / ImageMaskView.SpriteScale;
        float y = ImageMaskView.SpritePos.Y > 0 ? 0 :
            -ImageMaskView.SpritePos.Y / ImageMaskView.SpriteScale;


        float width = Rectf.Width / ImageMaskView.SpriteScale;
        float height = Rectf.Height / ImageMaskView.SpriteScale;

        if (width > text.Width)
        {
            width = text.Width;
        }

        if (height > text.Height)
        {
            height = text.Height;
        }

        int posX = (int)Math.Round(x);
        int poxY = (int)Math.Round(y);

        float diffX = posX - x;
        float diffY = poxY - y;


        SourceRect = new Rectangle(posX, poxY, (int)Math.Round(width), (int)Math.Round(height));

        // A negative view offset is already consumed by the source rect, so the draw position is
        // clamped to 0.
        SpritePos = new Vector2(ImageMaskView.SpritePos.X < 0 ? 0 : ImageMaskView.SpritePos.X,
            ImageMaskView.SpritePos.Y < 0 ? 0 : ImageMaskView.SpritePos.Y);
        SpritePos += new Vector2(diffX, diffY);
    }

    #region Dispose
    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
    }

    protected override void UnloadContent()
    {
        base.UnloadContent();
    }

    /// <summary>
    /// Removes this component from the game, unloads its animations, and disposes the 1x1 texture,
    /// the sharpened texture and the background strip before disposing the component itself.
    /// </summary>
    public void Unload()
    {
        Enabled = false;
        Visible = false;

        Game.Components.Remove(this);

        if (TransformAnimation != null)
        {
            TransformAnimation.Unload();
        }
        if (ScaleAnimation != null)
        {
            ScaleAnimation.Unload();
        }
        StartFromHereAnimation.Unload();

        Text2dPoint.Dispose();
        Text2dPoint = null;

        Text2DEff.Dispose();
        Text2DEff = null;

        if (Rt2dBgClip != null)
        {
            Rt2dBgClip.Dispose();
            Rt2dBgClip = null;
        }

        base.Dispose();
    }
    #endregion Dispose

    protected override void OnVisibleChanged(object sender, EventArgs args)
    {
        base.OnVisibleChanged(sender, args);
    }

    protected override void OnEnabledChanged(object sender, EventArgs args)
    {
        base.OnEnabledChanged(sender, args);
    }
    #endregion code
}
