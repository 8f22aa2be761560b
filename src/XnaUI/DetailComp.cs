/*
 * Builds a brush-painting panel over a source texture and hands it to a UIImageMaskView.
 * LoadContent first makes a blurred, downsized copy of the source and renders an unsharpened
 * full-size copy from it. Both the source and that copy go to the mask view, and the Cancel/Ok
 * buttons, a four-item mode switch and three stacked sliders are laid out below it. Each Update
 * reads the sliders while they are touched or animating, forwards their values to the mask view,
 * and advances this component's own scale-and-slide animation. A close started with dispose ends
 * in Unload, which removes the component and frees its textures; Padding, IsDemo and
 * IsDisposeSourceAfterUnload must be set before LoadContent, because it reads them.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using SharedClasses;
using System;
using System.Collections.Generic;
using System.Text;
using XNAAnimation;

namespace XnaUI
{
    public class DetailComp : DrawableGameComponent
    {
	/// <summary>
	/// Taken from Game.Services in LoadContent, so a SpriteBatch must be registered there before
	/// this component loads.
	/// </summary>
	SpriteBatch SBatch;
	public UIButtonView CancelButton { get; private set; }
	public UIButtonView OkButton { get; private set; }
	UISwitchView SwitchFuncButtons;
	UISliderView SliderHardness;
	UISliderView SliderBrushSize;
	UISliderView SliderBrushAlpha;
	UIImageMaskView ImageMaskView;
	/// <summary>
	/// A 1x1 opaque white texture made in LoadContent and disposed in Unload.
	/// </summary>
	Texture2D Text2dPoint;
	Texture2D Text2DSource;
	/// <summary>
	/// Blurred copy of the source, 600 pixels wide with the source's aspect ratio, bound as the
	/// UnSharpen effect's blurTexture.
	/// </summary>
	RenderTarget2D RT2dBlurImage;
	float Duralation = 1f;
	/// <summary>
	/// Start delay passed to every open and close animation; nothing in this class assigns it.
	/// </summary>
	float Delay;
	/// <summary>
	/// Last tool index (0 Move, 1 Detail, 2 Eraser) chosen on the switch; Update selects it again
	/// when the user touches above the settings sliders.
	/// </summary>
	int LastSelectedIndex;
	/// <summary>
	/// Starts as a 0..1 fraction, but LoadContent remaps it into the brush-size slider's range
	/// [brushSizeStartValue, 1].
	/// </summary>
	float BrushSizeValue = 0.3f;
	/// <summary>
	/// Keeps the unmapped 0.3 so that Clean can redo the same mapping.
	/// </summary>
	float BrushSizeStartValue = 0.3f;
	/// <summary>
	/// Whole-number opacity fed to the mask view, taken from a slider running from 1 to 20.
	/// </summary>
	int BrushAlphaValue = 10;
	float HardnessValue;
	/// <summary>
	/// Latches true when an animation is started with isDispose; SetMatrixAnimation then ignores
	/// further calls and Update skips slider and touch handling.
	/// </summary>
	public bool IsDisposing { get; private set; }
	public bool IsDemoFinished;
	public bool IsDemo;
	public bool IsDontTouch
	{
	    get { return _IsDontTouch; }
	    set { _IsDontTouch = value; }
	}
	private bool _IsDontTouch;
	public Margin Padding;
	/// <summary>
	/// Holds unscaled units from the constructor until the end of LoadContent or ReSize, which
	/// multiply it by PlatformSpec.Scale.
	/// </summary>
	public Rectanglef Rectf { get; private set; }
	public Rectanglef ItemsRectf { get; private set; }
	public bool IsDisposeSourceAfterUnload;
	Vector2 Center;
	TouchCollection TCollection;
	Vector2Animation TransformAnimation;
	FloatAnimation ScaleAnimation;
	bool IsHide;
	bool IsDispose;
	/// <summary>
	/// Rebuilt by ComponentAnimation on each Update while IsComponentAnimation is set; this class
	/// only publishes it and does not draw with it.
	/// </summary>
	public Matrix MatrixComponentAnimation;
	public bool IsComponentAnimation;
	public float CornerRadius = PlatformSpec.ItemsCornerRadius;
	/// <summary>
	/// Compared with LoaddedEffects.TCollectionIndex so that each new touch collection is examined
	/// only once.
	/// </summary>
	int TCollectionIndex = -1;

	/// <summary>
	/// Only stores the rectangle and texture; every child view and render target is created in
	/// LoadContent.
	/// </summary>
	public DetailComp(Game game, Rectanglef rect, ref Texture2D text2DSource) : base(game)
	{
	    Rectf = rect;
	    Text2DSource = text2DSource;
	}

	public override void Initialize()
	{
	    base.Initialize();
	}

	/// <summary>
	/// Converts the scaled Rectf back to unscaled units; for example, with Scale 2 a scaled width
	/// of 800 comes back as 400.
	/// </summary>
	public Rectanglef GetRectf()
	{
	    return new Rectanglef(Rectf.X / PlatformSpec.Scale, Rectf.Y / PlatformSpec.Scale, Rectf.Width / PlatformSpec.Scale, Rectf.Height / PlatformSpec.Scale);
	}

	protected override void LoadContent()
	{
	    SBatch = (SpriteBatch)Game.Services.GetService(typeof(SpriteBatch));
	    Text2dPoint = XnaHelper.CreateTexture2d(GraphicsDevice, 1, 1);
	    // The unchecked cast is needed because 0xffffffff is larger than int.MaxValue; all bits
	    // set gives opaque white.
	    Text2dPoint.SetData(new int[] { unchecked((int)0xffffffff) });
	    // Example: a 1200x800 source gives a ratio of 1.5, so the blur target is 600x400.
	    float scaleRatio = (float)Text2DSource.Width / (float)Text2DSource.Height;
	    Sizef maxSizef = new Sizef(600, 600 / scaleRatio);
	    RT2dBlurImage = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)maxSizef.Width, (int)maxSizef.Height);
	    // Must run before the unsharpen pass below, which samples RT2dBlurImage.
	    CreateBlurImage();

	    ItemsRectf = new Rectanglef(Padding.Left + Rectf.X, Padding.Top + Rectf.Y,
		Rectf.Width - (Padding.Left + Padding.Right), Rectf.Height - (Padding.Top + Padding.Bottom));
	    float panelHeight = PlatformSpec.PanelHeight;
	    // Top of the bottom control row: the bottom of ItemsRectf, less one panel height and one
	    // margin.
	    float offsetY = ItemsRectf.Y + ItemsRectf.Height - (PlatformSpec.PanelHeight + PlatformSpec.ItemsMargin);
	    // Full-size target that receives the unsharpened source; it is cleared to white first, and
	    // the mask view gets it in two of its ref arguments.
	    RenderTarget2D srcTexture = XnaHelper.CreateRenderTarget(GraphicsDevice, Text2DSource.Width, Text2DSource.Height);
	    GraphicsDevice.SetRenderTarget(srcTexture);
	    GraphicsDevice.Clear(Color.White);

	    // Immediate sort mode makes the effect pass applied just before Draw take effect on that
	    // draw.
	    SBatch.Begin(sortMode: SpriteSortMode.Immediate, blendState: PlatformSpec.BlendState);
	    LoaddedEffects.UnSharpen.Parameters["blurTexture"].SetValue(RT2dBlurImage);
	    LoaddedEffects.UnSharpen.Parameters["intensity"].SetValue(1.5f);
	    LoaddedEffects.UnSharpen.CurrentTechnique.Passes[0].Apply();
	    SBatch.Draw(Text2DSource, new Rectangle(0, 0, Text2DSource.Width, Text2DSource.Height), Color.White);
	    SBatch.End();
	    GraphicsDevice.SetRenderTarget(null);

	    // The mask view fills ItemsRectf from its top down to one margin above the control row.
	    Rectanglef maskViewRect = new Rectanglef(ItemsRectf.X, ItemsRectf.Y, ItemsRectf.Width,
		offsetY - ItemsRectf.Y - PlatformSpec.ItemsMargin);
	    float maxBrushSizeRatio = 15;
	    ImageMaskView = new UIImageMaskView(Game, maskViewRect, ref Text2DSource, ref srcTexture, ref srcTexture, Color.Black, HardnessValue, BrushSizeValue)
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
		BrushAlpha = BrushAlphaValue,
	    };
	    Game.Components.Add(ImageMaskView);
	    // Initialized here rather than by the game loop, so that PaintView exists for the
	    // GetBrushSize calls that follow.
	    ImageMaskView.Initialize();
	    float maxBrushSize = ImageMaskView.PaintView.GetBrushSize(maxBrushSizeRatio);
	    float minBrushSizeRatio = 100;
	    // Ratio 15 gives the largest brush and ratio 100 the smallest, so this is the smallest
	    // size as a fraction of the largest.
	    float brushSizeStartValue = ImageMaskView.PaintView.GetBrushSize(minBrushSizeRatio) / maxBrushSize;

	    // Maps the 0..1 fraction into [start, 1]; if start were 0.15, then 0.15 + 0.85 × 0.3 =
	    // 0.405.
	    BrushSizeValue = brushSizeStartValue + (1 - brushSizeStartValue) * BrushSizeValue;


	    // Shifts the Cancel button left by half a panel height times CornerRadius, so at
	    // CornerRadius 0 it sits flush with ItemsRectf.X.
	    Rectanglef cancelBtnRectf = new Rectanglef(ItemsRectf.X + -panelHeight / 2 * CornerRadius,
	     offsetY, panelHeight, panelHeight);

	    CancelButton = new UIButtonView(Game, cancelBtnRectf, SwitchModes.Icon, "Content/ComponentIcons/Cancel.png")
	    {
		IsBackButton = true
		,
		CornerRadius = CornerRadius
		,
		BorderThickness = 1 * PlatformSpec.Scale
		,
		TextScaleHeightRatio = 0.15f
		,
		IconCenterIsCornerRadius = true
		,
		BgColor = Color.Transparent
		,
		TextColor = PlatformSpec.UITextColor
		,
		ItemsBgColor = PlatformSpec.UIItemsBgColor,
		BorderColor = PlatformSpec.UIBorderColor,
		ThumbColor = PlatformSpec.UIThumbColor,
	    };
	    CancelButton.Initialize();
	    // Both buttons start disabled and hidden.
	    CancelButton.Enabled = false;
	    CancelButton.Visible = false;
	    Game.Components.Add(CancelButton);
	    // The handler unsubscribes itself on the first click, so closing starts only once.
	    CancelButton.Clicked += CancelButton_Clicked;

	    Rectanglef okBtnRectf = new Rectanglef(ItemsRectf.X + ItemsRectf.Width - panelHeight,
			 offsetY, panelHeight, panelHeight);

	    OkButton = new UIButtonView(Game, okBtnRectf, SwitchModes.Icon, "Content/ComponentIcons/Ok.png")
	    {
		CornerRadius = CornerRadius
		,
		BorderThickness = 1 * PlatformSpec.Scale
		,
		TextScaleHeightRatio = 0.25f
		,
		IconCenterIsCornerRadius = false
		,
		BgColor = Color.Transparent
		,
		TextColor = Color.White,
		ItemsBgColor = PlatformSpec.UIItemsBgColor,
		BorderColor = PlatformSpec.UIBorderColor,
		ThumbColor = PlatformSpec.UIThumbColor,
	    };
	    OkButton.Initialize();
	    OkButton.Enabled = false;
	    OkButton.Visible = false;
	    Game.Components.Add(OkButton);
	    OkButton.Clicked += OkButton_Clicked;

	    // The order of this list fixes the indices used elsewhere: 0 Move, 1 Detail, 2 Eraser, 3
	    // Settings.
	    List<string> textValues = new List<string>() { Strings.GetString("Move"),
		Strings.GetString("Detail"),
		Strings.GetString("Eraser"),
		Strings.GetString("Settings"),
	    };

	    List<string> iconNames = new List<string>()
	    {
		"Content/ComponentIcons/MultiTouch.png",
		"Content/ComponentIcons/Detail.png",
		"Content/ComponentIcons/Eraser.png",
		"Content/ComponentIcons/CompSettings.png",
	    };

	    // One panel height per item, centred horizontally in ItemsRectf.
	    float btnRectangleWidth = textValues.Count * panelHeight;
	    Rectanglef switchRectf = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - btnRectangleWidth / 2,
		offsetY, btnRectangleWidth, panelHeight);
	    // Item 1 (Detail) is selected at start, which puts the mask view in Paint mode.
	    int selectedIndex = 1;
	    SwitchFuncButtons = new UISwitchView(Game, switchRectf, textValues, iconNames, selectedIndex)
	    {
		BorderThickness = 1 * PlatformSpec.Scale
		,
		CornerRadius = 0.7f,
		ThumbScale = 0.97f,
		TextScaleHeightRatio = 0.18f
		,
		RoundCornerMode = RoundCornerModes.One
		,
		SwitchMode = SwitchModes.TextAndIcon,
		TextColor = PlatformSpec.UITextColor
		,
		BgColor = Color.Transparent
		,
		BorderColor = PlatformSpec.UIBorderColor
		,
		ItemsBgColor = PlatformSpec.UIItemsBgColor
		,
		ThumbColor = PlatformSpec.UIThumbColor
		,
	    };
	    SwitchFuncButtons.Initialize();
	    Game.Components.Add(SwitchFuncButtons);
	    SwitchFuncButtons.ItemSelected += SwitchFuncButtons_ItemSelected;

	    float rectangleWidth = btnRectangleWidth;
	    float rectangleHeight = PlatformSpec.SliderHeight;
	    float tmpMargin = PlatformSpec.ItemsMargin;

	    // The sliders stack upward from the control row: opacity tops out at offsetY − h − m,
	    // hardness at offsetY − 2h − 2m, and brush size at offsetY − 3h − 3m.
	    Rectanglef sliderAlphaRectf = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - rectangleWidth / 2,
			offsetY - rectangleHeight - tmpMargin, rectangleWidth, rectangleHeight);

	    int btnBorderThickness = 1;
	    SliderBrushAlpha = new UISliderView(Game, sliderAlphaRectf, 1f, 20, BrushAlphaValue)
	    {
		FloatingPoint = true
		,
		IsCalcValueInAnimation = true
		,
		CenterText = Strings.GetString("Opacity"),
		CornerRadius = 1f
		,
		ThumbScaleB = 0.95f
		,
		MaxDuralation = 0.2f
		,
		BorderThickness = btnBorderThickness * PlatformSpec.Scale
		,
		ThumbPosMode = ThumbPosModes.R2dHeight,
		ThumbRenderMode = ThumbRenderModes.Shader,
		IsHuePaint = false
		,
		BgColor = Color.Transparent
		,
		BorderColor = PlatformSpec.UIBorderColor
		,
		ItemsBgColor = PlatformSpec.UIItemsBgColor
		,
		ThumbColor = PlatformSpec.UIThumbColor
		,
		CenterTextColor = PlatformSpec.UISliderTextColor
	    };
	    SliderBrushAlpha.Initialize();
	    Game.Components.Add(SliderBrushAlpha);
	    // All three sliders share these handlers, which turn the mask view's brush-size display on
	    // while a slider is held and off when it is released.
	    SliderBrushAlpha.TouchCaptureStarted += Slider_TouchCaptureStarted;
	    SliderBrushAlpha.TouchCaptureFinished += Slider_TouchCaptureFinished;

	    tmpMargin += PlatformSpec.ItemsMargin + rectangleHeight;
	    Rectanglef sliderHardness = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - rectangleWidth / 2,
	    offsetY - rectangleHeight - tmpMargin, rectangleWidth, rectangleHeight);

	    SliderHardness = new UISliderView(Game, sliderHardness, 0, 1, HardnessValue)
	    {
		FloatingPoint = true
		,
		IsCalcValueInAnimation = true
		,
		CenterText = Strings.GetString("Hardness"),
		CornerRadius = 1f
		,
		ThumbScaleB = 0.95f
		,
		MaxDuralation = 0.2f
		,
		BorderThickness = btnBorderThickness * PlatformSpec.Scale
		,
		ThumbPosMode = ThumbPosModes.R2dHeight,
		ThumbRenderMode = ThumbRenderModes.Shader,
		IsHuePaint = false
		,
		BgColor = Color.Transparent
		,
		BorderColor = PlatformSpec.UIBorderColor
		,
		ItemsBgColor = PlatformSpec.UIItemsBgColor
		,
		ThumbColor = PlatformSpec.UIThumbColor
		,
		CenterTextColor = PlatformSpec.UISliderTextColor
	    };
	    SliderHardness.Initialize();
	    Game.Components.Add(SliderHardness);
	    SliderHardness.TouchCaptureStarted += Slider_TouchCaptureStarted;
	    SliderHardness.TouchCaptureFinished += Slider_TouchCaptureFinished;

	    tmpMargin += PlatformSpec.ItemsMargin + rectangleHeight;
	    Rectanglef sliderSizeRectf = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - rectangleWidth / 2,
	    offsetY - rectangleHeight - tmpMargin, rectangleWidth, rectangleHeight);

	    // The slider's minimum is brushSizeStartValue, so its lowest position gives the ratio-100
	    // brush.
	    SliderBrushSize = new UISliderView(Game, sliderSizeRectf, brushSizeStartValue, 1, BrushSizeValue)
	    {
		FloatingPoint = true
		,
		IsCalcValueInAnimation = true
		,
		CenterText = Strings.GetString("Brush Size"),
		CornerRadius = 1f
		,
		ThumbScaleB = 0.95f
		,
		MaxDuralation = 0.2f
		,
		BorderThickness = btnBorderThickness * PlatformSpec.Scale
		,
		ThumbPosMode = ThumbPosModes.R2dHeight,
		ThumbRenderMode = ThumbRenderModes.Shader,
		IsHuePaint = false
		,
		BgColor = Color.Transparent
		,
		BorderColor = PlatformSpec.UIBorderColor
		,
		ItemsBgColor = PlatformSpec.UIItemsBgColor
		,
		ThumbColor = PlatformSpec.UIThumbColor
		,
		CenterTextColor = PlatformSpec.UISliderTextColor
	    };

	    SliderBrushSize.Initialize();
	    Game.Components.Add(SliderBrushSize);
	    SliderBrushSize.TouchCaptureStarted += Slider_TouchCaptureStarted;
	    SliderBrushSize.TouchCaptureFinished += Slider_TouchCaptureFinished;


	    // Pushes the starting hardness and the remapped size before the first frame.
	    ImageMaskView.UpdateBrush(HardnessValue, BrushSizeValue);

	    // Scaling happens only after every child is laid out in unscaled units; Center is taken
	    // from the scaled rectangle.
	    Rectf = Rectf.Scale(PlatformSpec.Scale);
	    ItemsRectf = ItemsRectf.Scale(PlatformSpec.Scale);
	    Center = new Vector2(ItemsRectf.X + ItemsRectf.Width / 2, ItemsRectf.Y + ItemsRectf.Height / 2);

	    ComponentOpenAnimation();

	    // The sliders stay disabled until Settings is chosen.
	    SliderBrushSize.Enabled = false;
	    SliderHardness.Enabled = false;
	    SliderBrushAlpha.Enabled = false;

	    // Calls the handler directly with LastIndex −1, which skips the settings-close branch and
	    // sets PaintMode and LastSelectedIndex as if item 1 had been picked.
	    SwitchFuncButtons_ItemSelected(null, new ItemSelectedEventArgs()
	    {
		Index = selectedIndex,
		LastIndex = -1
	    });
	    base.LoadContent();
	}

	/// <summary>
	/// Lays out the children again for a new rectangle in unscaled units, putting the control row
	/// at the top of ItemsRectf with the sliders stacked above it; the mask view is not resized
	/// here.
	/// </summary>
	public void ReSize(Rectanglef rectf)
	{
	    ItemsRectf = new Rectanglef(Padding.Left + rectf.X, Padding.Top + rectf.Y,
		rectf.Width - (Padding.Left + Padding.Right), rectf.Height - (Padding.Top + Padding.Bottom));
	    float panelHeight = PlatformSpec.PanelHeight;
	    Rectanglef btnRectangle = new Rectanglef(ItemsRectf.X + -panelHeight / 2 * CornerRadius,
		ItemsRectf.Y, panelHeight, panelHeight);

	    CancelButton.ReSize(btnRectangle);
	    btnRectangle = new Rectanglef(ItemsRectf.X + ItemsRectf.Width - panelHeight, ItemsRectf.Y, panelHeight, panelHeight);
	    OkButton.ReSize(btnRectangle);

	    float rectangleWidth = SwitchFuncButtons.LstTextItems.Count * panelHeight;
	    Rectanglef iconsRectangle = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - rectangleWidth / 2,
		ItemsRectf.Y, rectangleWidth, panelHeight);

	    SwitchFuncButtons.ReSize(iconsRectangle);

	    rectangleWidth = SwitchFuncButtons.LstTextItems.Count * panelHeight;
	    float rectangleHeight = PlatformSpec.SliderHeight;
	    float tmpMargin = PlatformSpec.ItemsMargin;

	    Rectanglef sliderAlphaRectf = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - rectangleWidth / 2,
			ItemsRectf.Y - rectangleHeight - tmpMargin, rectangleWidth, rectangleHeight);

	    SliderBrushAlpha.ReSize(sliderAlphaRectf, false);

	    tmpMargin += PlatformSpec.ItemsMargin + rectangleHeight;
	    Rectanglef sliderHardness = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - rectangleWidth / 2,
	    ItemsRectf.Y - rectangleHeight - tmpMargin, rectangleWidth, rectangleHeight);

	    SliderHardness.ReSize(sliderHardness, false);

	    tmpMargin += PlatformSpec.ItemsMargin + rectangleHeight;
	    Rectanglef sliderSizeRectf = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - rectangleWidth / 2,
	    ItemsRectf.Y - rectangleHeight - tmpMargin, rectangleWidth, rectangleHeight);

	    SliderBrushSize.ReSize(sliderSizeRectf, false);

	    Rectf = rectf.Scale(PlatformSpec.Scale);
	    ItemsRectf = ItemsRectf.Scale(PlatformSpec.Scale);
	    Center = new Vector2(ItemsRectf.X + ItemsRectf.Width / 2, ItemsRectf.Y + ItemsRectf.Height / 2);
	}
	/// <summary>
	/// Both animations share the duration and delay. Once a call with isDispose has run, later
	/// calls return at once. Enabled and Visible are forced on so that Update keeps driving the
	/// animation.
	/// </summary>
	public void SetMatrixAnimation(AnimationFunction sAnimFunc, AnimationFunction tAnimFunc, float sFrom, float sTo, Vector2 tFrom, Vector2 tTo,
	    float duralation, float delay, bool isHide = false, bool isDispose = false)
	{
	    if (IsDisposing)
		return;
	    if (isDispose)
		IsDisposing = true;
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
	/// The transform animation decides whether the animation is still running. While it is, scaling
	/// happens about the top-centre of Rectf: translate that point to the origin, scale, translate
	/// back, then add the offset. For example, with X 100, width 200 and Y 50 the pivot is (200,
	/// 50).
	/// </summary>
	private void ComponentAnimation(GameTime gameTime)
	{
	    if (TransformAnimation.IsAnimation)
	    {
		float scale = 0;
		if (ScaleAnimation.IsAnimation)
		    scale = ScaleAnimation.Update(gameTime);
		// A scale of 0 means the scale animation has finished or produced 0; then only the
		// translation is applied, with the 2D offset widened to z = 1.
		if (scale != 0)
		{
		    Vector2 translation = TransformAnimation.Update(gameTime);
		    MatrixComponentAnimation = Matrix.CreateTranslation(new Vector3(-(Rectf.X + Rectf.Width / 2), -Rectf.Y, 0))
			* Matrix.CreateScale(new Vector3(scale, scale, 1f))
			* Matrix.CreateTranslation(new Vector3(Rectf.X + Rectf.Width / 2, Rectf.Y, 0))
			* Matrix.CreateTranslation(new Vector3(translation.X, translation.Y, 0));

		    return;
		}
		else
		{
		    MatrixComponentAnimation = Matrix.CreateTranslation(new Vector3(TransformAnimation.Update(gameTime), 1f));
		}
	    }
	    else
	    {
		// When the slide ends, the isHide and isDispose flags stored by SetMatrixAnimation take
		// effect; dispose ends in Unload.
		IsComponentAnimation = false;
		if (IsHide)
		{
		    Enabled = false;
		    Visible = false;
		}
		if (IsDispose)
		    Unload();
	    }
	}
	/// <summary>
	/// Each child grows from scale 0 and slides up from an offset that places its top at the
	/// screen's bottom edge; the Ok button is not animated in demo mode.
	/// </summary>
	private void ComponentOpenAnimation()
	{
	    SwitchFuncButtons.SetMatrixAnimation(
		Elastic.EaseOut, Elastic.EaseOut,
		0, 1f,
		new Vector2(0, PlatformSpec.RealResolution.Height - SwitchFuncButtons.Rectf.Y), Vector2.Zero, Duralation, Delay);

	    if (!IsDemo)
	    {
		OkButton.SetMatrixAnimation(
		Elastic.EaseOut, Elastic.EaseOut,
		    0, 1f,
		    new Vector2(0, PlatformSpec.RealResolution.Height - OkButton.Rectf.Y), Vector2.Zero, Duralation, Delay);
	    }
	    CancelButton.SetMatrixAnimation(
		Elastic.EaseOut, Elastic.EaseOut,
		0, 1f,
		new Vector2(0, PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y), Vector2.Zero, Duralation, Delay);
	}

	/// <summary>
	/// Every control shrinks to 0.8, slides off the bottom and is hidden and disposed. In demo mode
	/// the Ok button is unloaded at once. The sliders animate out only if Settings (index 3) is
	/// open; otherwise they are unloaded directly. This component then animates with dispose, so
	/// its own Unload runs when the slide ends.
	/// </summary>
	public void ComponentCloseAnimation()
	{
	    float hideDuralation = 0.4f;

	    SwitchFuncButtons.SetMatrixAnimation(
		Elastic.EaseOut, Elastic.EaseIn,
		1f, 0.8f,
		Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - SwitchFuncButtons.Rectf.Y), hideDuralation, Delay, true, true);

	    if (!IsDemo)
		OkButton.SetMatrixAnimation(
		    Elastic.EaseOut, Elastic.EaseIn,
		    1f, 0.8f,
		    Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - OkButton.Rectf.Y), hideDuralation, Delay, true, true);
	    else
		OkButton.Unload();

	    CancelButton.SetMatrixAnimation(
		Elastic.EaseOut, Elastic.EaseIn,
		1f,                             0.8f,
		Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y), hideDuralation, Delay, true, true);

	    ImageMaskView.FadeCloseAnimation();

	    if (SwitchFuncButtons.SelectedIndex == 3)
		SettingCloseAnimation(true);
	    else
	    {
		SliderBrushSize.Unload();
		SliderHardness.Unload();
		SliderBrushAlpha.Unload();
	    }

	    SetMatrixAnimation(
		    Elastic.EaseOut, Elastic.EaseIn,
		    1f, 0.8f,
		    Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - Rectf.Y), hideDuralation, Delay, true, true);
	}
	private void SettingOpenAnimation()
	{
	    SliderBrushSize.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut,
		0f, 1f,
		new Vector2(0, PlatformSpec.RealResolution.Height - SliderBrushSize.Rectf.Y), Vector2.Zero, Duralation, Delay);

	    SliderHardness.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut,
		0f, 1f,
		new Vector2(0, PlatformSpec.RealResolution.Height - SliderHardness.Rectf.Y), Vector2.Zero, Duralation, Delay);

	    SliderBrushAlpha.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut,
		0f, 1f,
		new Vector2(0, PlatformSpec.RealResolution.Height - SliderBrushAlpha.Rectf.Y), Vector2.Zero, Duralation, Delay);
	}
	/// <summary>
	/// Shrinks the sliders to 0.6 and hides them; they are disposed only when isDispose is set,
	/// which happens when the whole panel closes.
	/// </summary>
	private void SettingCloseAnimation(bool isDispose = false)
	{
	    float hideDuralation = 0.4f;

	    SliderBrushSize.SetMatrixAnimation(
		Elastic.EaseOut, Elastic.EaseIn,
		1f, 0.6f,
		Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - SliderBrushSize.Rectf.Y), hideDuralation, Delay, true, isDispose);

	    SliderHardness.SetMatrixAnimation(
		Elastic.EaseOut, Elastic.EaseIn,
		1f, 0.6f,
		Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - SliderHardness.Rectf.Y), hideDuralation, Delay, true, isDispose);

	    SliderBrushAlpha.SetMatrixAnimation(
		Elastic.EaseOut, Elastic.EaseIn,
		1f, 0.6f,
		Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - SliderBrushAlpha.Rectf.Y), hideDuralation, Delay, true, isDispose);
	}

	public override void Update(GameTime gameTime)
	{
	    base.Update(gameTime);

	    // Runs before the IsDisposing check so that the closing animation keeps advancing while
	    // the component is disposing.
	    if (IsComponentAnimation)
		ComponentAnimation(gameTime);

	    if (IsDisposing)
		return;

	    // Polls a slider only while it is touched or animating, and forwards a value only when it
	    // differs from the stored one, so the brush is not rebuilt every frame.
	    if (SliderBrushSize.IsTouchCaptured || SliderBrushSize.TAnimation.IsAnimation)
	    {
		if (BrushSizeValue != SliderBrushSize.Value)
		    SliderBrushSizeChanged();
	    }

	    if (SliderBrushAlpha.IsTouchCaptured || SliderBrushAlpha.TAnimation.IsAnimation)
	    {
		if (BrushAlphaValue != SliderBrushAlpha.Value)
		    SliderBrushAlphaChanged();
	    }

	    if (SliderHardness.IsTouchCaptured || SliderHardness.TAnimation.IsAnimation)
	    {
		if (HardnessValue != SliderHardness.Value)
		    SliderHardnessChanged();
	    }
	    // Update returns here unless LoaddedEffects holds a touch collection this component has
	    // not yet seen.
	    if (TCollectionIndex != LoaddedEffects.TCollectionIndex)
	    {
		TCollectionIndex = LoaddedEffects.TCollectionIndex;
	    }
	    else 
		return;
	    TCollection = LoaddedEffects.TCollection;

	    // In Settings mode, when no slider is held and touch is allowed, a first touch above the
	    // brush-size slider (less one margin) reselects the last tool index.
	    if (!ImageMaskView.IsShowBrushSize && !IsDontTouch && TCollection.Count > 0 && ImageMaskView.PaintMode == PaintModes.Settings)
	    {
		if (TCollection[0].Position.Y < SliderBrushSize.Rectf.Y - PlatformSpec.ItemsMargin)
		{
		    SwitchFuncButtons.SetSelectedIndex(LastSelectedIndex);
		    return;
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

	private void SliderBrushSizeChanged()
	{
	    BrushSizeValue = SliderBrushSize.Value;
	    ImageMaskView.UpdateBrush(HardnessValue, BrushSizeValue);
	}

	private void SliderBrushAlphaChanged()
	{
	    // The cast truncates the slider's value before it becomes the brush alpha.
	    BrushAlphaValue = (int)SliderBrushAlpha.Value;
	    ImageMaskView.SetBrushAlpha(BrushAlphaValue);
	}

	private void SliderHardnessChanged()
	{
	    HardnessValue = SliderHardness.Value;
	    ImageMaskView.UpdateBrush(HardnessValue, BrushSizeValue);
	}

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
			LastSelectedIndex = 1;
		    break;
		case 2:
		    ImageMaskView.ClearMask(Color.White);
		    if (LastSelectedIndex != 0)
			LastSelectedIndex = 2;
		    break;
	    }
	}
	/// <summary>
	/// Leaving index 3 closes the sliders without disposing them. Indices 0–2 set the paint mode
	/// and remember the choice. Index 3 leaves LastSelectedIndex unchanged, so Update can switch
	/// back to it.
	/// </summary>
	private void SwitchFuncButtons_ItemSelected(object sender, ItemSelectedEventArgs e)
	{
	    if (e.Index != 3 && e.LastIndex == 3)
		SettingCloseAnimation();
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
	/// Clears the result to black and returns the brush-size slider to its starting value, using
	/// the same ratio-15/ratio-100 mapping as LoadContent applied to BrushSizeStartValue.
	/// </summary>
	public void Clean()
	{
	    if (IsDemo)
		IsDemoFinished = true;

	    ImageMaskView.ClearResult(Color.Black);
	    float maxBrushSizeRatio = 15;
	    float maxBrushSize = ImageMaskView.PaintView.GetBrushSize(maxBrushSizeRatio);
	    float minBrushSizeRatio = 100;
	    float brushSizeStartValue = ImageMaskView.PaintView.GetBrushSize(minBrushSizeRatio) / maxBrushSize;
	    float startValue = brushSizeStartValue + (1 - brushSizeStartValue) * BrushSizeStartValue;
	    SliderBrushSize.SelectValue(startValue, true);
	    ImageMaskView.IsUpdateLayoutInDraw = true;
	}

	private void CancelButton_Clicked(object sender, EventArgs e)
	{
	    // Clears the result before closing; the Ok handler saves it instead.
	    ImageMaskView.ClearResult(Color.Black);
	    CancelButton.Clicked -= CancelButton_Clicked;
	    ComponentCloseAnimation();
	}

	private void OkButton_Clicked(object sender, EventArgs e)
	{
	    ImageMaskView.SaveResult();
	    OkButton.Clicked -= OkButton_Clicked;
	    ComponentCloseAnimation();
	}

	public override void Draw(GameTime gameTime)
	{
	    base.Draw(gameTime);
	}

	/// <summary>
	/// Draws the source downscaled into RT2dBlurImage, then blurs it in two passes: horizontally
	/// into a temporary target, then vertically back.
	/// </summary>
	private void CreateBlurImage()
	{

	    GraphicsDevice.SetRenderTarget(RT2dBlurImage);
	    GraphicsDevice.Clear(Color.Transparent);
	    SBatch.Begin(sortMode: SpriteSortMode.Immediate, blendState: PlatformSpec.BlendState);
	    SBatch.Draw(Text2DSource, new Rectangle(0, 0, RT2dBlurImage.Width, RT2dBlurImage.Height), Color.White);
	    SBatch.End();
	    GraphicsDevice.SetRenderTarget(null);

	    int w = RT2dBlurImage.Width;
	    int h = RT2dBlurImage.Height;
	    float pixelsPerWidth = 0.015f;
	    float pixelsPerHeight = 0.015f;
	    // The delta along the shorter side is scaled by the aspect ratio, so delta × size comes
	    // out equal on both axes; for 600x400 the height delta is 0.015 × 1.5 = 0.0225, and 0.015
	    // × 600 = 0.0225 × 400 = 9.
	    if (w > h)
	    {
		pixelsPerHeight = pixelsPerWidth * ((float)w / h);
	    }
	    else
	    {
		pixelsPerWidth = pixelsPerHeight * ((float)h / w);
	    }
	    RenderTarget2D rtBlurTemp = XnaHelper.CreateRenderTarget(GraphicsDevice, w, h);
	    GraphicsDevice.SetRenderTarget(rtBlurTemp);
	    GraphicsDevice.Clear(Color.Transparent);
	    SBatch.Begin(sortMode: SpriteSortMode.Immediate, blendState: BlendState.AlphaBlend);
	    LoaddedEffects.TriangleBlur.Parameters["delta"].SetValue(new Vector2(pixelsPerWidth, 0));
	    LoaddedEffects.TriangleBlur.CurrentTechnique.Passes[0].Apply();
	    SBatch.Draw(RT2dBlurImage, Vector2.Zero, null, Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0);
	    SBatch.End();
	    GraphicsDevice.SetRenderTarget(null);

	    GraphicsDevice.SetRenderTarget(RT2dBlurImage);
	    GraphicsDevice.Clear(Color.Transparent);
	    SBatch.Begin(sortMode: SpriteSortMode.Immediate, blendState: BlendState.AlphaBlend);
	    LoaddedEffects.TriangleBlur.Parameters["delta"].SetValue(new Vector2(0, pixelsPerHeight));
	    LoaddedEffects.TriangleBlur.CurrentTechnique.Passes[0].Apply();
	    SBatch.Draw(rtBlurTemp, Vector2.Zero, null, Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0);
	    SBatch.End();
	    GraphicsDevice.SetRenderTarget(null);
	    // The temporary target is needed only between the two passes, so it is freed here.
	    rtBlurTemp.Dispose();
	    rtBlurTemp = null;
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
	/// Removes this component from Game.Components, stops its animations, frees its point and blur
	/// textures, then disposes the component; child views are released by their own close
	/// animations or Unload calls in ComponentCloseAnimation.
	/// </summary>
	public void Unload()
	{
	    Enabled = false;
	    Visible = false;
	    Game.Components.Remove(this);

	    if (TransformAnimation != null)
		TransformAnimation.Unload();

	    if (ScaleAnimation != null)
		ScaleAnimation.Unload();

	    Text2dPoint.Dispose();
	    Text2dPoint = null;
	    RT2dBlurImage.Dispose();
	    RT2dBlurImage = null;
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
