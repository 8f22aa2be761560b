/*
 * A modal panel for configuring a speech bubble. It stacks a close button, a live bubble preview,
 * a platform text box, a bubble picker list, a colour-target switch with a colour strip, a
 * platform font list and an OK button as separate game components, each placed from one running
 * vertical offset. Event handlers only store the new value and raise a dirty flag, and Draw then
 * rebuilds the preview by composing the inside texture, the rendered text and the border texture
 * into the shared Text2dBubble render target. Update advances the slide-and-scale animation and
 * tracks touch capture. OK or Cancel snapshots and removes the platform controls, then starts a
 * close animation whose end calls Unload.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

using SharedClasses;

using XNAAnimation;

namespace XnaUI;

public class UIBubbleConfigComp : DrawableGameComponent
{
    private SpriteBatch SBatch;
    /// <summary>
    /// Static backgrounds, drawn once in LoadContent or ReSize and then only blitted in Draw, so
    /// they must be rebuilt whenever Rectf or ItemsRectf change size.
    /// </summary>
    private RenderTarget2D RT2dControl, RT2dItemsBg;
    /// <summary>
    /// A 1x1 texture whose single pixel is set from the int -1, so every channel byte is 255
    /// (opaque white).
    /// </summary>
    private Texture2D Text2dPoint;

    /// <summary>
    /// Composed bubble preview (inside, text, border). ImgBubble is built around it, and each
    /// LoadBubble replaces it and pushes the new target to ImgBubble through UpdateTexture.
    /// </summary>
    public RenderTarget2D Text2dBubble;
    /// <summary>
    /// Inside and border come from bubble image files, and the text texture comes from pixels
    /// rendered by PlatformSpec. All three are recreated on bubble, text, font or alignment
    /// changes.
    /// </summary>
    private Texture2D Text2dBubbleInsade, Text2dBubbleBorder, Text2dBubbleText;

    private UILine LineBottomClose;
    private UIImageView ImgBubble;
    private UILine LinePlatformTextBox;
    private UILine LineListViewTop;
    private UILine LineListViewBottom;
    private UIListView_TextureListModFlipIcon ListViewTextures;
    private UILine LineColorPanel;
    private UISwitchView SwitchViewColor;
    private UISolidColorsView SolidColorViewColors;
    private UILine LinePlatformListBox;
    public UIButtonView CancelButton { get; private set; }
    public UIButtonView OkButton { get; private set; }

    public bool IsDisposing { get; private set; }
    /// <summary>
    /// Turning touch off also drops any capture in progress, so the next allowed touch has to start
    /// inside ItemsRectf again.
    /// </summary>
    public bool IsDontTouch
    {
        get { return _IsDontTouch; }
        set
        {
            _IsDontTouch = value;
            if (_IsDontTouch == true)
                IsTouchCaptured = false;
        }
    }
    /// <summary>
    /// Set when a touch begins inside the panel. While set, touches are processed even after they
    /// move outside ItemsRectf.
    /// </summary>
    public bool IsTouchCaptured { get; private set; }
    public Rectanglef Rectf { get; private set; }
    public Rectanglef ItemsRectf { get; private set; }

    /// <summary>
    /// Cached top-left corners used as the draw positions of the two background render targets.
    /// </summary>
    Vector2 Rectf_Location, ItemsRectf_Location;
    TouchCollection TCollection;
    TouchLocation TouchLoc, PrevLoc;
    /// <summary>
    /// Index of the last shared touch snapshot handled. Update compares it with
    /// LoaddedEffects.TCollectionIndex so each snapshot is processed at most once.
    /// </summary>
    int TCollectionIndex = -1;

    /// <summary>
    /// Bubble names from the bubble texture map. A position in this array is the bubble index used
    /// by the list view, the file paths in LoadBubble and both lookup tables.
    /// </summary>
    string[] LstBubblePath;

    public bool SelectText = false;

    private bool _IsDontTouch = false;

    /// <summary>
    /// Padding, BorderThickness and CornerRadius are read by LoadComponents and the background
    /// drawing, so they must be set before the component loads.
    /// </summary>
    public Margin Padding;
    public float BorderThickness;
    public float CornerRadius;

    public Matrix MatrixComponentAnimation;
    public bool IsComponentAnimation;

    public Color BgColor, ItemsBgColor, BorderColor;
    /// <summary>
    /// Tints applied when composing the preview: border and inside tint their textures, text tints
    /// the rendered text. The colour strip writes into one of them.
    /// </summary>
    public Color BubbleBorderColor, BubbleInsadeColor, BubbleTextColor;

    public SpriteEffects SpriteEffect = SpriteEffects.None;
    public string Text;
    /// <summary>
    /// Initial choices read while loading. The handlers write back to these same fields, so they
    /// hold the current selection.
    /// </summary>
    public int SwitchViewAlignmentIndex;
    public int SwitchViewColorIndex;

    public int SelectedBubble;
    public string FontName;

    /// <summary>
    /// Duration and delay of the opening animation. The close animation reuses Delay but has its
    /// own fixed duration.
    /// </summary>
    public float Duralation, Delay;

    Rectanglef RectTextBoxf;
    Rectanglef RectFontList;

    Vector2Animation TransformAnimation;

    FloatAnimation ScaleAnimation;
    /// <summary>
    /// IsHide and IsDispose record what should happen when the running animation finishes. The
    /// Is...Changed flags are dirty markers raised by handlers and consumed one per frame in Draw.
    /// </summary>
    private bool IsHide;
    private bool IsDispose;
    private bool IsTextChanged;
    private bool IsFontChanged;
    private bool IsFlipChanged;
    /// <summary>
    /// Copied from a back-key event when Cancel fires because of the system back key.
    /// </summary>
    public bool ForceExit;
    private bool IsAlignmentChanged;
    private bool IsSelectedColorChanged;
    private bool IsSelectedBubbleChanged;

    /// <summary>
    /// The passed rectangle only supplies X, Y, width and the height to centre in. LoadComponents
    /// replaces it with the computed panel height.
    /// </summary>
    public UIBubbleConfigComp(Microsoft.Xna.Framework.Game game, Rectanglef rect)
        : base(game)
    {
        Rectf = rect;
    }
    public override void Initialize()
    {
        base.Initialize();
    }
    /// <summary>
    /// SBatch must be fetched before LoadComponents, because LoadBubble already draws with it.
    /// LoadComponents must run before AddPlatformSpecificComps, which needs RectTextBoxf and
    /// RectFontList, and before the render targets, which are sized from the final scaled
    /// rectangles.
    /// </summary>
    protected override void LoadContent()
    {
        SBatch = (SpriteBatch)Game.Services.GetService(typeof(SpriteBatch));

        Text2dPoint = XnaHelper.CreateTexture2d(GraphicsDevice, 1, 1);
        Text2dPoint.SetData(new int[] { -1 });

        LoadComponents();
        AddPlatformSpecificComps();

        RT2dControl = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)Rectf.Width, (int)Rectf.Height);
        RT2dItemsBg = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ItemsRectf.Width, (int)ItemsRectf.Height);

        Rectf_Location = Rectf.Location;
        ItemsRectf_Location = ItemsRectf.Location;

        // Each background is drawn into its own target. The target is then reset to null so later
        // drawing goes to the back buffer again.
        GraphicsDevice.SetRenderTarget(RT2dControl);
        DrawBg();
        GraphicsDevice.SetRenderTarget(RT2dItemsBg);
        DrawItemsBg();

        GraphicsDevice.SetRenderTarget(null);
        base.LoadContent();
    }
    /// <summary>
    /// Creates the platform text box and font list at the rectangles reserved by placeholder lines.
    /// Their callbacks only store the value and raise a flag, and the redraw happens in Draw.
    /// </summary>
    private void AddPlatformSpecificComps()
    {
        PlatformSpec.AddTextBox(RectTextBoxf, Text, TextChanged, Game.Services, SelectText);
        PlatformSpec.AddFontList(RectFontList, FontName, FontChanged, Game.Services);
    }
    /// <summary>
    /// Tears down the platform controls when the panel closes. Each PlatformSpec render call
    /// returns width, height and pixel bytes, which are turned into a temporary texture, handed to
    /// the matching placeholder line, and then disposed. The keyboard is removed first, and the
    /// native controls last.
    /// </summary>
    private void RemovePlatformSpecificComps()
    {
        PlatformSpec.RemoveKeyboard();

        Tuple<int, int, byte[]> tuple1 = PlatformSpec.RenderTextBox();
        Tuple<int, int, byte[]> tuple2 = PlatformSpec.RenderFontList();

        Texture2D TxtTextBox = XnaHelper.CreateTexture2d(GraphicsDevice, tuple1.Item1, tuple1.Item2);
        TxtTextBox.SetData(tuple1.Item3);

        Texture2D TxtFontList = XnaHelper.CreateTexture2d(GraphicsDevice, tuple2.Item1, tuple2.Item2);
        TxtFontList.SetData(tuple2.Item3);

        LinePlatformTextBox.RenderInsade(ref TxtTextBox);
        LinePlatformListBox.RenderInsade(ref TxtFontList);

        TxtTextBox.Dispose(); TxtTextBox = null;
        TxtFontList.Dispose(); TxtFontList = null;

        PlatformSpec.RemoveTextBox();
        PlatformSpec.RemoveFontList();
    }
    private Rectanglef CalcRectSize()
    {
        float PanelHeight = PlatformSpec.PanelHeight;
        float SliderHeight = PlatformSpec.SliderHeight;
        float ItemsMargin = PlatformSpec.ItemsMargin;
        float LineHeight = PlatformSpec.LineHeight;
        Color TestColor = PlatformSpec.TestColor;

        float Margin = 0;

        // content border margin
        Margin += ItemsMargin;

        float yy = Margin;

        float btnWidth = SliderHeight * 2;
        float btnHeight = SliderHeight;
        // Only the height of this rectangle advances yy. Its X position and the other rectangles
        // here do not affect the returned value.
        Rectanglef RectCloseBtn = new Rectanglef(ItemsRectf.X + ItemsRectf.Width - (btnWidth + ItemsMargin), yy, btnWidth, btnHeight); yy += RectCloseBtn.Height;

        Rectanglef RectClose = new Rectanglef(ItemsRectf.X, yy, ItemsRectf.Width, LineHeight); yy += RectClose.Height + ItemsMargin;
        float RectBubbleHeight = 80;
        Rectanglef RectBubble = new Rectanglef(ItemsRectf.X, yy, ItemsRectf.Width, RectBubbleHeight); yy += RectBubble.Height + ItemsMargin;

        RectTextBoxf = new Rectanglef(ItemsRectf.X + ItemsMargin, yy, ItemsRectf.Width - ItemsMargin * 2f, SliderHeight); yy += RectTextBoxf.Height + ItemsMargin;

        float RectListViewHeight = 60;
        Rectanglef RectListView = new Rectanglef(ItemsRectf.X, yy, ItemsRectf.Width, RectListViewHeight);
        Rectanglef RectListViewTop = new Rectanglef(ItemsRectf.X, yy, ItemsRectf.Width, LineHeight);
        Rectanglef RectListViewBottom = new Rectanglef(ItemsRectf.X, yy + RectListViewHeight, ItemsRectf.Width, LineHeight); yy += RectListViewHeight + ItemsMargin;

        // Colour panel height is two slider heights plus 3.5 margins, for example 40*2 + 10*3.5 =
        // 115.
        float RectColorPanelHeight = SliderHeight * 2 + ItemsMargin * 3.5f;
        Rectanglef RectColorPanel = new Rectanglef(ItemsRectf.X + ItemsMargin, yy, ItemsRectf.Width - ItemsMargin * 2, RectColorPanelHeight);

        yy += ItemsMargin;
        Rectanglef RectSwitchViewColor = new Rectanglef(ItemsRectf.X + ItemsMargin * 2, yy, ItemsRectf.Width - ItemsMargin * 4, PanelHeight / 2f); yy += ItemsMargin + RectSwitchViewColor.Height;
        Rectanglef RectSolidColor = new Rectanglef(RectSwitchViewColor.X, yy, RectSwitchViewColor.Width, SliderHeight);

        // The switch and colour-strip rows sit inside the colour panel, so yy restarts from the
        // panel's bottom edge rather than after those rows.
        yy = RectColorPanel.Y + RectColorPanel.Height + ItemsMargin;
        float FontListHeight = PlatformSpec.FontListHeight;
        RectFontList = new Rectanglef(ItemsRectf.X + ItemsMargin, yy, ItemsRectf.Width - ItemsMargin * 2, FontListHeight);
        yy += ItemsMargin + RectFontList.Height;

        Rectanglef RectOkBtn = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2f - PanelHeight / 2f, yy, PanelHeight, PanelHeight); yy += ItemsMargin + RectOkBtn.Height + ItemsMargin;

        // The leading top margin is subtracted, so the height covers the content plus its trailing
        // margins.
        float Height = yy - Margin;

        // Keeps the original X and width and centres vertically, for example an original height of
        // 777 and a content height of 577 moves Y down by 100.
        return new Rectanglef(Rectf.X, Rectf.Y + (Rectf.Height - Height) / 2, Rectf.Width, Height);
    }
    /// <summary>
    /// Builds every child component top to bottom from one running offset, registers each with
    /// Game.Components and gives it a fixed DrawOrder between 105 and 117 so the parts stack in
    /// layout order. Child rectangles are in unscaled units, while this panel's own rectangles are
    /// scaled at the end.
    /// </summary>
    private void LoadComponents()
    {
        Rectf = CalcRectSize();
        // Item area is the panel rectangle shrunk by Padding on all four sides.
        ItemsRectf = new Rectanglef(Padding.Left + Rectf.X, Padding.Top + Rectf.Y, Rectf.Width - (Padding.Left + Padding.Right), Rectf.Height - (Padding.Top + Padding.Bottom));

        float PanelHeight = PlatformSpec.PanelHeight;
        float SliderHeight = PlatformSpec.SliderHeight;
        float ItemsMargin = PlatformSpec.ItemsMargin;
        float LineHeight = PlatformSpec.LineHeight;
        Color TestColor = PlatformSpec.TestColor;

        float yy = ItemsRectf.Y + ItemsMargin;

        float btnWidth = SliderHeight * 2;
        float btnHeight = SliderHeight;
        Rectanglef RectCloseBtn = new Rectanglef(ItemsRectf.X + ItemsRectf.Width - (btnWidth + ItemsMargin), yy, btnWidth, btnHeight); yy += RectCloseBtn.Height;


        // Close button sits at the top right, inset by one margin. It is flagged as the back
        // button so a system back press can raise its Clicked event.
        CancelButton = new UIButtonView(Game, RectCloseBtn, SwitchModes.Text, null, null, ButtonContentModes.IconFT, Strings.GetString("CloseButtonMessage"))
        {
            IsBackButton = true,
            CornerRadius = this.CornerRadius,
            BorderThickness = 1f * PlatformSpec.Scale,
            TextScaleHeightRatio = 0.65f,
            IconCenterIsCornerRadius = true,

            BgColor = Color.Transparent,
            TextColor = PlatformSpec.UITextColor,
            ItemsBgColor = Color.Transparent,
            BorderColor = Color.Transparent,
            ThumbColor = Color.Transparent
        }; CancelButton.Initialize();
        CancelButton.DrawOrder = 105;
        Game.Components.Add(CancelButton);

        CancelButton.Clicked += CancelButton_Clicked;


        // Converts the border thickness back to unscaled units, so the separator lines are inset
        // horizontally by the border width.
        float x = BorderThickness / PlatformSpec.Scale;
        Rectanglef RectLineClose = new Rectanglef(ItemsRectf.X + x, yy, ItemsRectf.Width - x * 2, LineHeight); ;
        LineBottomClose = new UILine(Game, RectLineClose)
        {
            CornerRadius = 0,

            BorderColor = PlatformSpec.UITextColor,
            LineColor = PlatformSpec.TestColor,
            BgColor = Color.Transparent
        };
        LineBottomClose.Initialize();
        LineBottomClose.DrawOrder = 106;
        Game.Components.Add(LineBottomClose);
        yy += RectLineClose.Height + ItemsMargin;


        // The same texture map feeds both the bubble file names and the picker list, which keeps
        // list positions and bubble indices aligned.
        TexturesMap General_BubbleTextures = new TexturesMap(new TextureMap_Bubbles());
        LstBubblePath = General_BubbleTextures.GetFileNames(true);


        // Loaded before ImgBubble exists because the image view is constructed around
        // Text2dBubble. For that reason updateImage is false here.
        LoadBubble(SelectedBubble, false);

        float RectBubbleHeight = 80;
        Rectanglef RectBubble = new Rectanglef(ItemsRectf.X, yy, ItemsRectf.Width, RectBubbleHeight);
        ImgBubble = new UIImageView(Game, RectBubble, ref Text2dBubble)
        {
            IsInitWithFadeAnimation = true,

            BgColor = Color.Transparent,
            MinScaleMultiply = 1f,
            MaxScale = 1f,
            FadeAnimDuralation = 1f,
        };
        ImgBubble.Initialize();
        ImgBubble.DrawOrder = 107;
        Game.Components.Add(ImgBubble); yy += RectBubble.Height + ItemsMargin;


        // A placeholder line that reserves the area later taken by the platform text box, and that
        // receives its snapshot when the panel closes.
        RectTextBoxf = new Rectanglef(ItemsRectf.X + ItemsMargin, yy, ItemsRectf.Width - ItemsMargin * 2f, SliderHeight);
        LinePlatformTextBox = new UILine(Game, RectTextBoxf)
        {
            CornerRadius = 0,

            BorderColor = PlatformSpec.UITextColor,
            LineColor = TestColor,
            BgColor = Color.Transparent
        };
        LinePlatformTextBox.Initialize();
        LinePlatformTextBox.DrawOrder = 109;
        Game.Components.Add(LinePlatformTextBox); yy += RectTextBoxf.Height + ItemsMargin;

        float RectListViewHeight = 60;
        float width = RectListViewHeight;
        float height = RectListViewHeight;
        Rectanglef RectListView = new Rectanglef(ItemsRectf.X, yy, ItemsRectf.Width, RectListViewHeight);

        // Every list entry gets an empty label, one per bubble, so the picker shows icons only.
        string[] strings = new string[LstBubblePath.Length];
        for (int i = 0; i < LstBubblePath.Length; i++) strings[i] = "";

        // Bubble picker, one square item per bubble, starting at SelectedBubble. Selection changes
        // are not an event here: Update polls SelectedIndex each frame.
        ListViewTextures = new UIListView_TextureListModFlipIcon(Game, RectListView, General_BubbleTextures, strings.ToList(), LstBubblePath.ToList(), SelectedBubble)
        {
            FullText = "Light Leaks 999999",
            AnimationBlurEffect = PlatformSpec.AnimationBlurEffect,

            IsUnselectItemIsPointOutSide = false,

            TextCenter = 1,
            IconCenter = 2,
            IconScale = 0.8f,

            BorderThickness = 0f * PlatformSpec.Scale,
            ItemsCornerRadius = 0f,

            MaxDuralation = 0.5f,

            ItemLeftMargin = 5 * PlatformSpec.Scale,

            Padding = new Margin(ItemsMargin, ItemsMargin, 0, 0, PlatformSpec.Scale),
            ItemSize = new Sizef(width * PlatformSpec.Scale, height * PlatformSpec.Scale),
            ItemBorderMode = ItemBorderModes.Item,
            SliderSelectMode = SliderSelectModes.Near,
            SliderTransformMode = SliderTransformModes.Zero,

            ItemBgColor = Color.Transparent,
            ItemSelectedBgColor = PlatformSpec.UIThumbColor,
            ControlBgColor = PlatformSpec.UIItemsBgColor,
            TextColor = Color.Transparent,

            DrawOrder = 110
        };
        ListViewTextures.Initialize();
        Game.Components.Add(ListViewTextures);
        // The flip toggle arrives as an event and is applied through the IsFlipChanged flag in
        // Draw.
        ListViewTextures.FlipChanged += ListViewTextures_FlipChanged;

        Rectanglef RectListViewTop = new Rectanglef(ItemsRectf.X + x, yy, ItemsRectf.Width - x * 2, LineHeight);
        Rectanglef RectListViewBottom = new Rectanglef(ItemsRectf.X + x, yy + RectListViewHeight, ItemsRectf.Width - x * 2, LineHeight);

        LineListViewTop = new UILine(Game, RectListViewTop)
        {
            BorderThickness = 0,
            CornerRadius = 0,

            BorderColor = PlatformSpec.UITextColor,
            LineColor = TestColor,
            BgColor = Color.Transparent,
        };
        LineListViewTop.Initialize();
        LineListViewTop.DrawOrder = 110;
        Game.Components.Add(LineListViewTop);

        LineListViewBottom = new UILine(Game, RectListViewBottom)
        {
            BorderThickness = 0,
            CornerRadius = 0,

            BorderColor = PlatformSpec.UITextColor,
            LineColor = TestColor,
            BgColor = Color.Transparent,
        };
        LineListViewBottom.Initialize();
        LineListViewBottom.DrawOrder = 111;
        Game.Components.Add(LineListViewBottom);
        yy += RectListViewHeight + ItemsMargin;


        // The colour panel line spans the whole item width here, while CalcRectSize insets it by
        // one margin on each side. Only its height matters for the layout.
        float RectColorPanelHeight = SliderHeight * 2 + ItemsMargin * 3.5f;
        Rectanglef RectColorPanel = new Rectanglef(ItemsRectf.X, yy, ItemsRectf.Width, RectColorPanelHeight);
        LineColorPanel = new UILine(Game, RectColorPanel)
        {
            CornerRadius = 0,

            BorderColor = PlatformSpec.UITextColor,
            LineColor = PlatformSpec.UIItemsBgColor,
            BgColor = Color.Transparent
        };
        LineColorPanel.Initialize();
        LineColorPanel.DrawOrder = 112;
        Game.Components.Add(LineColorPanel);

        yy += ItemsMargin;

        // Switch positions 0, 1 and 2 correspond to text, fill and stroke, matching the cases in
        // SolidColorViewColors_ColorSelected.
        List<string> Items = new List<string>();
        Items.Add(Strings.GetString("Text Color"));
        Items.Add(Strings.GetString("Fill"));
        Items.Add(Strings.GetString("Stroke"));


        // Colour-target switch, half a panel height tall. Its selection only changes which tint
        // the colour strip writes to.
        Rectanglef RectSwitchViewColor = new Rectanglef(ItemsRectf.X + ItemsMargin * 2, yy, ItemsRectf.Width - ItemsMargin * 4, PanelHeight / 2f);
        SwitchViewColor = new UISwitchView(Game, RectSwitchViewColor, Items, null, SwitchViewColorIndex)
        {
            BorderThickness = 1 * PlatformSpec.Scale,
            CornerRadius = .7f,
            ThumbScale = .97f,
            TextScaleHeightRatio = .42f,
            RoundCornerMode = RoundCornerModes.One,
            SwitchMode = SwitchModes.Text,
            TextColor = PlatformSpec.UITextColor,
            BgColor = Color.Transparent,
            BorderColor = PlatformSpec.UIBorderColor,
            ItemsBgColor = PlatformSpec.UIItemsBgColor,
            ThumbColor = PlatformSpec.UIThumbColor,
        };
        SwitchViewColor.Initialize();
        Game.Components.Add(SwitchViewColor);
        SwitchViewColor.DrawOrder = 113;
        SwitchViewColor.ItemSelected += SwitchViewColor_ItemSelected;
        yy += ItemsMargin + RectSwitchViewColor.Height;

        Rectanglef RectSolidColor = new Rectanglef(RectSwitchViewColor.X, yy, RectSwitchViewColor.Width, SliderHeight);

        //create rainbow color
        float columns = 40f;
        
        // Hue step: full spectrum (360°) divided by 40 columns = 9° per column
        float hueStep = 360f / columns;         // 9

        // Lightness step for the grayscale row
        float lgStep = 1f / 5f;

        // The hue loop includes both ends, because 360 < 360.01 and steps of 9 are exact in float.
        // That gives 41 colours at 0, 9, ..., 360, with red at both ends.
        var list = new List<int>();

        // 1) Hue sweep from 0° up to 360°
        for (float hue = 0; hue < 360.01f; hue += hueStep)
            list.Add(Extensions.Color_ToInt(Extensions.ColorFromHSV(hue, 1.0, 1.0)));

        // 2) Grayscale row from black to white
        for (float l = 0f; l < 1.01f; l += lgStep)
        {
            // Zero saturation with value l gives grays. Six steps (0, 0.2, ..., 1.0) pass the 1.01
            // bound, so the strip ends up with 41 + 6 = 47 colours.
            list.Add(Extensions.Color_ToInt(Extensions.ColorFromHSV(0,0,l)));
        }

        // The whole colour list goes to the view with list.Count as the column count and a single
        // row.
        SolidColorViewColors = new UISolidColorsView(Game, RectSolidColor, list.Count, 1, list.ToArray())
        {
            ScaleVHMargin = false,
            ScaleCellHeight = true,

            IsShowIndicator = true,
            IsIndicatorPosTouchY = false,

            LabelHeight = 00 * PlatformSpec.Scale,
            LabelHAlignment = HAlignment.Left,
            BgColor = Color.Transparent,
            LabelColor = Color.White,
            LabelText = "Solid Colors"
        };
        SolidColorViewColors.Initialize();
        SolidColorViewColors.DrawOrder = 114;
        Game.Components.Add(SolidColorViewColors);

        // Only RGB selections are handled. The handler applies the chosen colour to whichever tint
        // the switch currently targets.
        SolidColorViewColors.ColorSelectedRGB += SolidColorViewColors_ColorSelected;



        // Layout continues below the colour panel regardless of where the strip ended.
        yy = RectColorPanel.Y + RectColorPanel.Height + ItemsMargin;
        float FontListHeight = PlatformSpec.FontListHeight;
        RectFontList = new Rectanglef(ItemsRectf.X + ItemsMargin, yy, ItemsRectf.Width - ItemsMargin * 2, FontListHeight);

        // Placeholder for the platform font list, in the same role as LinePlatformTextBox.
        LinePlatformListBox = new UILine(Game, RectFontList)
        {
            CornerRadius = 0,

            BorderColor = PlatformSpec.UITextColor,
            LineColor = TestColor,
            BgColor = Color.Transparent
        };
        LinePlatformListBox.Initialize();
        LinePlatformListBox.DrawOrder = 116;
        Game.Components.Add(LinePlatformListBox);

        yy += ItemsMargin + RectFontList.Height;

        Rectanglef RectOkBtn = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2f - PanelHeight / 2f, yy, PanelHeight, PanelHeight);
        // OK button is centred horizontally and is a square of PanelHeight, showing only an icon.
        OkButton = new UIButtonView(Game, RectOkBtn, SwitchModes.Icon, "Content/ComponentIcons/Ok.png", null, ButtonContentModes.IconFT, "")
        {
            CornerRadius = 1f,

            BorderThickness = 1f * PlatformSpec.Scale,
            TextScaleHeightRatio = .25f,
            IconCenterIsCornerRadius = false,

            BgColor = Color.Transparent,
            TextColor = Color.White,
            ItemsBgColor = PlatformSpec.UIItemsBgColor,
            BorderColor = PlatformSpec.UIBorderColor,
            ThumbColor = PlatformSpec.UIThumbColor
        }; OkButton.Initialize();
        OkButton.DrawOrder = 117;
        Game.Components.Add(OkButton);

        OkButton.Clicked += OkButton_Clicked;


        // Scaled only after all children are placed, so the children got unscaled rectangles while
        // the panel's own drawing, hit testing and animation use scaled coordinates.
        Rectf = Rectf.Scale(PlatformSpec.Scale);
        ItemsRectf = ItemsRectf.Scale(PlatformSpec.Scale);

        // Runs last because the open animation offsets each child from its current Rectf.
        ComponentOpenAnimation();
    }
    /// <summary>
    /// Replaces the bubble preview with the bubble at selectedBubble, which must be a valid index
    /// into LstBubblePath. Old textures are disposed first, then the inside and border images load
    /// from parallel folders under the same name. A new target sized to the inside image receives
    /// the composed result.
    /// </summary>
    private void LoadBubble(int selectedBubble, bool updateImage)
    {
        if (Text2dBubbleInsade != null) { Text2dBubbleInsade.Dispose(); Text2dBubbleInsade = null; }
        if (Text2dBubbleBorder != null) { Text2dBubbleBorder.Dispose(); Text2dBubbleBorder = null; }
        if (Text2dBubble != null) { Text2dBubble.Dispose(); Text2dBubble = null; }

        XnaHelper.LoadTexture(out Text2dBubbleInsade, "Content/Textures/Bubbles/Insade/" + LstBubblePath[selectedBubble] + ".png");
        XnaHelper.LoadTexture(out Text2dBubbleBorder, "Content/Textures/Bubbles/Border/" + LstBubblePath[selectedBubble] + ".png");

        // The composed preview takes the inside image's size, and the border and text are drawn
        // into that same area.
        Text2dBubble = XnaHelper.CreateRenderTarget(GraphicsDevice, Text2dBubbleInsade.Width, Text2dBubbleInsade.Height);

        // Text must be rendered before composing, because UpdateBubbleInsadeAndText draws
        // Text2dBubbleText.
        CreateBubbleText();
        UpdateBubbleInsadeAndText();

        // Only later reloads pass true. The image view then switches to the newly created render
        // target.
        if (updateImage == true)
            ImgBubble.UpdateTexture(Text2dBubble);
    }
    /// <summary>
    /// Renders the current Text with FontName and alignment into a texture sized to the text area
    /// of the current bubble. It reads SelectedBubble, so that field must already hold the new
    /// index when called from LoadBubble.
    /// </summary>
    private void CreateBubbleText()
    {
        if (Text2dBubbleText != null) { Text2dBubbleText.Dispose(); Text2dBubbleText = null; }

        Sizef sizef = GetBubbleDrawTextAreaSize(SelectedBubble, 1f);

        // The area size is truncated to whole pixels. The returned tuple is width, height and
        // pixel bytes, matching how the texture is created and filled below.
        Tuple<int, int, byte[]> tuple = PlatformSpec.GetBubbleText(FontName, Text, SwitchViewAlignmentIndex, (int)sizef.Width, (int)sizef.Height, false, Game.Services);

        Text2dBubbleText = XnaHelper.CreateTexture2d(GraphicsDevice, tuple.Item1, tuple.Item2);
        Text2dBubbleText.SetData(tuple.Item3);
    }
    /// <summary>
    /// Composes the preview in three layers: tinted inside, then tinted text centred on the
    /// bubble's text anchor, then tinted border on top. It leaves the back buffer bound afterwards.
    /// </summary>
    private void UpdateBubbleInsadeAndText()
    {
        GraphicsDevice.SetRenderTarget(Text2dBubble);
        GraphicsDevice.Clear(Color.Transparent);

        SBatch.Begin(blendState: PlatformSpec.BlendState);
        // The inside and border layers use SpriteEffect, so they mirror when flipped.
        SBatch.Draw(Text2dBubbleInsade, Vector2.Zero, null, BubbleInsadeColor, 0, Vector2.Zero, 1, SpriteEffect, 0);

        Vector2 p = GetBubbleCenter(SelectedBubble, 1f);

        // Text is never mirrored itself. Only its anchor is reflected across the inside width, for
        // example bubble 0's X of 180.90 becomes width - 180.90.
        if (SpriteEffect == SpriteEffects.FlipHorizontally)
            p = new Vector2(Text2dBubbleInsade.Width - p.X, p.Y);

        // Origin at the text texture's centre, so p is where the middle of the text lands.
        SBatch.Draw(Text2dBubbleText, p, null, BubbleTextColor, 0, new Vector2(Text2dBubbleText.Width / 2f, Text2dBubbleText.Height / 2f), 1f, SpriteEffects.None, 0);

        SBatch.Draw(Text2dBubbleBorder, Vector2.Zero, null, BubbleBorderColor, 0, Vector2.Zero, 1, SpriteEffect, 0);
        SBatch.End();

        GraphicsDevice.SetRenderTarget(null);
    }
    /// <summary>
    /// Text area for each bubble index at the given scale, paired by index with GetBubbleCenter. A
    /// new bubble image needs entries in both tables.
    /// </summary>
    private Sizef GetBubbleDrawTextAreaSize(int selectedBubble, float bubbleScale)
    {
        switch (selectedBubble)
        {
            case 0: return new Sizef(170 * bubbleScale, 82 * bubbleScale);
            case 1: return new Sizef(145 * bubbleScale, 77 * bubbleScale);
            case 2: return new Sizef(142 * bubbleScale, 71 * bubbleScale);
            case 3: return new Sizef(158 * bubbleScale, 105 * bubbleScale);
            case 4: return new Sizef(143 * bubbleScale, 75 * bubbleScale);
            case 5: return new Sizef(89 * bubbleScale, 59 * bubbleScale);
            case 6: return new Sizef(133 * bubbleScale, 71 * bubbleScale);

            case 7: return new Sizef(126 * bubbleScale, 156 * bubbleScale);
            case 8: return new Sizef(177 * bubbleScale, 86 * bubbleScale);
            case 9: return new Sizef(208 * bubbleScale, 122 * bubbleScale);
            case 10: return new Sizef(300 * bubbleScale, 110 * bubbleScale);
            case 11: return new Sizef(284 * bubbleScale, 90 * bubbleScale);
            case 12: return new Sizef(171 * bubbleScale, 95 * bubbleScale);
        }

        // Any index without an entry, including negatives, gets a 300 by 300 area.
        return new Sizef(300 * bubbleScale, 300 * bubbleScale);
    }
    /// <summary>
    /// Text anchor point inside each bubble image at the given scale, using the same indices as the
    /// text-area table.
    /// </summary>
    private Vector2 GetBubbleCenter(int selectedBubble, float bubbleScale)
    {
        switch (selectedBubble)
        {
            case 0: return new Vector2(180.90f * bubbleScale, 105.47f * bubbleScale);
            case 1: return new Vector2(143.00f * bubbleScale, 63.20f * bubbleScale);
            case 2: return new Vector2(148.37f * bubbleScale, 126.43f * bubbleScale);
            case 3: return new Vector2(92.5f * bubbleScale, 63.7f * bubbleScale);
            case 4: return new Vector2(110.00f * bubbleScale, 83.20f * bubbleScale);
            case 5: return new Vector2(119.0f * bubbleScale, 108.8f * bubbleScale);
            case 6: return new Vector2(157.4f * bubbleScale, 119.68f * bubbleScale);
            case 7: return new Vector2(72f * bubbleScale, 88.4f * bubbleScale);
            case 8: return new Vector2(132.2f * bubbleScale, 75.8f * bubbleScale);
            case 9: return new Vector2(154.9f * bubbleScale, 104.38f * bubbleScale);
            case 10: return new Vector2(202f * bubbleScale, 88f * bubbleScale);
            case 11: return new Vector2(169.9f * bubbleScale, 72.5f * bubbleScale);
            case 12: return new Vector2(134.1f * bubbleScale, 86f * bubbleScale);
        }

        // Unlisted indices fall back to the point (150, 150) times the scale.
        return new Vector2(150f * bubbleScale, 150f * bubbleScale);
    }

    /// <summary>
    /// Takes a rectangle in unscaled units, scales it, and rebuilds only this panel's own two
    /// background targets at the new size. The child components keep the rectangles they were
    /// given.
    /// </summary>
    public void ReSize(Rectanglef rectf)
    {
        Rectf = rectf.Scale(PlatformSpec.Scale);
        ItemsRectf = new Rectanglef(Padding.Left + Rectf.X, Padding.Top + Rectf.Y, Rectf.Width - (Padding.Left + Padding.Right), Rectf.Height - (Padding.Top + Padding.Bottom));

        RT2dControl.Dispose(); RT2dControl = null;
        RT2dControl = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)Rectf.Width, (int)Rectf.Height);

        RT2dItemsBg.Dispose(); RT2dItemsBg = null;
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
    /// Inverse of the scaling, returning Rectf in the unscaled units that ReSize expects.
    /// </summary>
    public Rectanglef GetRectf()
    {
        return new Rectanglef(Rectf.X / PlatformSpec.Scale, Rectf.Y / PlatformSpec.Scale, Rectf.Width / PlatformSpec.Scale, Rectf.Height / PlatformSpec.Scale);
    }

    #region Animation
    /// <summary>
    /// Every part starts at zero scale and offset so its top edge sits at the bottom of the real
    /// screen, then grows and slides to its place with an elastic ease. All parts share Duralation
    /// and Delay so they move together.
    /// </summary>
    private void ComponentOpenAnimation()
    {
        AnimationFunction ScaleAnimFunc = Elastic.EaseOut;
        AnimationFunction TransformFunc = Elastic.EaseOut;
        SetMatrixAnimation(ScaleAnimFunc, TransformFunc,
            0, 1,
            new Vector2(0, PlatformSpec.RealResolution.Height - Rectf.Y), new Vector2(0, 0), Duralation, Delay
        );

        LineBottomClose.SetMatrixAnimation(ScaleAnimFunc, TransformFunc,
            0, 1,
            new Vector2(0, PlatformSpec.RealResolution.Height - LineBottomClose.Rectf.Y), new Vector2(0, 0), Duralation, Delay
        );
        ImgBubble.SetMatrixAnimation(ScaleAnimFunc, TransformFunc,
            0, 1,
            new Vector2(0, PlatformSpec.RealResolution.Height - ImgBubble.Rectf.Y), new Vector2(0, 0), Duralation, Delay
        );
        // The two platform placeholders are null-checked here and in the close animation. The
        // other parts are used without a check.
        if (LinePlatformTextBox != null)
        LinePlatformTextBox.SetMatrixAnimation(ScaleAnimFunc, TransformFunc,
            0, 1,
            new Vector2(0, PlatformSpec.RealResolution.Height - LinePlatformTextBox.Rectf.Y), new Vector2(0, 0), Duralation, Delay
        );
        LineListViewTop.SetMatrixAnimation(ScaleAnimFunc, TransformFunc,
            0, 1,
            new Vector2(0, PlatformSpec.RealResolution.Height - LineListViewTop.Rectf.Y), new Vector2(0, 0), Duralation, Delay
        );
        LineListViewBottom.SetMatrixAnimation(ScaleAnimFunc, TransformFunc,
            0, 1,
            new Vector2(0, PlatformSpec.RealResolution.Height - LineListViewBottom.Rectf.Y), new Vector2(0, 0), Duralation, Delay
        );
        ListViewTextures.SetMatrixAnimation(ScaleAnimFunc, TransformFunc,
            0, 1,
            new Vector2(0, PlatformSpec.RealResolution.Height - ListViewTextures.Rectf.Y), new Vector2(0, 0), Duralation, Delay
        );
        LineColorPanel.SetMatrixAnimation(ScaleAnimFunc, TransformFunc,
            0, 1,
            new Vector2(0, PlatformSpec.RealResolution.Height - LineColorPanel.Rectf.Y), new Vector2(0, 0), Duralation, Delay
        );
        SwitchViewColor.SetMatrixAnimation(ScaleAnimFunc, TransformFunc,
            0, 1,
            new Vector2(0, PlatformSpec.RealResolution.Height - SwitchViewColor.Rectf.Y), new Vector2(0, 0), Duralation, Delay
        );
        SolidColorViewColors.SetMatrixAnimation(ScaleAnimFunc, TransformFunc,
            0, 1,
            new Vector2(0, PlatformSpec.RealResolution.Height - SolidColorViewColors.Rectf.Y), new Vector2(0, 0), Duralation, Delay
        );
        if (LinePlatformListBox != null)
        LinePlatformListBox.SetMatrixAnimation(ScaleAnimFunc, TransformFunc,
            0, 1,
            new Vector2(0, PlatformSpec.RealResolution.Height - LinePlatformListBox.Rectf.Y), new Vector2(0, 0), Duralation, Delay
        );
        CancelButton.SetMatrixAnimation(ScaleAnimFunc, TransformFunc,
            0, 1,
            new Vector2(0, PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y), new Vector2(0, 0), Duralation, Delay
        );
        OkButton.SetMatrixAnimation(ScaleAnimFunc, TransformFunc,
            0, 1,
            new Vector2(0, PlatformSpec.RealResolution.Height - OkButton.Rectf.Y), new Vector2(0, 0), Duralation, Delay
        );
    }
    /// <summary>
    /// Reverse of the opening: each part slides down until its top reaches the screen bottom over a
    /// fixed 0.4 seconds. The panel shrinks to 0.9 and the children to 0.8, and every part is
    /// hidden and disposed when its animation ends.
    /// </summary>
    public void ComponentCloseAnimation()
    {
        float dur = 0.4f;

        AnimationFunction ScaleAnimFunc = Elastic.EaseOut;
        AnimationFunction TransformFunc = Elastic.EaseIn;
        SetMatrixAnimation(ScaleAnimFunc, TransformFunc,
            1, .9f,
            new Vector2(0, 0), new Vector2(0, PlatformSpec.RealResolution.Height - Rectf.Y), dur, Delay, true, true
        );

        ImgBubble.SetMatrixAnimation(ScaleAnimFunc, TransformFunc,
            1, 0.8f,
            new Vector2(0, 0), new Vector2(0, PlatformSpec.RealResolution.Height - ImgBubble.Rectf.Y), dur, Delay, true, true
        );
        if (LinePlatformTextBox != null)
        LinePlatformTextBox.SetMatrixAnimation(ScaleAnimFunc, TransformFunc,
            1, 0.8f,
            new Vector2(0, 0), new Vector2(0, PlatformSpec.RealResolution.Height - LinePlatformTextBox.Rectf.Y), dur, Delay, true, true
        );
        LineListViewTop.SetMatrixAnimation(ScaleAnimFunc, TransformFunc,
            1, 0.8f,
            new Vector2(0, 0), new Vector2(0, PlatformSpec.RealResolution.Height - LineListViewTop.Rectf.Y), dur, Delay, true, true
        );
        LineListViewBottom.SetMatrixAnimation(ScaleAnimFunc, TransformFunc,
            1, 0.8f,
            new Vector2(0, 0), new Vector2(0, PlatformSpec.RealResolution.Height - LineListViewBottom.Rectf.Y), dur, Delay, true, true
        );
        ListViewTextures.SetMatrixAnimation(ScaleAnimFunc, TransformFunc,
            1, 0.8f,
            new Vector2(0, 0), new Vector2(0, PlatformSpec.RealResolution.Height - ListViewTextures.Rectf.Y), dur, Delay, true, true
        );
        LineColorPanel.SetMatrixAnimation(ScaleAnimFunc, TransformFunc,
            1, 0.8f,
            new Vector2(0, 0), new Vector2(0, PlatformSpec.RealResolution.Height - LineColorPanel.Rectf.Y), dur, Delay, true, true
        );
        SwitchViewColor.SetMatrixAnimation(ScaleAnimFunc, TransformFunc,
            1, 0.8f,
            new Vector2(0, 0), new Vector2(0, PlatformSpec.RealResolution.Height - SwitchViewColor.Rectf.Y), dur, Delay, true, true
        );
        SolidColorViewColors.SetMatrixAnimation(ScaleAnimFunc, TransformFunc,
            1, 0.8f,
            new Vector2(0, 0), new Vector2(0, PlatformSpec.RealResolution.Height - SolidColorViewColors.Rectf.Y), dur, Delay, true, true
        );
        if (LinePlatformListBox != null)
        LinePlatformListBox.SetMatrixAnimation(ScaleAnimFunc, TransformFunc,
            1, 0.8f,
            new Vector2(0, 0), new Vector2(0, PlatformSpec.RealResolution.Height - LinePlatformListBox.Rectf.Y), dur, Delay, true, true
        );
        LineBottomClose.SetMatrixAnimation(ScaleAnimFunc, TransformFunc,
            1, 0.8f,
            new Vector2(0, 0), new Vector2(0, PlatformSpec.RealResolution.Height - LineBottomClose.Rectf.Y), dur, Delay, true, true
        );
        OkButton.SetMatrixAnimation(ScaleAnimFunc, TransformFunc,
            1, 0.8f,
            new Vector2(0, 0), new Vector2(0, PlatformSpec.RealResolution.Height - OkButton.Rectf.Y), dur, Delay, true, true
        );
        CancelButton.SetMatrixAnimation(ScaleAnimFunc, TransformFunc,
            1, 0.8f,
            new Vector2(0, 0), new Vector2(0, PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y), dur, Delay, true, true
        );
    }
    public void SetMatrixAnimation(AnimationFunction sAnimFunc, AnimationFunction tAnimFunc, float sFrom, float sTo, Vector2 tFrom, Vector2 tTo, float duralation, float delay, bool isHide = false, bool isDispose = false)
    {
        // Once a disposing animation has started, every later request is ignored, so a second
        // close cannot restart or cancel the teardown.
        if (IsDisposing) return;

        if (isDispose) IsDisposing = true;

        // Re-enabled and made visible so a panel hidden by an earlier animation shows again while
        // animating.
        Enabled = true;
        Visible = true;

        // Fresh animation objects on every call, so a new request replaces whatever was running.
        TransformAnimation = new Vector2Animation();
        ScaleAnimation = new FloatAnimation();

        this.IsHide = isHide;
        this.IsDispose = isDispose;
        this.IsComponentAnimation = true;

        ScaleAnimation.Init(sFrom, sTo, sAnimFunc, duralation, false, false, delay);
        TransformAnimation.Init(tFrom, tTo, tAnimFunc, duralation, false, false, delay);
    }
    /// <summary>
    /// Advances the animations each frame and builds MatrixComponentAnimation for Draw. When the
    /// translation animation finishes, animation mode ends and the stored hide and dispose requests
    /// are carried out.
    /// </summary>
    private void ComponentAnimation(GameTime gameTime)
    {
        if (TransformAnimation.IsAnimation == true)
        {
            float scale = 0;
            if (ScaleAnimation.IsAnimation == true)
                scale = ScaleAnimation.Update(gameTime);
            // A scale of exactly 0, either because the scale animation has stopped or because it
            // returned 0, gives a translation-only matrix instead of a zero-size one.
            if (scale != 0)
            {
                Vector2 ee = TransformAnimation.Update(gameTime);
                // Scales about the middle of the top edge, then adds the animated offset. With X
                // 0, width 400, Y 100 and scale 0.9, the point (200, 100) stays fixed and (0, 100)
                // moves to (20, 100).
                MatrixComponentAnimation = Matrix.CreateTranslation(new Vector3(-(Rectf.X + Rectf.Width / 2), -Rectf.Y, 0))
                                   * Matrix.CreateScale(new Vector3(scale, scale, 1))
                                   * Matrix.CreateTranslation(new Vector3(Rectf.X + Rectf.Width / 2, Rectf.Y, 0))
                                   * Matrix.CreateTranslation(new Vector3(ee.X, ee.Y, 0));
            }
            else
            {
                MatrixComponentAnimation = Matrix.CreateTranslation(new Vector3(TransformAnimation.Update(gameTime), 1));
            }
        }
        else
        {
            IsComponentAnimation = false;
            if (IsHide == true) { Enabled = false; Visible = false; }
            // Unload removes this component from the game, so nothing after this should touch its
            // textures.
            if (IsDispose == true) Unload();
        }
    }
    #endregion

    #region Update
    public override void Update(GameTime gameTime)
    {
        // Animation runs before the disposing check, so the close animation keeps advancing until
        // it unloads the panel.
        if (IsComponentAnimation == true) ComponentAnimation(gameTime);

        if (IsDisposing) return;

        // Bubble selection is detected by polling the list view's index. The reload itself waits
        // for Draw through the dirty flag.
        if (SelectedBubble != ListViewTextures.SelectedIndex) 
            ListViewTextures_SelectedIndexChanged();

        // Skips the rest when the shared touch snapshot has not changed since the last handled
        // frame.
        if (TCollectionIndex == LoaddedEffects.TCollectionIndex)
            return;
        else
            TCollectionIndex = LoaddedEffects.TCollectionIndex;

        TCollection = LoaddedEffects.TCollection;

        // Nothing more is done without touches, or while touch is switched off.
        if (TCollection.Count == 0 || IsDontTouch == true)
            return;

        // A new touch only counts if it starts inside the item area. An already captured touch is
        // followed anywhere.
        if (IsTouchCaptured == false)
            if (ItemsRectf.Contains(TCollection[0].Position) == false)
                return;

        // Only the first touch point is considered.
        TouchLoc = TCollection[0];
        PrevLoc = new TouchLocation();

        var HasPrevLoc = TouchLoc.TryGetPreviousLocation(out PrevLoc);
        var isTouchEnded = TouchLoc.State == TouchLocationState.Moved && IsTouchCaptured == true;

        // A touch with no previous location starts a capture. A Moved touch while captured clears
        // it.
        if (HasPrevLoc == false) IsTouchCaptured = true;
        if (isTouchEnded == true) IsTouchCaptured = false;

        // The base update is reached only when a touch snapshot was actually processed.
        base.Update(gameTime);
    }
    #endregion

    #region Compononets Event
    /// <summary>
    /// Deferred work for a text edit, called from Draw: re-render the text, recompose, and ask the
    /// image view to refresh its layout.
    /// </summary>
    private void TextChanged()
    {
        CreateBubbleText();
        UpdateBubbleInsadeAndText();
        ImgBubble.IsUpdateLayoutInDraw = true;
    }
    /// <summary>
    /// Callback for the platform text box. It only records the value and flags it, so the rendering
    /// work runs later in Draw.
    /// </summary>
    private void TextChanged(string text)
    {
        Text = text;
        IsTextChanged = true;
    }
    private void FontChanged()
    {
        CreateBubbleText();
        UpdateBubbleInsadeAndText();
        ImgBubble.IsUpdateLayoutInDraw = true;
    }
    /// <summary>
    /// Callback for the platform font list, in the same deferred pattern as the text callback.
    /// </summary>
    private void FontChanged(string font)
    {
        IsFontChanged = true;
        FontName = font;
    }
    /// <summary>
    /// Flipping needs no text re-render, only a recompose with the new SpriteEffect.
    /// </summary>
    private void FlipChanged()
    {
        UpdateBubbleInsadeAndText();
        ImgBubble.IsUpdateLayoutInDraw = true;
    }
    private void ListViewTextures_FlipChanged(object sender, EventArgs e)
    {
        // Toggles between no flip and a horizontal flip. Any other non-None value also goes back
        // to None.
        SpriteEffect = SpriteEffect != SpriteEffects.None ? SpriteEffect = SpriteEffects.None : SpriteEffect = SpriteEffects.FlipHorizontally;
        IsFlipChanged = true;
    }
    /// <summary>
    /// The handler is detached before the close starts, so a further click cannot repeat the
    /// teardown.
    /// </summary>
    private void OkButton_Clicked(object sender, EventArgs e)
    {
        RemovePlatformSpecificComps();
        OkButton.Clicked -= OkButton_Clicked;
        ComponentCloseAnimation();
    }
    /// <summary>
    /// Same teardown as OK. The event args are also checked so a system back press can pass on its
    /// force-exit request.
    /// </summary>
    private void CancelButton_Clicked(object sender, EventArgs e)
    {
        RemovePlatformSpecificComps();
        CancelButton.Clicked -= CancelButton_Clicked;
        ComponentCloseAnimation();

        SystemBackKeyPressed backEvent = e as SystemBackKeyPressed;
        if(backEvent != null)
            ForceExit = backEvent.IsForceExit;
    }
    private void AlignmentChanged()
    {
        CreateBubbleText();
        UpdateBubbleInsadeAndText();
        ImgBubble.IsUpdateLayoutInDraw = true;
    }
    /// <summary>
    /// A new alignment also resets the flip to none before the deferred redraw.
    /// </summary>
    private void SwitchViewAlignment_ItemSelected(object sender, ItemSelectedEventArgs e)
    {
        IsAlignmentChanged = true;
        SpriteEffect = SpriteEffects.None;
        SwitchViewAlignmentIndex = e.Index;
    }
    private void SelectedColorChanged()
    {
        UpdateBubbleInsadeAndText();
        ImgBubble.IsUpdateLayoutInDraw = true;
    }
    /// <summary>
    /// Colour target 0 tints the text, 1 the inside fill and 2 the border. The chosen colour is
    /// opaque whatever the source alpha. Any other target index changes no colour, but the redraw
    /// flag is still raised.
    /// </summary>
    private void SolidColorViewColors_ColorSelected(object sender, ColorSelectedEventArgs e)
    {
        switch (SwitchViewColorIndex)
        {
            case 0: BubbleTextColor = Color.FromNonPremultiplied(e.Rgb[0], e.Rgb[1], e.Rgb[2], 255); break;
            case 1: BubbleInsadeColor = Color.FromNonPremultiplied(e.Rgb[0], e.Rgb[1], e.Rgb[2], 255); break;
            case 2: BubbleBorderColor = Color.FromNonPremultiplied(e.Rgb[0], e.Rgb[1], e.Rgb[2], 255); break;
        }
        IsSelectedColorChanged = true;
    }
    /// <summary>
    /// Only changes which tint the next colour pick writes to. The preview is not redrawn.
    /// </summary>
    private void SwitchViewColor_ItemSelected(object sender, ItemSelectedEventArgs e)
    {
        SwitchViewColorIndex = e.Index;
    }
    /// <summary>
    /// Stores the list view's index first, because CreateBubbleText and UpdateBubbleInsadeAndText
    /// read SelectedBubble rather than a parameter.
    /// </summary>
    private void SelectedBubbleChanged()
    {
        SelectedBubble = ListViewTextures.SelectedIndex;

        LoadBubble(SelectedBubble, true);
    }
    private void ListViewTextures_SelectedIndexChanged()
    {
        IsSelectedBubbleChanged = true;
    }
    #endregion

    #region Draw
    /// <summary>
    /// Applies at most one pending preview update per frame, in a fixed priority order, then draws
    /// the two cached backgrounds. While animating they are drawn with MatrixComponentAnimation so
    /// they move with the children.
    /// </summary>
    public override void Draw(GameTime gameTime)
    {
        if (Enabled == false) return;

        // Because of the else-if chain, a lower-priority flag raised in the same frame is handled
        // on a following frame.
        if (IsAlignmentChanged == true) { IsAlignmentChanged = false; AlignmentChanged(); }
        else if (IsFontChanged == true) { IsFontChanged = false; FontChanged(); }
        else if (IsTextChanged == true) { IsTextChanged = false; TextChanged(); }
        else if (IsSelectedColorChanged == true) { IsSelectedColorChanged = false; SelectedColorChanged(); }
        else if (IsFlipChanged == true) { IsFlipChanged = false; FlipChanged(); }
        else if (IsSelectedBubbleChanged == true) { IsSelectedBubbleChanged = false; SelectedBubbleChanged(); }

        if (IsComponentAnimation == true) SBatch.Begin(blendState: PlatformSpec.BlendState, transformMatrix: MatrixComponentAnimation);
        else SBatch.Begin(blendState: PlatformSpec.BlendState);

        SBatch.Draw(RT2dControl, Rectf_Location, Color.White);
        SBatch.Draw(RT2dItemsBg, ItemsRectf_Location, Color.White);

        SBatch.End();

        base.Draw(gameTime);
    }
    /// <summary>
    /// Fills whichever render target is bound by the caller with BgColor.
    /// </summary>
    private void DrawBg()
    {
        GraphicsDevice.Clear(BgColor);

        SBatch.Begin(blendState: PlatformSpec.BlendState);
        SBatch.End();
    }
    /// <summary>
    /// Draws rounded, bordered item backgrounds into RT2dItemsBg at ItemsRectf's size using
    /// CornerRadius, BorderThickness and the item and border colours.
    /// </summary>
    private void DrawItemsBg()
    {
        XnaHelper.DrawItemsBg(ref RT2dItemsBg, ItemsRectf.Width, ItemsRectf.Height, CornerRadius, BorderThickness, ItemsBgColor, BorderColor);
    }
    #endregion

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
    /// Final teardown, reached from the end of a disposing animation. It takes the panel out of the
    /// game's component list, stops its animations and disposes the textures and render targets it
    /// created.
    /// </summary>
    public void Unload()
    {
        Enabled = false;
        Visible = false;
        Game.Components.Remove(this);

        if (TransformAnimation != null) TransformAnimation.Unload();
        if (ScaleAnimation != null) ScaleAnimation.Unload();

        RT2dControl.Dispose(); RT2dControl = null;
        RT2dItemsBg.Dispose(); RT2dItemsBg = null;
        Text2dPoint.Dispose(); Text2dPoint = null;
        Text2dBubbleInsade.Dispose(); Text2dBubbleInsade = null;
        Text2dBubbleBorder.Dispose(); Text2dBubbleBorder = null;
        Text2dBubbleText.Dispose(); Text2dBubbleText = null;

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
    #endregion
}
