/*
 * Builds and runs a panel for editing a caption: text, font, size scale, alignment index and three
 * colours, with a live preview image. LoadContent calls LoadComponents, which stacks child
 * components vertically and renders the preview. It then places the platform text box and font
 * list over reserved placeholder lines and paints its own background into two render targets.
 * Child events and platform callbacks only set flags; Draw consumes them and redraws the preview
 * on the graphics device. OK or Cancel freezes the platform controls into images, then starts
 * close animations whose isDispose flag makes every animated part unload itself when finished.
 */
using System;
using System.Collections.Generic;
using XNAAnimation;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Content;

using SharedClasses;

namespace XnaUI {
	/// <summary>
	/// Padding, BorderThickness, CornerRadius, the colours, Text, FontName, CaptionSize, Duralation
	/// and Delay must be set before LoadContent runs, because layout, preview and open animation
	/// read them there.
	/// </summary>
	public class UICaptionConfigComp : DrawableGameComponent {
		/// <summary>
		/// Taken from Game.Services in LoadContent, so the batch is shared; this class only opens
		/// and closes batches on it.
		/// </summary>
		SpriteBatch SBatch;

		public UIButtonView CancelButton { get; private set; }
		public UIButtonView OkButton { get; private set; }

		/// <summary>
		/// Becomes true as soon as a close animation with isDispose starts. From then on further
		/// animation requests are ignored and Update stops reading input.
		/// </summary>
		public bool IsDisposing { get; private set; }

		/// <summary>
		/// Holds the panel background cleared to BgColor, sized to Rectf; drawn at Rectf_Location
		/// every frame.
		/// </summary>
		private RenderTarget2D RT2dControl;
		/// <summary>
		/// Holds the rounded inner background produced by XnaHelper.DrawItemsBg, sized to
		/// ItemsRectf.
		/// </summary>
		private RenderTarget2D RT2dItemsBg;
		private Texture2D Text2dPoint;
		/// <summary>
		/// Preview render target of CaptionSize pixels, handed by ref to ImgCaption and redrawn by
		/// RenderBgAndText whenever a caption setting changes.
		/// </summary>
		public RenderTarget2D Text2dResult;
		/// <summary>
		/// Fill and outline bitmaps of the caption text, both from PlatformSpec.GetBubbleText,
		/// rebuilt only when text, font or alignment change.
		/// </summary>
		private Texture2D Text2dText;
		private Texture2D Text2dOutline;

		private UILine LineBottomClose;
		private UIImageView ImgCaption;
		private UILine LinePlatformTextBox;
		private UISliderViewModTextSize SliderFontSize;

		private UILine LineColorPanel;
		private UISwitchView SwitchViewColor;
		private UISolidColorsView SolidColorViewColors;
		private UIButtonView BtnClearColor;

		private UILine LinePlatformListBox;

		/// <summary>
		/// Cached copies of the scaled rect origins that Draw uses; refreshed in LoadContent and
		/// ReSize.
		/// </summary>
		private Vector2 Rectf_Location;
		private Vector2 ItemsRectf_Location;

		private TouchCollection TCollection;
		/// <summary>
		/// Last LoaddedEffects.TCollectionIndex handled, so each shared touch snapshot is processed
		/// at most once; starts at -1.
		/// </summary>
		private int TCollectionIndex = -1;
		private TouchLocation TouchLoc, PrevLoc;

		public bool IsTouchCaptured { get; private set; }

		public bool SelectText = false;

		private bool _IsDontTouch = false;
		/// <summary>
		/// Setting it to true also drops any touch capture, so a drag in progress is not resumed
		/// later.
		/// </summary>
		public bool IsDontTouch {
			get {
				return _IsDontTouch;
			}
			set {
				_IsDontTouch = value;

				if(_IsDontTouch) IsTouchCaptured = false;
			}
		}

		public Margin Padding;
		public float BorderThickness;
		public float CornerRadius;

		public Matrix MatrixComponentAnimation;
		public bool IsComponentAnimation = false;

		/// <summary>
		/// Pixel size of the preview target and of the text bitmaps requested from PlatformSpec; at
		/// 1x1 the preview is a single pixel.
		/// </summary>
		public Sizef CaptionSize = new Sizef(1, 1);
		public Color BgColor;
		public Color ItemsBgColor;
		public Color BorderColor;

		/// <summary>
		/// Target of a picked swatch is chosen by SwitchViewColorIndex: 0 foreground, 1 stroke, 2
		/// background.
		/// </summary>
		public Color CaptionStokeColor;
		public Color CaptionBackgroundColor;
		public Color CaptionForegroundColor;

		/// <summary>
		/// Editable values: read when the controls are created, overwritten by the handlers, and
		/// left public for the caller to read after closing.
		/// </summary>
		public string Text;
		public int SwitchViewAlignmentIndex;
		public int SwitchViewColorIndex;
		public string FontName;
		public float SliderFontSizeValue;

		/// <summary>
		/// After LoadComponents these are in scaled pixels (multiplied by PlatformSpec.Scale);
		/// GetRectf converts Rectf back.
		/// </summary>
		public Rectanglef Rectf { get; private set; }
		public Rectanglef ItemsRectf { get; private set; }
		/// <summary>
		/// Unscaled areas where the platform text box and font list are placed, each under a
		/// placeholder line of the same rect.
		/// </summary>
		private Rectanglef RectTextBoxf;
		private Rectanglef RectFontList;

		private int SelectedBubble = 0;

		private Vector2Animation TransformAnimation;
		private FloatAnimation ScaleAnimation;

		/// <summary>
		/// Duration and delay of the open animation; the close animation uses a fixed 0.4 with the
		/// same Delay.
		/// </summary>
		public float Duralation;
		public float Delay;
		/// <summary>
		/// Recorded by SetMatrixAnimation and acted on in ComponentAnimation once the translation
		/// finishes: IsHide hides, IsDispose unloads.
		/// </summary>
		private bool IsHide = false;
		private bool IsDispose = false;
		/// <summary>
		/// Copied from SystemBackKeyPressed arguments when Cancel is triggered, so the caller can
		/// tell a forced exit apart from a normal one.
		/// </summary>
		public bool ForceExit = false;

		/// <summary>
		/// Change flags are set from event handlers and cleared in Draw, so graphics work happens
		/// during drawing rather than inside input callbacks.
		/// </summary>
		public bool IsSliderFontSizeChanged { get; private set; }
		private bool IsFontSizeChanged = false;
		private bool IsAlignmentChanged = false;
		private bool IsSelectedColorChanged = false;
		private bool IsTextChanged = false;
		private bool IsFontChanged = false;

		/// <summary>
		/// The given rect only supplies X, Width and the band in which CalcRectSize centres the
		/// final height.
		/// </summary>
		public UICaptionConfigComp(Game game, Rectanglef rect) : base(game) {
			Rectf = rect;
		}
		public override void Initialize() {
			base.Initialize();
		}
		protected override void LoadContent() {
			// Order matters: LoadComponents computes RectTextBoxf and RectFontList, which
			// AddPlatformSpecificComps needs, and the final scaled Rectf and ItemsRectf, which
			// size the render targets.
			SBatch = (SpriteBatch)Game.Services.GetService(typeof(SpriteBatch));

			Text2dPoint = XnaHelper.CreateTexture2d(GraphicsDevice, 1, 1);
			// One pixel with every bit set, so every channel is at its maximum.
			Text2dPoint.SetData(new int[] {unchecked((int)uint.MaxValue) });

			LoadComponents();

			AddPlatformSpecificComps();

			RT2dControl = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)Rectf.Width, (int)Rectf.Height, RenderTargetUsage.DiscardContents);
			RT2dItemsBg = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ItemsRectf.Width, (int)ItemsRectf.Height, RenderTargetUsage.DiscardContents);

			Rectf_Location = Rectf.Location;
			ItemsRectf_Location = ItemsRectf.Location;

			// Each background is painted once into its own target; the device is reset to the back
			// buffer afterwards so later drawing is not captured.
			GraphicsDevice.SetRenderTarget(RT2dControl);
			DrawBg();

			GraphicsDevice.SetRenderTarget(RT2dItemsBg);
			DrawItemsBg();

			GraphicsDevice.SetRenderTarget(null);
			base.LoadContent();
		}

		/// <summary>
		/// Passes the reserved rects, current values and the string overloads TextChanged(string)
		/// and FontChanged(string) as callbacks, which only record the new value and set a flag.
		/// </summary>
		private void AddPlatformSpecificComps() {
			PlatformSpec.AddTextBox(RectTextBoxf, Text, TextChanged, Game.Services, SelectText);
			PlatformSpec.AddFontList(RectFontList, FontName, FontChanged, Game.Services);
		}

		/// <summary>
		/// Must run before the close animation. It asks the platform for a pixel snapshot of each
		/// control as width, height and bytes, uploads them to temporary textures and has the
		/// placeholder lines render them. Then the controls are removed, so the lines keep showing
		/// the frozen image while sliding out.
		/// </summary>
		private void RemovePlatformSpecificComps() {
			PlatformSpec.RemoveKeyboard();

			Tuple<int, int, byte[]> item1 = PlatformSpec.RenderTextBox();
			Tuple<int, int, byte[]> item2 = PlatformSpec.RenderFontList();

			Texture2D Text2dTextBox = XnaHelper.CreateTexture2d(GraphicsDevice, item1.Item1, item1.Item2);
			Text2dTextBox.SetData(item1.Item3);
			Texture2D Text2dFontList = XnaHelper.CreateTexture2d(GraphicsDevice, item2.Item1, item2.Item2);
			Text2dFontList.SetData(item2.Item3);

			LinePlatformTextBox.RenderInsade(ref Text2dTextBox);
			LinePlatformListBox.RenderInsade(ref Text2dFontList);

			// The temporary textures are disposed right after RenderInsade, so that call must
			// finish using them before this point.
			Text2dTextBox.Dispose();
			Text2dTextBox = null;

			Text2dFontList.Dispose();
			Text2dFontList = null;

			PlatformSpec.RemoveTextBox();
			PlatformSpec.RemoveFontList();
		}

		/// <summary>
		/// Repeats the vertical stacking of LoadComponents without creating controls, only to learn
		/// the total height, so any spacing change must be made in both methods. With margin m,
		/// slider height s, line height l, font list F and panel P the height is 11.5m + 6s + l +
		/// 40 + F + P; for m=10, s=30, l=2, F=200, P=60 that gives 597.
		/// </summary>
		private Rectanglef CalcRectSize() {
			float btnCloseSize = PlatformSpec.PanelHeight;
			float slidersHeight = PlatformSpec.SliderHeight;
			float itemsMargin = PlatformSpec.ItemsMargin;
			float lineHeight = PlatformSpec.LineHeight;

			// TOP
			float posY = 0.0f;
			posY += itemsMargin;
			float tempY = posY;

			// Widths and X only place the rect; X reads ItemsRectf, which is still unset on the
			// first call, but only heights feed the result.
			var textBoxRectf = new Rectanglef(ItemsRectf.X + ItemsRectf.Width - (slidersHeight * 2f + itemsMargin), tempY, slidersHeight * 2f, slidersHeight);
			tempY += textBoxRectf.Height;

			var line1Rect = new Rectanglef(ItemsRectf.X + BorderThickness, tempY, ItemsRectf.Width - BorderThickness * 2f, lineHeight);
			tempY += line1Rect.Height + itemsMargin;

			float aspect = (CaptionSize.Height / (float)CaptionSize.Width);
			float imgHeight = 40.0f;

			var imgRect = new Rectanglef(ItemsRectf.X + BorderThickness, tempY, ItemsRectf.Width - BorderThickness * 2f, imgHeight);
			tempY += imgRect.Height + itemsMargin;

			RectTextBoxf = new Rectanglef(ItemsRectf.X + itemsMargin, tempY, ItemsRectf.Width - itemsMargin * 2, slidersHeight);
			tempY += RectTextBoxf.Height + itemsMargin;

			var sliderRect = new Rectanglef(ItemsRectf.X + itemsMargin, tempY, ItemsRectf.Width - itemsMargin * 2, slidersHeight * 2f);
			tempY += sliderRect.Height + itemsMargin;

			// The colour panel is taller than its contents: two slider heights plus 3.5 margins.
			float h = (slidersHeight * 2f) + itemsMargin * 3.5f;
			var panelColorsMRect = new Rectanglef(ItemsRectf.X + BorderThickness, tempY, ItemsRectf.Width - BorderThickness * 2f, h);
			tempY += itemsMargin;

			var btnColorRect = new Rectanglef(ItemsRectf.X + itemsMargin * 2f, tempY, ItemsRectf.Width - itemsMargin * 4f, btnCloseSize / 2f);
			tempY += itemsMargin + btnColorRect.Height;

			var ColorPickerRect = new Rectanglef(btnColorRect.X, tempY, btnColorRect.Width - (slidersHeight + itemsMargin * 2f), slidersHeight);
			var BtnColorClearRect = new Rectanglef(btnColorRect.X + btnColorRect.Width - (slidersHeight + itemsMargin), tempY, slidersHeight, slidersHeight);

			// Continues below the panel's full height, not below the controls placed inside it.
			tempY = panelColorsMRect.Y + panelColorsMRect.Height + itemsMargin;

			// FONT LIST
			float fontListHeight = PlatformSpec.FontListHeight;
			RectFontList = new Rectanglef(ItemsRectf.X + itemsMargin, tempY, ItemsRectf.Width - itemsMargin * 2, fontListHeight);
			tempY += itemsMargin;
			tempY += RectFontList.Height;

			// OK BUTTON
			var btnOkRect = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2f - btnCloseSize / 2f, tempY, btnCloseSize, btnCloseSize);
			tempY += itemsMargin + btnOkRect.Height + itemsMargin;

			// Subtracting posY removes the leading margin from the height.
			float rectHeight = tempY - posY;

			// Keeps X and Width and centres the height in the original rect: for Y=0, Height=800
			// and 597 of content, Y becomes 101.5; taller content moves Y upward.
			return new Rectanglef(Rectf.X, Rectf.Y + (Rectf.Height - rectHeight) / 2f, Rectf.Width, rectHeight);
		}

		/// <summary>
		/// Each child gets an unscaled rect, Initialize, a DrawOrder from 105 up and a place in
		/// Game.Components. tempY walks down the same steps as CalcRectSize, so the two must agree.
		/// Only at the end are this panel's own rects scaled, then the open animation starts.
		/// </summary>
		private void LoadComponents() {
			Rectf = CalcRectSize();

			ItemsRectf = new Rectanglef(Padding.Left + Rectf.X, Padding.Top + Rectf.Y, Rectf.Width - (Padding.Left + Padding.Right), Rectf.Height - (Padding.Top + Padding.Bottom));

			float btnCloseSize = PlatformSpec.PanelHeight;
			float slidersHeight = PlatformSpec.SliderHeight;
			float itemsMargin = PlatformSpec.ItemsMargin;
			float lineHeight = PlatformSpec.LineHeight;
			// Used as the line colour of the three placeholder lines that sit under native
			// controls.
			Color ColorNewControl = PlatformSpec.TestColor;

			// TOP

			float tempY = ItemsRectf.Y + itemsMargin;

			var textBoxRectf = new Rectanglef(ItemsRectf.X + ItemsRectf.Width - (slidersHeight * 2f + itemsMargin), tempY, slidersHeight * 2f, slidersHeight);
			// The cancel button sits at the top right, two slider heights wide; its click handler
			// also reads SystemBackKeyPressed arguments.
			CancelButton = new UIButtonView(Game, textBoxRectf, SwitchModes.Button, null, null, ButtonContentModes.IconText, Strings.GetString("CloseButtonMessage")) {
				IsBackButton = true, 
				CornerRadius = CornerRadius,
				BorderThickness = 1 * PlatformSpec.Scale,
				TextScaleHeightRatio = 0.65f,
				IconCenterIsCornerRadius = true,
				BgColor = Color.Transparent,
				TextColor = PlatformSpec.UITextColor,
				ItemsBgColor = Color.Transparent,
				BorderColor = Color.Transparent,
				ThumbColor = Color.Transparent,
			};
			CancelButton.Initialize();
			CancelButton.DrawOrder = 105;
			Game.Components.Add(CancelButton);
			CancelButton.Clicked += CancelButton_Clicked;
			tempY += textBoxRectf.Height;



			// The divider inset uses BorderThickness divided by PlatformSpec.Scale, unlike the
			// preview rect below which uses it unchanged.
			float para3 = BorderThickness / PlatformSpec.Scale;
			var line1Rect = new Rectanglef(ItemsRectf.X + para3, tempY, ItemsRectf.Width - para3 * 2f, lineHeight);
			LineBottomClose = new UILine(Game, line1Rect) {
				CornerRadius = 0f,
				BorderColor = PlatformSpec.UITextColor,
				LineColor = ColorNewControl,
				BgColor = Color.Transparent
			};
			LineBottomClose.Initialize();
			LineBottomClose.DrawOrder = 106;
			Game.Components.Add(LineBottomClose);
			tempY += line1Rect.Height + itemsMargin;



			// Must come before the image view is built: para9 below reads the sizes of
			// Text2dResult and Text2dText.
			LoadCaption();

			float aspect = (Text2dResult.Height / (float)Text2dResult.Width);
			float imgHeight = 40.0f;

			var imgRect = new Rectanglef(ItemsRectf.X + BorderThickness, tempY, ItemsRectf.Width - BorderThickness * 2f, imgHeight);
			tempY += imgRect.Height + itemsMargin;

			// Smaller of the width and height ratios between preview target and text bitmap, e.g.
			// 400x100 over 800x100 gives min(0.5, 1) = 0.5; used as both minimum multiplier and
			// maximum scale.
			float para9 = Math.Min(Text2dResult.Width / (float)Text2dText.Width, Text2dResult.Height / (float)Text2dText.Height);
			ImgCaption = new UIImageView(Game, imgRect, ref Text2dResult) {
				IsInitWithFadeAnimation = true,
				BgColor = Color.Transparent,
				MinScaleMultiply = para9,
				MaxScale = para9,
				FadeAnimDuralation = 1f
			};
			ImgCaption.Initialize();
			ImgCaption.DrawOrder = 107;
			Game.Components.Add(ImgCaption);

			RectTextBoxf = new Rectanglef(ItemsRectf.X + itemsMargin, tempY, ItemsRectf.Width - itemsMargin * 2, slidersHeight);
			LinePlatformTextBox = new UILine(Game, RectTextBoxf) {
				CornerRadius = 0f,
				BorderColor = PlatformSpec.UITextColor,
				LineColor = ColorNewControl,
				BgColor = Color.Transparent
			};
			LinePlatformTextBox.Initialize();
			LinePlatformTextBox.DrawOrder = 109;
			Game.Components.Add(LinePlatformTextBox);
			tempY += RectTextBoxf.Height + itemsMargin;


			// SLIDER FONT

			var sliderRect = new Rectanglef(ItemsRectf.X + itemsMargin, tempY, ItemsRectf.Width - itemsMargin * 2, slidersHeight * 2f);
			// Range 0 to 10; RenderBgAndText turns the value into a drawing scale of 0.5 + v *
			// 0.05, so 0 gives half size and 10 full size.
			SliderFontSize = new UISliderViewModTextSize(Game, sliderRect, 0, 10, SliderFontSizeValue) {
				RulerWidth = 1 * PlatformSpec.Scale,
				RulerScaleMod = 0.25f,
				RulerScaleNormal = 0.25f,
				IconMargin = 5 * PlatformSpec.Scale,
				IconScale = 0.5f,
				LeftIconPath = "Content/ComponentIcons/ASmall.png",
				RightIconPath = "Content/ComponentIcons/ABig.png",
				ModRuler = 1,
				MaxDuralation = 0.3f,
				FloatingPoint = false,
				IsCalcValueInAnimation = true,
				IsRulerLine = true,
				CenterText = "Hardness",
				CornerRadius = 0,
				CornerRadiusThumb = 1,
				ThumbScaleB = 0.4f,
				BorderThickness = 2 * PlatformSpec.Scale,
				ThumbPosMode = ThumbPosModes.R2dHeight,
				ThumbRenderMode = ThumbRenderModes.Shader,
				IsGradient = false,
                RulerColor = new Color(84, 80, 79, 255),
                BgColor = Color.Transparent,
				BorderColor = Color.Transparent,
				ItemsBgColor = Color.Transparent,
				ThumbColor = new Color(84, 80, 79, 255),
				CenterTextColor = PlatformSpec.UISliderTextColor,
			};
			SliderFontSize.Initialize();
			SliderFontSize.DrawOrder = 110;
			Game.Components.Add(SliderFontSize);
			tempY += sliderRect.Height + itemsMargin;


			float h = (slidersHeight * 2f) + itemsMargin * 3.5f;
			var panelColorsRect = new Rectanglef(ItemsRectf.X, tempY, ItemsRectf.Width, h);
			LineColorPanel = new UILine(Game, panelColorsRect) {
				BorderThickness = 0 * PlatformSpec.Scale, 
				CornerRadius = 0f, 
				BorderColor = PlatformSpec.UITextColor, 
				LineColor = PlatformSpec.UIItemsBgColor, 
				BgColor = Color.Transparent
			};
			LineColorPanel.Initialize();
			LineColorPanel.DrawOrder = 112;
			Game.Components.Add(LineColorPanel);
			tempY += itemsMargin;




			// Order must match the switch in SolidColorViewColors_ColorSelected: index 0
			// foreground, 1 stroke, 2 background.
			var items = new List<string> {
			Strings.GetString("Text Color"),
			Strings.GetString("Text Stroke"),
			Strings.GetString("Background")
			};

			var switchViewColorRect = new Rectanglef(ItemsRectf.X + itemsMargin * 2f, tempY, ItemsRectf.Width - itemsMargin * 4f, btnCloseSize / 2f);
			SwitchViewColor = new UISwitchView(Game, switchViewColorRect, items, null, 
				SwitchViewColorIndex) {
				BorderThickness = 1 * PlatformSpec.Scale,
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
			tempY += itemsMargin + switchViewColorRect.Height;


			var solidColorsViewRect = new Rectanglef(switchViewColorRect.X, tempY, switchViewColorRect.Width - (slidersHeight + itemsMargin * 2f), slidersHeight);



			// Builds the swatch palette: hues in steps of 360/40 = 9 degrees at full saturation
			// and value, then greys in steps of 1/5. The loop bounds are padded so the end values
			// survive float rounding.
			float solidColorViewWidth = 40.0f;
			float solidColorViewHeight = 5.0f;
			float saturation = 360.0f / solidColorViewWidth;
			float value = 1.0f / solidColorViewHeight;

			List<int> colors = new List<int>();
			// Runs for 0, 9, ..., 360, giving 41 colours; 0 and 360 are the same red.
			for (float i = 0f; i < 360.01f; i += saturation) {
				colors.Add(Extensions.Color_ToInt(Extensions.ColorFromHSV(i, 1, 1)));
			}
			// Runs for 0, 0.2, ..., 1.0, giving six greys from black to white.
			for (float i = 0f; i < 1.01f; i += value) {
				colors.Add(Extensions.Color_ToInt(Extensions.ColorFromHSV(0, 0, i)));
			}





			// A single row with one cell per palette entry.
			SolidColorViewColors = new UISolidColorsView(Game, solidColorsViewRect, colors.Count, 1, colors.ToArray()) {
				ScaleVHMargin = false,
				ScaleCellHeight = true,
				IsShowIndicator = true,
				IsIndicatorPosTouchY = false,
				LabelHeight = 0 * PlatformSpec.Scale,
				LabelHAlignment =HAlignment.Left,
				BgColor = Color.Transparent,
				LabelColor = Color.White,
				LabelText = "Solid Colors"
			};
			SolidColorViewColors.Initialize();
			SolidColorViewColors.DrawOrder = 114;
			Game.Components.Add(SolidColorViewColors);
			SolidColorViewColors.ColorSelectedRGB += SolidColorViewColors_ColorSelected;



			// The clear button shares the swatch row, right-aligned inside the switch view's
			// width.
			var colorClearRect = new Rectanglef(switchViewColorRect.X + switchViewColorRect.Width - (slidersHeight + itemsMargin), tempY, slidersHeight, slidersHeight);
			BtnClearColor = new UIButtonView(Game, colorClearRect, SwitchModes.OnlyIcons, "Content/ComponentIcons/Cancel.png", null, ButtonContentModes.IconText, "") {
				BlockMultiTouchDuralation = 0.16f,
				CornerRadius = 1.0f,
				BorderThickness = 1 * PlatformSpec.Scale,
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


			// Continues below the colour panel, as in CalcRectSize.
			tempY = panelColorsRect.Y + panelColorsRect.Height + itemsMargin;

			// FONT LIST
			float fontListHeightB = PlatformSpec.FontListHeight;
			RectFontList = new Rectanglef(ItemsRectf.X + itemsMargin, tempY, ItemsRectf.Width - itemsMargin * 2, fontListHeightB);
			LinePlatformListBox = new UILine(Game, RectFontList) {
				CornerRadius = 0f,
				BorderColor = PlatformSpec.UITextColor,
				LineColor = ColorNewControl,
				BgColor = Color.Transparent
			};
			LinePlatformListBox.Initialize();
			LinePlatformListBox.DrawOrder = 116;
			Game.Components.Add(LinePlatformListBox);
			tempY += itemsMargin;
			tempY += RectFontList.Height;


			// BUTTON OK		
			var btnOkRect = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2f - btnCloseSize / 2f, tempY, btnCloseSize, btnCloseSize);
			OkButton = new UIButtonView(Game, btnOkRect, SwitchModes.OnlyIcons, "Content/ComponentIcons/Ok.png", null, ButtonContentModes.IconText, "") {
				CornerRadius = 1.0f,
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
			OkButton.DrawOrder = 117;
			Game.Components.Add(OkButton);
			OkButton.Clicked += OkButton_Clicked;


			// From here this panel's rects are in scaled pixels, while the children keep the
			// unscaled rects they were given.
			Rectf = Rectf.Scale(PlatformSpec.Scale);
			ItemsRectf = ItemsRectf.Scale(PlatformSpec.Scale);

			ComponentOpenAnimation();
		}
		/// <summary>
		/// Replaces any previous preview target, then builds the text bitmaps and draws them;
		/// called only during layout.
		/// </summary>
		private void LoadCaption() {
			if(Text2dResult != null) {
				Text2dResult.Dispose();
				Text2dResult = null;
			}
			Text2dResult = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)CaptionSize.Width, (int)CaptionSize.Height, RenderTargetUsage.DiscardContents);

			CreateCaptionText();
			RenderBgAndText();
		}
		/// <summary>
		/// Requests the fill (last flag false) and outline (true) bitmaps for the current font,
		/// text and alignment at CaptionSize. Old textures are disposed first.
		/// </summary>
		private void CreateCaptionText() {
			if(Text2dText != null) {
				Text2dText.Dispose();
				Text2dText = null;
			}
			if(Text2dOutline != null) {
				Text2dOutline.Dispose();
				Text2dOutline = null;
			}

			var tuple = PlatformSpec.GetBubbleText(FontName, Text, SwitchViewAlignmentIndex, (int)CaptionSize.Width, (int)CaptionSize.Height, false, Game.Services);
			Text2dText = XnaHelper.CreateTexture2d(GraphicsDevice, tuple.Item1, tuple.Item2);
			Text2dText.SetData(tuple.Item3);

			tuple = PlatformSpec.GetBubbleText(FontName, Text, SwitchViewAlignmentIndex, (int)CaptionSize.Width, (int)CaptionSize.Height, true, Game.Services);
			Text2dOutline = XnaHelper.CreateTexture2d(GraphicsDevice, tuple.Item1, tuple.Item2);
			Text2dOutline.SetData(tuple.Item3);
		}
		/// <summary>
		/// Takes an unscaled rect and scales it, then rebuilds both background targets at the new
		/// size. Padding is applied after scaling here. Child components are not moved.
		/// </summary>
		public void ReSize(Rectanglef rectf) {
			Rectf = rectf.Scale(PlatformSpec.Scale);
			ItemsRectf = new Rectanglef(Padding.Left + Rectf.X, Padding.Top + Rectf.Y, Rectf.Width - (Padding.Left + Padding.Right), Rectf.Height - (Padding.Top + Padding.Bottom));

			RT2dControl.Dispose();
			RT2dControl = null;
			RT2dControl = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)Rectf.Width, (int)Rectf.Height, RenderTargetUsage.DiscardContents);

			RT2dItemsBg.Dispose();
			RT2dItemsBg = null;
			RT2dItemsBg = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ItemsRectf.Width, (int)ItemsRectf.Height, RenderTargetUsage.DiscardContents);

			Rectf_Location = Rectf.Location;
			ItemsRectf_Location = ItemsRectf.Location;

			GraphicsDevice.SetRenderTarget(RT2dControl);
			DrawBg();

			GraphicsDevice.SetRenderTarget(RT2dItemsBg);
			DrawItemsBg();

			GraphicsDevice.SetRenderTarget(null);
		}
		/// <summary>
		/// Undoes the scaling: at Scale 2, a Rectf of (0,100,800,1200) becomes (0,50,400,600).
		/// </summary>
		public Rectanglef GetRectf() {
			return new Rectanglef(Rectf.X / PlatformSpec.Scale, Rectf.Y / PlatformSpec.Scale, Rectf.Width / PlatformSpec.Scale, Rectf.Height / PlatformSpec.Scale);
		}

		/// <summary>
		/// Every part starts offset down by RealResolution.Height minus its own Y, so it begins at
		/// the bottom edge of the screen and springs into place while scaling from 0 to 1.
		/// </summary>
		private void ComponentOpenAnimation() {
			SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0.0f, 1.0f, new Vector2(0, PlatformSpec.RealResolution.Height - Rectf.Y), Vector2.Zero, Duralation, Delay);

			SliderFontSize.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0.0f, 1.0f, new Vector2(0, PlatformSpec.RealResolution.Height - SliderFontSize.Rectf.Y), Vector2.Zero, Duralation, Delay);
			BtnClearColor.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0.0f, 1.0f, new Vector2(0, PlatformSpec.RealResolution.Height - BtnClearColor.Rectf.Y), Vector2.Zero, Duralation, Delay);
			LineBottomClose.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0.0f, 1.0f, new Vector2(0, PlatformSpec.RealResolution.Height - LineBottomClose.Rectf.Y), Vector2.Zero, Duralation, Delay);
			ImgCaption.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0.0f, 1.0f, new Vector2(0, PlatformSpec.RealResolution.Height - ImgCaption.Rectf.Y), Vector2.Zero, Duralation, Delay, false, false, false);
			// Placeholder lines are null-checked; the other parts are used directly.
			if(LinePlatformTextBox != null) LinePlatformTextBox.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0.0f, 1.0f, new Vector2(0, PlatformSpec.RealResolution.Height - LinePlatformTextBox.Rectf.Y), Vector2.Zero, Duralation, Delay);

			LineColorPanel.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0.0f, 1.0f, new Vector2(0, PlatformSpec.RealResolution.Height - LineColorPanel.Rectf.Y), Vector2.Zero, Duralation, Delay);
			SwitchViewColor.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0.0f, 1.0f, new Vector2(0, PlatformSpec.RealResolution.Height - SwitchViewColor.Rectf.Y), Vector2.Zero, Duralation, Delay);
			SolidColorViewColors.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0.0f, 1.0f, new Vector2(0, PlatformSpec.RealResolution.Height - SolidColorViewColors.Rectf.Y), Vector2.Zero, Duralation, Delay);

			if(LinePlatformListBox != null) LinePlatformListBox.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0.0f, 1.0f, new Vector2(0, PlatformSpec.RealResolution.Height - LinePlatformListBox.Rectf.Y), Vector2.Zero, Duralation, Delay);

			CancelButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0.0f, 1.0f, new Vector2(0, PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y), Vector2.Zero, Duralation, Delay);
			OkButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0.0f, 1.0f, new Vector2(0, PlatformSpec.RealResolution.Height - OkButton.Rectf.Y), Vector2.Zero, Duralation, Delay);
		}

		/// <summary>
		/// Slides every part back down over 0.4 seconds while shrinking to 0.8 (0.9 for the panel).
		/// Each call passes isHide and isDispose, so each part unloads itself when its animation
		/// ends.
		/// </summary>
		public void ComponentCloseAnimation() {
			float para2 = 0.4f;

			SliderFontSize.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1.0f, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - SliderFontSize.Rectf.Y), para2, Delay, true, true);
			BtnClearColor.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1.0f, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - BtnClearColor.Rectf.Y), para2, Delay, true, true);
            SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1.0f, 0.9f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - Rectf.Y), para2, Delay, true, true);
            ImgCaption.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1.0f, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - ImgCaption.Rectf.Y), para2, Delay, true, true, false);
			if(LinePlatformTextBox != null) LinePlatformTextBox.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1.0f, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - LinePlatformTextBox.Rectf.Y), para2, Delay, true, true);

			LineColorPanel.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1.0f, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - LineColorPanel.Rectf.Y), para2, Delay, true, true);
			SwitchViewColor.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1.0f, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - SwitchViewColor.Rectf.Y), para2, Delay, true, true);
			SolidColorViewColors.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1.0f, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - SolidColorViewColors.Rectf.Y), para2, Delay, true, true);

			if(LinePlatformListBox != null) LinePlatformListBox.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1.0f, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - LinePlatformListBox.Rectf.Y), para2, Delay, true, true);

			LineBottomClose.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1.0f, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - LineBottomClose.Rectf.Y), para2, Delay, true, true);
			OkButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1.0f, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - OkButton.Rectf.Y), para2, Delay, true, true);
			CancelButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1.0f, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y), para2, Delay, true, true);
		}

		#region Animation

		/// <summary>
		/// Does nothing once disposing has started, so a second close cannot restart the animation.
		/// Fresh animation objects are made on every call, and the component is made visible and
		/// enabled so the animation can be drawn.
		/// </summary>
		public void SetMatrixAnimation(AnimationFunction sAnimFunc, AnimationFunction tAnimFunc, float sFrom, float sTo, Vector2 tFrom, Vector2 tTo, float duralation, float delay, bool isHide = false, bool isDispose = false) {
			if(IsDisposing) return;
			if(isDispose) IsDisposing = true;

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
		/// Runs while the translation animates. If the scale animation gives a non-zero value, the
		/// matrix scales about the top centre (Rectf.X + Width/2, Rectf.Y) and then translates.
		/// Otherwise it only translates. When the translation ends, the recorded hide and unload
		/// actions run.
		/// </summary>
		private void ComponentAnimation(GameTime gameTime) {
			if(TransformAnimation.IsAnimation) {
				float scale = 0.0f;
				if(ScaleAnimation.IsAnimation) {
					scale = ScaleAnimation.Update(gameTime);
				}
				if(scale != 0f) {
					var anim = TransformAnimation.Update(gameTime);
					MatrixComponentAnimation = Matrix.CreateTranslation(new Vector3(-(Rectf.X + Rectf.Width / 2), -Rectf.Y, 0)) * Matrix.CreateScale(new Vector3(scale, scale, 1)) * Matrix.CreateTranslation(new Vector3(Rectf.X + Rectf.Width / 2, Rectf.Y, 0)) * Matrix.CreateTranslation(new Vector3(anim.X, anim.Y, 0));
					return;
				}

				// Reached when the scale animation is finished or yields 0; the translation vector
				// gets a z of 1.
				MatrixComponentAnimation = Matrix.CreateTranslation(new Vector3(TransformAnimation.Update(gameTime), 1));
				return;
			}

			IsComponentAnimation = false;

			if(IsHide) {
				Enabled = false;
				Visible = false;
			}

			if(IsDispose) {
				Unload();
			}
		}
		#endregion

		/// <summary>
		/// Animation is stepped before the disposing check so a close animation can still finish
		/// and unload. A change in the slider value is only noticed while it is touched or
		/// animating. Touch handling runs once per new shared snapshot, and only for the first
		/// touch.
		/// </summary>
		public override void Update(GameTime gameTime) {
			if(IsComponentAnimation) {
				ComponentAnimation(gameTime);
			}

			if(IsDisposing) return;

			if(SliderFontSize.IsTouchCaptured || SliderFontSize.TAnimation.IsAnimation) {
				if(SliderFontSizeValue != SliderFontSize.Value) IsSliderFontSizeChanged = true;
			}

			if(TCollectionIndex == LoaddedEffects.TCollectionIndex) return;
			else TCollectionIndex = LoaddedEffects.TCollectionIndex;

			TCollection = LoaddedEffects.TCollection;

			// Skips input when there are no touches, when IsDontTouch is set, or when no touch is
			// captured and the first touch starts outside ItemsRectf.
			if(TCollection.Count == 0 || IsDontTouch || !IsTouchCaptured && !ItemsRectf.Contains(TCollection[0].Position))
				return;

			TouchLoc = TCollection[0];
			PrevLoc = new TouchLocation();
			bool px = TouchLoc.TryGetPreviousLocation(out PrevLoc);

			// A touch with no previous location has just begun and captures input; a release while
			// captured ends the capture.
			bool IsBegan = !px;
			bool IsEndEd = TouchLoc.State == TouchLocationState.Released && IsTouchCaptured;

			if(IsBegan) IsTouchCaptured = true;
			if(IsEndEd) IsTouchCaptured = false;

			// base.Update is only reached when a new touch snapshot is handled.
			base.Update(gameTime);
		}

		/// <summary>
		/// Only the draw scale depends on the slider, so the existing text bitmaps are reused.
		/// </summary>
		private void FontSizeChanged() {
			RenderBgAndText();
			ImgCaption.IsUpdateLayoutInDraw = true;
		}
		/// <summary>
		/// Sets IsFontSizeChanged, so the redraw happens on the next Draw: Draw checks its else-if
		/// chain before calling this method.
		/// </summary>
		private void SliderFontSizeChanged() {
			IsFontSizeChanged = true;
			SliderFontSizeValue = SliderFontSize.Value;
		}

		/// <summary>
		/// An all-zero four-byte colour becomes fully transparent and goes to whichever target the
		/// colour switch has selected.
		/// </summary>
		private void BtnClearColor_Clicked(object sender, EventArgs e) {
			var args = new ColorSelectedEventArgs();
			args.Rgb = new byte[4];
			SolidColorViewColors_ColorSelected(this, args);
		}
		/// <summary>
		/// Freezes the native controls before the close animation starts. Unsubscribing means a
		/// second click cannot run the close sequence again.
		/// </summary>
		private void OkButton_Clicked(object sender, EventArgs e) {
			RemovePlatformSpecificComps();
			OkButton.Clicked -= OkButton_Clicked;
			ComponentCloseAnimation();
		}
		private void CancelButton_Clicked(object sender, EventArgs e) {
			RemovePlatformSpecificComps();
			CancelButton.Clicked -= CancelButton_Clicked;
			ComponentCloseAnimation();

			// ForceExit is only updated when the arguments are SystemBackKeyPressed.
			if(e is SystemBackKeyPressed forceExit) ForceExit = forceExit.IsForceExit;
		}
		private void AlignmentChanged() {
			CreateCaptionText();
			RenderBgAndText();
			ImgCaption.IsUpdateLayoutInDraw = true;
		}
		private void SwitchViewAlignment_ItemSelected(object sender, ItemSelectedEventArgs e) {
			SwitchViewAlignmentIndex = e.Index;
			IsAlignmentChanged = true;
		}
		private void SelectedColorChanged() {
			RenderBgAndText();
			ImgCaption.IsUpdateLayoutInDraw = true;
		}
		/// <summary>
		/// A three-byte colour is treated as opaque. An index outside 0 to 2 changes no colour but
		/// still sets the flag.
		/// </summary>
		private void SolidColorViewColors_ColorSelected(object sender, ColorSelectedEventArgs e) {
			byte r = e.Rgb[0], g = e.Rgb[1], b = e.Rgb[2], a;
			if(e.Rgb.Length > 3)
				a = e.Rgb[3];
			else a = 255;

			Color color = Color.FromNonPremultiplied(r, g, b, a);
			switch(SwitchViewColorIndex) {
				case 0:
					CaptionForegroundColor = color;
					break;
				case 1:
					CaptionStokeColor = color;
					break;
				case 2:
					CaptionBackgroundColor = color;
					break;
			}
			IsSelectedColorChanged = true;
		}
		/// <summary>
		/// Only records the target; no redraw is needed until a colour is picked.
		/// </summary>
		private void SwitchViewColor_ItemSelected(object sender, ItemSelectedEventArgs e) {
			SwitchViewColorIndex = e.Index;
		}

		private void TextChanged() {
			CreateCaptionText();
			RenderBgAndText();
			ImgCaption.IsUpdateLayoutInDraw = true;
		}
		/// <summary>
		/// Called by the platform text box; the bitmap rebuild waits for Draw.
		/// </summary>
		private void TextChanged(string text) {
			Text = text;
			IsTextChanged = true;
		}
		private void FontChanged() {
			CreateCaptionText();
			RenderBgAndText();
			ImgCaption.IsUpdateLayoutInDraw = true;
		}
		private void FontChanged(string font) {
			IsFontChanged = true;
			FontName = font;
		}

		/// <summary>
		/// Only one pending change is applied per frame; any other flags stay set and are handled
		/// on later frames. Font, text and alignment changes rebuild the bitmaps, while size and
		/// colour changes only redraw. The cached backgrounds are then drawn, through the animation
		/// matrix while an animation runs.
		/// </summary>
		public override void Draw(GameTime gameTime) {
			if(!Enabled) return;

			if(IsFontChanged) {
				IsFontChanged = false;
				FontChanged();
			} else if(IsTextChanged) {
				IsTextChanged = false;
				TextChanged();
			} else if(IsAlignmentChanged) {
				IsAlignmentChanged = false;
				AlignmentChanged();
			} else if(IsFontSizeChanged) {
				IsFontSizeChanged = false;
				FontSizeChanged();
			} else if(IsSelectedColorChanged) {
				IsSelectedColorChanged = false;
				SelectedColorChanged();
			}

			if(IsSliderFontSizeChanged) {
				IsSliderFontSizeChanged = false;
				SliderFontSizeChanged();
			}

			if(IsComponentAnimation) {
				// Without this matrix the panel would sit in its final place while its children
				// are still animating.
				SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, null, null, null, null, MatrixComponentAnimation);
			} else {
				SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
			}

			SBatch.Draw(RT2dControl, Rectf_Location, Color.White);
			SBatch.Draw(RT2dItemsBg, ItemsRectf_Location, Color.White);

			SBatch.End();

			base.Draw(gameTime);
		}

		/// <summary>
		/// Clears the bound render target to BgColor; the batch opened here draws nothing.
		/// </summary>
		private void DrawBg() {
			GraphicsDevice.Clear(BgColor);
			SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
			SBatch.End();
		}
		private void DrawItemsBg() {
			XnaHelper.DrawItemsBg(ref RT2dItemsBg, ItemsRectf.Width, ItemsRectf.Height, CornerRadius, BorderThickness, ItemsBgColor, BorderColor);
		}


		/// <summary>
		/// Empty text leaves a transparent preview and skips the bitmaps. Otherwise the fill and
		/// outline are drawn in that order over CaptionBackgroundColor, centred, at scale 0.5 + v *
		/// 0.05 (v = 4 gives 0.7).
		/// </summary>
		private void RenderBgAndText() {
			GraphicsDevice.SetRenderTarget(Text2dResult);

			if(Text == "") {
				GraphicsDevice.Clear(Color.Transparent);
				GraphicsDevice.SetRenderTarget(null);
				return;
			}
			GraphicsDevice.Clear(CaptionBackgroundColor);
			SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);

			var posA = new Vector2(Text2dResult.Width / 2f, Text2dResult.Height / 2f);
			var originA = new Vector2(Text2dText.Width / 2f, Text2dText.Height / 2f);
			SBatch.Draw(Text2dText, posA, null, CaptionForegroundColor, 0f, originA, 0.5f + SliderFontSizeValue * 0.05f, SpriteEffects.None, 0f);
			SBatch.Draw(Text2dOutline, posA, null, CaptionStokeColor, 0f, originA, 0.5f + SliderFontSizeValue * 0.05f, SpriteEffects.None, 0f);
			SBatch.End();

			GraphicsDevice.SetRenderTarget(null);
		}

		protected override void Dispose(bool disposing) {
			base.Dispose(disposing);
		}
		protected override void UnloadContent() {
			base.UnloadContent();
		}
		/// <summary>
		/// Called from ComponentAnimation when a disposing animation ends. It removes the component
		/// from the game so Update and Draw stop, then disposes the animations and the textures
		/// this class created in LoadContent, LoadComponents and CreateCaptionText, Text2dResult
		/// excepted.
		/// </summary>
		public void Unload() {
			Enabled = false;
			Visible = false;
			Game.Components.Remove(this);

			if(TransformAnimation != null) TransformAnimation.Unload();
			if(ScaleAnimation != null) ScaleAnimation.Unload();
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

		protected override void OnVisibleChanged(object sender, EventArgs args) {
			base.OnVisibleChanged(sender, args);
		}
		protected override void OnEnabledChanged(object sender, EventArgs args) {
			base.OnEnabledChanged(sender, args);
		}

	}
}
