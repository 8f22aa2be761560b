/*
 * Builds a touch screen for editing a smoothing mask over an image. LoadContent draws a smoothed
 * copy of the source texture through the Smooth effect into a render target and gives both
 * textures to a UIImageMaskView. It then lays out Cancel and Ok buttons, a four-item mode switch
 * and a hidden settings panel of three sliders and a three-item mask-action switch, each
 * registered in Game.Components. Update copies slider values into the mask view while a slider is
 * touched or animating, and it leaves Settings mode when a new touch lands above the panel.
 * Children enter and leave through their own matrix animations, and the component's own scale and
 * translation animation hides or unloads it when it ends. LoadContent must run before ReSize,
 * Update or ComponentCloseAnimation, because they use the children it creates.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework;
using SharedClasses;
using XNAAnimation;

namespace XnaUI;

public class SmoothComp : DrawableGameComponent
{
    /// <summary>
    /// Duration passed to every open animation; the close animations use their own 0.4 instead.
    /// </summary>
    float Duralation = 1;
    private SpriteBatch SBatch;

    public UIButtonView CancelButton { get; private set; }
    public UIButtonView OkButton { get; private set; }
    public bool IsDisposing { get; private set; } = false;
    UISwitchView SwitchFuncButtons;
    UISliderView SliderHardness;
    UISliderView SliderBrushSize;
    UISliderView SliderBrushAlpha;
    UISwitchButtonView SwitchMaskButtons;
    UIImageMaskView ImageMaskView;
    Texture2D Text2dPoint;
    Texture2D Text2DSource;
    /// <summary>
    /// Start delay handed to every child animation; nothing here changes it from 0.
    /// </summary>
    float Delay = 0;
    /// <summary>
    /// Drawing mode (0 Move, 1 Paint, 2 Eraser) to return to when Settings is left by touching
    /// above the panel; the Clear and Fill actions can also rewrite it.
    /// </summary>
    int LastSelectedIndex;

    /// <summary>
    /// Shared by the hardness slider and the mask brush; it starts at the float default of 0.
    /// </summary>
    float HardnessValue;
    /// <summary>
    /// Value passed to PaintView.GetBrushSize for the smallest brush when IsDemo is set; Clean
    /// relies on the 100/50 = 2 ratio with BrushSizeMinRatio to widen the slider after the demo.
    /// </summary>
    private float BrushSizeMinRatioForDemo = 50;
    private float BrushSizeMinRatio = 100;
    /// <summary>
    /// Starts as a 0.3 fraction of the slider span; LoadContent remaps it into [brushSizeMinRatio,
    /// 1].
    /// </summary>
    float BrushSizeValue = 0.3f;
    /// <summary>
    /// Opacity on the 1 to 100 slider scale, kept as an int.
    /// </summary>
    int BrushAlphaValue=5;
    Vector2 Center;
    /// <summary>
    /// Latest touch snapshot from LoaddedEffects, taken only when its index has changed.
    /// </summary>
    TouchCollection TCollection;
    public bool IsDemoFinished = false;
    /// <summary>
    /// Must be set before LoadContent: it picks the smallest brush size, whether the brush size
    /// shows after loading, and whether the Ok button animates or is unloaded.
    /// </summary>
    public bool IsDemo = false;

    bool _IsDontTouch = false;
    
    /// <summary>
    /// When true, Update does not leave Settings mode on a touch above the panel.
    /// </summary>
    public bool IsDontTouch
    {
        get { return _IsDontTouch; }
        set
        {
            _IsDontTouch = value;
        }
    }

    /// <summary>
    /// Insets ItemsRectf inside Rectf; it is read in LoadContent and ReSize, so set it before those
    /// run.
    /// </summary>
    public Margin Padding = new Margin();
    /// <summary>
    /// Holds the unscaled rectangle from the constructor until LoadContent or ReSize replaces it
    /// with a copy multiplied by PlatformSpec.Scale.
    /// </summary>
    public Rectanglef Rectf { get; private set; }
    public Rectanglef ItemsRectf { get; private set; }
    /// <summary>
    /// Also shifts the Cancel button left by half the panel height times this value.
    /// </summary>
    public float CornerRadius = PlatformSpec.ItemsCornerRadius;
    /// <summary>
    /// Copied to the mask view in LoadContent, so changes after loading have no effect.
    /// </summary>
    public bool IsDisposeSourceAfterUnload = false;

    /// <summary>
    /// The texture is taken by ref but only stored in Text2DSource; nothing is built until
    /// LoadContent.
    /// </summary>
    public SmoothComp(Game game, Rectanglef rect, ref Texture2D text2DSource
        ) : base(game)
    {
        Rectf = rect;
        Text2DSource = text2DSource;
    }
    public override void Initialize()
    {
        base.Initialize();
    }

    /// <summary>
    /// Divides each side of Rectf by PlatformSpec.Scale, giving unscaled units once LoadContent or
    /// ReSize has scaled Rectf. For example, Scale 2 and a scaled width of 800 give 400.
    /// </summary>
    public Rectanglef GetRectf()
    {
        return new Rectanglef(Rectf.X / PlatformSpec.Scale, Rectf.Y / PlatformSpec.Scale, Rectf.Width / PlatformSpec.Scale, Rectf.Height / PlatformSpec.Scale);
    }
    protected override void LoadContent()
    {
        // The SpriteBatch must already be registered in Game.Services.
        SBatch = (SpriteBatch)Game.Services.GetService(typeof(SpriteBatch));
        Text2dPoint = XnaHelper.CreateTexture2d(GraphicsDevice, 1, 1);
        // Fills the 1x1 texture with -1, which sets every bit of the packed color, giving opaque
        // white.
        Text2dPoint.SetData(new int[] { -1 });

        // Rectf shrunk by Padding; for example, Rectf (0,0,800,600) with 10 on every side gives
        // (10,10,780,580).
        ItemsRectf = new Rectanglef(Padding.Left + Rectf.X, Padding.Top + Rectf.Y,
       Rectf.Width - (Padding.Left + Padding.Right), Rectf.Height - (Padding.Bottom + Padding.Top));

        float panelHeight = PlatformSpec.PanelHeight;

        // Top y of the bottom button row: the bottom of the items area minus one panel height and
        // one margin. For example, Y 10, height 580, panel 80 and margin 10 give 500.
        float bottomCenter = ItemsRectf.Y + ItemsRectf.Height - (PlatformSpec.PanelHeight + PlatformSpec.ItemsMargin);

        // The render target matches the source size, so the smoothed copy lines up pixel for pixel
        // with Text2DSource.
        RenderTarget2D renderSmooth = XnaHelper.CreateRenderTarget(GraphicsDevice, Text2DSource.Width,
        Text2DSource.Height);

        GraphicsDevice.SetRenderTarget(renderSmooth);
        GraphicsDevice.Clear(Color.White);

        // AspectRatio is height over width; a 1000x500 source gives 0.5.
        LoaddedEffects.Smooth.Parameters["AspectRatio"].SetValue((float)Text2DSource.Height / (float)Text2DSource.Width);
        LoaddedEffects.Smooth.Parameters["Intensity"].SetValue(0.85f);

        // With Immediate sort mode, the pass applied after Begin stays in force for the Draw that
        // follows, so the source is drawn through the Smooth effect.
        SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
        LoaddedEffects.Smooth.CurrentTechnique.Passes[0].Apply();
        SBatch.Draw(Text2DSource, Vector2.Zero, Color.White);
        SBatch.End();

        // Switches drawing back to the back buffer; without it, later drawing would land in
        // renderSmooth.
        GraphicsDevice.SetRenderTarget(null);

        // The mask view fills the items area from its top down to one margin above the bottom
        // button row.
        Rectanglef rect2 = new Rectanglef(ItemsRectf.X, ItemsRectf.Y, ItemsRectf.Width, bottomCenter - ItemsRectf.Y - PlatformSpec.ItemsMargin);

        float maxBrushSizeRatio = 6;

        // The smoothed render target is passed for both texture arguments after the source.
        ImageMaskView = new UIImageMaskView(Game, rect2,
            ref Text2DSource, ref renderSmooth,
            ref renderSmooth, Color.Black, HardnessValue, BrushSizeValue)
        {
            IsShowBrushSizeAfterLoaded = !IsDemo,
            IsDisposeSourceAfterUnload = IsDisposeSourceAfterUnload,
            IsPaintViewVisible = false,
            IsStaticTexture = true,
            IsShowBrushSizeValue = true,
            IsInitWithFadeAnimation = true,
            BgColor = Color.Blue,
            ControlBgColor = Color.Transparent,
            BrushColor = Color.White,
            MinScale = 1f,
            MaxScale = PlatformSpec.MaxScale,
            FadeAnimDuralation = 0.5f,
            IsShowBrushCursor = true,
            IsShowBrushSize = false,
            IsShowPreview = false,
            IsShowPreviewOnTouch = false,
            PaintViewMaxSize = PlatformSpec.PaintViewMaxSize,
            MaxBrushSizeRatio = maxBrushSizeRatio,
            BrushAlpha = BrushAlphaValue

        };

        // Initialize has to run before PaintView is read on the next line.
        Game.Components.Add(ImageMaskView);
        ImageMaskView.Initialize();     
        float brushSizeMaxValue = ImageMaskView.PaintView.GetBrushSize(maxBrushSizeRatio);
        float brushSizeMinValue = IsDemo ? BrushSizeMinRatioForDemo : BrushSizeMinRatio;
        // The slider minimum is the chosen smallest brush size as a fraction of the size at
        // maxBrushSizeRatio. If GetBrushSize returned 120 for 6 and 30 for 100, the ratio would be
        // 0.25, and 0.3 would then map to 0.25 + 0.75 * 0.3 = 0.475.
        float brushSizeMinRatio = ImageMaskView.PaintView.GetBrushSize(brushSizeMinValue) / brushSizeMaxValue;   
        BrushSizeValue = brushSizeMinRatio + (1 - brushSizeMinRatio) * BrushSizeValue;

        // The Cancel button sits on the bottom row, pulled left of the items area by panelHeight /
        // 2 * CornerRadius.
        Rectanglef rect21 = new Rectanglef(ItemsRectf.X + -panelHeight / 2f * CornerRadius, bottomCenter, panelHeight, panelHeight);
        CancelButton = new UIButtonView(Game, rect21, SwitchModes.TextAndIcon, "Content/ComponentIcons/Cancel.png", null, ButtonContentModes.TextTopAndIconBottom)
        { 
            IsBackButton = true,
            CornerRadius = CornerRadius,
            BorderThickness = 1 * PlatformSpec.Scale,
            TextScaleHeightRatio = 0.15f,
            IconCenterIsCornerRadius = true,
            BgColor = Color.Transparent,
            TextColor =PlatformSpec.UITextColor,
            ItemsBgColor = PlatformSpec.UIItemsBgColor,
            BorderColor = PlatformSpec.UIBorderColor,
            ThumbColor = PlatformSpec.UIThumbColor

        };

        CancelButton.Initialize();
        // Both buttons start disabled and hidden; ComponentOpenAnimation below starts their
        // animations.
        CancelButton.Enabled = false;CancelButton.Visible = false;
        Game.Components.Add(CancelButton);
        // Each click handler unsubscribes itself, so a second click cannot save, clear or close
        // again.
        CancelButton.Clicked += CancelButton_Clicked;

        Rectanglef rect22 = new Rectanglef(ItemsRectf.X + ItemsRectf.Width - panelHeight, bottomCenter, panelHeight, panelHeight);
        OkButton = new UIButtonView(Game, rect22, SwitchModes.TextAndIcon, "Content/ComponentIcons/Ok.png", null, ButtonContentModes.TextTopAndIconBottom)
        {  
            CornerRadius = CornerRadius,
            BorderThickness = 1 * PlatformSpec.Scale,
            TextScaleHeightRatio = 0.25f,
            IconCenterIsCornerRadius = false,
            BgColor = Color.Transparent,
            TextColor = Color.White,
            ItemsBgColor = PlatformSpec.UIItemsBgColor,
            BorderColor = PlatformSpec.UIBorderColor,
            ThumbColor = PlatformSpec.UIThumbColor
        };

        OkButton.Initialize();
        OkButton.Enabled = false; OkButton.Visible = false;
        Game.Components.Add(OkButton);
        OkButton.Clicked += OkButton_Clicked;

        // Item order matters: SwitchFuncButtons_ItemSelected maps indexes 0 to 3 to Move, Paint,
        // Eraser and Settings, and the icon list must follow the same order.
        List<string> texts = new List<string>();
        texts.Add(Strings.GetString("Move"));
        texts.Add(Strings.GetString("Smooth"));
        texts.Add(Strings.GetString("Eraser"));
        texts.Add(Strings.GetString("Settings"));

        List<string> imagesPath = new List<string>();
        imagesPath.Add("Content/ComponentIcons/MultiTouch.png");
        imagesPath.Add("Content/ComponentIcons/Smoother.png");
        imagesPath.Add("Content/ComponentIcons/Eraser.png");
        imagesPath.Add("Content/ComponentIcons/CompSettings.png");


        // One panel-height cell per item, centred; for example, 4 items with an 80 panel give a
        // row 320 wide.
        float switchFuncButtonsWidth = texts.Count * panelHeight;
        Rectanglef rect23 = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - switchFuncButtonsWidth / 2, bottomCenter, switchFuncButtonsWidth, panelHeight);

        // Index 1 is Paint, the mode the screen opens in.
        int actionIndex = 1;
        SwitchFuncButtons = new UISwitchView(Game, rect23, texts, imagesPath, actionIndex)
        {            
            BorderThickness = 1 * PlatformSpec.Scale,
            CornerRadius = 0.7f,
            ThumbScale = 0.97f,
            TextScaleHeightRatio = 0.18f,
            RoundCornerMode = RoundCornerModes.One, SwitchMode = SwitchModes.TextAndIcon,
            TextColor = PlatformSpec.UITextColor,
            BgColor = Color.Transparent,
            BorderColor = PlatformSpec.UIBorderColor,
            ItemsBgColor = PlatformSpec.UIItemsBgColor,
            ThumbColor = PlatformSpec.UIThumbColor
        };

        SwitchFuncButtons.Initialize();
        Game.Components.Add(SwitchFuncButtons);
        SwitchFuncButtons.ItemSelected += SwitchFuncButtons_ItemSelected;

        // The settings controls stack upward from the bottom row: each rectangle's y is
        // bottomCenter - (h + m), and m grows by one margin plus the row height each time. With h
        // 40, margin 10 and panel 80, opacity sits at -50, hardness at -100, brush size at -150
        // and the mask row at -240, with its 80 height ending 10 above the brush-size slider.
        float a = switchFuncButtonsWidth;
        float h = PlatformSpec.SliderHeight;
        float m = PlatformSpec.ItemsMargin;

        Rectanglef rect24 = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - a / 2, bottomCenter - (h + m), a, h);

        SliderBrushAlpha = new UISliderView(Game, rect24, 1, 100, BrushAlphaValue)
        { FloatingPoint = true, CenterText = Strings.GetString("Opacity"), CornerRadius = 1,
        IsCalcValueInAnimation = true,            
            ThumbScaleB = 0.95f, MaxDuralation = 0.2f, BorderThickness = 1 * PlatformSpec.Scale,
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
        Game.Components.Add(SliderBrushAlpha);
        // Pressing any slider turns on the brush size display in the mask view, and releasing it
        // turns the display off.
        SliderBrushAlpha.TouchCaptureStarted += Slider_TouchCaptureStarted;
        SliderBrushAlpha.TouchCaptureFinished += Slider_TouchCaptureFinished;
        m += PlatformSpec.ItemsMargin + h;

        Rectanglef rect25 = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - a / 2, bottomCenter - (h + m), a, h);
        SliderHardness = new UISliderView(Game, rect25, 0, 1, HardnessValue)
        {
            FloatingPoint = true, CenterText = Strings.GetString("Hardness"),
            IsCalcValueInAnimation = true,
            CornerRadius = 1, ThumbScaleB = 0.95f, MaxDuralation = 0.2f,
            BorderThickness = 1 * PlatformSpec.Scale,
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
        Game.Components.Add(SliderHardness);
        SliderHardness.TouchCaptureStarted += Slider_TouchCaptureStarted;
        SliderHardness.TouchCaptureFinished += Slider_TouchCaptureFinished;
        m += PlatformSpec.ItemsMargin + h;

        Rectanglef rect26 = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - a / 2,
              bottomCenter - (h + m), a, h);
        // The range starts at the ratio computed above, so the smallest brush the slider can reach
        // is the size chosen for demo or normal use.
        SliderBrushSize = new UISliderView(Game, rect26, brushSizeMinRatio, 1, BrushSizeValue)
        {
            FloatingPoint = true, CenterText = Strings.GetString("Brush Size"),
            IsCalcValueInAnimation = true,
            CornerRadius = 1, ThumbScaleB = 0.95f, MaxDuralation = 0.2f,
            BorderThickness = 1 * PlatformSpec.Scale,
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
        Game.Components.Add(SliderBrushSize);
        SliderBrushSize.TouchCaptureStarted += Slider_TouchCaptureStarted;
        SliderBrushSize.TouchCaptureFinished += Slider_TouchCaptureFinished;

        // Pushes the remapped brush size to the mask view, because the view was built with the
        // unmapped 0.3.
        ImageMaskView.UpdateBrush(HardnessValue, BrushSizeValue);

        m += PlatformSpec.ItemsMargin + panelHeight;

        Rectanglef rect27 = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - a / 2,
            bottomCenter - (h + m), a, panelHeight);


        List<string> texts2 = new List<string>();
        texts2.Add(Strings.GetString("Invert"));
        texts2.Add(Strings.GetString("Clear"));
        texts2.Add(Strings.GetString("Fill"));

        List<string> imagesPath2 = new List<string>();
        imagesPath2.Add("Content/ComponentIcons/Invert.png");
        imagesPath2.Add("Content/ComponentIcons/Clear.png");
        imagesPath2.Add("Content/ComponentIcons/Fill.png");

        // These items act as one-shot actions (Invert, Clear, Fill) handled in
        // SwitchMaskButtons_ItemSelected.
        SwitchMaskButtons = new UISwitchButtonView(Game, rect27, texts2, imagesPath2)
        {            
            BorderThickness = 1 * PlatformSpec.Scale,
            CornerRadius = 0.7f,
            ThumbScale = 1f,
            TextScaleHeightRatio = 0.18f,
            RoundCornerMode = RoundCornerModes.One, SwitchMode = SwitchModes.TextAndIcon,
            BorderMode = BorderModes.Single,
            UnselectItemAfterMouseCaptureFinished = true,
        BgColor = Color.Transparent,
            BorderColor = PlatformSpec.UIBorderColor,
            ItemsBgColor = PlatformSpec.UIItemsBgColor,
            ThumbColor = PlatformSpec.UIThumbColor,
            TextColor = PlatformSpec.UITextColor
        };

        SwitchMaskButtons.Initialize();
        Game.Components.Add(SwitchMaskButtons);
        SwitchMaskButtons.ItemSelected += SwitchMaskButtons_ItemSelected;

        // The layout above uses unscaled units; from here on, Rectf, ItemsRectf and Center are
        // kept scaled.
        Rectf = Rectf.Scale(PlatformSpec.Scale);
        ItemsRectf = ItemsRectf.Scale(PlatformSpec.Scale);
        Center = new Vector2(ItemsRectf.X + ItemsRectf.Width / 2, ItemsRectf.Y + ItemsRectf.Height / 2);
        

        ComponentOpenAnimation();
        // The settings controls stay disabled until Settings is selected and SettingOpenAnimation
        // runs.
        SwitchMaskButtons.Enabled = false;
        SliderBrushSize.Enabled = false; SliderHardness.Enabled = false; SliderBrushAlpha.Enabled = false;
        // Runs the mode handler by hand to apply Paint; LastIndex -1 keeps it from running the
        // settings close animation.
        SwitchFuncButtons_ItemSelected(null, new ItemSelectedEventArgs
        {
            Index = actionIndex, LastIndex = -1
        });
        base.LoadContent();
    }
    /// <summary>
    /// Repeats the LoadContent layout for a new rectangle, but places the button row at
    /// ItemsRectf.Y itself and stacks the sliders and mask row above that y. It needs the children
    /// built by LoadContent.
    /// </summary>
    public void ReSize(Rectanglef rectf)
    {
        ItemsRectf = new Rectanglef(Padding.Left + rectf.X, Padding.Top + rectf.Y,
        rectf.Width - (Padding.Left + Padding.Right), rectf.Height - (Padding.Bottom + Padding.Top));
       
        float panelHeight = PlatformSpec.PanelHeight;

        Rectanglef rect21 = new Rectanglef(ItemsRectf.X + -panelHeight / 2f * CornerRadius, ItemsRectf.Y, panelHeight, panelHeight);
        CancelButton.ReSize(rect21);

        Rectanglef rect22 = new Rectanglef(ItemsRectf.X + ItemsRectf.Width - panelHeight, ItemsRectf.Y, panelHeight, panelHeight);
        OkButton.ReSize(rect22);
        
        // The width comes from the switch's own item count, so it matches the row built in
        // LoadContent.
        float switchFuncButtonsWidth = SwitchFuncButtons.LstTextItems.Count * panelHeight;
        Rectanglef rect23 = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - switchFuncButtonsWidth / 2, ItemsRectf.Y, switchFuncButtonsWidth, panelHeight);
        SwitchFuncButtons.ReSize(rect23);

        float a = switchFuncButtonsWidth;
        float h = PlatformSpec.SliderHeight;
        float m = PlatformSpec.ItemsMargin;
        
        Rectanglef rect24 = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - a / 2, ItemsRectf.Y - (h + m), a, h);       
        SliderBrushAlpha.ReSize(rect24, false);

        m += PlatformSpec.ItemsMargin + h;

        Rectanglef rect25 = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - a / 2, ItemsRectf.Y - (h + m), a, h);
        SliderHardness.ReSize(rect25, false);

        m += PlatformSpec.ItemsMargin + h;

        Rectanglef rect26 = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - a / 2, ItemsRectf.Y - (h + m), a, h);               
        SliderBrushSize.ReSize(rect26, false);
       
        m += PlatformSpec.ItemsMargin + panelHeight;

        Rectanglef rect27 = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - a / 2, ItemsRectf.Y - (h + m), a, panelHeight);
        SwitchMaskButtons.ReSize(rect27);
      
       
        // Rectf becomes the new rectangle scaled by PlatformSpec.Scale, like the scaling at the
        // end of LoadContent.
        Rectf = rectf.Scale(PlatformSpec.Scale);
        ItemsRectf = ItemsRectf.Scale(PlatformSpec.Scale);
        Center = new Vector2(ItemsRectf.X + ItemsRectf.Width / 2, ItemsRectf.Y + ItemsRectf.Height / 2);      
    }

    /// <summary>
    /// Calls are ignored once a disposing animation has started. With isDispose, IsDisposing is set
    /// at once, which stops further animations and Update's slider and touch handling. Both
    /// animations restart fresh with the same duration and delay. When they end, isHide hides the
    /// component and isDispose unloads it.
    /// </summary>
    public void SetMatrixAnimation(AnimationFunction sAnimFunc, AnimationFunction tAnimFunc,
        float sFrom, float sTo, Vector2 tFrom, Vector2 tTo, float duralation, float delay,
        bool isHide = false, bool isDispose = false)
    {
        if (IsDisposing) return;
        if (isDispose) IsDisposing = true;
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
    /// <summary>
    /// Public result of the component animation; Draw here does not apply it.
    /// </summary>
    public Matrix MatrixComponentAnimation;
    public bool IsComponentAnimation = false;

    Vector2Animation TransformAnimation;
    FloatAnimation ScaleAnimation;

    /// <summary>
    /// While the translation runs, the scale is advanced too if it is still animating. A nonzero
    /// scale gives a matrix that scales about the top-centre of Rectf and then adds the
    /// translation; for example, Rectf (100,500,400,80) keeps the point (300,500) fixed. If the
    /// scale animation has ended or returns exactly 0, only the translation is applied.
    /// </summary>
    void ComponentAnimation(GameTime gameTime)
    {
        if (TransformAnimation.IsAnimation)
        {
            float scale = 0;
            if (ScaleAnimation.IsAnimation) scale = ScaleAnimation.Update(gameTime);
            if (scale != 0)
            {
                Vector2 translation = TransformAnimation.Update(gameTime);
                MatrixComponentAnimation = Matrix.CreateTranslation(new Vector3(-(Rectf.X + Rectf.Width / 2), -(Rectf.Y), 0))
                                * Matrix.CreateScale(new Vector3(scale, scale, 1))
                                * Matrix.CreateTranslation(new Vector3(Rectf.X + Rectf.Width / 2, Rectf.Y, 0))
                                * Matrix.CreateTranslation(new Vector3(translation.X, translation.Y, 0));
            }
            else
            {

                MatrixComponentAnimation = Matrix.CreateTranslation(new Vector3(TransformAnimation.Update(gameTime), 1));
            }
        }
        else
        {
            // Reached on the first update after the translation ends; with IsDispose, Unload
            // removes the component from the game.
            IsComponentAnimation = false;
            if (IsHide) { Enabled = false; Visible = false; };
            if (IsDispose) Unload();
        }
    }

    /// <summary>
    /// Each bottom control starts one screen height below its own y (RealResolution.Height -
    /// Rectf.Y), rises to rest and grows from scale 0 to 1. In demo mode the Ok button is left out.
    /// </summary>
    void ComponentOpenAnimation()
    {
        SwitchFuncButtons.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1, new Vector2(0,
            PlatformSpec.RealResolution.Height - SwitchFuncButtons.Rectf.Y), Vector2.Zero, Duralation, Delay);
        if (!IsDemo) OkButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1, new Vector2(0,
           PlatformSpec.RealResolution.Height - OkButton.Rectf.Y), Vector2.Zero, Duralation, Delay);

        CancelButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1, new Vector2(0,
            PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y), Vector2.Zero, Duralation, Delay);
 
    }

    /// <summary>
    /// Sends the bottom controls down off screen while they shrink to 0.8 over 0.4, then hides and
    /// disposes them; in demo mode the Ok button is unloaded at once. The settings controls animate
    /// out and are disposed only if Settings is showing; otherwise they are unloaded immediately.
    /// The component's own disposing animation starts last and sets IsDisposing, so Update stops
    /// touching the sliders that were unloaded.
    /// </summary>
    public void ComponentCloseAnimation()
    {
        float duralation = 0.4f;       
        SwitchFuncButtons.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.8f, Vector2.Zero, new Vector2(0,
            PlatformSpec.RealResolution.Height - SwitchFuncButtons.Rectf.Y), duralation, Delay, true, true);
        if (!IsDemo) OkButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.8f, Vector2.Zero, new Vector2(0,
           PlatformSpec.RealResolution.Height - OkButton.Rectf.Y), duralation, Delay, true, true);
        else OkButton.Unload();
        CancelButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.8f, Vector2.Zero, new Vector2(0,
           PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y), duralation, Delay, true, true);
        ImageMaskView.FadeCloseAnimation();
        if (SwitchFuncButtons.SelectedIndex == 3) 
        { 
            SettingCloseAnimation(true); 
        }
        else 
        { 
            SliderBrushSize.Unload(); SliderHardness.Unload(); SliderBrushAlpha.Unload(); SwitchMaskButtons.Unload(); 
        }
        SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.8f, Vector2.Zero, new Vector2(0,
           PlatformSpec.RealResolution.Height - Rectf.Y), duralation, Delay, true, true);
    }

    /// <summary>
    /// Brings the four settings controls up from below the screen, growing from scale 0 to 1.
    /// </summary>
    void SettingOpenAnimation()
    {
        SliderBrushSize.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1, new Vector2(0,
          PlatformSpec.RealResolution.Height - SliderBrushSize.Rectf.Y), Vector2.Zero, Duralation, Delay);
        SliderHardness.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1, new Vector2(0,
         PlatformSpec.RealResolution.Height - SliderHardness.Rectf.Y), Vector2.Zero, Duralation, Delay);
        SliderBrushAlpha.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1, new Vector2(0,
        PlatformSpec.RealResolution.Height - SliderBrushAlpha.Rectf.Y), Vector2.Zero, Duralation, Delay);
        SwitchMaskButtons.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1, new Vector2(0,
        PlatformSpec.RealResolution.Height - SwitchMaskButtons.Rectf.Y), Vector2.Zero, Duralation, Delay);
    }
    /// <summary>
    /// Drops the settings controls off screen while shrinking them to 0.6 and hides them; they are
    /// disposed only when ComponentCloseAnimation passes true.
    /// </summary>
    void SettingCloseAnimation(bool isDispose = false)
    {
        float duralation = 0.4f;
        SliderBrushSize.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.6f, Vector2.Zero, new Vector2(0,
            PlatformSpec.RealResolution.Height - SliderBrushSize.Rectf.Y), duralation, Delay, true, isDispose);
        SliderHardness.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.6f, Vector2.Zero, new Vector2(0,
               PlatformSpec.RealResolution.Height - SliderHardness.Rectf.Y), duralation, Delay, true, isDispose);
        SliderBrushAlpha.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.6f, Vector2.Zero, new Vector2(0,
            PlatformSpec.RealResolution.Height - SliderBrushAlpha.Rectf.Y), duralation, Delay, true, isDispose);
        SwitchMaskButtons.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.6f, Vector2.Zero, new Vector2(0,
            PlatformSpec.RealResolution.Height - SwitchMaskButtons.Rectf.Y), duralation, Delay, true, isDispose);
    }

    /// <summary>
    /// The component animation advances before the IsDisposing check, so a closing component still
    /// finishes its own animation.
    /// </summary>
    public override void Update(GameTime gameTime)
    {
        base.Update(gameTime);
        if (IsComponentAnimation) ComponentAnimation(gameTime);
        if (IsDisposing) return;
        // Sliders are polled only while touched or while their thumb animates, and the mask view
        // is updated only when a value differs from its cached copy.
        if (SliderBrushSize.IsTouchCaptured || SliderBrushSize.TAnimation.IsAnimation)
        {
            if (BrushSizeValue != SliderBrushSize.Value) SliderBrushSizeChanged();
        }
        if (SliderBrushAlpha.IsTouchCaptured || SliderBrushAlpha.TAnimation.IsAnimation)
        { 
            if (BrushAlphaValue != SliderBrushAlpha.Value) SliderBrushAlphaChanged(); 
        }
        if (SliderHardness.IsTouchCaptured || SliderHardness.TAnimation.IsAnimation)
        {
            if (HardnessValue != SliderHardness.Value) SliderHardnessChanged();
        }

        // Touch is handled once per new LoaddedEffects snapshot; the method returns if the index
        // has not changed.
        if (TCollectionIndex != LoaddedEffects.TCollectionIndex) TCollectionIndex = LoaddedEffects.TCollectionIndex;
        else return;

        TCollection = LoaddedEffects.TCollection;

        // In Settings mode, with no brush size display and touches allowed, a first touch point
        // above the mask row (its top minus one margin) selects LastSelectedIndex again.
        if (!ImageMaskView.IsShowBrushSize && !IsDontTouch && TCollection.Count > 0 &&
            ImageMaskView.PaintMode == PaintModes.Settings)
        {           
            if (TCollection[0].Position.Y < SwitchMaskButtons.Rectf.Y - PlatformSpec.ItemsMargin)
            {
                SwitchFuncButtons.SetSelectedIndex(LastSelectedIndex);
            }
        }
    }
    private void Slider_TouchCaptureFinished(object sender, EventArgs e)
    {
        ImageMaskView.IsShowBrushSize = false;
    }

    private void Slider_TouchCaptureStarted(object sender, EventArgs e)
    {
        ImageMaskView.IsShowBrushSize = true;
    }

    /// <summary>
    /// Starts at -1, so the first snapshot index seen is processed unless it is also -1.
    /// </summary>
    int TCollectionIndex = -1;
    private void SliderBrushSizeChanged()
    {
        // The value is a fraction in [brushSizeMinRatio, 1], passed together with the current
        // hardness.
        BrushSizeValue = SliderBrushSize.Value;
        ImageMaskView.UpdateBrush(HardnessValue, BrushSizeValue);
    }

    private void SliderBrushAlphaChanged()
    {
        // The cast truncates, so 5.7 becomes 5.
        BrushAlphaValue = (int)SliderBrushAlpha.Value;
        ImageMaskView.SetBrushAlpha(BrushAlphaValue);
    }
    private void SliderHardnessChanged()
    {
        HardnessValue = SliderHardness.Value;
        ImageMaskView.UpdateBrush(HardnessValue, BrushSizeValue);       
    }

    /// <summary>
    /// Index 0 inverts the mask, 1 clears it to black and 2 fills it with white. After Clear or
    /// Fill, the mode to return to becomes Paint or Eraser, unless it is Move, which is kept.
    /// </summary>
    private void SwitchMaskButtons_ItemSelected(object sender, ItemSelectedEventArgs e)
    {
        switch (e.Index)
        {
            case 0: ImageMaskView.InvertMask(); break;

            case 1: ImageMaskView.ClearMask(Color.Black); 
                if(LastSelectedIndex!=0) LastSelectedIndex = 1; 
                break;

            case 2:
                ImageMaskView.ClearMask(Color.White); 
                if(LastSelectedIndex!=0) LastSelectedIndex = 2; 
                break;
            
        }

    }

    private void SwitchFuncButtons_ItemSelected(object sender, ItemSelectedEventArgs e)
    {
        // Closes the settings panel only when moving from Settings (3) to another item.
        if (e.Index != 3) { if (e.LastIndex == 3) SettingCloseAnimation(); }

        switch (e.Index)
        {
            case 0:
                ImageMaskView.PaintMode = PaintModes.Move;
                LastSelectedIndex = 0; break;
            case 1:
                ImageMaskView.PaintMode = PaintModes.Paint;
                LastSelectedIndex = 1; break;
            case 2:
                ImageMaskView.PaintMode = PaintModes.Eraser;
                LastSelectedIndex = 2; break;
            // Settings does not change LastSelectedIndex, so the previous drawing mode stays
            // available to return to.
            case 3: 
                ImageMaskView.PaintMode = PaintModes.Settings;
                SettingOpenAnimation();                          
                break;
        }
    }
    /// <summary>
    /// In demo mode, marks the demo finished, divides the brush slider minimum by BrushSizeMinRatio
    /// / BrushSizeMinRatioForDemo = 2 (0.2 becomes 0.1) and hides that slider. In every mode it
    /// clears the result to black and asks the mask view to redo its layout in Draw.
    /// </summary>
    public void Clean()
    {
        if (IsDemo)
        {
            IsDemoFinished = true;
            SliderBrushSize.ReInit(SliderBrushSize.Min / (BrushSizeMinRatio / BrushSizeMinRatioForDemo), 1, BrushSizeValue);
            SliderBrushSize.Enabled = false; SliderBrushSize.Visible = false;
        }
        ImageMaskView.ClearResult(Color.Black);
        ImageMaskView.IsUpdateLayoutInDraw = true;
    }

    private void CancelButton_Clicked(object sender, EventArgs e)
    { 
        // Clears the result to black before closing, so nothing from this session is kept.
        ImageMaskView.ClearResult(Color.Black);CancelButton.Clicked -= CancelButton_Clicked;ComponentCloseAnimation();
    }

    private void OkButton_Clicked(object sender, EventArgs e)
    {
        // Saves the mask view result before starting the close animation.
        ImageMaskView.SaveResult(); OkButton.Clicked -= OkButton_Clicked; ComponentCloseAnimation();
    }

    /// <summary>
    /// Draws nothing of its own; each child is a separate component in Game.Components.
    /// </summary>
    public override void Draw(GameTime gameTime)
    {
        base.Draw(gameTime);	
    }

    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
    }

    protected override void UnloadContent()
    {
        base.UnloadContent();
    }

    /// <summary>
    /// Hides the component, removes it from the game, releases both animations if they were created
    /// and disposes the point texture. It is reached from ComponentAnimation when a disposing
    /// animation ends; the children are handled by ComponentCloseAnimation, not here.
    /// </summary>
    public void Unload()
    {
        Enabled = false;
        Visible = false;
        Game.Components.Remove(this);       
        if (TransformAnimation != null) TransformAnimation.Unload();
        if (ScaleAnimation != null) ScaleAnimation.Unload();
        Text2dPoint.Dispose();
        Text2dPoint = null;
        base.Dispose();
    }

    protected override void OnVisibleChanged(object sender, EventArgs args)
    {
        base.OnVisibleChanged(sender, args);
    }
    protected override void OnEnabledChanged(object sender, EventArgs args)
    {
        base.OnEnabledChanged(sender, args);
    }
}
