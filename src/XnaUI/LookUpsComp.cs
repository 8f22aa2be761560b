/*
 * Shows a full-screen editor that filters a source texture through a chosen lookup texture with a
 * shader effect, limited by a mask the user paints in a child mask view. LoadContent builds the
 * child views, adds them to Game.Components and lays them out in layout units, then scales its own
 * rectangles to pixels. Update polls the sliders and the list each frame instead of relying on
 * value events. A change sets IsApplyEffectInDraw, so Draw shows a live preview built from the
 * mask view's backup result; the next idle frame renders the final image into Text2DEff, which the
 * mask view shares. OK and Cancel run close animations, unload the children and unload this
 * component.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;
using SharedClasses;
using XNAAnimation;

namespace XnaUI
{
	public class LookUpsComp : DrawableGameComponent
	{
		SpriteBatch SBatch;
		Texture2D Text2dPoint;
		UISwitchView SwitchFuncButtons;
		UISwitchView SwitchFiltersGroup;
		UISliderView SliderHardness;
		UISliderView SliderBrushSize;
		UISliderView SliderBrushAlpha;
		UISliderView SliderOpacity;
		UIListView_LookUp ListViewTextures;
		UISwitchButtonView SwitchMaskButtons;
		UIImageMaskView ImageMaskView;

		/// <summary>
		/// Render target the same size as the source that holds the full-image effect output. It is
		/// passed by reference to ImageMaskView, so both share it, and Unload disposes it.
		/// </summary>
		RenderTarget2D Text2DEff;
		/// <summary>
		/// Snapshot of the blurred background covering the bottom control strip, drawn over the
		/// live preview in DrawEffect.
		/// </summary>
		RenderTarget2D Rt2dBgClip;
		public bool IsDisposing { get; private set; }
		Texture2D Text2DSource;

		SpriteFont Font;
		/// <summary>
		/// Start delay handed to every child open and close animation.
		/// </summary>
		float Delay = 0;
		public Margin Padding;
		int LastSelectedIndex;
		bool IsDrawValues = false;

		float HardnessValue;
		/// <summary>
		/// Duralation is the open animation length in seconds. The two ratios go to
		/// PaintView.GetBrushSize to size the smallest brush; a demo uses 50 instead of 100.
		/// </summary>
		float Duralation = 1f, BrushSizeMinRatioForDemo = 50, BrushSizeMinRatio = 100;
		public float CornerRadius = PlatformSpec.ItemsCornerRadius;
		float OpacityValue;
		Vector2 Center;
		/// <summary>
		/// Starts as a 0..1 fraction and is remapped in LoadContent into the brush-size slider
		/// range [scaleMin, 1].
		/// </summary>
		float BrushSizeValue = 0.65f;
		public bool IsDontTouch
		{ get { return _IsDontTouch; } set { _IsDontTouch = value; } }
		bool _IsDontTouch;
		public string LookUpsPath { get; set; }
		/// <summary>
		/// One remembered list selection per lookup group folder, indexed by
		/// SwitchFilterGroupSelectedIndex, so switching groups brings back that group's earlier
		/// pick.
		/// </summary>
		int[] ListViewSelectedIndexList;
		/// <summary>
		/// Folders under LookUpsPath. Each is read for a thumb.png strip, and its name after the
		/// path, localized, is the group label.
		/// </summary>
		string[] LookUpsDirs;
		int BrushAlphaValue = 5;
		bool IsStaticTexture = true;
		/// <summary>
		/// Mirrors the function switch: 0 Move, 1 Paint, 2 Eraser, 3 lookup selection, 4 settings.
		/// It starts in 3.
		/// </summary>
		int SwitchButtonIndex = 3;
		/// <summary>
		/// Starting group index is 5, so LoadContent needs at least six folders under LookUpsPath.
		/// </summary>
		int SwitchFilterGroupSelectedIndex = 5;
		TouchCollection TCollection;
		/// <summary>
		/// Index of the last touch collection handled; Update processes touches only when
		/// LoaddedEffects reports a different index.
		/// </summary>
		int TCollectionIndex = -1;
		/// <summary>
		/// Cached opacity text and its measurements, recomputed in Draw only when the text changes.
		/// </summary>
		string DrawValues,
			StringLczOpacity;
		Vector2 FullTextSize, TextSize, TextSizeOrigin;
		float TextScale;
		public bool IsDemoFinished;
		public bool IsDemo;

		/// <summary>
		/// Transform built by ComponentAnimation and applied by DrawRect and DrawText while
		/// IsComponentAnimation is set.
		/// </summary>
		public Matrix MatrixComponentAnimation;
		public bool IsComponentAnimation;
		/// <summary>
		/// Y, in layout units, of the bottom button row. The image area sits above it, the opacity
		/// slider below it, and the settings rows are stacked upward from it.
		/// </summary>
		float ComponentsStartY;
		Vector2 BgPos;
		Vector2Animation TransformAnimation;
		FloatAnimation ScaleAnimation;
		bool IsHide;
		bool IsDispose;
		/// <summary>
		/// Set when a touch begins on the list or the group switch and cleared once no touches
		/// remain, so such a drag never reverts the function mode.
		/// </summary>
		bool IsTouchStartedOnSelect;
		/// <summary>
		/// Set by a group selection and consumed in Update once the group switch is released.
		/// </summary>
		bool IsReloadLookup;
		/// <summary>
		/// Screen position and texture source rectangle from CalcSourceRect, used to draw the
		/// preview over the mask view's on-screen image.
		/// </summary>
		Vector2 SpritePos;
		Rectangle SourceRect;
		/// <summary>
		/// When true, the next ApplyEffect() resets opacity to 0.95 and moves the slider to match.
		/// </summary>
		bool SetOpacity;

		public UIButtonView CancelButton { get; private set; }
		public UIButtonView OkButton { get; private set; }
		public Rectanglef Rectf { get; private set; }
		public Rectanglef ItemsRectf { get; private set; }
		public bool IsDisposeSourceAfterUnload { get; set; }
		/// <summary>
		/// True while Draw renders the live preview in place of the hidden ImageMaskView.
		/// </summary>
		public bool IsApplyEffectInDraw { get; private set; }

		/// <summary>
		/// rect is in layout units and is scaled to pixels later. LookUpsPath, Padding, IsDemo and
		/// IsDisposeSourceAfterUnload must be set before LoadContent, because it reads them.
		/// </summary>
		public LookUpsComp(Game game, Rectanglef rect, ref Texture2D text2DSource)
			: base(game)
		{
			Rectf = rect;
			Text2DSource = text2DSource;
			// XNA draws components in ascending DrawOrder, so this component's preview draws
			// before the mask view (1) and the controls (3).
			this.DrawOrder = 0;
		}
		public override void Initialize()
		{
			base.Initialize();
		}
		/// <summary>
		/// Rectf holds pixels after LoadContent, so this divides back to layout units; with Scale
		/// 2, a pixel X of 100 returns 50.
		/// </summary>
		public Rectanglef GetRectf()
		{
			return new Rectanglef(Rectf.X / PlatformSpec.Scale, Rectf.Y / PlatformSpec.Scale, Rectf.Width / PlatformSpec.Scale, Rectf.Height / PlatformSpec.Scale);
		}
		protected override void LoadContent()
		{
			// Requires a SpriteBatch registered in Game.Services before this component loads.
			this.SBatch = (SpriteBatch)this.Game.Services.GetService(typeof(SpriteBatch));
			this.Font = LoaddedEffects.GetFont(PlatformSpec.OnScreenTextHeight);
			StringLczOpacity = Strings.GetString("Opacity");
			// The 1x1 white texture serves as a uniform mask input in ApplyEffect and, stretched,
			// as the solid fill in DrawRect.
			this.Text2dPoint = XnaHelper.CreateTexture2d(GraphicsDevice, 1, 1);
			this.Text2dPoint.SetData(new[] { Color.White.PackedValue });
			ItemsRectf = new Rectanglef(Padding.Left + Rectf.X, Padding.Top + Rectf.Y,
				Rectf.Width - (Padding.Left + Padding.Right), Rectf.Height - (Padding.Top + Padding.Bottom));
			float ItemsMargin = PlatformSpec.ItemsMargin;
			// Reserves the bottom strip for the button row and the opacity slider. With ItemsRectf
			// at Y 0, height 1000, panel 80, slider 40 and margin 10, the result is 1000 - 140 =
			// 860.
			ComponentsStartY = ItemsRectf.Y + ItemsRectf.Height - (PlatformSpec.PanelHeight + PlatformSpec.SliderHeight + ItemsMargin * 2);
			float panelHeight = PlatformSpec.PanelHeight;
			// Sized to the source because ApplyEffect draws the source at the origin at native
			// size.
			Text2DEff = XnaHelper.CreateRenderTarget(GraphicsDevice, Text2DSource.Width, Text2DSource.Height, RenderTargetUsage.DiscardContents);
			Rectanglef rectf1 = new Rectanglef(ItemsRectf.X, ItemsRectf.Y, ItemsRectf.Width,
				ComponentsStartY - ItemsRectf.Y - PlatformSpec.ItemsMargin);
			float maxBrushSizeRatio = 6;
			ImageMaskView = new UIImageMaskView(this.Game, rectf1,
				ref Text2DSource, ref Text2DEff, ref Text2DEff, Color.White, HardnessValue, BrushSizeValue)
			{
				IsShowBrushSizeAfterLoaded = false,
				IsDisposeSourceAfterUnload = IsDisposeSourceAfterUnload,
				IsBeforeAfterVisible = true,
				IsPaintViewVisible = false,
				IsStaticTexture = IsStaticTexture,
				IsShowBrushSizeValue = true,
				IsInitWithFadeAnimation = true,
				BgColor = Color.Blue,
				ControlBgColor = Color.Transparent,
				BrushColor = Color.White,
				MinScale = 1,
				MaxScale = PlatformSpec.MaxScale,
				FadeAnimDuralation = 1,
				IsShowBrushCursor = true,
				IsShowBrushSize = false,
				IsShowPreview = false,
				IsShowPreviewOnTouch = !IsStaticTexture,
				PaintViewMaxSize = PlatformSpec.PaintViewMaxSize,
				MaxBrushSizeRatio = maxBrushSizeRatio,
				BrushAlpha = BrushAlphaValue,
			};
			this.Game.Components.Add(ImageMaskView);
			this.ImageMaskView.Initialize();
			ImageMaskView.DrawOrder = 1;

			// Remaps the brush-size fraction so the slider's lower end matches the smallest brush.
			// If scaleMin came out as 0.2, BrushSizeValue becomes 0.2 + 0.8 * 0.65 = 0.72.
			float startMinBrushRatio = ImageMaskView.PaintView.GetBrushSize(maxBrushSizeRatio);
			float brushSizeMinRatio = IsDemo ? BrushSizeMinRatioForDemo : BrushSizeMinRatio;
			float newMinBrushSize = ImageMaskView.PaintView.GetBrushSize(brushSizeMinRatio);
			float scaleMin = newMinBrushSize / startMinBrushRatio;
			BrushSizeValue = scaleMin + (1 - scaleMin) * BrushSizeValue;
			// The Cancel button is shifted left by half a panel height times the corner radius.
			Rectanglef rectf3 = new Rectanglef(ItemsRectf.X + -panelHeight / 2 * CornerRadius,
								ComponentsStartY, panelHeight, panelHeight);
			this.CancelButton = new UIButtonView(this.Game, rectf3, SwitchModes.Icon,
				"Content/ComponentIcons/Cancel.png", null, ButtonContentModes.IconAndText, "")
			{
				IsBackButton = true,
				CornerRadius = this.CornerRadius,
				BorderThickness = 1 * PlatformSpec.Scale,
				TextScaleHeightRatio = 0.15f,
				IconCenterIsCornerRadius = true,
				BgColor = Color.Transparent, TextColor = PlatformSpec.UITextColor,
				ItemsBgColor = PlatformSpec.UIItemsBgColor, BorderColor = PlatformSpec.UIBorderColor,
				ThumbColor = PlatformSpec.UIThumbColor,
			};
			this.CancelButton.Initialize(); this.CancelButton.DrawOrder = 3;
			this.CancelButton.Enabled = false; this.CancelButton.Visible = false;
			this.Game.Components.Add(CancelButton);
			this.CancelButton.Clicked += CancelButton_Clicked;
			Rectanglef rectf2 = new Rectanglef(ItemsRectf.X + ItemsRectf.Width - panelHeight,
								ComponentsStartY, panelHeight, panelHeight);
			this.OkButton = new UIButtonView(this.Game, rectf2, SwitchModes.Icon,
				"Content/ComponentIcons/Ok.png", null, ButtonContentModes.IconAndText, "")
			{
				CornerRadius = this.CornerRadius,
				BorderThickness = 1 * PlatformSpec.Scale,
				TextScaleHeightRatio = 0.25f,
				IconCenterIsCornerRadius = false,
				BgColor = Color.Transparent, TextColor = Color.White,
				ItemsBgColor = PlatformSpec.UIItemsBgColor, BorderColor = PlatformSpec.UIBorderColor,
				ThumbColor = PlatformSpec.UIThumbColor,
			};
			this.OkButton.Initialize(); this.OkButton.DrawOrder = 3;
			this.OkButton.Enabled = false; this.OkButton.Visible = false;
			this.Game.Components.Add(OkButton);
			this.OkButton.Clicked += OkButton_Clicked;
			// This order defines function indices 0-4, which SwitchButtonIndex, Update,
			// ComponentCloseAnimation and SwitchFuncButtons_ItemSelected all rely on.
			List<string> stringsList = new List<string>()
			{ Strings.GetString("Move"), Strings.GetString("Apply"), Strings.GetString("Wipe"), Strings.GetString("Select"), Strings.GetString("Settings") };
			List<string> imageList = new List<string>()
			{
				"Content/ComponentIcons/MultiTouch.png", "Content/ComponentIcons/Apply.png",
				"Content/ComponentIcons/Wipe.png", "Content/ComponentIcons/LightLeaksMenu.png", "Content/ComponentIcons/CompSettings.png",
			};
			// The switch is one panel height wide per item, and the sliders reuse this width so
			// the stacked rows line up.
			float sumWidth = stringsList.Count * panelHeight;
			Rectanglef rectf4 = new Rectanglef(ItemsRectf.X + (ItemsRectf.Width / 2) - (sumWidth / 2),
				ComponentsStartY, sumWidth, panelHeight);
			int selectedIndex = SwitchButtonIndex;
			this.SwitchFuncButtons = new UISwitchView(this.Game, rectf4, stringsList, imageList, selectedIndex)
			{
				BorderThickness = 1 * PlatformSpec.Scale,
				CornerRadius = 0.7f,
				ThumbScale = 0.97f,
				TextScaleHeightRatio = 0.18f,
				RoundCornerMode = RoundCornerModes.One,
				SwitchMode = SwitchModes.TextAndIcon,
				TextColor = PlatformSpec.UITextColor, BgColor = Color.Transparent,
				BorderColor = PlatformSpec.UIBorderColor, ItemsBgColor = PlatformSpec.UIItemsBgColor,
				ThumbColor = PlatformSpec.UIThumbColor,
			};
			this.SwitchFuncButtons.Initialize(); this.SwitchFuncButtons.DrawOrder = 3;
			this.Game.Components.Add(SwitchFuncButtons);
			this.SwitchFuncButtons.ItemSelected += SwitchFuncButtons_ItemSelected;
			float width = sumWidth;
			float height = PlatformSpec.SliderHeight;
			// The opacity slider sits one margin below the button row.
			float ups = ComponentsStartY + panelHeight + PlatformSpec.ItemsMargin;
			Rectanglef rectfBrushOpacity = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - width / 2, ups, width, height);
			this.SliderOpacity = new UISliderView(this.Game, rectfBrushOpacity, 0, 1, 1f)
			{
				FloatingPoint = true, IsCalcValueInAnimation = true, CenterText = Strings.GetString("Opacity"),
				CornerRadius = 1, ThumbScaleB = 0.95f, MaxDuralation = 0.2f,
				BorderThickness = 1 * PlatformSpec.Scale, ThumbPosMode = ThumbPosModes.R2dHeight, ThumbRenderMode = ThumbRenderModes.Shader,
				IsHuePaint = false,
				BgColor = Color.Transparent, BorderColor = PlatformSpec.UIBorderColor,
				ItemsBgColor = PlatformSpec.UIItemsBgColor, ThumbColor = PlatformSpec.UIThumbColor,
				CenterTextColor = PlatformSpec.UISliderTextColor,
			};
			this.SliderOpacity.Initialize(); this.SliderOpacity.DrawOrder = 3;
			this.Game.Components.Add(SliderOpacity);
			// Only the start of a drag is subscribed; Update detects the end by polling
			// IsTouchCaptured.
			this.SliderOpacity.TouchCaptureStarted += SliderOpacity_TouchCaptureStarted;
			// From here ups is the running vertical offset from the top of ItemsRectf, used for
			// the list and the group switch.
			ups = ItemsMargin;
			float rectBgWidth = ItemsRectf.Width;
			float w;
			// Item size: the height is a fixed share of the area and the width follows the source
			// aspect plus 4% padding. Source 1.5 and height 782 give 200 x 300, padded to 212 x
			// 312 (aspect 1.472), so the width becomes 294.3.
			float scaleimage = (float)Text2DSource.Width / (float)Text2DSource.Height;
			float rectHeight = ItemsRectf.Height / 3.91f;
			float rectWidth = rectHeight * scaleimage;
			float padding = 0.96f;
			float rmargin = (float)Math.Max(rectWidth, rectHeight) * (1 - padding);
			Sizef rectf = new Sizef(rectWidth + rmargin, rectHeight + rmargin);
			scaleimage = (float)rectf.Width / (float)rectf.Height;
			rectWidth = rectHeight * scaleimage;
			// If fewer than three items fit across, the width is cut to a third. An 800-wide area
			// gives 800 / 294.3 = 2.72, so the item becomes 266.7 x 181.2.
			if (rectBgWidth / rectWidth < 3)// set min items
			{
				rectWidth = rectBgWidth / 3f;
				rectHeight = rectWidth / scaleimage;
			}
			Texture2D thumbTexture = null;
			// Thumbnail of the source in pixels, handed to the list as its item preview image.
			CreateThumb(Text2DSource, ref thumbTexture, (int)(rectWidth * PlatformSpec.Scale));
			w = rectBgWidth;
			Rectanglef rectBg = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - w / 2, ItemsRectf.Y + ups, w, rectHeight);
			this.LookUpsDirs = PlatformSpec.GetFolders(LookUpsPath, true);
			this.ListViewSelectedIndexList = new int[LookUpsDirs.Length];
			List<Texture2D> newTextures = GetLookups();
			string[] items = new string[newTextures.Count];
			// Item labels read "<localized group folder name> n", numbered from 1.
			string text = Strings.GetString(LookUpsDirs[SwitchFilterGroupSelectedIndex].Substring(LookUpsPath.Length + 1));
			for (int i = 0; i < items.Length; i++)
			{
				items[i] = text + " " + (i + 1);
			}
			// The list opens on the group's remembered index, which is 0 for a fresh array.
			this.ListViewTextures = new UIListView_LookUp(this.Game, rectBg,
				items, newTextures, thumbTexture, ListViewSelectedIndexList[SwitchFilterGroupSelectedIndex])
			{
				FullText = "Light Leaks 999999",
				AnimationBlurEffect = PlatformSpec.AnimationBlurEffect,
				IsUnselectItemIsPointOutSide = false,
				TextCenter = 1.0f,
				IconCenter = 2.0f,
				IconScale = padding,
				BorderThickness = (0f) * PlatformSpec.Scale,
				ItemsCornerRadius = 0f,
				MaxDuralation = 0.5f,
				ItemLeftMargin = ItemsMargin * (1.25f * PlatformSpec.Scale),
				ItemSize = new Sizef(rectWidth * PlatformSpec.Scale, rectHeight * PlatformSpec.Scale),
				ItemBorderMode = ItemBorderModes.Item,
				SliderSelectMode = SliderSelectModes.Near,
				SliderTransformMode = SliderTransformModes.Zero,
				ItemBgColor = PlatformSpec.UIBorderColor,
				ItemSelectedBgColor = PlatformSpec.UIThumbColor,
				ControlBgColor = Color.Transparent,
				TextColor = PlatformSpec.UIThumbColorDark,
				DrawOrder = 3,
			};
			this.ListViewTextures.Initialize();
			// Kept hidden until lookup selection mode starts its load animation.
			this.ListViewTextures.Enabled = false;
			this.ListViewTextures.Visible = false;
			this.Game.Components.Add(this.ListViewTextures);
			List<string> strings7 = new List<string>();
			for (int i = 0; i < LookUpsDirs.Length; i++)
			{
				text = LookUpsDirs[i].Substring(LookUpsPath.Length + 1);
				strings7.Add(Strings.GetString(text));
			}
			// The group switch is placed one margin below the list.
			ups += rectBg.Y + rectBg.Height + PlatformSpec.ItemsMargin;
			Rectanglef rectf7 = new Rectanglef(ItemsRectf.X, ups,
							ItemsRectf.Width, panelHeight / 2);
			float scaleTextHeight = 0.5f;
			this.SwitchFiltersGroup = new UISwitchView(this.Game, rectf7, strings7, null, SwitchFilterGroupSelectedIndex)
			{
				BorderThickness = 1 * PlatformSpec.Scale,
				CornerRadius = 0.7f,
				ThumbScale = 0.97f,
				TextScaleHeightRatio = scaleTextHeight,
				RoundCornerMode = RoundCornerModes.One,
				SwitchMode = SwitchModes.Text,
				TextColor = PlatformSpec.UITextColor, BgColor = Color.Transparent,
				BorderColor = PlatformSpec.UIBorderColor, ItemsBgColor = PlatformSpec.UIItemsBgColor,
				ThumbColor = PlatformSpec.UIThumbColor,
			};
			this.SwitchFiltersGroup.Initialize(); this.SwitchFiltersGroup.DrawOrder = 3;
			this.Game.Components.Add(SwitchFiltersGroup);
			this.SwitchFiltersGroup.ItemSelected += SwitchFiltersGroup_ItemSelected;
			ups = PlatformSpec.ItemsMargin;
			// The settings rows are stacked upward from ComponentsStartY: brush alpha nearest,
			// then hardness, brush size and the mask buttons, with ups growing by each row plus a
			// margin.
			Rectanglef rectfBrushAlpha = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - width / 2, ComponentsStartY - height - ups, width, height);
			// Integer-like range 1..100 starting at BrushAlphaValue 5; SliderBrushAlphaChanged
			// truncates the value to int.
			this.SliderBrushAlpha = new UISliderView(this.Game, rectfBrushAlpha,
				1, 100, BrushAlphaValue)
			{
				FloatingPoint = true, IsCalcValueInAnimation = true, CenterText = Strings.GetString("Opacity"),
				CornerRadius = 1, ThumbScaleB = 0.95f, MaxDuralation = 0.2f,
				BorderThickness = 1 * PlatformSpec.Scale, ThumbPosMode = ThumbPosModes.R2dHeight, ThumbRenderMode = ThumbRenderModes.Shader,
				IsHuePaint = false,
				BgColor = Color.Transparent, BorderColor = PlatformSpec.UIBorderColor,
				ItemsBgColor = PlatformSpec.UIItemsBgColor, ThumbColor = PlatformSpec.UIThumbColor,
				CenterTextColor = PlatformSpec.UISliderTextColor,
			};
			this.SliderBrushAlpha.Initialize(); this.SliderBrushAlpha.DrawOrder = 3;
			this.Game.Components.Add(SliderBrushAlpha);
			this.SliderBrushAlpha.TouchCaptureStarted += Slider_TouchCaptureStarted;
			this.SliderBrushAlpha.TouchCaptureFinished += Slider_TouchCaptureFinished;
			ups += PlatformSpec.ItemsMargin + height;
			width = sumWidth;
			height = PlatformSpec.SliderHeight;
			Rectanglef rectfHardness = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - width / 2, ComponentsStartY - height - ups,
				width, height);
			this.SliderHardness = new UISliderView(this.Game, rectfHardness, 0, 1, HardnessValue)
			{
				FloatingPoint = true, IsCalcValueInAnimation = true, CenterText = Strings.GetString("Hardness"),
				CornerRadius = 1, ThumbScaleB = 0.95f, MaxDuralation = 0.2f,
				BorderThickness = 1 * PlatformSpec.Scale, ThumbPosMode = ThumbPosModes.R2dHeight, ThumbRenderMode = ThumbRenderModes.Shader,
				IsHuePaint = false,
				BgColor = Color.Transparent, BorderColor = PlatformSpec.UIBorderColor,
				ItemsBgColor = PlatformSpec.UIItemsBgColor, ThumbColor = PlatformSpec.UIThumbColor,
				CenterTextColor = PlatformSpec.UISliderTextColor,
			};
			this.SliderHardness.Initialize(); this.SliderHardness.DrawOrder = 3;
			this.Game.Components.Add(SliderHardness);
			this.SliderHardness.TouchCaptureStarted += Slider_TouchCaptureStarted;
			this.SliderHardness.TouchCaptureFinished += Slider_TouchCaptureFinished;
			ups += PlatformSpec.ItemsMargin + height;
			Rectanglef rectfBrushSize = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - width / 2, ComponentsStartY - height - ups,
				width, height);
			// The lower bound is the scaleMin computed above, so the slider cannot go below the
			// smallest brush.
			this.SliderBrushSize = new UISliderView(this.Game, rectfBrushSize, scaleMin, 1, BrushSizeValue)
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
				CenterTextColor = PlatformSpec.UISliderTextColor,
			};
			this.SliderBrushSize.Initialize();
			this.SliderBrushSize.DrawOrder = 3;
			this.Game.Components.Add(SliderBrushSize);
			this.SliderBrushSize.TouchCaptureStarted += Slider_TouchCaptureStarted;
			this.SliderBrushSize.TouchCaptureFinished += Slider_TouchCaptureFinished;
			// Pushes the remapped brush size and the hardness into the mask view before any slider
			// is touched.
			ImageMaskView.UpdateBrush(HardnessValue, BrushSizeValue);
			ups += PlatformSpec.ItemsMargin + panelHeight;
			Rectanglef rectfSwitchMaskButtons = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - sumWidth / 2, ComponentsStartY - height - ups,
				sumWidth, panelHeight);
			List<string> strings3 = new List<string>()
			{ Strings.GetString("Invert"), Strings.GetString("Clear"), Strings.GetString("Fill") };
			List<string> imageList2 = new List<string>()
			{
				"Content/ComponentIcons/Invert.png", "Content/ComponentIcons/Clear.png",
				"Content/ComponentIcons/Fill.png",
			};
			// Starts with no item selected (-1); the items act on the mask in
			// SwitchMaskButtons_ItemSelected.
			this.SwitchMaskButtons = new UISwitchButtonView(this.Game, rectfSwitchMaskButtons, strings3, imageList2, -1)
			{
				BorderThickness = 1 * PlatformSpec.Scale,
				CornerRadius = 0.7f,
				ThumbScale = 1,
				TextScaleHeightRatio = 0.18f,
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

			this.SwitchMaskButtons.Initialize(); this.SwitchMaskButtons.DrawOrder = 3;
			this.Game.Components.Add(SwitchMaskButtons);
			this.SwitchMaskButtons.ItemSelected += SwitchMaskButtons_ItemSelected;
			if (!IsStaticTexture)
			{
				this.SwitchMaskButtons.Enabled = false;
				this.SwitchMaskButtons.Visible = false;
			}
			// The children were given layout-unit rectangles; from here Rectf and ItemsRectf hold
			// pixels. Code that needs layout units divides back, as GetRectf and
			// SwitchFuncButtons_ItemSelected do.
			Rectf = Rectf.Scale(PlatformSpec.Scale);
			ItemsRectf = ItemsRectf.Scale(PlatformSpec.Scale);
			this.Center = new Vector2(ItemsRectf.X + ItemsRectf.Width / 2, ItemsRectf.Y + ItemsRectf.Height / 2);
			LoadBgClip();
			ComponentOpenAnimation();
			// The settings controls stay disabled until settings mode opens them.
			this.SwitchMaskButtons.Enabled = false;
			this.SliderBrushSize.Enabled = false;
			this.SliderHardness.Enabled = false;
			this.SliderBrushAlpha.Enabled = false;
			// Runs the mode handler directly to lay out the starting lookup selection mode;
			// LastIndex -1 keeps both close branches from running.
			SwitchFuncButtons_ItemSelected(null, new ItemSelectedEventArgs() { Index = selectedIndex, LastIndex = -1 });
			// Queues a preview with the opacity reset; Update commits it on the first idle frame.
			ApplyEffect(true);
			base.LoadContent();
		}
		/// <summary>
		/// Copies the part of the blurred background below the top area into Rt2dBgClip. DrawEffect
		/// lays it at BgPos so the preview cannot show through the control strip.
		/// </summary>
		private void LoadBgClip()
		{
			// ComponentsStartY is in layout units, hence the multiply by Scale to get the pixel
			// top of the strip.
			float topHeight = (ComponentsStartY - PlatformSpec.ItemsMargin) * PlatformSpec.Scale;
			float w = PlatformSpec.RealResolution.Width;
			float h = PlatformSpec.RealResolution.Height - topHeight;
			Vector2 scale = new Vector2(PlatformSpec.RealResolution.Width / BGComp.Text2dBlur.Width, PlatformSpec.RealResolution.Height / BGComp.Text2dBlur.Height);
			BgPos = new Vector2(0, topHeight);
			Rt2dBgClip = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)w, (int)h, RenderTargetUsage.DiscardContents);
			GraphicsDevice.SetRenderTarget(Rt2dBgClip);
			GraphicsDevice.Clear(Color.Transparent);
			SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
			// Drawing the full-screen stretch at -BgPos moves the strip's top to the target
			// origin; the target's size crops the rest.
			SBatch.Draw(BGComp.Text2dBlur, -BgPos, null, Color.White, 0, Vector2.Zero, scale, SpriteEffects.None, 0f);
			SBatch.End();
			GraphicsDevice.SetRenderTarget(null);
		}
		/// <summary>
		/// Renders the texture into a new render target itemWidth pixels wide, with the height set
		/// by the aspect ratio. A 1200x800 source at width 300 gives 300 x 200. The caller owns the
		/// returned target.
		/// </summary>
		private void CreateThumb(Texture2D text2DResult, ref Texture2D thumbTexture, int itemWidth)
		{
			int bmpsize = (int)(itemWidth / (((float)text2DResult.Width) / ((float)text2DResult.Height)));
			RenderTarget2D renderTarget = XnaHelper.CreateRenderTarget(GraphicsDevice, itemWidth, bmpsize, RenderTargetUsage.DiscardContents);
			GraphicsDevice.SetRenderTarget(renderTarget);
			GraphicsDevice.Clear(Color.Transparent);
			SBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
			SBatch.Draw(text2DResult, new Rectangle(0, 0, itemWidth, bmpsize), Color.White);
			SBatch.End();
			GraphicsDevice.SetRenderTarget(null);
			thumbTexture = renderTarget;
		}
		/// <summary>
		/// Splits the selected group's thumb.png into horizontal strips of 16 pixels, one texture
		/// each, stacked top to bottom. An 800-pixel-high strip gives 50 textures of full width.
		/// </summary>
		private List<Texture2D> GetLookups()
		{
			List<Texture2D> newTextures = new List<Texture2D>();
			Texture2D bigTexture = null;
			XnaHelper.LoadTexture(out bigTexture, this.LookUpsDirs[SwitchFilterGroupSelectedIndex] + "/thumb.png", false, false,false,false,true,false);
			int cols = 1;
			int rows = bigTexture.Height / 16;
			int count = rows;
			int width = bigTexture.Width / cols;
			// Integer division: 810 pixels gives 50 rows of 16, and the last 10 rows of pixels are
			// not used.
			int height = bigTexture.Height / rows;
			int done = 0;
			for (int row = 0; row < rows; row++)
			{
				for (int col = 0; col < cols; col++)
				{
					if (done == count)
						break;
					RenderTarget2D renderTarget = XnaHelper.CreateRenderTarget(GraphicsDevice, width, height, RenderTargetUsage.DiscardContents);
					GraphicsDevice.SetRenderTarget(renderTarget);
					GraphicsDevice.Clear(Color.Transparent);
					SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
					// Shifts the image up so the current row lands at the target's origin; the
					// target's size crops everything else.
					SBatch.Draw(bigTexture, new Vector2(-col * width, -row * height), Color.White);
					SBatch.End();
					newTextures.Add(renderTarget);
					done++;
				}
			}
			GraphicsDevice.SetRenderTarget(null);
			return newTextures;
		}
		/// <summary>
		/// Repositions the OK, Cancel and function row at the top of the padded rectangle, with the
		/// settings rows stacked above it, then rescales Rectf and ItemsRectf to pixels. rectf is
		/// in layout units. The list, group switch, opacity slider and mask view are not moved
		/// here.
		/// </summary>
		public void ReSize(Rectanglef rectf)
		{
			ItemsRectf = new Rectanglef(Padding.Left + rectf.X, Padding.Top + rectf.Y,
				rectf.Width - (Padding.Left + Padding.Right), rectf.Height - (Padding.Top + Padding.Bottom));
			float panelHeight = PlatformSpec.PanelHeight;
			Rectanglef rectf3 = new Rectanglef(ItemsRectf.X + -panelHeight / 2 * CornerRadius,
								ItemsRectf.Y, panelHeight, panelHeight);
			this.CancelButton.ReSize(rectf3);
			Rectanglef rectf2 = new Rectanglef(ItemsRectf.X + ItemsRectf.Width - panelHeight,
								ItemsRectf.Y, panelHeight, panelHeight);
			this.OkButton.ReSize(rectf2);
			float sumWidth = this.SwitchFuncButtons.LstTextItems.Count * panelHeight;
			Rectanglef rectf4 = new Rectanglef(ItemsRectf.X + (ItemsRectf.Width / 2) - (sumWidth / 2),
				ItemsRectf.Y, sumWidth, panelHeight);
			this.SwitchFuncButtons.ReSize(rectf4);
			float width = sumWidth;
			float height = PlatformSpec.SliderHeight;
			float ups = PlatformSpec.ItemsMargin;
			Rectanglef rectfBrushAlpha = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - width / 2, ItemsRectf.Y - height - ups, width, height);
			this.SliderBrushAlpha.ReSize(rectfBrushAlpha, false);
			ups += PlatformSpec.ItemsMargin + height;
			Rectanglef rectfHardness = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - width / 2, ItemsRectf.Y - height - ups,
				width, height);
			this.SliderHardness.ReSize(rectfHardness, false);
			ups += PlatformSpec.ItemsMargin + height;
			Rectanglef rectfBrushSize = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - width / 2, ItemsRectf.Y - height - ups,
				width, height);
			this.SliderBrushSize.ReSize(rectfBrushSize, false);
			ups += PlatformSpec.ItemsMargin + panelHeight;
			Rectanglef rectfSwitchMaskButtons = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - sumWidth / 2, ItemsRectf.Y - height - ups,
				sumWidth, panelHeight);
			this.SwitchMaskButtons.ReSize(rectfSwitchMaskButtons);
			Rectf = rectf.Scale(PlatformSpec.Scale);
			ItemsRectf = ItemsRectf.Scale(PlatformSpec.Scale);
			this.Center = new Vector2(ItemsRectf.X + ItemsRectf.Width / 2, ItemsRectf.Y + ItemsRectf.Height / 2);
		}
		/// <summary>
		/// Animates this component's own draw transform. Calls made after a disposing animation has
		/// started are ignored. isHide hides the component at the end and isDispose unloads it, and
		/// isDispose also stops Update from handling input right away.
		/// </summary>
		public void SetMatrixAnimation(AnimationFunction sAnimFunc, AnimationFunction tAnimFunc, float sFrom, float sTo,
			Vector2 tFrom, Vector2 tTo, float duralation, float delay, bool isHide = false, bool isDispose = false)
		{
			if (IsDisposing)
				return;
			if (isDispose)
				IsDisposing = true;
			this.Enabled = true;
			this.Visible = true;
			TransformAnimation = new Vector2Animation();
			ScaleAnimation = new FloatAnimation();
			IsHide = isHide;
			IsDispose = isDispose;
			IsComponentAnimation = true;
			ScaleAnimation.Init(sFrom, sTo, sAnimFunc, duralation, false, false, delay);
			TransformAnimation.Init(tFrom, tTo, tAnimFunc, duralation, false, false, delay);
		}
		/// <summary>
		/// Each frame advances the scale and translation. When the translation finishes, it clears
		/// the flag and applies the requested hide or unload.
		/// </summary>
		private void ComponentAnimation(GameTime gameTime)
		{
			if (TransformAnimation.IsAnimation)
			{
				float scale = 0;
				if (ScaleAnimation.IsAnimation)
					scale = ScaleAnimation.Update(gameTime);
				// A zero scale, such as a scale animation that has ended or is starting from 0,
				// falls back to translation only.
				if (scale != 0)
				{
					Vector2 t = TransformAnimation.Update(gameTime);
					// Scales around the midpoint of Rectf's top edge: it moves that point to the
					// origin, scales, moves it back, then adds the animated offset.
					MatrixComponentAnimation = Matrix.CreateTranslation(new Vector3(-(Rectf.X + Rectf.Width / 2), -Rectf.Y, 0)) *
					Matrix.CreateScale(new Vector3(scale, scale, 1)) * Matrix.CreateTranslation(new Vector3(Rectf.X + Rectf.Width / 2, Rectf.Y, 0)) *
						Matrix.CreateTranslation(new Vector3(t.X, t.Y, 0));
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
					this.Enabled = false;
					this.Visible = false;
				}
				if (IsDispose)
					this.Unload();
			}
		}
		/// <summary>
		/// Slides the bottom row and the opacity slider up from the screen's bottom edge while they
		/// scale from 0 to 1 with an elastic ease. Each start offset is RealResolution.Height minus
		/// the child's own Y, so each starts exactly at the bottom.
		/// </summary>
		private void ComponentOpenAnimation()
		{
			float duralation = this.Duralation;
			this.SwitchFuncButtons.SetMatrixAnimation(
				Elastic.EaseOut, Elastic.EaseOut,
				0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - this.SwitchFuncButtons.Rectf.Y),
				Vector2.Zero, duralation, this.Delay);
			if(!IsDemo)
				this.OkButton.SetMatrixAnimation(
				Elastic.EaseOut, Elastic.EaseOut,
				0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - this.OkButton.Rectf.Y),
				Vector2.Zero, duralation, this.Delay);
			this.CancelButton.SetMatrixAnimation(
				Elastic.EaseOut, Elastic.EaseOut,
				0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - this.CancelButton.Rectf.Y),
				Vector2.Zero, duralation, this.Delay);
			this.SliderOpacity.SetMatrixAnimation(
				Elastic.EaseOut, Elastic.EaseOut,
				0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - this.SliderOpacity.Rectf.Y),
				Vector2.Zero, duralation, this.Delay);
		}
		/// <summary>
		/// Closes every child and then this component. The bottom controls shrink to 0.8 and drop
		/// off screen and are disposed when done. The lookup and settings controls animate out if
		/// their mode is active; otherwise they are unloaded at once.
		/// </summary>
		public void ComponentCloseAnimation()
		{
			float duralation = 0.4f;
			this.SwitchFuncButtons.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn,
				1, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - this.SwitchFuncButtons.Rectf.Y), duralation, Delay, true, true);
			if (!IsDemo)
				this.OkButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn,
					1, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - this.OkButton.Rectf.Y), duralation, Delay, true, true);
			else
				this.OkButton.Unload();
			this.CancelButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn,
				1, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - this.CancelButton.Rectf.Y), duralation, Delay, true, true);
			this.SliderOpacity.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn,
				1, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - this.SliderOpacity.Rectf.Y), duralation, Delay, true, true);
			if (SwitchFuncButtons.SelectedIndex == 3)
			{
				ListViewTextures.StartUnLoadAnimation(0.15f, true);
				this.SwitchFiltersGroup.SetMatrixAnimation(
					Linear.EaseNone, Linear.EaseNone,
					1, 1, Vector2.Zero, new Vector2(0, -PlatformSpec.RealResolution.Height), 0.5f, 0, true, true);
				ImageMaskView.FadeCloseAnimation();
			}
			else
			{
				ListViewTextures.Unload();
				SwitchFiltersGroup.Unload();
				ImageMaskView.FadeCloseAnimation();
			}
			if (SwitchFuncButtons.SelectedIndex == 4)
				SettingCloseAnimation(true);
			else
			{
				this.SliderBrushSize.Unload();
				this.SliderHardness.Unload();
				this.SliderBrushAlpha.Unload();
				this.SwitchMaskButtons.Unload();
			}
			// This component unloads immediately; the children finish their close animations on
			// their own.
			this.Unload();
		}
		/// <summary>
		/// Same slide-in as the bottom row, used for the four settings controls when mode 4 is
		/// chosen.
		/// </summary>
		private void SettingOpenAnimation()
		{
			float duralation = this.Duralation;
			this.SliderBrushSize.SetMatrixAnimation(
				Elastic.EaseOut, Elastic.EaseOut,
				0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - this.SliderBrushSize.Rectf.Y),
				Vector2.Zero, duralation, this.Delay);
			this.SliderHardness.SetMatrixAnimation(
				Elastic.EaseOut, Elastic.EaseOut,
				0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - this.SliderHardness.Rectf.Y),
				Vector2.Zero, duralation, this.Delay);
			this.SliderBrushAlpha.SetMatrixAnimation(
				Elastic.EaseOut, Elastic.EaseOut,
				0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - this.SliderBrushAlpha.Rectf.Y),
				Vector2.Zero, duralation, this.Delay);
			this.SwitchMaskButtons.SetMatrixAnimation(
				Elastic.EaseOut, Elastic.EaseOut,
				0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - this.SwitchMaskButtons.Rectf.Y),
				Vector2.Zero, duralation, this.Delay);
		}
		/// <summary>
		/// Slides the settings controls down and shrinks them to 0.6 before hiding them. They are
		/// disposed only when isDispose is set, so a plain mode change can reopen them.
		/// </summary>
		private void SettingCloseAnimation(bool isDispose = false)
		{
			float duralation = 0.4f;
			this.SliderBrushSize.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn,
				1, 0.6f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - this.SliderBrushSize.Rectf.Y), duralation, Delay, true, isDispose);
			this.SliderHardness.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn,
				1, 0.6f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - this.SliderHardness.Rectf.Y), duralation, Delay, true, isDispose);
			this.SliderBrushAlpha.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn,
				1, 0.6f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - this.SliderBrushAlpha.Rectf.Y), duralation, Delay, true, isDispose);
			this.SwitchMaskButtons.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn,
				1, 0.6f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - this.SwitchMaskButtons.Rectf.Y), duralation, Delay, true, isDispose);
		}
		public override void Update(GameTime gameTime)
		{
			base.Update(gameTime);
			// The animation runs even while disposing, so a closing animation can finish and
			// unload.
			if (IsComponentAnimation)
				ComponentAnimation(gameTime);
			if (IsDisposing)
				return;
			// The reload waits until the group switch is released, so moving across several groups
			// builds the textures only once.
			if (!SwitchFiltersGroup.IsTouchCaptured && IsReloadLookup)
				ReloadLookup();
			// The list selection is polled: a mismatch with the remembered index means the user
			// picked a new lookup.
			if ((!IsReloadLookup) && ListViewSelectedIndexList[SwitchFilterGroupSelectedIndex] != ListViewTextures.SelectedIndex)
				ListViewTextures_SelectedIndexChanged();
			// A drag or slider animation that changes the value updates the preview. Otherwise a
			// pending preview is committed once the slider is free, because the finish handler
			// renders into Text2DEff and clears IsApplyEffectInDraw.
			if ((SliderOpacity.IsTouchCaptured || SliderOpacity.TAnimation.IsAnimation) &&
				OpacityValue != SliderOpacity.Value)
				SliderOpacityChanged();
			else if (IsApplyEffectInDraw && !SliderOpacity.IsTouchCaptured)
				SliderOpacity_TouchCaptureFinished(null, null);
			// The settings sliders are polled the same way and push changes to the mask view only
			// when the value differs.
			if (SliderBrushSize.IsTouchCaptured || SliderBrushSize.TAnimation.IsAnimation)
				if (BrushSizeValue != SliderBrushSize.Value)
					SliderBrushSizeChanged();
			if (SliderBrushAlpha.IsTouchCaptured || SliderBrushAlpha.TAnimation.IsAnimation)
				if (BrushAlphaValue != SliderBrushAlpha.Value)
					SliderBrushAlphaChanged();
			if (SliderHardness.IsTouchCaptured || SliderHardness.TAnimation.IsAnimation)
				if (HardnessValue != SliderHardness.Value)
					SliderHardnessChanged();
			// Everything below runs once per new touch collection rather than on every frame.
			if (TCollectionIndex != LoaddedEffects.TCollectionIndex)
				TCollectionIndex = LoaddedEffects.TCollectionIndex;
			else
				return;
			TCollection = LoaddedEffects.TCollection;
			if (ListViewTextures.IsTouchCaptured || SwitchFiltersGroup.IsTouchCaptured)
				IsTouchStartedOnSelect = true;
			// The select-start flag lasts until every finger is lifted.
			if (TCollection.Count == 0)
				IsTouchStartedOnSelect = false;
			// In settings mode, a tap above the mask buttons reverts to the last paint mode,
			// unless the brush preview is showing or touches are disabled.
			if ((!ImageMaskView.IsShowBrushSize) && (!IsDontTouch) && TCollection.Count > 0 && SwitchButtonIndex == 4)
				if (TCollection[0].Position.Y < SwitchMaskButtons.Rectf.Y - PlatformSpec.ItemsMargin * 1)
				{
					SwitchFuncButtons.SetSelectedIndex(LastSelectedIndex);
					return;
				}
			// In selection mode, a tap between the group switch and the button row reverts to the
			// last paint mode, unless the touch began on the list or the group switch.
			if ((TCollection.Count > 0 && !IsTouchStartedOnSelect) && (!IsDontTouch) && SwitchButtonIndex == 3)
				if (TCollection[0].Position.Y > SwitchFiltersGroup.Rectf.Y + SwitchFiltersGroup.Rectf.Height + PlatformSpec.ItemsMargin * 1)
					if (TCollection[0].Position.Y < SwitchFuncButtons.Rectf.Y - PlatformSpec.ItemsMargin * 1)
					{
						SwitchFuncButtons.SetSelectedIndex(LastSelectedIndex);
						return;
					}
		}
		/// <summary>
		/// While opacity is being dragged, Draw renders the preview itself and the mask view is
		/// hidden. A static texture also shows the value overlay; otherwise the mask view's preview
		/// result is refreshed and its mask cleared to black.
		/// </summary>
		private void SliderOpacity_TouchCaptureStarted(Object sender, EventArgs e)
		{
			if (!ImageMaskView.IsStaticTexture)
			{
				ImageMaskView.IsShowPreview = true;
				ImageMaskView.UpdateResult();
				ImageMaskView.ClearMask(Color.Black);
			}
			else
				IsDrawValues = true;
			CalcSourceRect();
			this.IsApplyEffectInDraw = true;
			this.ImageMaskView.Enabled = false;
			this.ImageMaskView.Visible = false;
		}
		private void SliderOpacity_TouchCaptureFinished(Object sender, EventArgs e)
		{
			if (!ImageMaskView.IsStaticTexture)
			{
				// For a non-static texture, releasing opacity switches to Paint (index 1).
				SwitchFuncButtons.SetSelectedIndex(1);
				ImageMaskView.IsShowPreview = false;
			}
			IsDrawValues = false;
			IsApplyEffectInDraw = false;
			this.ImageMaskView.Enabled = true;
			this.ImageMaskView.Visible = true;
			// Commits the effect at the current opacity into the shared Text2DEff, or at 0.95 if
			// SetOpacity is still true.
			ApplyEffect();
			if (ImageMaskView.IsStaticTexture)
				ImageMaskView.IsUpdateLayout = true;
		}
		/// <summary>
		/// The brush outline shows in the mask view only while a settings slider is held.
		/// </summary>
		private void Slider_TouchCaptureFinished(Object sender, EventArgs e)
		{
			ImageMaskView.IsShowBrushSize = false;
		}
		private void Slider_TouchCaptureStarted(Object sender, EventArgs e)
		{
			ImageMaskView.IsShowBrushSize = true;
		}
		private void SliderBrushSizeChanged()
		{
			this.BrushSizeValue = SliderBrushSize.Value;
			ImageMaskView.UpdateBrush(HardnessValue, BrushSizeValue);
		}
		private void SliderOpacityChanged()
		{
			this.OpacityValue = SliderOpacity.Value;
			ApplyEffect(false);
		}
		/// <summary>
		/// The flag is cleared first so Update does not reload again. The list is rebuilt with the
		/// new group's strips and remembered index, and the selection handler then stores the index
		/// and queues a preview.
		/// </summary>
		private void ReloadLookup()
		{
			IsReloadLookup = false;
			List<Texture2D> newTextures = GetLookups();
			string[] items = new string[newTextures.Count];
			string text = Strings.GetString(LookUpsDirs[SwitchFilterGroupSelectedIndex].Substring(LookUpsPath.Length + 1));
			for (int i = 0; i < items.Length; i++)
			{
				items[i] = text + " " + (i + 1);
			}
			ListViewTextures.ReInit(ListViewTextures.GetRectf(), ListViewTextures.ItemSize, items, newTextures, null, ListViewSelectedIndexList[SwitchFilterGroupSelectedIndex], true);
			ListViewTextures_SelectedIndexChanged();
		}
		private void SwitchFiltersGroup_ItemSelected(Object sender, ItemSelectedEventArgs e)
		{
			SwitchFilterGroupSelectedIndex = e.Index;
			IsReloadLookup = true;
		}
		/// <summary>
		/// Stores the new index for the current group, recomputes the preview placement and queues
		/// a preview with opacity reset to 0.95.
		/// </summary>
		private void ListViewTextures_SelectedIndexChanged()
		{
			ListViewSelectedIndexList[SwitchFilterGroupSelectedIndex] = ListViewTextures.SelectedIndex;
			CalcSourceRect();
			ApplyEffect(true);
		}
		private void SliderBrushAlphaChanged()
		{
			// Truncates to int, so 37.8 becomes 37.
			this.BrushAlphaValue = (int)SliderBrushAlpha.Value;
			ImageMaskView.SetBrushAlpha(BrushAlphaValue);
		}
		private void SliderHardnessChanged()
		{
			HardnessValue = SliderHardness.Value;
			ImageMaskView.UpdateBrush(HardnessValue, BrushSizeValue);
		}
		/// <summary>
		/// Invert, Clear to black and Fill with white act on the mask. After Clear or Fill, the
		/// mode that touches revert to becomes Paint (1) or Eraser (2), unless the last mode was
		/// Move (0).
		/// </summary>
		private void SwitchMaskButtons_ItemSelected(Object sender, ItemSelectedEventArgs e)
		{
			switch (e.Index)
			{
				case 0:
					this.ImageMaskView.InvertMask();
					break;
				case 1:
					this.ImageMaskView.ClearMask(Color.Black);
					if (this.LastSelectedIndex != 0)
						LastSelectedIndex = 1;
					break;
				case 2:
					this.ImageMaskView.ClearMask(Color.White);
					if (this.LastSelectedIndex != 0)
						LastSelectedIndex = 2;
					break;
			}
		}
		/// <summary>
		/// Stores the new mode, first undoes the mode being left, then sets the paint mode and
		/// layout for the new one. Only one close branch runs because LastIndex names a single
		/// mode.
		/// </summary>
		private void SwitchFuncButtons_ItemSelected(Object sender, ItemSelectedEventArgs e)
		{
			this.SwitchButtonIndex = e.Index;
			if (e.Index != 4 && e.LastIndex == 4)
			{
				SettingCloseAnimation();
			}
			else if (e.Index != 3 && e.LastIndex == 3)
			{
				// ItemsRectf holds pixels by now, so it is converted back to layout units. This
				// recomputes the same full image area LoadContent gave the mask view.
				Rectanglef rect = ItemsRectf.Scale(1f / PlatformSpec.Scale);
				float topOffsetOfComponents = rect.Y + rect.Height - (PlatformSpec.PanelHeight + PlatformSpec.SliderHeight + PlatformSpec.ItemsMargin * 2);
				Rectanglef rectf1 = new Rectanglef(rect.X, rect.Y,
				  rect.Width, topOffsetOfComponents - rect.Y - PlatformSpec.ItemsMargin);
				ImageMaskView.ReSize(rectf1, true);
				// Entering any mode but 3 unloads the list, re-enables touch on the mask view and
				// slides the group switch off the top and hides it.
				ListViewTextures.StartUnLoadAnimation(0.15f, false);
				this.ImageMaskView.IsDontTouch = false;
				this.SwitchFiltersGroup.SetMatrixAnimation(
					Linear.EaseNone, Linear.EaseNone,
					1, 1, Vector2.Zero, new Vector2(0, -PlatformSpec.RealResolution.Height), 0.5f, 0, true);
			}
			switch (e.Index)
			{
				case 0:
					this.ImageMaskView.PaintMode = PaintModes.Move;
					LastSelectedIndex = e.Index;
					break;
				case 1:
					this.ImageMaskView.PaintMode = PaintModes.Paint;
					LastSelectedIndex = e.Index;
					break;
				case 2:
					this.ImageMaskView.PaintMode = PaintModes.Eraser;
					LastSelectedIndex = e.Index;
					break;
				case 3:
					this.ImageMaskView.PaintMode = PaintModes.Settings;
					// Selection mode shrinks the mask view to fit between the group switch and the
					// button row, shows the list and slides the group switch in from the bottom.
					// Touch on the mask view is disabled meanwhile.
					Rectanglef rect3 = ItemsRectf.Scale(1f / PlatformSpec.Scale);
					float topOffsetOfComponents3 = rect3.Y + rect3.Height - (PlatformSpec.PanelHeight + PlatformSpec.SliderHeight + PlatformSpec.ItemsMargin * 2);
					Rectanglef rectf13 = SwitchFiltersGroup.GetRectf();
					Rectanglef rfIMask = new Rectanglef(rect3.X, rectf13.Y + rectf13.Height + PlatformSpec.ItemsMargin,
						rect3.Width, topOffsetOfComponents3 - (rectf13.Y + rectf13.Height + PlatformSpec.ItemsMargin * 2));
					ImageMaskView.ReSize(rfIMask, true);
					this.ListViewTextures.StartLoadAnimation(0.3f);
					this.ImageMaskView.IsDontTouch = true;
					this.SwitchFiltersGroup.SetMatrixAnimation(
						Elastic.EaseOut, Elastic.EaseOut,
						0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - this.SwitchFiltersGroup.Rectf.Y),
						Vector2.Zero, 0.75f, 0, false, false);
					break;
				case 4:
					this.ImageMaskView.PaintMode = PaintModes.Settings;
					SettingOpenAnimation();
					break;
			}
		}
		/// <summary>
		/// Resets to lookup selection mode with opacity 0.95, a white result and every group's
		/// selection at 0, then selects group 0.
		/// </summary>
		public void Clean()
		{
			if (IsDemo)
			{
				IsDemoFinished = true;
				// Lowers the brush-size minimum by BrushSizeMinRatio / BrushSizeMinRatioForDemo =
				// 2; a minimum of 0.4 becomes 0.2. The slider is then hidden.
				SliderBrushSize.ReInit(SliderBrushSize.Min / (BrushSizeMinRatio/BrushSizeMinRatioForDemo), 1, BrushSizeValue);
				this.SliderBrushSize.Enabled = false;
				this.SliderBrushSize.Visible = false;
			}
			SwitchFuncButtons.SetSelectedIndex(3);
			SliderOpacity.SelectValue(0.95f, true);
			ImageMaskView.ClearResult(Color.White);
			ImageMaskView.IsUpdateLayout = true;
			for (int i = 0; i < ListViewSelectedIndexList.Length; i++)
				ListViewSelectedIndexList[i] = 0;
			SwitchFiltersGroup.SetSelectedIndex(0);
		}
		private void CancelButton_Clicked(Object sender, EventArgs e)
		{
			if (!IsStaticTexture)
				ImageMaskView.ClearResult(Color.Black);
			// Unsubscribing before closing means a second click cannot start another close.
			this.CancelButton.Clicked -= CancelButton_Clicked;
			ComponentCloseAnimation();
			if (this.SwitchFuncButtons.SelectedIndex == 4)
				SettingCloseAnimation();
		}
		private void OkButton_Clicked(Object sender, EventArgs e)
		{
			// The mask view's result is saved before the close animations start.
			this.ImageMaskView.SaveResult();
			this.OkButton.Clicked -= OkButton_Clicked;
			ComponentCloseAnimation();
			if (this.SwitchFuncButtons.SelectedIndex == 4)
				SettingCloseAnimation();
		}
		/// <summary>
		/// The preview draws first, then an optional opacity label: a strip across the screen with
		/// centered text at the top of the image area, or at the mask view's top in selection mode.
		/// </summary>
		public override void Draw(GameTime gameTime)
		{
			if (IsApplyEffectInDraw)
				DrawEffect();
			if (IsDrawValues)
			{
				// The format " 0" rounds to a whole percent with a leading space; 0.95 gives
				// "Opacity 95".
				string drawValues = StringLczOpacity + (OpacityValue * 100).ToString(" 0");
				if (drawValues != DrawValues)
				{
					DrawValues = drawValues;
					float scaleRatio = 1;
					FullTextSize = Font.MeasureString(DrawValues);
					// Scales the font so the text height equals OnScreenTextHeight; a measured
					// height of 40 and a target of 30 give 0.75.
					TextScale = PlatformSpec.OnScreenTextHeight * scaleRatio / FullTextSize.Y;
					TextSize = FullTextSize * TextScale;
					TextSizeOrigin = FullTextSize / 2;
				}
				Vector2 pos = new Vector2(ItemsRectf.X, ItemsRectf.Y);
				Vector2 center = new Vector2(this.Center.X, ItemsRectf.Y + 5 * PlatformSpec.Scale);
				if (SwitchFuncButtons.SelectedIndex == 3)
				{
					center.Y = ImageMaskView.Rectf_Location.Y + 5 * PlatformSpec.Scale;
					pos.Y = ImageMaskView.Rectf_Location.Y;
				}
				DrawRect(pos, new Vector2(PlatformSpec.RealResolution.Width, TextSize.Y));
				DrawText(DrawValues, center, PlatformSpec.OnScreenTextHeight * 2, TextScale, TextSizeOrigin);
			}
			base.Draw(gameTime);
		}
		/// <summary>
		/// Stretches the 1x1 texture into a bar as wide as size.X and 10*Scale taller than size.Y,
		/// following the component transform while it animates.
		/// </summary>
		private void DrawRect(Vector2 pos, Vector2 size)
		{
			float sw = 1;
			float w = size.X * sw;
			float h = size.Y;
			Vector2 s = new Vector2(w, h + (10 * PlatformSpec.Scale));
			if (IsComponentAnimation)
				SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, null,
					null, null, null, MatrixComponentAnimation);
			else
				SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
			SBatch.Draw(Text2dPoint, pos, null, PlatformSpec.OnScreenTextBgColor, 0,
				Vector2.Zero, s, SpriteEffects.None, 0f);
			SBatch.End();
		}
		private void DrawText(string value, Vector2 pos, float onScreenTextHeight, float textScale, Vector2 textOrigin)
		{
			if (IsComponentAnimation)
				SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, null,
					null, null, null, MatrixComponentAnimation);
			else
				SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
			// The origin is half the text width and zero height, so the text is centered on pos.X
			// with its top at pos.Y.
			SBatch.DrawString(Font, value, pos, PlatformSpec.OnScreenTextColor,
				0, new Vector2(textOrigin.X, 0), textScale,
				SpriteEffects.None, 1f);
			SBatch.End();
		}
		/// <summary>
		/// Renders the whole source through the lookup effect into the cleared Text2DEff at the
		/// source's own size, which gives the mask view its effect image.
		/// </summary>
		private void ApplyEffect()
		{
			GraphicsDevice.SetRenderTarget(Text2DEff);
			GraphicsDevice.Clear(Color.White);
			int selectedIndex = ListViewTextures.SelectedIndex;
			Texture2D text2DLookUpBmp = ListViewTextures.LstLookUpTextures[selectedIndex];
			float value = 0;
			// SetOpacity is a one-shot reset: it forces 0.95 and moves the slider.
			// ApplyEffect(false) is the only place here that clears it.
			if (SetOpacity)
			{
				value = 0.95f;
				this.OpacityValue = value;
				SliderOpacity.SelectValue(value, true);
			}
			else
				value = this.OpacityValue;
			float calcvalue2 = value;
			SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
			LoaddedEffects.LookupEffect.Parameters["LookUpTexture"].SetValue(text2DLookUpBmp);
			LoaddedEffects.LookupEffect.Parameters["intensity"].SetValue(calcvalue2);
			// The 1x1 white texture is passed as the mask input here, so the mask is uniform
			// across the whole image.
			LoaddedEffects.LookupEffect.Parameters["inputTextureMask"].SetValue(Text2dPoint);
			LoaddedEffects.LookupEffect.CurrentTechnique.Passes[0].Apply();
			SBatch.Draw(Text2DSource, Vector2.Zero, Color.White);
			SBatch.End();
			GraphicsDevice.SetRenderTarget(null);
		}
		/// <summary>
		/// Draws the visible part of the backup result, then the same part through the effect using
		/// the painted mask backup and the current opacity. The background strip goes on top to
		/// cover the control area.
		/// </summary>
		private void DrawEffect()
		{
			Texture2D currElement = ImageMaskView.Text2DResultBackup;

			SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
			SBatch.Draw(currElement, SpritePos, SourceRect,
				Color.White, 0, Vector2.Zero, ImageMaskView.SpriteScale, SpriteEffects.None, 0);
			SBatch.End();
			int selectedIndex = ListViewTextures.SelectedIndex;
			Texture2D text2DLookUpBmp = ListViewTextures.LstLookUpTextures[selectedIndex];
			SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
			LoaddedEffects.LookupEffect.Parameters["LookUpTexture"].SetValue(text2DLookUpBmp);
			LoaddedEffects.LookupEffect.Parameters["intensity"].SetValue(OpacityValue);
			LoaddedEffects.LookupEffect.Parameters["inputTextureMask"].SetValue(ImageMaskView.PaintView.RT2dPaintBackup);
			LoaddedEffects.LookupEffect.CurrentTechnique.Passes[0].Apply();
			SBatch.Draw(currElement, SpritePos, SourceRect,
				Color.White, 0, Vector2.Zero, ImageMaskView.SpriteScale, SpriteEffects.None, 0);
			SBatch.End();

			SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
			SBatch.Draw(Rt2dBgClip, BgPos, null, Color.White, 0f, Vector2.Zero, Vector2.One, SpriteEffects.None, 0f);
			SBatch.End();
		}
		/// <summary>
		/// Converts the mask view's on-screen position and scale into a texture source rectangle
		/// and a screen position. For SpritePos (-300, 40), scale 2, Rectf 1080x1500 and a
		/// 2000x1000 texture, SourceRect is (150, 0, 540, 750) and SpritePos is (0, 40) plus
		/// Rectf_Location.
		/// </summary>
		private void CalcSourceRect()
		{
			Texture2D currElement = ImageMaskView.Text2DResultBackup;
			// Only a negative offset crops the texture: the part panned past the left or top edge
			// is skipped, in texture pixels.
			float posx = (ImageMaskView.SpritePos.X > 0 ? 0 : -ImageMaskView.SpritePos.X / ImageMaskView.SpriteScale),
				posy = (ImageMaskView.SpritePos.Y > 0 ? 0 : -ImageMaskView.SpritePos.Y / ImageMaskView.SpriteScale),
				w = (Rectf.Width / ImageMaskView.SpriteScale), h = (Rectf.Height / ImageMaskView.SpriteScale);
			// The visible size is capped at the texture size, so a zoomed-out image never asks for
			// pixels beyond it.
			if (w > currElement.Width)
				w = currElement.Width;
			if (h > currElement.Height)
				h = currElement.Height;
			int posixelx = (int)Math.Round(posx);
			int posixely = (int)Math.Round(posy);
			// The remainder from rounding to whole pixels is added to the screen position.
			float offsetx = posixelx - posx;
			float offsety = posixely - posy;
			SourceRect = new Rectangle(posixelx, posixely,
											(int)Math.Round(w), (int)Math.Round(h));
			SpritePos = new Vector2(ImageMaskView.SpritePos.X < 0 ? 0 : ImageMaskView.SpritePos.X, ImageMaskView.SpritePos.Y < 0 ? 0 : ImageMaskView.SpritePos.Y);
			SpritePos += new Vector2(offsetx, offsety) +
				ImageMaskView.Rectf_Location;
		}
		/// <summary>
		/// Only queues the work: Draw previews on the next frame, and Update commits with
		/// ApplyEffect() once the opacity slider is idle.
		/// </summary>
		private void ApplyEffect(bool setOpacity)
		{
			this.IsApplyEffectInDraw = true;
			SetOpacity = setOpacity;
		}
		protected override void Dispose(Boolean disposing)
		{
			base.Dispose(disposing);
		}
		protected override void UnloadContent()
		{
			base.UnloadContent();
		}
		/// <summary>
		/// Removes this component, stops its own animations and disposes the textures it created.
		/// Text2DEff is shared with ImageMaskView through the reference passed at construction.
		/// </summary>
		public void Unload()
		{
			this.Enabled = false;
			this.Visible = false;
			this.Game.Components.Remove(this);
			if (TransformAnimation != null)
				TransformAnimation.Unload();
			if (ScaleAnimation != null)
				ScaleAnimation.Unload();
			Text2dPoint.Dispose(); Text2dPoint = null;
			Text2DEff.Dispose(); Text2DEff = null;
			if (Rt2dBgClip != null)
			{
				Rt2dBgClip.Dispose(); Rt2dBgClip = null;
			}
			base.Dispose();
		}
		protected override void OnVisibleChanged(Object sender, EventArgs args)
		{
			base.OnVisibleChanged(sender, args);
		}

		protected override void OnEnabledChanged(Object sender, EventArgs args)
		{
			base.OnEnabledChanged(sender, args);
		}
	}
}
