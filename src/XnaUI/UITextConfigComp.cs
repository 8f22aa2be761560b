/*
 * Shows an animated panel for editing how a caption looks: its text, font, width stretch,
 * alignment, and its fill, stroke and background colours, with a live preview. LoadContent lays
 * out a vertical stack of child components, centres the stack in the given area, and hands the
 * text box and font list to views hosted by PlatformSpec. Child callbacks only store the new value
 * and raise a flag; Draw then applies at most one flagged change per frame, plus any pending width
 * rebuild, so all render-target work happens on the draw pass. OK and Cancel copy the platform
 * views into textures and start the closing slide, and a finished dispose animation calls Unload.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using SharedClasses;
using XNAAnimation;


namespace XnaUI
{
  /// <summary>
  /// Each child it creates is a separate component added to Game.Components, so the framework
  /// updates and draws the children itself; this class draws only the panel and items backgrounds,
  /// transformed by its own open and close animation matrix.
  /// </summary>
  public class UITextConfigComp : DrawableGameComponent
  {
    SpriteBatch SBatch;
    /// <summary>
    /// RT2dControl holds the panel background sized to Rectf, and RT2dItemsBg holds the items
    /// background sized to ItemsRectf; both are drawn on load and on ReSize and are only copied to
    /// the screen in Draw.
    /// </summary>
    RenderTarget2D RT2dControl, RT2dItemsBg;
    Texture2D Text2dPoint;
    /// <summary>
    /// Preview target that ImgCaption displays; LoadText recreates it, and its width grows with
    /// SliderHSizeValue.
    /// </summary>
    public RenderTarget2D Text2dResult;
    /// <summary>
    /// Fill and outline bitmaps from PlatformSpec.GetBubbleText, regenerated when text, font or
    /// alignment change and tinted with the chosen colours when composited.
    /// </summary>
    Texture2D Text2dText, Text2dOutline;

    UILine LineBottomClose;
    UIImageView ImgCaption;
    /// <summary>
    /// Marks the area where the platform text box appears; on close it receives a texture of that
    /// view through RenderInsade before the view is removed.
    /// </summary>
    UILine LinePlatformTextBox;
    UISliderViewModTextSize SliderHSize;
    UILine LineColorPanel;
    UISwitchView SwitchViewColor;
    UISwitchButtonView SwitchViewAlignment;
    UISolidColorsView SolidColorViewColors;
    UIButtonView BtnClearColor;
    UILine LinePlatformListBox;

    public UIButtonView CancelButton { get; private set; }
    public UIButtonView OkButton { get; private set; }

    /// <summary>
    /// Cached draw positions for the two background targets, refreshed together with the targets in
    /// LoadContent and ReSize.
    /// </summary>
    Vector2 Rectf_Location;
    Vector2 ItemsRectf_Location;

    /// <summary>
    /// Becomes true when a closing animation with isDispose starts; from then on SetMatrixAnimation
    /// ignores new requests, and Update only advances the running animation.
    /// </summary>
    public bool IsDisposing { get; private set; }

    TouchCollection TCollection;
    TouchLocation TouchLoc, PrevLoc;

    /// <summary>
    /// Forwarded to the platform text box when it is added during LoadContent, so it has to be set
    /// before the component loads.
    /// </summary>
    public bool SelectText;

    bool _IsDontTouch;
    /// <summary>
    /// Setting true also clears the capture, so a later release is not treated as the end of a
    /// captured touch; while it stays true, Update ignores touches.
    /// </summary>
    public bool IsDontTouch { get { return _IsDontTouch; } set { _IsDontTouch = value; if (_IsDontTouch) IsTouchCaptured = false; } }
    public bool IsTouchCaptured { get; private set; }

    /// <summary>
    /// Insets ItemsRectf inside Rectf; read during LoadContent and ReSize, so set it before
    /// loading.
    /// </summary>
    public Margin Padding;
    public float BorderThickness, CornerRadius;

    public Rectanglef Rectf { get; private set; }
    public Rectanglef ItemsRectf { get; private set; }


    /// <summary>
    /// Rebuilt by ComponentAnimation on each update while IsComponentAnimation is true, and applied
    /// by Draw only while that flag holds.
    /// </summary>
    public Matrix MatrixComponentAnimation;
    public bool IsComponentAnimation;

    /// <summary>
    /// Base size of the preview target: the height is used as given, and the width is stretched by
    /// the slider value in LoadText.
    /// </summary>
    public Sizef TextSize;

    public Color BgColor, ItemsBgColor, BorderColor,
                 TextStokeColor, TextBackgroundColor, TextForegroundColor;

    public string Text;

    /// <summary>
    /// 0, 1 and 2 follow the left, middle and right alignment icons; the value is also passed to
    /// GetBubbleText when glyphs are generated.
    /// </summary>
    public int SwitchViewAlignmentIndex;

    /// <summary>
    /// 0 targets the fill colour, 1 the stroke and 2 the background; with any other value a colour
    /// pick changes nothing but still triggers a re-render.
    /// </summary>
    public int SwitchViewColorIndex;

    public string FontName;

    /// <summary>
    /// Slider position in the 0 to 10 range; each unit widens the preview by a quarter of
    /// TextSize.Width.
    /// </summary>
    public float SliderHSizeValue;

    /// <summary>
    /// Timing of the opening slide; Delay is reused by the closing animation, whose duration is
    /// fixed.
    /// </summary>
    public float Duralation, Delay;

    /// <summary>
    /// Unscaled rectangles handed to PlatformSpec for the text box and font list, set while the
    /// layout is built.
    /// </summary>
    Rectanglef RectTextBoxf, RectFontList;
    /// <summary>
    /// Tells the deferred LoadText to push the new target to ImgCaption; it is still false on the
    /// first load, when ImgCaption does not exist yet.
    /// </summary>
    bool IsLoadTextUpdateImage;

    Vector2Animation TransformAnimation;
    FloatAnimation ScaleAnimation;
    /// <summary>
    /// Decide what happens when the current animation ends: hide the component, and/or call Unload.
    /// </summary>
    bool IsHide, IsDispose;

    public bool ForceExit;

    /// <summary>
    /// Pending-change flags set by child callbacks and cleared by Draw one at a time, so several
    /// changes in one frame are applied over successive frames.
    /// </summary>
    bool IsAlignmentChanged, IsSelectedColorChanged, IsTextChanged, IsFontChanged;

    public bool IsLoadTextInDraw { get; private set; }

    /// <summary>
    /// Index of the last shared touch snapshot handled; -1 makes the first snapshot always count as
    /// new.
    /// </summary>
    int TCollectionIndex = -1;
    /// <summary>
    /// Only the position, width and height of rect matter: CalcRectSize later keeps the X and width
    /// and replaces the height with the content height, centred vertically in the original area.
    /// </summary>
    public UITextConfigComp(Game game, Rectanglef rect) : base(game)
    {
      Rectf = rect;
    }
    public override void Initialize()
    {
      base.Initialize();
    }

    /// <summary>
    /// DrawableGameComponent.Initialize calls this, so Padding, CornerRadius, colours, text
    /// settings and timings must be assigned before the component is initialized.
    /// </summary>
    protected override void LoadContent()
    {
      // A SpriteBatch has to be registered in Game.Services; every draw path here uses it.
      SBatch = Game.Services.GetService(typeof(SpriteBatch)) as SpriteBatch;

      // A 1x1 texture whose single value of -1 sets every channel bit, giving one opaque white
      // pixel.
      Text2dPoint = XnaHelper.CreateTexture2d(GraphicsDevice, 1, 1);
      Text2dPoint.SetData(new int[] { -1 });

      // LoadComponents runs first because it computes Rectf, ItemsRectf and the two rectangles the
      // platform views need.
      LoadComponents();
      AddPlatformSpecificComps();


      // Targets are sized from Rectf and ItemsRectf after LoadComponents has scaled them to device
      // pixels.
      RT2dControl = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)Rectf.Width, (int)Rectf.Height);
      RT2dItemsBg = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ItemsRectf.Width, (int)ItemsRectf.Height);


      Rectf_Location = Rectf.Location;
      ItemsRectf_Location = ItemsRectf.Location;

      // The backgrounds are pre-rendered once here; setting the target to null afterwards restores
      // the back buffer for normal drawing.
      GraphicsDevice.SetRenderTarget(RT2dControl);
      DrawBg();
      GraphicsDevice.SetRenderTarget(RT2dItemsBg);
      DrawItemsBg();
      GraphicsDevice.SetRenderTarget(null);

      base.LoadContent();
    }



    /// <summary>
    /// Creates the native text box and font list at their unscaled rectangles and registers
    /// TextChanged and FontChanged as callbacks for edits made in them.
    /// </summary>
    void AddPlatformSpecificComps()
    {
      PlatformSpec.AddTextBox(RectTextBoxf, Text, TextChanged, Game.Services, SelectText);
      PlatformSpec.AddFontList(RectFontList, FontName, FontChanged, Game.Services);
    }
    /// <summary>
    /// The platform views are rendered to width, height and pixel-buffer tuples before they are
    /// removed, because removing them first would leave nothing to render; the keyboard is
    /// dismissed before rendering.
    /// </summary>
    void RemovePlatformSpecificComps()
    {
      PlatformSpec.RemoveKeyboard();
      Tuple<int, int, Byte[]> tuple = PlatformSpec.RenderTextBox();
      Tuple<int, int, Byte[]> tuple2 = PlatformSpec.RenderFontList();

      Texture2D tex2dTextBox = XnaHelper.CreateTexture2d(GraphicsDevice, tuple.Item1, tuple.Item2);
      tex2dTextBox.SetData(tuple.Item3);

      Texture2D tex2dFontList = XnaHelper.CreateTexture2d(GraphicsDevice, tuple2.Item1, tuple2.Item2);
      tex2dFontList.SetData(tuple2.Item3);

      // Each placeholder line receives the view's pixels, so the area keeps showing its content
      // during the closing animation.
      LinePlatformTextBox.RenderInsade(ref tex2dTextBox);
      LinePlatformListBox.RenderInsade(ref tex2dFontList);

      // The temporary textures are released right after RenderInsade, since this method keeps no
      // other reference to them.
      tex2dTextBox.Dispose();
      tex2dTextBox = null;

      tex2dFontList.Dispose();
      tex2dFontList = null;

      PlatformSpec.RemoveTextBox();
      PlatformSpec.RemoveFontList();
    }


    /// <summary>
    /// Computes the stack height only, in unscaled units. For example, with Margin 10, SliderHeight
    /// 30, PanelHeight 60, LineHeight 2 and FontListHeight 100, x ends at 577, so ItemsHeight is
    /// 567. The X and width values computed here do not reach the returned rectangle.
    /// </summary>
    Rectanglef CalcRectSize()
    {
      float PanelSize = PlatformSpec.PanelHeight, SliderHeight = PlatformSpec.SliderHeight, Margin = PlatformSpec.ItemsMargin,
            LineHeight = PlatformSpec.LineHeight;
      Color TestColor = PlatformSpec.TestColor;

      float PosY = 0f;

      PosY += Margin;

      float x = PosY;

      float width = SliderHeight * 2, height = SliderHeight;
      // The close button is wider here than in LoadComponents, but only its height adds to the
      // total.
      Rectanglef CancelButtonRect = new Rectanglef(ItemsRectf.X + ItemsRectf.Width - (width + Margin), x, width, height);
      x += CancelButtonRect.Height;

      Rectanglef LineBottomCloseRect = new Rectanglef(ItemsRectf.X, x, ItemsRectf.Width - BorderThickness, LineHeight);
      x += LineBottomCloseRect.Height + Margin;


      float captionHeight = 40;
      Rectanglef ImgCaptionRect = new Rectanglef(ItemsRectf.X + BorderThickness, x,
                                                 ItemsRectf.Width - BorderThickness * 2f, captionHeight);
      x += ImgCaptionRect.Height + Margin;





      RectTextBoxf = new Rectanglef(ItemsRectf.X + Margin, x, ItemsRectf.Width - Margin * 2, SliderHeight);
      x += RectTextBoxf.Height + Margin;


      Rectanglef SliderHSizeRect = new Rectanglef(ItemsRectf.X + Margin, x, ItemsRectf.Width - Margin * 2, SliderHeight * 2);
      x += SliderHSizeRect.Height + Margin;


      // The colour panel is twice the slider height plus 3.5 margins tall; the rows placed inside
      // it do not extend x, because x jumps to the panel bottom below.
      float SliderPanelColorsHeight = SliderHeight * 2 + Margin * 3.5f;
      Rectanglef LineColorPanelRect = new Rectanglef(ItemsRectf.X + BorderThickness, x, ItemsRectf.Width - BorderThickness * 2f,
                                                     SliderPanelColorsHeight);
      x += Margin;

      Rectanglef SwitchViewColorRect = new Rectanglef(ItemsRectf.X + Margin * 2, x, ItemsRectf.Width - Margin * 4, (PanelSize / 2));
      x += Margin + SwitchViewColorRect.Height;

      Rectanglef item = new Rectanglef(SwitchViewColorRect.X, x, SwitchViewColorRect.Width - (SliderHeight + Margin * 2), SliderHeight);
      Rectanglef item2 = new Rectanglef(SwitchViewColorRect.X + SwitchViewColorRect.Width - (SliderHeight + Margin), x, SliderHeight,
                                        SliderHeight);

      // Restart below the colour panel, so the inner rows' heights are not counted twice.
      x = LineColorPanelRect.Y + LineColorPanelRect.Height + Margin;


      Rectanglef SwitchViewAlignmentRect = new Rectanglef(ItemsRectf.X + Margin, x, SliderHeight * 2 * 3 + Margin * 3, SliderHeight * 2);
      x += SwitchViewAlignmentRect.Height + Margin;

      float FontListHeight = PlatformSpec.FontListHeight;
      RectFontList = new Rectanglef(ItemsRectf.X + Margin, x, ItemsRectf.Width - Margin * 2, FontListHeight);
      x += Margin + RectFontList.Height;

      Rectanglef OkButtonRect = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - PanelSize / 2, x, PanelSize, PanelSize);
      x += Margin + OkButtonRect.Height + Margin;

      // x started at PosY, so the leading top margin is not counted in ItemsHeight.
      float ItemsHeight = x - PosY;

      // Keeps X and width and centres the stack vertically: an area 1000 high with a stack of 567
      // gets a Y offset of 216.5.
      return new Rectanglef(Rectf.X, Rectf.Y + (Rectf.Height - ItemsHeight) / 2, Rectf.Width, ItemsHeight);
    }

    /// <summary>
    /// Builds every child in the same top-to-bottom order as CalcRectSize. Each child is created,
    /// initialized, given a DrawOrder between 105 and 130 that fixes how they stack, added to
    /// Game.Components and subscribed to. All rectangles stay unscaled until the end of the method.
    /// </summary>
    void LoadComponents()
    {
      Rectf = CalcRectSize();
      // ItemsRectf is Rectf inset by Padding, computed from the unscaled centred Rectf.
      ItemsRectf = new Rectanglef(Padding.Left + Rectf.X, Padding.Top + Rectf.Y, Rectf.Width - (Padding.Left + Padding.Right),
                                  Rectf.Height - (Padding.Top + Padding.Bottom));


      float PanelSize = PlatformSpec.PanelHeight, SliderHeight = PlatformSpec.SliderHeight, Margin = PlatformSpec.ItemsMargin,
            LineHeight = PlatformSpec.LineHeight;
      Color TestColor = PlatformSpec.TestColor;

      // x is a running vertical cursor that each row advances by its height plus Margin.
      float x = ItemsRectf.Y + Margin;

      float width = 50f, height = SliderHeight;
      Rectanglef CancelButtonRect = new Rectanglef(ItemsRectf.X + ItemsRectf.Width - (width + Margin), x, width, height);
      CancelButton = new UIButtonView(Game, CancelButtonRect, SwitchModes.Icon, null, null, ButtonContentModes.CenterIcon,
                                      Strings.GetString("CloseButtonMessage"))
      {
        IsBackButton = true,
        CornerRadius = CornerRadius,
        BorderThickness = 1f * PlatformSpec.Scale,
        TextScaleHeightRatio = 0.65f,
        IconCenterIsCornerRadius = true,
        BgColor = Color.Transparent,
        TextColor = PlatformSpec.UITextColor,
        ItemsBgColor = Color.Transparent,
        BorderColor = Color.Transparent,
        ThumbColor = Color.Transparent
      };
      CancelButton.Initialize();
      CancelButton.DrawOrder = 105;
      Game.Components.Add(CancelButton);
      CancelButton.Clicked += CancelButton_Clicked;
      x += CancelButtonRect.Height;

      // The divider is inset on both sides by BorderThickness divided by the platform scale.
      float BorderPlus = BorderThickness / PlatformSpec.Scale;
      Rectanglef LineBottomCloseRect = new Rectanglef(ItemsRectf.X + BorderPlus, x, ItemsRectf.Width - BorderPlus * 2, LineHeight);
      LineBottomClose = new UILine(Game, LineBottomCloseRect)
      {
        CornerRadius = 0f,
        BorderColor = PlatformSpec.UITextColor,
        LineColor = TestColor,
        BgColor = Color.Transparent
      };
      LineBottomClose.Initialize();
      LineBottomClose.DrawOrder = 106;
      Game.Components.Add(LineBottomClose);
      x += LineBottomCloseRect.Height + Margin;

      // The preview target is built before ImgCaption, which takes Text2dResult by ref;
      // IsLoadTextUpdateImage is still false, so LoadText does not touch the missing ImgCaption.
      IsLoadTextInDraw = false;
      LoadText();
      float captionHeight = 40;
      Rectanglef ImgCaptionRect = new Rectanglef(ItemsRectf.X + BorderThickness, x,
                                                 ItemsRectf.Width - BorderThickness * 2f, captionHeight);
      ImgCaption = new UIImageView(Game, ImgCaptionRect, ref Text2dResult)
      {
        IsInitWithFadeAnimation = true,
        BgColor = Color.Transparent,
        MinScaleMultiply = 1f,
        MaxScale = 1f,
        FadeAnimDuralation = 1f,
      };
      ImgCaption.Initialize();
      ImgCaption.DrawOrder = 107;
      Game.Components.Add(ImgCaption);
      x += ImgCaptionRect.Height + Margin;






      RectTextBoxf = new Rectanglef(ItemsRectf.X + Margin, x, ItemsRectf.Width - Margin * 2, SliderHeight);
      LinePlatformTextBox = new UILine(Game, RectTextBoxf)
      {
        CornerRadius = 0f,
        BorderColor = PlatformSpec.UITextColor,
        LineColor = TestColor,
        BgColor = Color.Transparent
      };
      LinePlatformTextBox.Initialize();
      LinePlatformTextBox.DrawOrder = 109;
      Game.Components.Add(LinePlatformTextBox);
      x += RectTextBoxf.Height + Margin;

      Rectanglef SliderHSizeRect = new Rectanglef(ItemsRectf.X + Margin, x, ItemsRectf.Width - Margin * 2, SliderHeight * 2);
      // Range 0 to 10, starting at SliderHSizeValue; Update polls Value instead of using an event.
      SliderHSize = new UISliderViewModTextSize(Game, SliderHSizeRect, 0, 10, SliderHSizeValue)
      {
        RulerWidth = 1f * PlatformSpec.Scale,
        RulerScaleMod = 0.25f,
        RulerScaleNormal = 0.25f,
        IconMargin = 5f * PlatformSpec.Scale,
        IconScale = 0.5f,
        LeftIconPath = "Content/ComponentIcons/HStrect1.png",
        RightIconPath = "Content/ComponentIcons/HStrect2.png",
        ModRuler = 1,
        MaxDuralation = 0.3f,
        FloatingPoint = false,
        IsCalcValueInAnimation = true,
        IsRulerLine = true,
        CenterText = "Hardness",

        CornerRadius = 0f,
        CornerRadiusThumb = 1f,
        ThumbScaleB = 0.4f,

        BorderThickness = 2f * PlatformSpec.Scale,

        ThumbPosMode = ThumbPosModes.R2dHeight,
        ThumbRenderMode = ThumbRenderModes.Shader,

        IsGradient = false,
        RulerColor = Color.FromNonPremultiplied(84, 80, 79, 255),

        BgColor = Color.Transparent,
        BorderColor = Color.Transparent,
        ItemsBgColor = Color.Transparent,
        ThumbColor = Color.FromNonPremultiplied(84, 80, 79, 255),
        CenterTextColor = PlatformSpec.UISliderTextColor
      };
      SliderHSize.Initialize();
      SliderHSize.DrawOrder = 110;
      Game.Components.Add(SliderHSize);
      x += SliderHSizeRect.Height + Margin;


      float SliderPanelColorsHeight = SliderHeight * 2 + Margin * 3.5f;
      Rectanglef LineColorPanelRect = new Rectanglef(ItemsRectf.X, x, ItemsRectf.Width, SliderPanelColorsHeight);
      LineColorPanel = new UILine(Game, LineColorPanelRect)
      {
        BorderThickness = 0f * PlatformSpec.Scale,
        CornerRadius = 0f,
        BorderColor = PlatformSpec.UITextColor,
        LineColor = PlatformSpec.UIItemsBgColor,
        BgColor = Color.Transparent
      };
      LineColorPanel.Initialize();
      LineColorPanel.DrawOrder = 112;
      Game.Components.Add(LineColorPanel);
      x += Margin;

      // The list order must match the cases in SolidColorViewColors_ColorSelected: fill, stroke,
      // background.
      List<string> list = new List<string>
      {
        Strings.GetString("Text Color"),
        Strings.GetString("Text Stroke"),
        Strings.GetString("Background")
      };
      Rectanglef SwitchViewColorRect = new Rectanglef(ItemsRectf.X + Margin * 2, x, ItemsRectf.Width - Margin * 4, (PanelSize / 2));
      SwitchViewColor = new UISwitchView(Game, SwitchViewColorRect, list, null, SwitchViewColorIndex)
      {
        BorderThickness = 1f * PlatformSpec.Scale,
        CornerRadius = 0.7f,
        ThumbScale = 0.97f,
        TextScaleHeightRatio = 0.42f,
        RoundCornerMode = RoundCornerModes.One,
        SwitchMode = SwitchModes.Text,

        TextColor = PlatformSpec.UITextColor,
        BgColor = Color.Transparent,
        BorderColor = PlatformSpec.UIBorderColor,
        ItemsBgColor = PlatformSpec.UIItemsBgColor,
        ThumbColor = PlatformSpec.UIThumbColor
      };
      SwitchViewColor.Initialize();
      Game.Components.Add(SwitchViewColor);
      SwitchViewColor.DrawOrder = 113;
      SwitchViewColor.ItemSelected += SwitchViewColor_ItemSelected;
      x += Margin + SwitchViewColorRect.Height;

      Rectanglef item = new Rectanglef(SwitchViewColorRect.X, x, SwitchViewColorRect.Width - (SliderHeight + Margin * 2), SliderHeight);

      // The palette is one row: hues at 360/40 = 9 degree steps, then greys at 1/5 = 0.2
      // brightness steps.
      float size = 40f, size2 = 5f;
      float y = 360f / size, y2 = 1f / size2;
      List<int> indexes = new List<int>();
      // Runs i = 0, 9, …, 360, giving 41 fully saturated hues; 0 and 360 both yield red.
      for (float i = 0; i < 360.01f; i += y) indexes.Add(SharedClasses.Extensions.Color_ToInt(SharedClasses.Extensions.ColorFromHSV(i, 1, 1)));
      // Runs 0, 0.2, …, about 1.0, giving 6 greys; the 1.01 bound tolerates float drift in the
      // repeated 0.2 additions, for 47 cells in total.
      for (float i = 0f; i < 1.01f; i += y2) indexes.Add(SharedClasses.Extensions.Color_ToInt(SharedClasses.Extensions.ColorFromHSV(0, 0, i)));
      SolidColorViewColors = new UISolidColorsView(Game, item, indexes.Count, 1, indexes.ToArray())
      { 
        ScaleVHMargin = false,
        ScaleCellHeight = true,
        IsShowIndicator = true,
        IsIndicatorPosTouchY = false,

        LabelHeight = 0f * PlatformSpec.Scale,
        LabelHAlignment = HAlignment.Left,
        BgColor = Color.Transparent,
        LabelColor = Color.White,
        LabelText = "Solid Colors",
      };
      SolidColorViewColors.Initialize();
      SolidColorViewColors.DrawOrder = 114;
      Game.Components.Add(SolidColorViewColors);
      // A picked colour goes to the same handler as the clear button.
      SolidColorViewColors.ColorSelectedRGB += SolidColorViewColors_ColorSelected;

      Rectanglef item2 = new Rectanglef(SwitchViewColorRect.X + SwitchViewColorRect.Width - (SliderHeight + Margin), x,
                                        SliderHeight, SliderHeight);
      // The clear button sits right of the palette, on the same row.
      BtnClearColor = new UIButtonView(Game, item2, SwitchModes.IconLongTouchButton, "Content/ComponentIcons/Cancel.png", null,
                                       ButtonContentModes.CenterIcon, "")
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
      BtnClearColor.Initialize();
      BtnClearColor.DrawOrder = 130;
      Game.Components.Add(BtnClearColor);
      BtnClearColor.Clicked += BtnClearColor_Clicked;

      // Jump to below the colour panel; the palette row lies inside it and is not added again.
      x = LineColorPanelRect.Y + LineColorPanelRect.Height + Margin;


      Rectanglef SwitchViewAlignmentRect = new Rectanglef(ItemsRectf.X + Margin, x, SliderHeight * 2 * 3 + Margin * 3, SliderHeight * 2);
      // Empty labels with one icon each; the selected index becomes the alignment passed to
      // GetBubbleText.
      List<string> alignmentTextList = new List<string> { "", "", "" };
      List<string> alignmentImgList = new List<string>
      {
        "Content/ComponentIcons/LeftAlig.png",
        "Content/ComponentIcons/MiddleAlig.png",
        "Content/ComponentIcons/RightAlig.png"
      };
      SwitchViewAlignment = new UISwitchButtonView(Game, SwitchViewAlignmentRect, alignmentTextList, alignmentImgList, SwitchViewAlignmentIndex)
      {
        BorderThickness = 1f * PlatformSpec.Scale,
        CornerRadius = 0.15f,
        ThumbScale = 1f,
        TextScaleHeightRatio = 0.18f,
        RoundCornerMode = RoundCornerModes.One,
        SwitchMode = SwitchModes.TextAndIcon,
        BorderMode = BorderModes.Single,
        UnselectItemAfterMouseCaptureFinished = false,
        BgColor = Color.Transparent,
        BorderColor = PlatformSpec.UIBorderColor,
        ItemsBgColor = PlatformSpec.UIItemsBgColor,
        ThumbColor = PlatformSpec.UIThumbColor,
        TextColor = PlatformSpec.UITextColor
      };
      SwitchViewAlignment.Initialize();
      Game.Components.Add(SwitchViewAlignment);
      SwitchViewAlignment.DrawOrder = 115;
      SwitchViewAlignment.ItemSelected += SwitchViewAlignment_ItemSelected;
      x += SwitchViewAlignmentRect.Height + Margin;

      float FontListHeight = PlatformSpec.FontListHeight;
      RectFontList = new Rectanglef(ItemsRectf.X + Margin, x, ItemsRectf.Width - Margin * 2, FontListHeight);
      LinePlatformListBox = new UILine(Game, RectFontList)
      {
        CornerRadius = 0f,
        BorderColor = PlatformSpec.UITextColor,
        LineColor = TestColor,
        BgColor = Color.Transparent
      };
      LinePlatformListBox.Initialize();
      LinePlatformListBox.DrawOrder = 116;
      Game.Components.Add(LinePlatformListBox);
      x += Margin + RectFontList.Height;

      // OK is centred horizontally: X is the items centre minus half of PanelSize.
      Rectanglef OkButtonRect = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - PanelSize / 2, x, PanelSize, PanelSize);
      OkButton = new UIButtonView(Game, OkButtonRect, SwitchModes.IconLongTouchButton, "Content/ComponentIcons/Ok.png", null,
                                  ButtonContentModes.CenterIcon, "")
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
      OkButton.Initialize();
      OkButton.DrawOrder = 117;
      Game.Components.Add(OkButton);
      OkButton.Clicked += OkButton_Clicked;
      x += Margin + OkButtonRect.Height + Margin;


      // From here on Rectf and ItemsRectf are in scaled pixels, and GetRectf divides the scale
      // back out. The child rectangles above were passed unscaled.
      Rectf = Rectf.Scale(PlatformSpec.Scale);
      ItemsRectf = ItemsRectf.Scale(PlatformSpec.Scale);

      // Runs after scaling, because the start offsets use the scaled Rectf.Y.
      ComponentOpenAnimation();
    }

    /// <summary>
    /// Recreates the preview target at the current width, regenerates glyphs and composites them.
    /// Example: TextSize.Width 200 with slider value 4 gives 200 + 50 × 4 = 400 pixels wide.
    /// </summary>
    void LoadText()
    {
      bool update = IsLoadTextUpdateImage;

      if (Text2dResult != null)
      {
        Text2dResult.Dispose();
        Text2dResult = null;
      }


      Text2dResult = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)(TextSize.Width + TextSize.Width / 4 * SliderHSizeValue), (int)(TextSize.Height));
      // Glyph bitmaps are sized from Text2dResult, so the target must exist before they are
      // generated.
      CreateCaptionText();
      RenderBgAndText();

      if (update)
      {
        // ImgCaption keeps a reference to the previous target, so after a rebuild it must be
        // handed the new one.
        ImgCaption.UpdateTexture(Text2dResult);
      }
    }
    /// <summary>
    /// Defers LoadText to the next Draw, where render targets are switched; called from Update when
    /// the slider moves.
    /// </summary>
    void LoadText(bool updateImage)
    {
      IsLoadTextInDraw = true;
      IsLoadTextUpdateImage = updateImage;
    }

    /// <summary>
    /// Both bitmaps are generated at the preview target's size; the previous pair is disposed first
    /// so repeated edits do not pile up textures.
    /// </summary>
    void CreateCaptionText()
    {
      if (Text2dText != null) { Text2dText.Dispose(); Text2dText = null; }
      if (Text2dOutline != null) { Text2dOutline.Dispose(); Text2dOutline = null; }
      Tuple<int, int, Byte[]> strBuffer;

      // The final flag selects the outline variant: false fills Text2dText, and true fills
      // Text2dOutline.
      strBuffer = PlatformSpec.GetBubbleText(FontName, Text, SwitchViewAlignmentIndex, Text2dResult.Width, Text2dResult.Height, false, Game.Services);
      Text2dText = XnaHelper.CreateTexture2d(GraphicsDevice, strBuffer.Item1, strBuffer.Item2);
      Text2dText.SetData(strBuffer.Item3);

      strBuffer = PlatformSpec.GetBubbleText(FontName, Text, SwitchViewAlignmentIndex, Text2dResult.Width, Text2dResult.Height, true, Game.Services);
      Text2dOutline = XnaHelper.CreateTexture2d(GraphicsDevice, strBuffer.Item1, strBuffer.Item2);
      Text2dOutline.SetData(strBuffer.Item3);
    }

    /// <summary>
    /// Takes an unscaled rectangle, scales it, and rebuilds and redraws only the two background
    /// targets; children and the preview are not moved or resized.
    /// </summary>
    public void ReSize(Rectanglef rectf)
    {
      Rectf = rectf.Scale(PlatformSpec.Scale);
      ItemsRectf = new Rectanglef(Padding.Left + Rectf.X, Padding.Top + Rectf.Y, Rectf.Width - (Padding.Left + Padding.Right),
                                  Rectf.Height - (Padding.Top + Padding.Bottom));


      RT2dControl.Dispose();
      RT2dControl = null;
      RT2dControl = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)Rectf.Width, (int)Rectf.Height);

      RT2dItemsBg.Dispose();
      RT2dItemsBg = null;
      RT2dItemsBg = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ItemsRectf.Width, (int)ItemsRectf.Height);

      Rectf_Location = Rectf.Location;
      ItemsRectf_Location = ItemsRectf.Location;

      GraphicsDevice.SetRenderTarget(RT2dControl);
      DrawBg();
      GraphicsDevice.SetRenderTarget(RT2dItemsBg);
      DrawItemsBg();
      GraphicsDevice.SetRenderTarget(null);
    }


    /// <summary>
    /// Returns Rectf in unscaled units by dividing each value by PlatformSpec.Scale, the reverse of
    /// the scaling done at load.
    /// </summary>
    public Rectanglef GetRectf()
    {
      return new Rectanglef(Rectf.X / PlatformSpec.Scale, Rectf.Y / PlatformSpec.Scale, Rectf.Width / PlatformSpec.Scale,
                            Rectf.Height / PlatformSpec.Scale);
    }


    /// <summary>
    /// Each part starts shifted down by RealResolution.Height minus its own top, which puts its top
    /// at the bottom of the screen, then slides to its place while scaling from 0 to 1 with elastic
    /// easing. A part at Y 400 on a 1920-high screen starts 1520 lower.
    /// </summary>
    void ComponentOpenAnimation()
    {
      AnimationFunction AnimFuncScale = Elastic.EaseOut;
      AnimationFunction AnimFuncTransform = Elastic.EaseOut;

      SetMatrixAnimation(AnimFuncScale, AnimFuncTransform, 0f, 1f, new Vector2(0, PlatformSpec.RealResolution.Height - Rectf.Y), Vector2.Zero, Duralation, Delay);

      SliderHSize.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0f, 1f,
                                     new Vector2(0, PlatformSpec.RealResolution.Height - SliderHSize.Rectf.Y), Vector2.Zero,
                                     Duralation, Delay);


      BtnClearColor.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0f, 1f,
                                       new Vector2(0f, PlatformSpec.RealResolution.Height - BtnClearColor.Rectf.Y), Vector2.Zero,
                                       Duralation, Delay);

      LineBottomClose.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0f, 1f,
                                         new Vector2(0f, PlatformSpec.RealResolution.Height - LineBottomClose.Rectf.Y), Vector2.Zero,
                                         Duralation, Delay);

      ImgCaption.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0f, 1f,
                                    new Vector2(0f, PlatformSpec.RealResolution.Height - ImgCaption.Rectf.Y), Vector2.Zero, Duralation,
                                    Delay, false, false, false);

      // Checked for null before use; the other parts are used directly.
      if (LinePlatformTextBox != null)
      {
        LinePlatformTextBox.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0f, 1f,
                                               new Vector2(0f, PlatformSpec.RealResolution.Height - LinePlatformTextBox.Rectf.Y), Vector2.Zero,
                                               Duralation, Delay);
      }

      LineColorPanel.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0f, 1f,
                                        new Vector2(0f, PlatformSpec.RealResolution.Height - LineColorPanel.Rectf.Y), Vector2.Zero,
                                        Duralation, Delay);

      SwitchViewColor.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0f, 1f,
                                         new Vector2(0f, PlatformSpec.RealResolution.Height - SwitchViewColor.Rectf.Y), Vector2.Zero,
                                         Duralation, Delay);
      SolidColorViewColors.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0f, 1f,
                                         new Vector2(0f, PlatformSpec.RealResolution.Height - SolidColorViewColors.Rectf.Y), Vector2.Zero,
                                         Duralation, Delay);

      SwitchViewAlignment.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0f, 1f,
                                             new Vector2(0f, PlatformSpec.RealResolution.Height - SwitchViewAlignment.Rectf.Y), Vector2.Zero,
                                             Duralation, Delay);

      if (LinePlatformListBox != null)
      {
        LinePlatformListBox.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0f, 1f,
                                               new Vector2(0f, PlatformSpec.RealResolution.Height - LinePlatformListBox.Rectf.Y), Vector2.Zero,
                                               Duralation, Delay);
      }

      CancelButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0f, 1f,
                                      new Vector2(0f, PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y), Vector2.Zero, Duralation, Delay);
      OkButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0f, 1f,
                                  new Vector2(0f, PlatformSpec.RealResolution.Height - OkButton.Rectf.Y), Vector2.Zero, Duralation, Delay);
    }

    /// <summary>
    /// Reverses the opening in a fixed 0.4 seconds: parts shrink to 0.8 (the panel to 0.9) and
    /// slide below the screen, with hide and dispose requested, so this panel ends in Unload.
    /// </summary>
    public void ComponentCloseAnimation()
    {
      float duralation = 0.4f;
      SliderHSize.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1f, 0.8f, Vector2.Zero,
                                     new Vector2(0f, PlatformSpec.RealResolution.Height - SliderHSize.Rectf.Y), duralation, Delay, true, true);


      BtnClearColor.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1f, 0.8f, Vector2.Zero,
                                       new Vector2(0f, PlatformSpec.RealResolution.Height - BtnClearColor.Rectf.Y), duralation, Delay, true, true);

      SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1f, 0.9f, Vector2.Zero,
                         new Vector2(0f, PlatformSpec.RealResolution.Height - Rectf.Y), duralation, Delay, true, true);

      ImgCaption.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1f, 0.8f, Vector2.Zero,
                                    new Vector2(0f, PlatformSpec.RealResolution.Height - ImgCaption.Rectf.Y), duralation, Delay, true,
                                    true, false);

      if (LinePlatformTextBox != null)
      {
        LinePlatformTextBox.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1f, 0.8f, Vector2.Zero,
                                               new Vector2(0f, PlatformSpec.RealResolution.Height - LinePlatformTextBox.Rectf.Y), duralation, Delay, true,
                                               true);
      }

      LineColorPanel.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1f, 0.8f, Vector2.Zero,
                                        new Vector2(0f, PlatformSpec.RealResolution.Height - LineColorPanel.Rectf.Y), duralation, Delay, true,
                                        true);

      SwitchViewColor.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1f, 0.8f, Vector2.Zero,
                                         new Vector2(0f, PlatformSpec.RealResolution.Height - SwitchViewColor.Rectf.Y), duralation, Delay, true,
                                         true);

      SolidColorViewColors.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1f, 0.8f, Vector2.Zero,
                                         new Vector2(0f, PlatformSpec.RealResolution.Height - SolidColorViewColors.Rectf.Y), duralation, Delay, true,
                                         true);

      SwitchViewAlignment.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1f, 0.8f, Vector2.Zero,
                                             new Vector2(0f, PlatformSpec.RealResolution.Height - SwitchViewAlignment.Rectf.Y), duralation,
                                             Delay, true, true);

      if (LinePlatformListBox != null)
      {
        LinePlatformListBox.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1f, 0.8f, Vector2.Zero,
                                               new Vector2(0f, PlatformSpec.RealResolution.Height - LinePlatformListBox.Rectf.Y), duralation, Delay,
                                               true, true);
      }

      LineBottomClose.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1f, 0.8f, Vector2.Zero,
                                         new Vector2(0f, PlatformSpec.RealResolution.Height - LineBottomClose.Rectf.Y), duralation, Delay, true,
                                         true);

      OkButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1f, 0.8f, Vector2.Zero,
                                  new Vector2(0f, PlatformSpec.RealResolution.Height - OkButton.Rectf.Y), duralation, Delay, true, true);

      CancelButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1f, 0.8f, Vector2.Zero,
                                      new Vector2(0f, PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y), duralation, Delay, true, true);
    }


    /// <summary>
    /// Replaces any running animation with new scale and translation animations sharing duration
    /// and delay. Once a dispose animation has started, later calls return at once. It also forces
    /// Enabled and Visible on, so a hidden panel shows while it animates.
    /// </summary>
    public void SetMatrixAnimation(AnimationFunction sAnimFunc, AnimationFunction tAnimFunc, float sFrom, float sTo, Vector2 tFrom, Vector2 tTo, float duralation, float delay, bool isHide = false, bool isDispose = false)
    {
      if (IsDisposing) return;

      if (isDispose) IsDisposing = true;

      Enabled = Visible = true;


      TransformAnimation = new Vector2Animation();
      ScaleAnimation = new FloatAnimation();

      IsHide = isHide;
      IsDispose = isDispose;
      IsComponentAnimation = true;
      ScaleAnimation.Init(sFrom, sTo, sAnimFunc, duralation, false, false, delay);
      TransformAnimation.Init(tFrom, tTo, tAnimFunc, duralation, false, false, delay);
    }
    /// <summary>
    /// Advances both animations while the translation runs; when it ends, clears
    /// IsComponentAnimation and applies the pending hide and dispose actions.
    /// </summary>
    void ComponentAnimation(GameTime gameTime)
    {
      if (TransformAnimation.IsAnimation)
      {
        float scale = 0f;
        // If the scale animation has stopped, scale stays 0, and the matrix falls back to
        // translation only.
        if (ScaleAnimation.IsAnimation) scale = ScaleAnimation.Update(gameTime);

        if (scale != 0f)
        {
          Vector2 position = TransformAnimation.Update(gameTime);

          // Scales about the top centre of Rectf, then offsets. With X 100, width 400, Y 300 and
          // scale 0.5, the pivot is (300, 300), and the point (100, 300) maps to (200, 300) before
          // the offset.
          MatrixComponentAnimation =
            Matrix.CreateTranslation(new Vector3(-(Rectf.X + Rectf.Width / 2), -Rectf.Y, 0f)) *
            Matrix.CreateScale(new Vector3(scale, scale, 1f)) *
            Matrix.CreateTranslation(new Vector3(Rectf.X + Rectf.Width / 2, Rectf.Y, 0f)) *
            Matrix.CreateTranslation(new Vector3(position.X, position.Y, 0f));
        }
        else MatrixComponentAnimation = Matrix.CreateTranslation(new Vector3(TransformAnimation.Update(gameTime), 1f));
      }
      else
      {
        IsComponentAnimation = false;

        if (IsHide)
        {
          Enabled = false;
          Visible = false;
        }
        // Unload removes this component, so it is the last step of a dispose animation.
        if (IsDispose) Unload();
      }
    }
    /// <summary>
    /// Advances animation, watches the slider, and tracks touch capture once per shared touch
    /// snapshot from LoaddedEffects.
    /// </summary>
    public override void Update(GameTime gameTime)
    {
      // The animation advances before the disposing check so a closing panel can still finish and
      // unload.
      if (IsComponentAnimation) ComponentAnimation(gameTime);

      if (IsDisposing) return;


      // A value change counts only while the thumb is held or animating; it then requests a
      // deferred width rebuild.
      if ((SliderHSize.IsTouchCaptured || SliderHSize.TAnimation.IsAnimation) &&
          SliderHSizeValue != SliderHSize.Value) SliderHSizeChanged();






      // When the snapshot index is unchanged, this frame's touches were already handled, so the
      // method returns without calling base.Update.
      if (TCollectionIndex != LoaddedEffects.TCollectionIndex) TCollectionIndex = LoaddedEffects.TCollectionIndex;
      else return;

      TCollection = LoaddedEffects.TCollection;


      // Only the first touch is considered, and only if it is inside ItemsRectf or a capture is
      // already in progress.
      if (TCollection.Count == 0 || IsDontTouch || !(IsTouchCaptured || ItemsRectf.Contains(TCollection[0].Position))) return;
      TouchLoc = TCollection[0];
      PrevLoc = new TouchLocation();
      // A touch with no previous location is a new press and starts the capture; a release ends
      // the capture only if one was active.
      bool IsFirstTouch = !TouchLoc.TryGetPreviousLocation(out PrevLoc);

      bool IsReleased = TouchLoc.State == TouchLocationState.Released && IsTouchCaptured;
      if (IsFirstTouch) IsTouchCaptured = true;
      if (IsReleased) IsTouchCaptured = false;

      base.Update(gameTime);
    }

    /// <summary>
    /// Stores the new slider value, which LoadText uses for the width, and asks for the target
    /// rebuild with ImgCaption update.
    /// </summary>
    void SliderHSizeChanged()
    {
      SliderHSizeValue = SliderHSize.Value;
      LoadText(true);
    }
    /// <summary>
    /// Sends four zero bytes, so the alpha is taken from the array and the selected channel becomes
    /// fully transparent.
    /// </summary>
    void BtnClearColor_Clicked(object sender, EventArgs e)
    {
      ColorSelectedEventArgs ev = new ColorSelectedEventArgs();
      ev.Rgb = new Byte[] { 0, 0, 0, 0 };
      SolidColorViewColors_ColorSelected(this, ev);
    }
    /// <summary>
    /// Platform views are copied and removed before the close starts; unsubscribing keeps a second
    /// click from running this again.
    /// </summary>
    void OkButton_Clicked(object sender, EventArgs e)
    {
      RemovePlatformSpecificComps();

      OkButton.Clicked -= OkButton_Clicked;
      ComponentCloseAnimation();
    }
    void CancelButton_Clicked(object sender, EventArgs e)
    {
      RemovePlatformSpecificComps();

      CancelButton.Clicked -= CancelButton_Clicked;
      ComponentCloseAnimation();

      // Only a back-key event carries the force-exit choice; a normal click leaves ForceExit
      // unchanged.
      if (e is SystemBackKeyPressed) ForceExit = (e as SystemBackKeyPressed).IsForceExit;
    }

    /// <summary>
    /// Alignment changes the glyph layout, so glyphs are regenerated before compositing; ImgCaption
    /// is told to refresh on its next draw.
    /// </summary>
    void AlignmentChanged()
    {
      CreateCaptionText();
      RenderBgAndText();
      ImgCaption.IsUpdateLayoutInDraw = true;
    }
    void SwitchViewAlignment_ItemSelected(object sender, ItemSelectedEventArgs e)
    {
      SwitchViewAlignmentIndex = e.Index;
      IsAlignmentChanged = true;
    }
    /// <summary>
    /// Colours are applied as tints while compositing, so only the composite is redone, not the
    /// glyph bitmaps.
    /// </summary>
    void SelectedColorChanged()
    {
      RenderBgAndText();
      ImgCaption.IsUpdateLayoutInDraw = true;
    }
    void SolidColorViewColors_ColorSelected(object sender, ColorSelectedEventArgs e)
    {
      byte r = e.Rgb[0], g = e.Rgb[1], b = e.Rgb[2], a;
      // Arrays of three bytes or fewer are treated as opaque.
      if (e.Rgb.Length <= 3) a = 255; else a = e.Rgb[3];


      Color color = Color.FromNonPremultiplied(r, g, b, a);
      // The target channel is whichever switch item is selected at the moment of the pick.
      switch (SwitchViewColorIndex)
      {
        case 0:
          TextForegroundColor = color;
          break;
        case 1:
          TextStokeColor = color;
          break;
        case 2:
          TextBackgroundColor = color;
          break;
      }

      IsSelectedColorChanged = true;
    }
    void SwitchViewColor_ItemSelected(object sender, ItemSelectedEventArgs e)
    {
      SwitchViewColorIndex = e.Index;
    }
    void TextChanged()
    {
      CreateCaptionText();
      RenderBgAndText();
      ImgCaption.IsUpdateLayoutInDraw = true;
    }
    /// <summary>
    /// Called for edits in the platform text box; only stores the text and flags it for Draw.
    /// </summary>
    void TextChanged(String text)
    {
      Text = text;
      IsTextChanged = true;
    }
    void FontChanged()
    {
      CreateCaptionText();
      RenderBgAndText();
      ImgCaption.IsUpdateLayoutInDraw = true;
    }
    /// <summary>
    /// Called from the platform font list; the font is applied when Draw next regenerates glyphs.
    /// </summary>
    void FontChanged(String font)
    {
      IsFontChanged = true;
      FontName = font;
    }


    /// <summary>
    /// Returns early when disabled. Otherwise it first runs any deferred width rebuild, applies one
    /// pending change, and then draws the two background targets.
    /// </summary>
    public override void Draw(GameTime gameTime)
    {
      if (!Enabled) return;

      // The width rebuild runs first so any change applied below works on the current target.
      if (IsLoadTextInDraw) { IsLoadTextInDraw = false; LoadText(); }

      // Only one flag is handled per frame, in priority order alignment, font, text, colour; the
      // others stay set for later frames.
      if (IsAlignmentChanged) { IsAlignmentChanged = false; AlignmentChanged(); }
      else if (IsFontChanged) { IsFontChanged = false; FontChanged();  }
      else if (IsTextChanged) { IsTextChanged = false; TextChanged(); }
      else if (IsSelectedColorChanged) { IsSelectedColorChanged = false; SelectedColorChanged(); }


      // Immediate mode with the animation matrix moves and scales both backgrounds exactly like
      // the children.
      if (IsComponentAnimation)
        SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, null, null, null, null, MatrixComponentAnimation);
      else SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);

      SBatch.Draw(RT2dControl, Rectf_Location, Color.White);
      SBatch.Draw(RT2dItemsBg, ItemsRectf_Location, Color.White);

      SBatch.End();


      base.Draw(gameTime);
    }
    void DrawBg()
    {
      // Fills the whole control target with BgColor.
      GraphicsDevice.Clear(BgColor);

      SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
      SBatch.End();
    }
    void DrawItemsBg()
    {
      // Draws the items background with CornerRadius, BorderThickness and the two colours into
      // RT2dItemsBg, passed by ref.
      XnaHelper.DrawItemsBg(ref RT2dItemsBg, ItemsRectf.Width, ItemsRectf.Height, CornerRadius, BorderThickness, ItemsBgColor,
                            BorderColor);
    }
    /// <summary>
    /// Composites the preview: clears to the background colour, then draws the fill and outline
    /// bitmaps centred and tinted. Always restores the back buffer before returning.
    /// </summary>
    void RenderBgAndText()
    {
      GraphicsDevice.SetRenderTarget(Text2dResult);
      // With empty text the preview becomes fully transparent, and no glyphs are drawn.
      if (Text == "")
      {
        GraphicsDevice.Clear(Color.Transparent);
        GraphicsDevice.SetRenderTarget(null);

        return;
      }

      GraphicsDevice.Clear(TextBackgroundColor);

      SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);


      // Both bitmaps use their own centre as origin at the target centre, so they line up when
      // they differ in size from the target.
      Vector2 pos = new Vector2(Text2dResult.Width / 2f, Text2dResult.Height / 2f),
              origin = new Vector2(Text2dText.Width / 2f, Text2dText.Height / 2f);
      SBatch.Draw(Text2dText, pos, null, TextForegroundColor, 0f, origin, 1f, SpriteEffects.None, 0f);
      // The outline is drawn second, so the stroke lies over the fill.
      SBatch.Draw(Text2dOutline, pos, null, TextStokeColor, 0f, origin, 1f, SpriteEffects.None, 0f);

      SBatch.End();


      GraphicsDevice.SetRenderTarget(null);
    }


    /// <summary>
    /// Only forwards to the base; textures and targets are released in Unload.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      base.Dispose(disposing);
    }
    protected override void UnloadContent()
    {
      base.UnloadContent();
    }
    /// <summary>
    /// Reached when a dispose animation finishes: hides the component, removes it from
    /// Game.Components, and releases animations, background targets and glyph textures before
    /// calling the base Dispose.
    /// </summary>
    public void Unload()
    {
      Enabled = false;
      Visible = false;

      Game.Components.Remove(this);

      if (TransformAnimation != null) TransformAnimation.Unload();
      if (ScaleAnimation != null) ScaleAnimation.Unload();


      RT2dControl.Dispose();
      RT2dControl = null;

      RT2dItemsBg.Dispose();
      RT2dItemsBg = null;

      Text2dPoint.Dispose();
      Text2dPoint = null;

      Text2dText.Dispose();
      Text2dText = null;
      
      Text2dOutline.Dispose();
      Text2dOutline = null;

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
}
