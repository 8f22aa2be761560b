/*
 * Builds a text-on-path painting screen as a game component. It creates a paint view over the
 * source texture, plus cancel, OK, edit, brush-switch, size, opacity, color-mode and solid-color
 * controls; each is added to Game.Components and its events are wired back here. The user enters
 * text in a UITextOnPathConfigComp dialog, and the brush that dialog produces becomes PaintBrush.
 * The switch chooses between that brush (index 0) and an eraser brush (index 1), and SelectedBrush
 * is what PaintBrushView paints with. Update polls the sliders while they are held and pushes size
 * and alpha changes into the brushes. Opening or closing the dialog hides or shows the controls
 * with elastic matrix animations, and OK or Cancel runs a disposing close animation whose end
 * calls Unload.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
using SharedClasses;
using XNAAnimation;

namespace XnaUI;

/// <summary>
/// Screen component that owns the brushes and the 1x1 texture it creates, and coordinates the child
/// controls it adds to Game.Components.
/// </summary>
public class TextPaintBrushComp : DrawableGameComponent
{
    SpriteBatch SBatch;
    UIButtonView BtnEdit;
    UIPaintBrush PaintBrush;
    UIPaintBrush EraserBrush;
    /// <summary>
    /// Brush currently handed to PaintBrushView, either EraserBrush or PaintBrush. The dialog
    /// handlers null it when it points at the brush they are about to dispose, which forces
    /// SwitchBrushButtons_ItemSelected to reassign it.
    /// </summary>
    UIPaintBrush SelectedBrush;
    UISwitchButtonView SwitchBrushButtons;
    UISliderView SliderBrushSize;
    UISliderView SliderBrushAlpha;
    UISolidColorsView SolidColorView;
    UISwitchView SwitchStaticOrRandom;
    UIPaintBrushView PaintBrushView;
    UITextOnPathConfigComp TextOnPathConfigComp;
    /// <summary>
    /// 1x1 white texture created in LoadContent and disposed in Unload.
    /// </summary>
    Texture2D Text2dPoint;
    Texture2D Text2DSource;
    /// <summary>
    /// Start delay passed to every open and close animation of the child controls.
    /// </summary>
    float Delay = 0;
    /// <summary>
    /// Half-second timer started on each brush switch; its Finished handler hides the brush-size
    /// preview in PaintBrushView.
    /// </summary>
    FloatAnimation ShowBrushSizeAnimation = null;
    /// <summary>
    /// Last switch index acted on. It starts at 0, so the forced index-1 call at the end of
    /// LoadContent always counts as a change.
    /// </summary>
    int LastSelectedIndex;

    public UIButtonView CancelButton { get; private set; }
    public UIButtonView OkButton { get; private set; }
    /// <summary>
    /// Duration of the open animations; close animations use a fixed 0.40.
    /// </summary>
    float Duralation = 1;
    /// <summary>
    /// Pixel size of the source texture, used to load the eraser brush, size the demo brush and
    /// configure the text dialog.
    /// </summary>
    Sizef SourceSize;
    /// <summary>
    /// Demo-only scale: 1 by default, 0.93 when the current culture's language is tr. It shrinks
    /// the demo brush size and the size slider value in Clean.
    /// </summary>
    float DemoPathOnSizeRatio = 1;
    float SliderMinBrushSize = 0.15f;
    /// <summary>
    /// Factor applied to BrushStartScale to get the text brush's StartScale; it follows the size
    /// slider while the text brush is selected.
    /// </summary>
    float PaintBrushScale = 1;
    /// <summary>
    /// Last size slider value pushed into a brush; Update compares the live slider value against
    /// it.
    /// </summary>
    float BrushSizeValue = 0.45f;
    /// <summary>
    /// Last opacity pushed into the selected brush, within the alpha slider's 1..100 range.
    /// </summary>
    int BrushAlphaValue = 10;
    /// <summary>
    /// Color mode of the text brush: 0 picks random colors, 1 uses SelectedColor. This matches the
    /// order RandomColor, StaticColor in SwitchStaticOrRandom.
    /// </summary>
    int SwitchViewColorIndex = 0;
    Vector2 Center;
    RGBColor SelectedColor = new RGBColor(100, 100, 100);
    bool _isAddTextDialogOnScreen = false;
    /// <summary>
    /// Showing the dialog locks the paint view and hides this screen's controls without disposing
    /// them. Hiding the dialog animates the controls back in. The setter acts only when the value
    /// actually changes, so repeated assignments do not restart the animations.
    /// </summary>
    bool IsAddTextDialogOnScreen
    {
        get
        {
            return _isAddTextDialogOnScreen;
        }

        set
        {
            if (_isAddTextDialogOnScreen != value)
            {
                PaintBrushView.IsDontTouch = value;
                _isAddTextDialogOnScreen = value;
                if (value)
                {
                    // The clear button is hidden before the close animation and shown again only
                    // after the open animation has started, mirroring the order of the two
                    // branches.
                    if (PaintBrushView.IsBeforeAfterVisible) PaintBrushView.BtnClearVisible(false);
                    ComponentCloseAnimation(false);
                }
                else
                {
                    ComponentOpenAnimation();
                    if (PaintBrushView.IsBeforeAfterVisible) PaintBrushView.BtnClearVisible(true);
                }
            }
        }
    }
    /// <summary>
    /// Set by Clean once the demo has reopened the text dialog.
    /// </summary>
    public bool IsDemoFinished = false;
    /// <summary>
    /// Read in LoadContent, so it must be set before the component loads. In demo mode a fixed text
    /// brush is built and the OK button is never animated in.
    /// </summary>
    public bool IsDemo = false;
    /// <summary>
    /// Text and font kept between dialog openings, so Edit and Clean reopen the dialog with the
    /// last values.
    /// </summary>
    string Text = Strings.GetString("EditBubbleText");
    string FontName = PlatformSpec.DefaultFontName;
    /// <summary>
    /// Latched by SetMatrixAnimation when isDispose is true. After that, further matrix animations
    /// are ignored and Update only advances the closing animation.
    /// </summary>
    public bool IsDisposing { get; private set; } = false;

    bool _IsDontTouch = false;
    public bool IsDontTouch
    {
        get { return _IsDontTouch; }
        set { _IsDontTouch = value; }
    }
    /// <summary>
    /// Inset from Rectf to ItemsRectf. Like the colors and scales below, it is read in LoadContent
    /// and must be assigned before loading.
    /// </summary>
    public Margin Padding;
    /// <summary>
    /// Holds the rectangle in unscaled units until LoadContent or ReSize multiplies it by
    /// PlatformSpec.Scale.
    /// </summary>
    public Rectanglef Rectf { get; private set; }
    public Rectanglef ItemsRectf { get; private set; }
    /// <summary>
    /// MinScale and MaxScale are forwarded to PaintBrushView when it is created.
    /// </summary>
    public float MinScale;
    public float MaxScale;

    public Color ControlBgColor = Color.Transparent;
    public Color BgColor = Color.Transparent;
    public float CornerRadius = PlatformSpec.ItemsCornerRadius;
    int TCollectionIndex = -1;
    /// <summary>
    /// Top Y, in unscaled units, of the block of controls laid out below the paint view.
    /// </summary>
    float ComponentsStartY;

    /// <summary>
    /// Forwarded to PaintBrushView together with FadeAnimDuralation and IsDisposeSourceAfterUnload.
    /// </summary>
    public bool IsInitWithFadeAnimation = false;
    public float FadeAnimDuralation = 0;
    public bool IsDisposeSourceAfterUnload = false;
    /// <summary>
    /// Created anew on each SetMatrixAnimation call and advanced by ComponentAnimation.
    /// </summary>
    Vector2Animation TransformAnimation;
    FloatAnimation ScaleAnimation;
    /// <summary>
    /// StartScale the current text brush had when it was adopted, before PaintBrushScale was
    /// applied.
    /// </summary>
    float BrushStartScale = 1;
    /// <summary>
    /// IsHide and IsDispose decide what happens when this component's own matrix animation ends.
    /// </summary>
    bool IsHide;
    bool IsDispose;
    /// <summary>
    /// Rebuilt on every Update while IsComponentAnimation is true.
    /// </summary>
    public Matrix MatrixComponentAnimation;
    public bool IsComponentAnimation;

    /// <summary>
    /// The source texture must already exist, because its size is read here. The eraser brush is
    /// loaded at that size and selected first, matching the switch's initial index 1.
    /// </summary>
    public TextPaintBrushComp(Game game, Rectanglef rect, ref Texture2D text2DSource) : base(game)
    {
        this.Rectf = rect;
        this.Text2DSource = text2DSource;
        SourceSize = new Sizef(Text2DSource.Width, Text2DSource.Height);

        EraserBrush = PaintBrushes.GetFromIniFile("Content/Brushes/Eraser/brush.ini", SourceSize);
        SelectedBrush = EraserBrush;
    }

    public override void Initialize()
    {
        base.Initialize();
    }

    /// <summary>
    /// Divides the scaled rectangle back by PlatformSpec.Scale. For example, with scale 2, a scaled
    /// Rectf X of 200 gives 100.
    /// </summary>
    public Rectanglef GetRectf()
    {
        Rectanglef ret = new Rectanglef(Rectf.X / PlatformSpec.Scale, Rectf.Y / PlatformSpec.Scale, Rectf.Width / PlatformSpec.Scale, Rectf.Height / PlatformSpec.Scale);

        return ret;
    }

    protected override void LoadContent()
    {
        ShowBrushSizeAnimation = new FloatAnimation();
        // The handler hides the brush-size preview when the half-second timer started by a brush
        // switch ends.
        ShowBrushSizeAnimation.Finished += new System.EventHandler(ShowBrushSizeAnimation_Finished);

        // The SpriteBatch must already be registered as a game service.
        SBatch = (SpriteBatch)Game.Services.GetService(typeof(SpriteBatch));

        Text2dPoint = XnaHelper.CreateTexture2d(GraphicsDevice, 1, 1);
        Text2dPoint.SetData(new[] { Color.White.PackedValue });


        // All layout below is done in unscaled units; Rectf and ItemsRectf are scaled only at the
        // end of this method.
        this.ItemsRectf = new Rectanglef(Padding.Left + Rectf.X, Padding.Top + Rectf.Y, Rectf.Width - (Padding.Left + Padding.Right), Rectf.Height - (Padding.Top + Padding.Bottom));

        #region define buttons position and sizes
        float panelHeight = PlatformSpec.PanelHeight;
        float marginSize = PlatformSpec.ItemsMargin;
        // The brush switch row needs two panel-sized cells and a margin; if that exceeds the
        // available width, both are shrunk. With panelHeight 60 and margin 10 the row is 130; if
        // rWidth is 100, the row becomes 100 and each cell 45.
        float rowWşdth = (panelHeight * 2) + marginSize;
        float cWidth = panelHeight;
        float rWidth = ItemsRectf.Width - (marginSize * 2);

        if (rowWşdth > rWidth)
        {
            rowWşdth = rWidth;
            cWidth = (rowWşdth - marginSize) / 2;
        }

        float sliderHeight = (PlatformSpec.SliderHeight * 1);
        float rowSliderHeight = sliderHeight * 2 + marginSize * 2;
        // Two candidate tops for the control block are computed, and the smaller (higher) one is
        // kept. With ItemsRectf Y 0 and Height 800, slider 40, margin 10, cWidth 60 and panel 60:
        // the first is 800-(100+60+20)=620, the second 800-(60+60+20)=660, so 620 is used.
        ComponentsStartY = ItemsRectf.Y + ItemsRectf.Height - (rowSliderHeight + cWidth + marginSize * 2);
        float ComponentsStartY2 = ItemsRectf.Y + ItemsRectf.Height - (panelHeight + cWidth + marginSize * 2);
        ComponentsStartY = Math.Min(ComponentsStartY, ComponentsStartY2);
        #endregion

        float imageWidth = (float)Text2DSource.Width;
        float imageHeight = (float)Text2DSource.Height;
        float maxImageSize = PlatformSpec.PaintViewBrushMaxSize;
        // PaintScale stays 1 when both sides are below the maximum; otherwise it scales the longer
        // side down to the maximum. For max 1024 and a 2048x1024 image, the ratio is 2, the new
        // size 1024x512, and v is 0.5. For a 1000x2000 image, the new width is 512 and v is 0.512.
        float v = 1;
        if (imageWidth < maxImageSize && imageHeight < maxImageSize)
        {
            v = 1f;
        }
        else
        {
            float ratio = 0;
            Sizef newSize = Sizef.Empty;
            if (imageHeight > imageWidth)
            {
                ratio = imageHeight / imageWidth;
                newSize = new Sizef(maxImageSize / ratio, maxImageSize);
            }
            else
            {
                ratio = imageWidth / imageHeight;
                newSize = new Sizef(maxImageSize, maxImageSize / ratio);
            }
            v = newSize.Width / imageWidth;
        }

        #region position PaintBrushView Component

        // The paint view fills the items area down to one margin above the control block.
        var pbR = new Rectanglef(ItemsRectf.X, ItemsRectf.Y, ItemsRectf.Width, ComponentsStartY - ItemsRectf.Y - PlatformSpec.ItemsMargin);
        PaintBrushView = new UIPaintBrushView(Game, ref Text2DSource, SelectedBrush, pbR)
        {
            PaintScale = v,
            ClearButtonIndex = 2,
            IsDisposeSourceAfterUnload = this.IsDisposeSourceAfterUnload,
            IsInitWithFadeAnimation = this.IsInitWithFadeAnimation,
            Text2DPaint = null,
            BgColor = BgColor,
            ControlBgColor = ControlBgColor,
            MinScale = MinScale,
            MaxScale = MaxScale,
            FadeAnimDuralation = FadeAnimDuralation
        };
        Game.Components.Add(PaintBrushView);
        PaintBrushView.Initialize();

        #endregion

        #region position BtnCancel
        // The cancel button is shifted left by half a panel height times CornerRadius. For
        // example, panel 60 with radius 0.5 moves it 15 units left.
        var recf = new Rectanglef(ItemsRectf.X + ((-panelHeight / 2) * CornerRadius), ComponentsStartY, panelHeight, panelHeight);
        CancelButton = new UIButtonView(Game, recf, SwitchModes.HoldLeft, "Content/ComponentIcons/Cancel.png", null, ButtonContentModes.OnlyIconImage, "")
        {
            IsBackButton = true,
            CornerRadius = CornerRadius,
            BorderThickness = 1 * PlatformSpec.Scale,
            TextScaleHeightRatio = 0.15f,
            IconCenterIsCornerRadius = true,
            BgColor = Color.Transparent,
            TextColor = PlatformSpec.UITextColor,
            ItemsBgColor = PlatformSpec.UIItemsBgColor,
            BorderColor = PlatformSpec.UIBorderColor,
            ThumbColor = PlatformSpec.UIThumbColor
        };
        CancelButton.Initialize();
        Game.Components.Add(CancelButton);
        // The handler unsubscribes itself before closing, so a second click cannot start the close
        // sequence again.
        CancelButton.Clicked += CancelButton_Clicked;
        #endregion

        #region position BtnOK
        var recf5 = new Rectanglef(ItemsRectf.X + ItemsRectf.Width - panelHeight, ComponentsStartY, panelHeight, panelHeight);
        OkButton = new UIButtonView(Game, recf5, SwitchModes.HoldLeft, "Content/ComponentIcons/Ok.png", null, ButtonContentModes.OnlyIconImage, "")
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
        // The OK button starts hidden and disabled. In this class only ComponentOpenAnimation
        // brings it in, and only when not in demo mode.
        OkButton.Enabled = false;
        OkButton.Visible = false;
        Game.Components.Add(OkButton);
        OkButton.Clicked += OkButton_Clicked;
        #endregion

        #region position BtnEdit
        float beforeAfterButtonSize = PlatformSpec.BeforeAfterButtonSize;
        // The edit button sits at the right edge of the paint area, two margins above the control
        // block.
        var recf6 = new Rectanglef(ItemsRectf.X + ItemsRectf.Width - (beforeAfterButtonSize + PlatformSpec.ItemsMargin),
            ComponentsStartY - beforeAfterButtonSize - PlatformSpec.ItemsMargin * 2,
            beforeAfterButtonSize, beforeAfterButtonSize);
        BtnEdit = new UIButtonView(Game, recf6, SwitchModes.HoldLeft, "Content/ComponentIcons/Edit2.png", null, ButtonContentModes.OnlyIconImage, "")
        {
            BlockMultiTouchDuralation = 0.75f,
            CornerRadius = 1,
            BorderThickness = 1 * PlatformSpec.Scale,
            TextScaleHeightRatio = 0.25f,
            IconCenterIsCornerRadius = false,
            BgColor = Color.Transparent,
            TextColor = Color.White,
            ItemsBgColor = PlatformSpec.UIItemsBgColor,
            BorderColor = PlatformSpec.UIBorderColor,
            ThumbColor = PlatformSpec.UIThumbColor
        };

        BtnEdit.Initialize();
        BtnEdit.DrawOrder = 110;
        Game.Components.Add(BtnEdit);
        // The edit button starts hidden; Update shows it once no dialog is up and the paint view
        // is not being touched.
        BtnEdit.Enabled = false;
        BtnEdit.Visible = false;
        BtnEdit.Clicked += BtnEdit_Clicked;
        // While a finger is on Edit, the paint view is locked so the press does not also paint.
        BtnEdit.TouchCaptureStarted += BtnEdit_TouchCaptureStarted;
        BtnEdit.TouchCaptureFinished += BtnEdit_TouchCaptureFinished;

        #endregion

        // Two sliders share a row, centred with one margin between them. For width 400 and margin
        // 10, each slider is 185 wide and the row starts at ItemsRectf.X + 10.
        float sliderWidth = (ItemsRectf.Width - (marginSize * 3)) / 2;
        // This gives the row positions. With ComponentsStartY 620, rowSliderHeight 100, slider 40,
        // cWidth 60 and margin 10, it starts at 680. The alpha and color row ends up at 750 after
        // the increment below, and the size row one slider plus margin higher, at 700.
        float rowStartY = ComponentsStartY + rowSliderHeight - sliderHeight;
        float sliderWidthX = ItemsRectf.X + ItemsRectf.Width / 2 - (sliderWidth * 2 + marginSize) / 2;
        #region SwitchBrushButtonView
        var recf2 = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - rowWşdth / 2, ComponentsStartY + marginSize, rowWşdth, cWidth);
        // Index 0 is the text-on-path brush and index 1 the eraser; the initial selection of 1
        // matches EraserBrush being selected in the constructor.
        var iconImageFiles = new List<string>() { "Content/ComponentIcons/TextonPath.png", "Content/Brushes/Eraser/Thumb.png" };
        var itemsText = new List<string>() { "", "" };
        SwitchBrushButtons = new UISwitchButtonView(Game, recf2, itemsText, iconImageFiles, selectedIndex: 1)
        {
            BorderThickness = 1 * PlatformSpec.Scale,
            CornerRadius = 1,
            ThumbScale = 1,
            MaxIconScale = 0.85f,
            TextScaleHeightRatio = 0.1f,
            RoundCornerMode = RoundCornerModes.One,
            SwitchMode = SwitchModes.TextAndIcon,
            BorderMode = BorderModes.Single,
            UnselectItemAfterMouseCaptureFinished = false,
            BgColor = Color.Transparent,
            BorderColor = PlatformSpec.UIBorderColor,
            ItemsBgColor = PlatformSpec.UIItemsBgColor,
            ThumbColor = PlatformSpec.UIThumbColorDark,
            TextColor = PlatformSpec.UITextColor
        };
        SwitchBrushButtons.Initialize();
        Game.Components.Add(SwitchBrushButtons);
        SwitchBrushButtons.ItemSelected += SwitchBrushButtons_ItemSelected;
        #endregion


        rowStartY += cWidth + (float)marginSize;

        #region SliderBrushAlpha
        var recf3 = new Rectanglef(sliderWidthX, rowStartY, sliderWidth, sliderHeight);
        // Opacity runs from 1 to 100, starting at BrushAlphaValue.
        SliderBrushAlpha = new UISliderView(Game, recf3, 1, 100, BrushAlphaValue)
        {
            FloatingPoint = true,
            IsCalcValueInAnimation = true,
            CenterText = Strings.GetString("Opacity"),
            CornerRadius = 1,
            ThumbScaleB = 0.95f,
            MaxDuralation = 0.2f,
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

        SliderBrushAlpha.Initialize();
        Game.Components.Add(SliderBrushAlpha);
        SliderBrushAlpha.TouchCaptureStarted += Slider_TouchCaptureStarted;
        SliderBrushAlpha.TouchCaptureFinished += Slider_TouchCaptureFinished;
        #endregion

        #region Solid Color Selector
        var recf7 = new Rectanglef(sliderWidthX + sliderWidth + marginSize, rowStartY, sliderWidth, sliderHeight);

        // The palette is hue steps of 360/40 = 9 degrees at full saturation, then gray levels in
        // steps of 0.2. The +0.01 tolerance keeps the end values despite float accumulation,
        // giving 41 hues (0 and 360 both included) and 6 grays, 47 colors in all.
        float colorCount = 40;
        float grayScaleCount = 5;
        float hueK = 360 / colorCount;
        float ValK = 1 / grayScaleCount;

        var colors = new List<int>();
        for (float i = 0; i < (360f + 0.01f); i += hueK)
        {
            colors.Add(Extensions.Color_ToInt(Extensions.ColorFromHSV(i, 1, 1)));
        }
        for (float i = 0; i < (1f + 0.01f); i += ValK)
        {
            colors.Add(Extensions.Color_ToInt(Extensions.ColorFromHSV(0, 0, i)));
        }
        SolidColorView = new UISolidColorsView(Game, recf7, colors.Count, 1, colors.ToArray())
        {
            ScaleVHMargin = false,
            ScaleCellHeight = true,
            IsShowIndicator = true,
            IsIndicatorPosTouchY = false,
            LabelHeight = 0 * PlatformSpec.Scale,
            LabelHAlignment = HAlignment.Left,
            BgColor = Color.Transparent,
            LabelColor = Color.White,
            LabelText = "Solid Colors"
        };
        SolidColorView.Initialize();
        Game.Components.Add(SolidColorView);
        SolidColorView.ColorSelectedRGB += SolidColorView_ColorSelected;
        SolidColorView.DrawOrder = 355;
        // The palette stays hidden until the static color mode is chosen for the text brush.
        SolidColorView.Visible = false;
        SolidColorView.Enabled = false;
        #endregion

        #region SliderBrushSize
        rowStartY -= (sliderHeight + marginSize);
        var recf4 = new Rectanglef(sliderWidthX, rowStartY, sliderWidth, sliderHeight);
        // Brush size ranges from SliderMinBrushSize to 1 and starts at BrushSizeValue;
        // LoadEraserBrushValues and LoadPaintBrushValues replace the range later.
        SliderBrushSize = new UISliderView(Game, recf4, SliderMinBrushSize, 1, BrushSizeValue)
        {
            FloatingPoint = true,
            IsCalcValueInAnimation = true,
            CenterText = Strings.GetString("Brush Size"),
            CornerRadius = 1,
            ThumbScaleB = 0.95f,
            MaxDuralation = 0.2f,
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
        #endregion

        #region SwitchStaticOrRandom
        var itemsText2 = new List<string>() { Strings.GetString("RandomColor"), Strings.GetString("StaticColor") };
        float textScaleHeightRatio = 0.76f / 2; //0.38f
        var recf8 = new Rectanglef(sliderWidthX + sliderWidth + marginSize, rowStartY, sliderWidth, sliderHeight);
        // Starts at SwitchViewColorIndex, which is 0, the random-color mode.
        SwitchStaticOrRandom = new UISwitchView(Game, recf8, itemsText2, null, SwitchViewColorIndex)
        {
            BorderThickness = 1 * PlatformSpec.Scale,
            CornerRadius = .7f,
            ThumbScale = 0.97f,
            TextScaleHeightRatio = textScaleHeightRatio,
            RoundCornerMode = RoundCornerModes.One,
            SwitchMode = SwitchModes.Text,
            TextColor = PlatformSpec.UITextColor,
            BgColor = Color.Transparent,
            BorderColor = PlatformSpec.UIBorderColor,
            ItemsBgColor = PlatformSpec.UIItemsBgColor,
            ThumbColor = PlatformSpec.UIThumbColor
        };
        SwitchStaticOrRandom.Initialize();
        Game.Components.Add(SwitchStaticOrRandom);
        SwitchStaticOrRandom.DrawOrder = 113;
        SwitchStaticOrRandom.ItemSelected += SwitchStaticOrRandom_ItemSelected;
        SwitchStaticOrRandom.Visible = false;
        SwitchStaticOrRandom.Enabled = false;
        #endregion

        // Layout is finished, so the stored rectangles switch to scaled units and the centre is
        // taken from the scaled items area.
        Rectf = Rectf.Scale(PlatformSpec.Scale);
        ItemsRectf = ItemsRectf.Scale(PlatformSpec.Scale);
        Center = new Vector2(ItemsRectf.X + ItemsRectf.Width / 2, ItemsRectf.Y + ItemsRectf.Height / 2);

        // LastSelectedIndex is 0, so this call does run. It selects the eraser, loads its slider
        // ranges and passes it to PaintBrushView.
        SwitchBrushButtons_ItemSelected(this, new ItemSelectedEventArgs() { Index = 1 });

        if (!IsDemo)
        {
            // Opening the dialog sets IsAddTextDialogOnScreen, which hides the controls just
            // created until the dialog is closed.
            ShowTextDialog(Text, FontName);
        }
        else
        {
            string t0 = "All you need is Love";
            string fontName = PlatformSpec.DefaultFontName;
            if (System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName == "tr")
            {
                DemoPathOnSizeRatio = 0.93f;
                t0 = "Tek ihtiyacın biraz sevgi";

            }
            // The demo brush is built from fixed text at the source size times
            // DemoPathOnSizeRatio, then selected through the switch just as a dialog result would
            // be.
            PaintBrush = PlatformSpec.PaintBrushFromString(new Sizef(SourceSize.Width * DemoPathOnSizeRatio, SourceSize.Height * DemoPathOnSizeRatio), t0, fontName);
            PaintBrush.MaxIndexSameCount = 100;
            BrushStartScale = PaintBrush.StartScale;

            SwitchBrushButtons.SetSelectedIndex(0);
            SwitchBrushButtons_ItemSelected(this, new ItemSelectedEventArgs() { Index = 0 });
        }
        base.LoadContent();
    }

    public void ReSize(Rectanglef rectf)
    {
        // Recomputes the items area in unscaled units from the new rectangle. Only the cancel and
        // OK buttons are moved, both to the top edge of that area; then the stored rectangles and
        // centre are rescaled.
        ItemsRectf = new Rectanglef(Padding.Left + rectf.X, Padding.Top + rectf.Y, rectf.Width - (Padding.Left + Padding.Right), rectf.Height - (Padding.Top + Padding.Bottom));

        float panelHeight = PlatformSpec.PanelHeight;
        var Rectf2 = new Rectanglef(ItemsRectf.X + ((-panelHeight / 2) * CornerRadius), ItemsRectf.Y, panelHeight, panelHeight);
        CancelButton.ReSize(Rectf2);

        var Rectf5 = new Rectanglef(ItemsRectf.X + ItemsRectf.Width - panelHeight, ItemsRectf.Y, panelHeight, panelHeight);
        OkButton.ReSize(Rectf5);

        Rectf = rectf.Scale(PlatformSpec.Scale);
        ItemsRectf = ItemsRectf.Scale(PlatformSpec.Scale);
        Center = new Vector2(ItemsRectf.X + ItemsRectf.Width / 2, ItemsRectf.Y + ItemsRectf.Height / 2);
    }

    /// <summary>
    /// Does nothing once disposing has started; passing isDispose latches IsDisposing. The
    /// component is shown and enabled, and new scale and translation animations share one duration
    /// and delay. Update then applies them through ComponentAnimation.
    /// </summary>
    public void SetMatrixAnimation(AnimationFunction sAnimFunc, AnimationFunction tAnimFunc, float sFrom, float sTo,
        Vector2 tFrom, Vector2 tTo, float duralation, float delay, bool isHide = false, bool isDispose = false)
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
    /// <summary>
    /// While the translation runs, a non-zero scale gives a scale about the top centre of Rectf,
    /// followed by the translation. With Rectf X 100, Width 200, Y 50 and scale 0.9, the point
    /// (300,50) maps to (290,50) before t is added. When the scale animation has stopped, scale
    /// stays 0 and only the translation is used.
    /// </summary>
    void ComponentAnimation(GameTime gameTime)
    {
        if (TransformAnimation.IsAnimation)
        {
            float scale = 0;
            if (ScaleAnimation.IsAnimation)
            {
                scale = ScaleAnimation.Update(gameTime);
            }
            if (scale != 0)
            {
                Vector2 t = TransformAnimation.Update(gameTime);
                MatrixComponentAnimation = Matrix.CreateTranslation(new Vector3(-(Rectf.X + Rectf.Width / 2), -Rectf.Y, 0)) *
                    Matrix.CreateScale(new Vector3(scale, scale, 1)) *
                    Matrix.CreateTranslation(new Vector3(Rectf.X + Rectf.Width / 2, Rectf.Y, 0)) *
                    Matrix.CreateTranslation(new Vector3(t.X, t.Y, 0));
            }
            else
            {
                MatrixComponentAnimation = Matrix.CreateTranslation(new Vector3(TransformAnimation.Update(gameTime), 1));
            }
        }
        else
        {
            // When the translation finishes, the flag is cleared, the component is hidden if
            // requested, and Unload runs if this was a disposing animation.
            IsComponentAnimation = false;
            if (IsHide)
            {
                Enabled = false;
                Visible = false;
            }
            if (IsDispose) Unload();
        }
    }

    /// <summary>
    /// Each control slides up from just below the real screen height to its place while growing
    /// from scale 0 to 1. In demo mode OK is skipped. The edit button is shown directly, and the
    /// color controls are left to LoadPaintBrushValues and the color switch.
    /// </summary>
    void ComponentOpenAnimation()
    {
        SliderBrushSize.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1, new Vector2(0f, PlatformSpec.RealResolution.Height - SliderBrushSize.Rectf.Y), Vector2.Zero, Duralation, Delay, false, false);
        SliderBrushAlpha.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1, new Vector2(0f, PlatformSpec.RealResolution.Height - SliderBrushAlpha.Rectf.Y), Vector2.Zero, Duralation, Delay, false, false);
        SwitchBrushButtons.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1, new Vector2(0f, PlatformSpec.RealResolution.Height - SwitchBrushButtons.Rectf.Y), Vector2.Zero, Duralation, Delay, false, false);

        if (!IsDemo) OkButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1, new Vector2(0f, PlatformSpec.RealResolution.Height - OkButton.Rectf.Y), Vector2.Zero, Duralation, Delay, false, false);
        CancelButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1, new Vector2(0f, PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y), Vector2.Zero, Duralation, Delay, false, false);
        BtnEdit.Visible = true;
        BtnEdit.Enabled = true;
    }

    /// <summary>
    /// Controls shrink from 1 to 0.8 and slide off the bottom in 0.4 seconds, and are hidden at the
    /// end. With dispose false this only hides them for the dialog. With dispose true each control
    /// unloads itself when done, and controls that do not apply to the selected brush are unloaded
    /// at once.
    /// </summary>
    public void ComponentCloseAnimation(bool dispose = true)
    {
        float duration = 0.40f;
        SwitchBrushButtons.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.8f, Vector2.Zero,
            new Vector2(0f, PlatformSpec.RealResolution.Height - SwitchBrushButtons.Rectf.Y), duration, Delay, true, dispose);
        if (!IsDemo) OkButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.8f, Vector2.Zero,
            new Vector2(0f, PlatformSpec.RealResolution.Height - OkButton.Rectf.Y), duration, Delay, true, dispose);
        else if (dispose) OkButton.Unload();
        CancelButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.8f, Vector2.Zero,
            new Vector2(0f, PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y), duration, Delay, true, dispose);
        BtnEdit.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.8f, Vector2.Zero,
            new Vector2(0f, PlatformSpec.RealResolution.Height - BtnEdit.Rectf.Y), duration, Delay, true, dispose);

        // The paint view fades out only when the screen is closing for good.
        if (dispose) PaintBrushView.FadeCloseAnimation();

        if (SelectedBrush.IsSizeAdjustmentSupported)
        {
            SliderBrushSize.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.8f, Vector2.Zero,
            new Vector2(0f, PlatformSpec.RealResolution.Height - SliderBrushSize.Rectf.Y), duration, Delay, true, dispose);
        }
        else
        {
            if (dispose) SliderBrushSize.Unload();
        }
        if (SelectedBrush.IsBrushAlphaAdjustmentSupported)
        {
            SliderBrushAlpha.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.8f, Vector2.Zero,
            new Vector2(0f, PlatformSpec.RealResolution.Height - SliderBrushAlpha.Rectf.Y), duration, Delay, true, dispose);
        }
        else
        {
            if (dispose) SliderBrushAlpha.Unload();
        }
        // The color controls are animated only when the text brush is selected, since only then
        // are they shown.
        if (SelectedBrush == PaintBrush)
        {
            SwitchStaticOrRandom.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.8f, Vector2.Zero,
            new Vector2(0f, PlatformSpec.RealResolution.Height - SwitchStaticOrRandom.Rectf.Y), duration, Delay, true, dispose);

            SolidColorView.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.8f, Vector2.Zero,
            new Vector2(0f, PlatformSpec.RealResolution.Height - SolidColorView.Rectf.Y), duration, Delay, true, dispose);
        }
        else
        {
            if (dispose)
            {
                SwitchStaticOrRandom.Unload();
                SolidColorView.Unload();
            }
        }
        if (dispose)
        {
            // Finally this component animates out with isDispose set, so its own Unload runs when
            // the animation ends.
            SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.8f, Vector2.Zero,
            new Vector2(0f, PlatformSpec.RealResolution.Height - Rectf.Y), duration, Delay, true, true);
        }

    }


    /// <summary>
    /// The matrix animation keeps advancing even after disposing has started, so Unload can still
    /// be reached. All other work stops at that point.
    /// </summary>
    public override void Update(GameTime gameTime)
    {
        base.Update(gameTime);

        if (IsComponentAnimation)
        {
            ComponentAnimation(gameTime);
        }

        if (IsDisposing) return;

        // The edit button hides while the paint view is touched, unless the edit button itself
        // holds the touch. It reappears when no dialog is up and the paint view is released.
        if (PaintBrushView.IsTouchCaptured && !BtnEdit.IsTouchCaptured && BtnEdit.Visible) BtnEdit.Visible = false;
        if (!IsAddTextDialogOnScreen && !PaintBrushView.IsTouchCaptured && !BtnEdit.Visible) BtnEdit.Visible = true;

        if (ShowBrushSizeAnimation.IsAnimation)
        {
            ShowBrushSizeAnimation.Update(gameTime);
        }

        // Slider values are pushed into the brushes only while a slider is held and its value
        // differs from the last one applied.
        if (SliderBrushSize.IsTouchCaptured && BrushSizeValue != SliderBrushSize.Value)
        {
            SliderBrushSizeChanged();
        }
        if (SliderBrushAlpha.IsTouchCaptured && BrushAlphaValue != SliderBrushAlpha.Value)
        {
            SliderBrushAlphaChanged();
        }
    }

    private void BtnEdit_TouchCaptureFinished(object sender, System.EventArgs e)
    {
        // The lock is released only if no dialog is on screen, because the dialog keeps the paint
        // view locked through IsAddTextDialogOnScreen.
        if (!IsAddTextDialogOnScreen) PaintBrushView.IsDontTouch = false;
    }

    private void BtnEdit_TouchCaptureStarted(object sender, System.EventArgs e)
    {
        PaintBrushView.IsDontTouch = true;
    }

    /// <summary>
    /// Reopens the dialog with the last text and font, without preselecting the text.
    /// </summary>
    private void BtnEdit_Clicked(object sender, System.EventArgs e)
    {
        this.ShowTextDialog(Text, FontName, false);
    }

    /// <summary>
    /// Creates a new dialog component of 220x258 (passed through GetScaledSizeIfDemo), centred in
    /// PlatformSpec.Resolution. It subscribes to the dialog's buttons, then hides this screen's
    /// controls.
    /// </summary>
    public void ShowTextDialog(string text, string fontName, bool selectText = true)
    {
        Sizef resolution = PlatformSpec.Resolution;
        float w = 220, h = 258;

        float wR = PlatformSpec.GetScaledSizeIfDemo(w);
        float lvcw = PlatformSpec.GetScaledSizeIfDemo(h);

        Rectanglef Rectf2 = new Rectanglef(resolution.Width / 2 - wR / 2, resolution.Height / 2 - lvcw / 2, wR, lvcw);
        TextOnPathConfigComp = new UITextOnPathConfigComp(Game, Rectf2)
        {
            SelectText = selectText,
            CornerRadius = 0.1f,
            BorderThickness = 1 * PlatformSpec.Scale,
            BgColor = Color.Transparent,
            ItemsBgColor = PlatformSpec.UIItemsBgColor,
            BorderColor = PlatformSpec.UIBorderColor,
            Text = text,
            FontName = fontName,
            SourceSize = SourceSize,
            Duralation = 1,
            Delay = 0
        };

        TextOnPathConfigComp.Initialize();
        Game.Components.Add(TextOnPathConfigComp);

        TextOnPathConfigComp.OkButton.Clicked += TextOnPathConfigComp_OkButton_Clicked;
        TextOnPathConfigComp.CancelButton.Clicked += TextOnPathConfigComp_CancelButton_Clicked;

        IsAddTextDialogOnScreen = true;
    }

    /// <summary>
    /// Both handlers are removed first so this dialog's buttons cannot fire into this screen again.
    /// The edited text and font are kept, and the dialog's brush replaces the old one, which is
    /// disposed. Nulling SelectedBrush makes the switch call below reassign it even if index 0 was
    /// already selected.
    /// </summary>
    private void TextOnPathConfigComp_CancelButton_Clicked(object sender, System.EventArgs e)
    {
        TextOnPathConfigComp.OkButton.Clicked -= TextOnPathConfigComp_OkButton_Clicked;
        TextOnPathConfigComp.CancelButton.Clicked -= TextOnPathConfigComp_CancelButton_Clicked;
        Text = TextOnPathConfigComp.Text;
        FontName = TextOnPathConfigComp.FontName;

        IsAddTextDialogOnScreen = false;
        if (PaintBrush == SelectedBrush) SelectedBrush = null;
        if (PaintBrush != null)
            PaintBrush.Dispose();
        PaintBrush = null;
        PaintBrush = TextOnPathConfigComp.PaintBrush;

        if (SwitchStaticOrRandom.SelectedIndex == 0)
        {
            PaintBrush.SetRandomRGBColor(50, 255);
        }
        else
        {
            PaintBrush.SetStaticColor(SelectedColor);
        }
        // The new brush's base scale is recorded, then the current size factor is applied. For
        // example, a base of 2 with PaintBrushScale 0.45 gives StartScale 0.9.
        BrushStartScale = PaintBrush.StartScale;
        PaintBrush.StartScale = BrushStartScale * PaintBrushScale;

        SwitchBrushButtons.SetSelectedIndex(0);
        SwitchBrushButtons_ItemSelected(this, new ItemSelectedEventArgs() { Index = 0 });

        // If the dialog reports ForceExit, the screen's own cancel is fired, which closes and
        // disposes the whole screen.
        if (TextOnPathConfigComp.ForceExit)
        {
            CancelButton.FireButtonClicked(false);
        }
    }

    /// <summary>
    /// Same sequence as the cancel handler, except that MaxIndexSameCount is set to 100 and
    /// ForceExit is not checked.
    /// </summary>
    private void TextOnPathConfigComp_OkButton_Clicked(object sender, System.EventArgs e)
    {
        TextOnPathConfigComp.OkButton.Clicked -= TextOnPathConfigComp_OkButton_Clicked;
        TextOnPathConfigComp.CancelButton.Clicked -= TextOnPathConfigComp_CancelButton_Clicked;
        Text = TextOnPathConfigComp.Text;
        FontName = TextOnPathConfigComp.FontName;

        IsAddTextDialogOnScreen = false;
        if (PaintBrush == SelectedBrush) SelectedBrush = null;
        if (PaintBrush != null) PaintBrush.Dispose();
        PaintBrush = null;
        PaintBrush = TextOnPathConfigComp.PaintBrush;

        if (SwitchStaticOrRandom.SelectedIndex == 0)
        {
            PaintBrush.SetRandomRGBColor(50, 255);
        }
        else
        {
            PaintBrush.SetStaticColor(SelectedColor);
        }
        PaintBrush.MaxIndexSameCount = 100;
        BrushStartScale = PaintBrush.StartScale;
        PaintBrush.StartScale = BrushStartScale * PaintBrushScale;
        SwitchBrushButtons.SetSelectedIndex(0);
        SwitchBrushButtons_ItemSelected(this, new ItemSelectedEventArgs() { Index = 0 });
    }

    private void Slider_TouchCaptureFinished(object sender, System.EventArgs e)
    {
        PaintBrushView.IsShowBrushSize = false;
        PaintBrushView.IsShowBrushSizeValue = false;
    }

    /// <summary>
    /// Hides the size preview when the timer started by a brush switch ends.
    /// </summary>
    private void ShowBrushSizeAnimation_Finished(object sender, System.EventArgs e)
    {
        PaintBrushView.IsShowBrushSize = false;
        PaintBrushView.IsShowBrushSizeValue = false;
    }

    /// <summary>
    /// Stops a pending timer so it cannot hide the preview while the slider is held.
    /// </summary>
    private void Slider_TouchCaptureStarted(object sender, System.EventArgs e)
    {
        ShowBrushSizeAnimation.Stop();
        PaintBrushView.IsShowBrushSize = true;
        PaintBrushView.IsShowBrushSizeValue = true;
    }

    /// <summary>
    /// When the selected brush reports IsClassicBrush, the value resizes EraserBrush. Otherwise it
    /// becomes the text brush's size factor; for example, a base of 2 and a value of 0.6 give
    /// StartScale 1.2.
    /// </summary>
    void SliderBrushSizeChanged()
    {
        PaintBrushView.IsBrushSizeChanged = true;
        BrushSizeValue = SliderBrushSize.Value;
        if (SelectedBrush.IsClassicBrush)
        {
            EraserBrush.UpdateBrush(1, BrushSizeValue);
        }
        else
        {
            PaintBrushScale = BrushSizeValue;
            PaintBrush.StartScale = BrushStartScale * BrushSizeValue;
        }
    }

    void SliderBrushAlphaChanged()
    {
        // The float slider value is truncated, so 37.8 becomes opacity 37.
        BrushAlphaValue = (int)SliderBrushAlpha.Value;
        SelectedBrush.SetAlpha(BrushAlphaValue);
    }

    /// <summary>
    /// Converts hue in degrees, with saturation and value in 0..1, to 0..255 RGB. The sector comes
    /// from hue/60 modulo 6 and f is its fractional part. For hue 90 at full saturation and value:
    /// sector 1, f 0.5, q is 127.5, which Convert.ToInt32 rounds to even, 128, giving (128,255,0).
    /// </summary>
    public RGBColor ColorFromHsb(float hue, float saturation, float value)
    {
        int hi = Convert.ToInt32(Math.Floor(hue / 60)) % 6;
        double f = hue / 60 - Math.Floor(hue / 60);

        value = value * 255;
        int v = Convert.ToInt32(value);
        int p = Convert.ToInt32(value * (1 - saturation));
        int q = Convert.ToInt32(value * (1 - f * saturation));
        int t = Convert.ToInt32(value * (1 - (1 - f) * saturation));

        if (hi == 0)
            return new RGBColor(v, t, p);
        else if (hi == 1)
            return new RGBColor(q, v, p);
        else if (hi == 2)
            return new RGBColor(p, v, t);
        else if (hi == 3)
            return new RGBColor(p, q, v);
        else if (hi == 4)
            return new RGBColor(t, p, v);
        else
            return new RGBColor(v, p, q);
    }

    /// <summary>
    /// Acts only on a real change. Random mode picks channel values between 50 and 255 and hides
    /// the palette; static mode applies SelectedColor and shows the palette.
    /// </summary>
    private void SwitchStaticOrRandom_ItemSelected(object sender, ItemSelectedEventArgs e)
    {
        if (e.Index != SwitchViewColorIndex)
        {
            SwitchViewColorIndex = e.Index;
            if (e.Index == 0)
            {
                PaintBrush.SetRandomRGBColor(50, 255);
                SolidColorView.Visible = false;
                SolidColorView.Enabled = false;
            }
            else
            {
                PaintBrush.SetStaticColor(SelectedColor);
                SolidColorView.Visible = true;
                SolidColorView.Enabled = true;
            }
        }
    }

    private void SolidColorView_ColorSelected(object sender, ColorSelectedEventArgs e)
    {
        // The picked color is kept for later brushes and applied to the current text brush at
        // once.
        SelectedColor = new RGBColor(e.Rgb[0], e.Rgb[1], e.Rgb[2]);
        PaintBrush.SetColor(SelectedColor);
    }

    private void SwitchBrushButtons_ItemSelected(object sender, ItemSelectedEventArgs e)
    {
        int index = e.Index;
        // Runs on a new index, or when SelectedBrush was nulled by a dialog handler. It shows the
        // size preview, starts the half-second timer that hides it, and loads the chosen brush's
        // slider settings. The brush is then passed to PaintBrushView, with the flag true for the
        // eraser.
        if (index != LastSelectedIndex || SelectedBrush == null)
        {
            ShowBrushSizeAnimation.Init(0, 2, Linear.EaseNone, 0.5f, false, false, 0);
            PaintBrushView.IsShowBrushSize = true;
            PaintBrushView.IsShowBrushSizeValue = true;
            LastSelectedIndex = index;
            if (index == 0)
            {
                SelectedBrush = PaintBrush;
                LoadPaintBrushValues();
            }
            else
            {
                SelectedBrush = EraserBrush;
                LoadEraserBrushValues();
            }
            PaintBrushView.UpdatePaintBrush(SelectedBrush, index == 1);
        }
    }

    /// <summary>
    /// The sliders take the eraser's own ranges, with its Zoom as the size value. The color
    /// controls are hidden because they apply only to the text brush.
    /// </summary>
    void LoadEraserBrushValues()
    {
        SliderBrushAlpha.UpdateValues(EraserBrush.BrushAlphaAdjustmentStart, EraserBrush.BrushAlphaAdjustmentEnd, EraserBrush.GetAlpha());
        SliderBrushSize.UpdateValues(EraserBrush.SizeAdjustmentStart, EraserBrush.SizeAdjustmentEnd, EraserBrush.Zoom);

        SwitchStaticOrRandom.Visible = false;
        SwitchStaticOrRandom.Enabled = false;
        SolidColorView.Visible = false;
        SolidColorView.Enabled = false;
    }

    void LoadPaintBrushValues()
    {
        SliderBrushAlpha.UpdateValues(PaintBrush.BrushAlphaAdjustmentStart, PaintBrush.BrushAlphaAdjustmentEnd, SelectedBrush.GetAlpha());
        // The size slider shows PaintBrushScale, the factor applied to BrushStartScale, rather
        // than a value read from the brush.
        SliderBrushSize.UpdateValues(PaintBrush.SizeAdjustmentStart, PaintBrush.SizeAdjustmentEnd, PaintBrushScale);
        SwitchStaticOrRandom.Visible = true;
        SwitchStaticOrRandom.Enabled = true;
        if (SwitchViewColorIndex == 0)
        {
            SolidColorView.Visible = false;
            SolidColorView.Enabled = false;
        }
        else
        {
            SolidColorView.Visible = true;
            SolidColorView.Enabled = true;
        }
    }
    /// <summary>
    /// In demo mode, the size slider is scaled by DemoPathOnSizeRatio and applied, the text dialog
    /// is reopened and the demo is marked finished. In every case the paint view is cleared to
    /// transparent.
    /// </summary>
    public void Clean()
    {
        if (IsDemo)
        {
            SliderBrushSize.SelectValue(SliderBrushSize.Value * DemoPathOnSizeRatio, false);
            SliderBrushSizeChanged();
            ShowTextDialog(Text, FontName);
            IsDemoFinished = true;
        }
        PaintBrushView.Clear(Color.Transparent);
    }

    void CancelButton_Clicked(object sender, System.EventArgs e)
    {
        CancelButton.Clicked -= CancelButton_Clicked;
        ComponentCloseAnimation();
    }

    void OkButton_Clicked(object sender, System.EventArgs e)
    {
        // The painted result is saved before the close animation starts.
        PaintBrushView.SaveResult();

        OkButton.Clicked -= OkButton_Clicked;
        ComponentCloseAnimation();
    }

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
    /// Removes this component from the game, stops its animations, and hides the size preview. It
    /// then disposes both brushes and the 1x1 texture and clears the references before disposing
    /// the component.
    /// </summary>
    public void Unload()
    {
        Enabled = false;
        Visible = false;
        this.Game.Components.Remove(this);

        ShowBrushSizeAnimation.Unload();
        TransformAnimation?.Unload();
        ScaleAnimation?.Unload();

        PaintBrushView.IsShowBrushSize = false;
        EraserBrush.Dispose();
        EraserBrush = null;

        if (PaintBrush != null) PaintBrush.Dispose();
        PaintBrush = null;
        SelectedBrush = null;

        Text2dPoint.Dispose();
        Text2dPoint = null;

        base.Dispose();
    }

    protected override void OnVisibleChanged(object sender, EventArgs args)
    {
        base.OnVisibleChanged(sender, args);
    }


    protected override void OnEnabledChanged(object sender, System.EventArgs args)
    {
        base.OnEnabledChanged(sender, args);
    }
}
