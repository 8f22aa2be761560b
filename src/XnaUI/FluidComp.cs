/*
 * Lets the user warp a source image by dragging eight control points along its left and right
 * edges, and feeds their normalized X positions into a fluid shader. LoadContent builds the
 * layout, the five buttons, the render targets and the first control points. Update turns touches
 * into either a drag of the nearest point or a pinch zoom and pan of the image. It only raises
 * flags, which Draw consumes to re-render the warped image into RT2dEff and the composed view into
 * RT2dControl once no touch is captured. While a finger is down, Draw renders the shader live over
 * the source instead of using the cached view. Ok copies RT2dEff back into the source texture, and
 * Ok and Cancel both run close animations that end in Unload.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using SharedClasses;
using XNAAnimation;
namespace XnaUI
{
	/// <summary>
	/// Needs a SpriteBatch registered in Game.Services, and reads shared effects and the shared
	/// touch snapshot from LoaddedEffects.
	/// </summary>
	public class FluidComp : DrawableGameComponent
	{ 
		/// <summary>
		/// Created in LoadComponents with Enabled and Visible set to false; both handlers
		/// unsubscribe themselves on the first click.
		/// </summary>
		public UIButtonView CancelButton { get; private set; }
		public UIButtonView OkButton { get; private set; } 
		private SpriteBatch SBatch;
		/// <summary>
		/// RT2dControl holds the composed view (image plus point indicators) sized to ImageBgRectf;
		/// RT2dEff holds the source warped by the fluid shader at full source resolution.
		/// </summary>
		private RenderTarget2D RT2dControl, RT2dEff;
		private Texture2D Rt2dIndicator;
		/// <summary>
		/// Strip of the blurred background from the top of the button row to the bottom of the
		/// screen. It is drawn over the live preview while a touch is captured.
		/// </summary>
		private RenderTarget2D Rt2dBgClip;
		/// <summary>
		/// 1x1 textures made in LoadContent; Text2DFade is passed to the fade effect as its
		/// transform texture.
		/// </summary>
		private Texture2D Text2DSource, Text2DFade, Text2DPoint, Text2DPointBlack;
		private UIButtonView BtnReset, BtnBeforeAfter, BtnHidePoints;
		private Effect EffFade, EffFluid, EffMask;
		private Vector2 Rectf_Location, ItemsRectf_Location, OriginSource;
		private Sizef SizeSource;
		private TouchCollection TCollection;
		private TouchLocation TouchLoc, PrevLoc; 
		/// <summary>
		/// Distances from the first touch to each control point, measured once per touch while
		/// IsCalcDistance is set, so the same point stays selected for the whole drag.
		/// </summary>
		private float DistanceL0, DistanceL1, DistanceL2, DistanceL3, DistanceR0, DistanceR1, DistanceR2, DistanceR3;
		private float MaskScale;
		private bool IsCalcDistance;
		private Vector2 CropStart, CropEnd;
		/// <summary>
		/// AddScale shrinks the fitted image inside the area and AddPos recentres it. It is 0.95
		/// normally, or 0.78 when the image's top-right corner would reach the overlay buttons.
		/// </summary>
		private float AddScale;
		private Vector2 AddPos;
		/// <summary>
		/// Duration and delay of the button open animation.
		/// </summary>
		private readonly float Duralation = 1.0f;
		private readonly float Delay = 0f;
		private Vector2 SpritePos;
		private Rectanglef ImageBgRectf; 
		private float ComponentsStartY; 
		private bool IsMultiTouchStarted; 
		private Sizef WindowSize;
		private Vector2 ScreenCenter, BgPos;
		private Vector4Animation V4AnimationForResize;
		private FloatAnimation FAnimationForFade;
		private Vector2Animation TransformAnimation;
		private FloatAnimation ScaleAnimation;
		private bool IsHide;
		private bool IsDispose;
		private float Fade = 1;
		/// <summary>
		/// Control points in source-texture pixels: L0..L3 on the left edge at the top, one third,
		/// two thirds and the bottom, and R0..R3 at the same heights on the right edge. Drags
		/// change only their X.
		/// </summary>
		private Vector2 L0Pos = Vector2.Zero;
		private Vector2 L1Pos = Vector2.Zero;
		private Vector2 L2Pos = Vector2.Zero;
		private Vector2 L3Pos = Vector2.Zero;
		private Vector2 R0Pos = Vector2.Zero;
		private Vector2 R1Pos = Vector2.Zero;
		private Vector2 R2Pos = Vector2.Zero;
		private Vector2 R3Pos = Vector2.Zero;
		private Color SelectedColor = Color.Black; 
		public bool IsDisposing { get; private set; } 
		public bool IsDemoFinished; 
		public bool IsDemo; 
		/// <summary>
		/// Setting this to true also drops any current touch capture.
		/// </summary>
		public bool IsDontTouch { get { return _IsDontTouch; } set { _IsDontTouch = value; if (_IsDontTouch)  IsTouchCaptured = false;} } bool _IsDontTouch;
		public bool IsTouchCaptured { get; private set; }
		public Rectanglef Rectf { get; private set; } 
		public Rectanglef ItemsRectf { get; private set; }
		public float FullScreenScaleWidth { get; private set; }
		public float FullScreenScaleHeight { get; private set; }
		public float FullScreenScaledWidth { get; private set; }
		public float FullScreenScaledHeight { get; private set; }
		public float ScaleFactor { get; private set; }
		public float SpriteScale { get; private set; }
		/// <summary>
		/// Read by LoadComponents and ReSize, so it has to be set before LoadContent runs.
		/// </summary>
		public Margin Padding;
		public Matrix MatrixComponentAnimation;   
		public bool IsComponentAnimation;
		public bool IsInitWithFadeAnimation = false;
		public bool IsDisposeSourceAfterUnload;
		public bool IsUpdateLayoutInDraw { get; private set; }
		public bool IsUpdateEffectInDraw { get; private set; }
		public bool IsShowCrop { get; private set; }
		public Color ControlBgColor = Color.Transparent;
		public Color BgColor = Color.Transparent;
		/// <summary>
		/// MinScale is the fit scale set by UpdateImageScale; a pinch keeps SpriteScale within
		/// MinScale to MinScale * MaxScale.
		/// </summary>
		public float MinScale;
		public float MaxScale;
		/// <summary>
		/// Must be set before FadeOpenAnimation or FadeCloseAnimation start the fade.
		/// </summary>
		public float FadeAnimDuralation;
		/// <summary>
		/// Starts at -1 so the first Update processes whatever snapshot LoaddedEffects holds.
		/// </summary>
		int TCollectionIndex = -1;
		/// <summary>
		/// rect is in unscaled units; LoadComponents multiplies it by PlatformSpec.Scale.
		/// SaveResult later draws into the texture as a RenderTarget2D.
		/// </summary>
		public FluidComp(Game game, Rectanglef rect,ref Texture2D text2DSource) : base(game)
		{
			Rectf = rect;
			Text2DSource = text2DSource;
		}

		public override void Initialize()
		{
			base.Initialize(); 
		}

		protected override void LoadContent()
		{
			// Every render in the component goes through this shared batch.
			SBatch = (SpriteBatch) (Game).Services.GetService(typeof(SpriteBatch)); 
			// -1 sets all bits of the packed color, giving an opaque white pixel.
			Text2DPoint = XnaHelper.CreateTexture2d(GraphicsDevice, 1, 1);
			Text2DPoint.SetData(new int[] { -1 });
			Text2DPointBlack = XnaHelper.CreateTexture2d(GraphicsDevice, 1, 1);
			// -1 << 24 sets only the alpha byte, giving an opaque black pixel.
			Text2DPointBlack.SetData(new int[] { -1 << 24 });
			Text2DFade = XnaHelper.CreateTexture2d(GraphicsDevice, 1, 1);
			// Zero gives a fully transparent pixel.
			Text2DFade.SetData(new int[] { 0 });
			SizeSource = new Sizef(Text2DSource.Width, Text2DSource.Height);
			OriginSource = new Vector2(SizeSource.Width / 2, SizeSource.Height / 2);
			XnaHelper.LoadTexture(out Rt2dIndicator, "Content/ScaleFrame/ScaleFrame.png");
			// Must run before the next line: it sets ItemsRectf, ComponentsStartY and the scaled
			// Rectf that ImageBgRectf is built from.
			LoadComponents();
			// The image area runs from Rectf.Y down to one margin above the button row.
			// ComponentsStartY is still unscaled here while Rectf is already scaled. Example:
			// ComponentsStartY 700, ItemsMargin 10, Scale 2, Rectf.Y 0 gives a height of (700 -
			// 10) * 2 - 0 = 1380.
			ImageBgRectf = new Rectanglef(ItemsRectf.X, ItemsRectf.Y, Rectf.Width, (ComponentsStartY - PlatformSpec.ItemsMargin) * PlatformSpec.Scale - Rectf.Y);
			RT2dControl = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ImageBgRectf.Width, (int)ImageBgRectf.Height);
			// Depends on ComponentsStartY, so it follows LoadComponents.
			LoadBgClip(); 
			
			EffFade = LoaddedEffects.TransitionFadeCircle;
			EffFade.Parameters["FuzzyAmount"].SetValue(1f);
			EffFluid = LoaddedEffects.Fluid;
			EffMask = LoaddedEffects.Mask;
			Rectf_Location = Rectf.Location;
			ItemsRectf_Location = ItemsRectf.Location;
			WindowSize = new Sizef(PlatformSpec.RealResolution.Width, PlatformSpec.RealResolution.Height);
			var windowSize = WindowSize;
			ScreenCenter = new Vector2(ImageBgRectf.Width / 2 + ImageBgRectf.X, ImageBgRectf.Height / 2 + ImageBgRectf.Y);
			var width = PlatformSpec.RealResolution.Width;
			// Sets MinScale and SpriteScale to the fit scale and centres SpritePos inside
			// ImageBgRectf.
			UpdateImageScale(new Sizef(Text2DSource.Width,Text2DSource.Height), ImageBgRectf);
			var sizeWidth = Text2DSource.Width;
			var sizeHeight = Text2DSource.Height;
			AddScale = 0.95f;
			// Margin left by shrinking, split evenly on both sides. Example: width 1000 at
			// AddScale 0.95 gives (1000 - 950) / 2 = 25 source pixels, then multiplied by
			// SpriteScale.
			AddPos = new Vector2((sizeWidth - sizeWidth * AddScale) / 2f, (sizeHeight - sizeHeight * AddScale) / 2f);
			AddPos *= SpriteScale;
			// Top-right corner of the shrunk image; if it lies right of BtnBeforeAfter's left edge
			// and above BtnHidePoints' bottom, the image is shrunk further.
			var pos = SpritePos + AddPos + new Vector2(sizeWidth, 0) * (SpriteScale * AddScale);
			if (pos.X > BtnBeforeAfter.Rectf.X && pos.Y < BtnHidePoints.Rectf.Y + BtnHidePoints.Rectf.Height)
			{
				AddScale = 0.78f;
				AddPos = new Vector2((sizeWidth - sizeWidth * AddScale) / 2f, (sizeHeight - sizeHeight * AddScale) / 2f);
				AddPos *= SpriteScale;
			}
			// Places the control points on the image corners and thirds before the first effect
			// render.
			AdjustCropCoords();
	
			FAnimationForFade = new FloatAnimation();
			// The same handler runs at the end of both the open fade and the close fade; it tells
			// them apart by the final Fade value.
			FAnimationForFade.Finished += FAnimationForFade_Finished;
			V4AnimationForResize = new Vector4Animation();
			// Same size as the source, so SaveResult can copy it back one to one.
			RT2dEff = XnaHelper.CreateRenderTarget(GraphicsDevice, Text2DSource.Width, Text2DSource.Height); 
			// Only raises flags; the first warp render happens in Draw.
			UpdateEffect(true);
			IsUpdateLayoutInDraw = true;
			if (IsInitWithFadeAnimation)
			{
				FadeOpenAnimation();
			}
			base.LoadContent();
		} 
		 
		/// <summary>
		/// Renders the blurred background, stretched to the full screen, shifted up by offsetY so
		/// the target keeps only the strip below the image area. Example: a 1080x1920 screen with
		/// offsetY 1380 gives a 1080x540 target, and the background is drawn at (0, -1380).
		/// </summary>
		private void LoadBgClip()
		{
			var offsetY = (ComponentsStartY - PlatformSpec.ItemsMargin) * PlatformSpec.Scale;
			var curViewWidth = PlatformSpec.RealResolution.Width;
			var curViewHeight = PlatformSpec.RealResolution.Height - offsetY;
			var scale = new Vector2(PlatformSpec.RealResolution.Width / (float)BGComp.Text2dBlur.Width, PlatformSpec.RealResolution.Height / (float)BGComp.Text2dBlur.Height);
			BgPos = new Vector2(0, offsetY);
			Rt2dBgClip = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)curViewWidth, (int)curViewHeight);
			GraphicsDevice.SetRenderTarget(Rt2dBgClip);

			GraphicsDevice.Clear(Color.Transparent);
			SBatch.Begin(SpriteSortMode.BackToFront, PlatformSpec.BlendState, null, null, null);
			SBatch.Draw(BGComp.Text2dBlur, -BgPos, null, Color.White, 0f, Vector2.Zero, scale, SpriteEffects.None, 0f);
			SBatch.End();
			GraphicsDevice.SetRenderTarget(null);
		}

		/// <summary>
		/// cropX equals offsetX and cropY equals offsetY, so scale is 1 and pos is (0, 0): the
		/// points land on the full source's corners and thirds. Example: a 900x600 source gives L1
		/// (0,200), L2 (0,400), L3 (0,600), R0 (900,0) and R3 (900,600). Any earlier drags are
		/// discarded.
		/// </summary>
		private void AdjustCropCoords()
		{
			float offsetX = Text2DSource.Width;
			float offsetY =  Text2DSource.Height;
			float cropX = Text2DSource.Width;
			float cropY = Text2DSource.Height;
			var scale = Math.Min(cropX / offsetX, cropY / offsetY);
			var scaleX = cropX / offsetX;
			var scaleY = cropY / offsetY;
			var curViewWidth = offsetX * scale;
			var curViewHeight = offsetY * scale;
			var pos = new Vector2((cropX - curViewWidth) / 2, (cropY - curViewHeight) / 2);  
			L0Pos = pos;
			L1Pos = pos + new Vector2(0, curViewHeight / 3);
			L2Pos = pos + new Vector2(0, curViewHeight / 3 * 2);
			L3Pos = pos + new Vector2(0, curViewHeight);
			R0Pos = pos + new Vector2(curViewWidth, 0);
			R1Pos = pos + new Vector2(curViewWidth, curViewHeight / 3);
			R2Pos = pos + new Vector2(curViewWidth, curViewHeight / 3 * 2);
			R3Pos = pos + new Vector2(curViewWidth, curViewHeight);
		}
		
		/// <summary>
		/// Lays out the button row and the two overlay buttons in unscaled units and registers all
		/// five buttons in Game.Components. Only at the end are Rectf and ItemsRectf scaled;
		/// ComponentsStartY stays unscaled.
		/// </summary>
		private void LoadComponents()
		{
			ItemsRectf = new Rectanglef(Padding.Left + Rectf.X, Padding.Top + Rectf.Y, Rectf.Width - (Padding.Left + Padding.Right), Rectf.Height - (Padding.Top + Padding.Bottom));
			var panelHeight = PlatformSpec.PanelHeight; 
			var sliderHeight = PlatformSpec.SliderHeight; 
			var panelSpaceHeight = PlatformSpec.PanelHeight; 
			var margin = PlatformSpec.ItemsMargin;
			var cornerRadius = PlatformSpec.ItemsCornerRadius;
			// Top of the button row: one margin plus one panel height above the bottom of
			// ItemsRectf.
			ComponentsStartY = (ItemsRectf.Y + ItemsRectf.Height - (margin + panelHeight));
			var rectComp1 = new Rectanglef(ItemsRectf.X + (-panelHeight / 2) * cornerRadius, ComponentsStartY, panelHeight, panelHeight);
			CancelButton = new UIButtonView(Game, rectComp1, SwitchModes.Auto, "Content/ComponentIcons/Cancel.png", null, ButtonContentModes.TextureCenter, "")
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
				ThumbColor = PlatformSpec.UIThumbColor,
			};
			CancelButton.Initialize();
			// Both start hidden and disabled.
			CancelButton.Enabled = false;
			CancelButton.Visible = false;
			CancelButton.DrawOrder = 101;
			Game.Components.Add(CancelButton);
			CancelButton.Clicked += CancelButton_Clicked;

			var rectComp2 = new Rectanglef(ItemsRectf.X + ItemsRectf.Width - panelHeight, ComponentsStartY, panelHeight, panelHeight);
			OkButton = new UIButtonView(Game, rectComp2, SwitchModes.Auto, "Content/ComponentIcons/Ok.png", null, ButtonContentModes.TextureCenter, "")
			{
				CornerRadius = cornerRadius,
				BorderThickness = 1f * PlatformSpec.Scale,
				TextScaleHeightRatio = 0.25f,
				IconCenterIsCornerRadius = false,
				BgColor = Color.Transparent,
				TextColor = Color.White,
				ItemsBgColor = PlatformSpec.UIItemsBgColor,
				BorderColor = PlatformSpec.UIBorderColor,
				ThumbColor = PlatformSpec.UIThumbColor,
			};
			OkButton.Initialize();
			OkButton.Enabled = false;
			OkButton.Visible = false;
			OkButton.DrawOrder = 102;
			Game.Components.Add(OkButton);
			OkButton.Clicked += OkButton_Clicked;

			var rectComp3 = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - panelHeight / 2, ComponentsStartY, panelHeight, panelHeight);
			BtnReset = new UIButtonView(Game, rectComp3, SwitchModes.Auto, "Content/ComponentIcons/Reset.png",null, ButtonContentModes.TextureCenter, "")
			{ 
				BlockMultiTouchDuralation = 0.3f,
				CornerRadius = cornerRadius,
				BorderThickness = 1f * PlatformSpec.Scale,
				TextScaleHeightRatio = 0.25f,
				IconCenterIsCornerRadius = false,
				BgColor = Color.Transparent,
				TextColor = PlatformSpec.UITextColor,
				ItemsBgColor = PlatformSpec.UIItemsBgColor,
				BorderColor = PlatformSpec.UIBorderColor,
				ThumbColor = PlatformSpec.UIThumbColor,
			};
			BtnReset.Initialize();
			BtnReset.DrawOrder = 103;
			Game.Components.Add(BtnReset);
			BtnReset.Clicked += BtnReset_Clicked;

			// Overlay button at the top-right of Rectf, inset by one margin; BtnHidePoints sits
			// one button size plus a margin below it.
			var rectComp4 = new Rectanglef(Rectf.X + Rectf.Width - (PlatformSpec.BeforeAfterButtonSize + PlatformSpec.ItemsMargin), Rectf.Y + PlatformSpec.ItemsMargin, PlatformSpec.BeforeAfterButtonSize, PlatformSpec.BeforeAfterButtonSize);
			BtnBeforeAfter = new UIButtonView(Game, rectComp4, SwitchModes.Auto, "Content/ComponentIcons/BeforeAfter.png", null, ButtonContentModes.TextureCenter, "")
			{
				CornerRadius = 1f ,
				BorderThickness = 1f * PlatformSpec.Scale,
				TextScaleHeightRatio = 0.25f,
				IconCenterIsCornerRadius = false,
				BgColor = Color.Transparent,
				TextColor = Color.White,
				ItemsBgColor = PlatformSpec.UIItemsBgColor,
				BorderColor = PlatformSpec.UIBorderColor,
				ThumbColor = PlatformSpec.UIThumbColor,
			};
			BtnBeforeAfter.Initialize();
			Game.Components.Add(BtnBeforeAfter);
			// These two buttons act while held. Their capture events only request a layout redraw,
			// and UpdateLayout reads IsTouchCaptured to choose what to draw.
			BtnBeforeAfter.TouchCaptureStarted += BtnBeforeAfter_TouchCaptureStarted;
			BtnBeforeAfter.TouchCaptureFinished += BtnBeforeAfter_TouchCaptureFinished;
			BtnBeforeAfter.DrawOrder = 300;

			var rectComp5 = new Rectanglef(Rectf.X + Rectf.Width - (PlatformSpec.BeforeAfterButtonSize + PlatformSpec.ItemsMargin), Rectf.Y+ PlatformSpec.BeforeAfterButtonSize + PlatformSpec.ItemsMargin*2, PlatformSpec.BeforeAfterButtonSize, PlatformSpec.BeforeAfterButtonSize);
			// Uses the indicator texture as its icon, which is why LoadContent loads Rt2dIndicator
			// before calling LoadComponents.
			BtnHidePoints = new UIButtonView(Game, rectComp5, Rt2dIndicator, "")
			{
				CornerRadius = 1f,
				BorderThickness = 1f * PlatformSpec.Scale,
				TextScaleHeightRatio = 0.25f,
				IconCenterIsCornerRadius = false,
				BgColor = Color.Transparent,
				TextColor = Color.White,
				ItemsBgColor = PlatformSpec.UIItemsBgColor,
				BorderColor = PlatformSpec.UIBorderColor,
				ThumbColor = PlatformSpec.UIThumbColor,
			};
			BtnHidePoints.Initialize();
			Game.Components.Add(BtnHidePoints);
			BtnHidePoints.TouchCaptureStarted += BtnHidePoints_TouchCaptureStarted;
			BtnHidePoints.TouchCaptureFinished += BtnHidePoints_TouchCaptureFinished;
			BtnHidePoints.DrawOrder = 301;

			Rectf = Rectf.Scale(PlatformSpec.Scale);
			ItemsRectf = ItemsRectf.Scale(PlatformSpec.Scale);
			ComponentOpenAnimation();
		}

		/// <summary>
		/// Each button slides up from the screen bottom: the translation goes from the distance
		/// between its top and the screen height down to zero, while the scale goes from 0 to 1
		/// with an elastic ease. OkButton is animated only outside demo mode, so IsDemo must be set
		/// before LoadContent.
		/// </summary>
		private void ComponentOpenAnimation()
		{
			BtnHidePoints.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - BtnHidePoints.Rectf.Y), Vector2.Zero, Duralation, Delay);
			if (!IsDemo)
			{ 			
				OkButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - OkButton.Rectf.Y), Vector2.Zero, Duralation, Delay);
			} 
			CancelButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y), Vector2.Zero, Duralation, Delay);
			BtnReset.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y), Vector2.Zero, Duralation, Delay); 
		}
		/// <summary>
		/// Reverses the opening over 0.4 s. Scale goes from 1 to 0.8 and each button slides down
		/// off screen, with the hide and dispose flags set. In demo mode OkButton is unloaded at
		/// once. It ends by starting this component's fade-out.
		/// </summary>
		public void ComponentCloseAnimation()
		{
			const float delay = 0.4f;
			BtnHidePoints.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - BtnHidePoints.Rectf.Y), delay, Delay, true, true);
			if (!IsDemo)
			{
				OkButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - OkButton.Rectf.Y), delay, Delay, true, true);
			}
			else
				OkButton.Unload();


			CancelButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y), delay, Delay, true, true);
			BtnBeforeAfter.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - BtnBeforeAfter.Rectf.Y), delay, Delay, true, true);
			BtnReset.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - BtnReset.Rectf.Y), delay, Delay, true, true); 
			FadeCloseAnimation();
		}
		 

		private void BtnBeforeAfter_TouchCaptureStarted(object sender, EventArgs e)
		{
			IsUpdateLayoutInDraw = true;
		}

		private void BtnBeforeAfter_TouchCaptureFinished(object sender, EventArgs e)
		{ 
			IsUpdateLayoutInDraw = true;
		}

		private void BtnHidePoints_TouchCaptureStarted(object sender, EventArgs e)
		{
			IsUpdateLayoutInDraw = true;
		}

		private void BtnHidePoints_TouchCaptureFinished(object sender, EventArgs e)
		{
			IsUpdateLayoutInDraw = true;
		}

		/// <summary>
		/// Returns every point to its default place and queues a fresh warp render and layout.
		/// </summary>
		private void BtnReset_Clicked(object sender, EventArgs e)
		{
			AdjustCropCoords();
			UpdateEffect(true);
			IsUpdateLayoutInDraw = true;
		}

		/// <summary>
		/// Same reset as the Reset button; in demo mode it also raises IsDemoFinished.
		/// </summary>
		public void Clean()
		{
			if (IsDemo)
			{
				IsDemoFinished = true;
			}
			 
			AdjustCropCoords();
			UpdateEffect(true);
			IsUpdateLayoutInDraw = true; 
		}

		private void CancelButton_Clicked(object sender, EventArgs e)
		{
			// Both handlers are removed before closing, so a second tap on either button cannot
			// start the close again.
			OkButton.Clicked -= OkButton_Clicked;
			CancelButton.Clicked -= CancelButton_Clicked;
			ComponentCloseAnimation();
		}

		private void OkButton_Clicked(object sender, EventArgs e)
		{
			// Must run before the close, because Unload disposes RT2dEff.
			SaveResult();
			OkButton.Clicked -= OkButton_Clicked;
			CancelButton.Clicked -= CancelButton_Clicked;
			ComponentCloseAnimation();
		}

		/// <summary>
		/// rectf is in unscaled units. The direct path rebuilds the rects, recreates RT2dControl at
		/// the new size and refits the image, which resets any pinch zoom. The animated path
		/// interpolates from the current unscaled rect over 0.5 s, and Update calls back here with
		/// each interpolated rect. ComponentsStartY is not recomputed, so the image area still ends
		/// above the original button row.
		/// </summary>
		public void ReSize(Rectanglef rectf, bool animated = false)
		{
			if(!animated)
			{
				Rectf = rectf.Scale(PlatformSpec.Scale);
				ItemsRectf = new Rectanglef(Padding.Left + Rectf.X, Padding.Top + Rectf.Y, Rectf.Width - (Padding.Left + Padding.Right), Rectf.Height - (Padding.Top + Padding.Bottom));
				ImageBgRectf = new Rectanglef(ItemsRectf.X, ItemsRectf.Y, Rectf.Width, (ComponentsStartY - PlatformSpec.ItemsMargin) * PlatformSpec.Scale - Rectf.Y);
				RT2dControl.Dispose();
				RT2dControl = null;
				RT2dControl = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ImageBgRectf.Width, (int)ImageBgRectf.Height);

				Rectf_Location = Rectf.Location;
				ItemsRectf_Location = ItemsRectf.Location;
				var spriteScale = SpriteScale;
				UpdateImageScale(new Sizef(Text2DSource.Width, Text2DSource.Height), ImageBgRectf);
				IsUpdateLayoutInDraw = true;
			}
			else
			{
				var currRectf = GetRectf();
				V4AnimationForResize.Init(new Vector4(currRectf.X, currRectf.Y, currRectf.Width, currRectf.Height), new Vector4(rectf.X, rectf.Y, rectf.Width, rectf.Height), Linear.EaseNone, 0.5f);
			}
		}
		 
		/// <summary>
		/// Fade runs from 1 to 0; Draw passes it to the fade effect as Progress while the animation
		/// runs.
		/// </summary>
		public void FadeOpenAnimation()
		{
			Visible = true;
			Enabled = true;
			FAnimationForFade.Init(1, 0, Linear.EaseNone, FadeAnimDuralation);
		}

		public void FadeCloseAnimation()
		{
			Enabled = true;
			// Makes Update skip input and resize work, and makes later SetMatrixAnimation calls
			// return early.
			IsDisposing = true;
			FAnimationForFade.Init(0, 1, Linear.EaseNone, FadeAnimDuralation);
		}
		private void FAnimationForFade_Finished(object sender, EventArgs e)
		{
			// The close fade ends at 1 and the open fade at 0, so only a finished close unloads.
			if(Fade > 0.5f)
				Unload(); 
		}
		/// <summary>
		/// Undoes PlatformSpec.Scale. Example: Scale 2 and Rectf (0,0,1080,1400) give
		/// (0,0,540,700).
		/// </summary>
		public Rectanglef GetRectf()
		{
			return new Rectanglef(Rectf.X / PlatformSpec.Scale, Rectf.Y / PlatformSpec.Scale, Rectf.Width / PlatformSpec.Scale, Rectf.Height / PlatformSpec.Scale);
		}
		/// <summary>
		/// Ignored once the component is disposing. Creates fresh scale and translation animations
		/// that ComponentAnimation turns into a matrix on every Update.
		/// </summary>
		public void SetMatrixAnimation(AnimationFunction sAnimFunc, AnimationFunction tAnimFunc, float sFrom, float sTo, Vector2 tFrom, Vector2 tTo, float duralation, float delay, bool isHide = false, bool isDispose = false)
		{
			if (IsDisposing)
				return;
			if(isDispose)
				IsDisposing = true;
			Enabled = true;
			Visible = true;
			TransformAnimation = new Vector2Animation();
			ScaleAnimation = new FloatAnimation();
			IsHide = isHide;
			IsDispose = isDispose;
			IsComponentAnimation = true;
			ScaleAnimation.Init(sFrom, sTo, sAnimFunc, duralation, delay: delay);
			TransformAnimation.Init(tFrom, tTo, tAnimFunc, duralation, delay: delay);
		}
		/// <summary>
		/// While the translation runs, a nonzero scale scales the view about the top-centre of
		/// Rectf, then applies the animated offset. The local ScaleFactor hides the property and
		/// stays 0 once the scale animation has ended, leaving only the translation. When the
		/// translation ends, the hide and dispose flags are applied.
		/// </summary>
		void ComponentAnimation(GameTime gameTime)
		{
			if(TransformAnimation.IsAnimation)
			{
				float ScaleFactor = 0;
				if (ScaleAnimation.IsAnimation)
					ScaleFactor = ScaleAnimation.Update(gameTime);
				if(ScaleFactor != 0)
				{
					var res = TransformAnimation.Update(gameTime);
					MatrixComponentAnimation = Matrix.CreateTranslation(new Vector3(-(Rectf.X + Rectf.Width / 2), -Rectf.Y, 0)) *
					Matrix.CreateScale(new Vector3(ScaleFactor, ScaleFactor, 1)) *
					Matrix.CreateTranslation(new Vector3((Rectf.X + Rectf.Width / 2), (Rectf.Y), 0)) *
					Matrix.CreateTranslation(new Vector3(res.X, res.Y, 0));
				}
				else
				{
					MatrixComponentAnimation = Matrix.CreateTranslation(new Vector3(TransformAnimation.Update(gameTime), 1));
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
					Unload();
			}
		}
		/// <summary>
		/// Component and fade animations advance even while disposing; everything after the
		/// IsDisposing check does not.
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
				return;
			if (V4AnimationForResize.IsAnimation)
			{
				var value = V4AnimationForResize.Update(gameTime);
				ReSize(new Rectanglef(value.X, value.Y, value.Z, value.W));
			}
			// Touches are handled only when LoaddedEffects publishes a new snapshot index, so each
			// snapshot is processed once however often Update runs.
			if(TCollectionIndex != LoaddedEffects.TCollectionIndex)
			{
				TCollectionIndex = LoaddedEffects.TCollectionIndex;
			}
			else
				return;
			TCollection = LoaddedEffects.TCollection;
			// Multi-touch stays set until every finger lifts, so a pinch does not turn into a
			// point drag when one finger is raised.
			if (TCollection.Count == 0)
			{
				IsTouchCaptured = false;
				IsMultiTouchStarted = false;
			}
			else if(TCollection.Count > 1)
			{
				IsMultiTouchStarted = true;
			}

			// Skipped when there is no touch, when input is blocked, when an overlay button is
			// held, or when a new touch starts outside the image area. A captured finger may move
			// outside it.
			if (TCollection.Count == 0 ||
				IsDontTouch || 
				BtnBeforeAfter.IsTouchCaptured || 
				BtnHidePoints.IsTouchCaptured ||
				(!IsTouchCaptured && !ImageBgRectf.Contains(TCollection[0].Position)))
				return;
			TouchLoc = TCollection[0]; 
			PrevLoc = new TouchLocation(); 
			// No previous location means the finger just went down. The overlay buttons are hidden
			// and the touch is captured.
			bool first = !TouchLoc.TryGetPreviousLocation(out PrevLoc); 
			// On release, the overlay buttons come back. With capture cleared, Draw performs the
			// queued warp render and layout on the next frame.
			bool finish = TouchLoc.State == TouchLocationState.Released && IsTouchCaptured;  
			// A continuing drag: captured and the previous sample was pressed or moved.
			bool process = !first && !finish && IsTouchCaptured && (PrevLoc.State == TouchLocationState.Moved || PrevLoc.State == TouchLocationState.Pressed);
			if (first)
			{
				IsCalcDistance = true;
				BtnBeforeAfter.Visible = false;
				BtnBeforeAfter.Enabled = false;
				BtnHidePoints.Visible = false;
				BtnHidePoints.Enabled = false;
				IsTouchCaptured = true;
				UpdateEffect(false);
				IsUpdateLayoutInDraw = true;
			}
			if (finish)
			{
				BtnBeforeAfter.Visible = true;
				BtnBeforeAfter.Enabled = true;
				BtnHidePoints.Visible = true;
				BtnHidePoints.Enabled = true;
				IsTouchCaptured = false;

				UpdateEffect(true);
				IsUpdateLayoutInDraw = true;
			}
			if (process || IsMultiTouchStarted)
			{
				HandleInput();
			}    
			base.Update(gameTime);
		}
 
		/// <summary>
		/// Counts touches in the Moved state. Two moving touches give a pinch from the first two
		/// touches' deltas, and one gives a drag from the first touch's delta. A touch without a
		/// previous location gives no gesture.
		/// </summary>
		void HandleInput()
		{
			TouchCollection touches = LoaddedEffects.TCollection; 
			TouchLocation tlocFirst, tlocSecond;
			var p1 = Vector2.Zero;
			var p2 = Vector2.Zero;
			var tPos1 = Vector2.Zero;
			var tPos2 = Vector2.Zero;
			bool isGesture = false;
			GestureType gestureType = GestureType.None; 
			int count = 0; 
			for (int i = 0; i < touches.Count; i++)
			{
				if (touches[i].State == TouchLocationState.Moved)
					count++;
			}
			if (count == 2)
			{
				bool resFirst = touches[0].TryGetPreviousLocation(out tlocFirst);
				bool resSecond = touches[1].TryGetPreviousLocation(out tlocSecond);
				if (resFirst && resSecond)
				{
					p1 = touches[0].Position;
					p2 = touches[1].Position;
					tPos1 = p1 - tlocFirst.Position;
					tPos2 = p2 - tlocSecond.Position;
					isGesture = true;
					gestureType = GestureType.Pinch;
				}
			}
			else if (count == 1)
			{
				if (touches[0].TryGetPreviousLocation(out tlocFirst))
				{
					p1 = touches[0].Position;
					tPos1 = p1 - tlocFirst.Position;
					isGesture = true;
					gestureType = GestureType.FreeDrag;
				}  
			}
			if (isGesture)
			{
				if (IsMultiTouchStarted && gestureType == GestureType.Pinch)
				{
					var spriteScale = SpriteScale;
					// Touch points are made relative to the component origin before PinchZoom
					// measures them.
					var offset = new Vector2(-Rectf.X, -Rectf.Y); 
					ScaleFactor = PinchZoom.GetScaleFactor(p1 + offset, p2 + offset, tPos1, tPos2);
					float newScale;
					newScale = (SpriteScale * ScaleFactor);
					// Clamps the result and sets the factor to 1 so the translation adds no
					// further zoom. Example: MinScale 0.5 and MaxScale 4 give a range of 0.5 to 2;
					// SpriteScale 1.8 times 1.2 is 2.16, so SpriteScale becomes 2 and the factor
					// 1.
					if (newScale < MinScale)
					{
						SpriteScale = MinScale;
						ScaleFactor = 1.0f;
					}
					else if (newScale > MinScale * MaxScale)
					{
						SpriteScale = MinScale * MaxScale;
						ScaleFactor = 1.0f;
					}

					var translationDelta = PinchZoom.GetTranslationDelta(p1 + offset, p2 + offset, tPos1, tPos2, SpritePos, ScaleFactor);
					SpriteScale *= ScaleFactor;

					SpritePos += translationDelta;
				} 
				else if (gestureType == GestureType.FreeDrag && !IsMultiTouchStarted)
				{  
					// Screen pixels per source pixel for the drawn image.
					var NewScale = (SpriteScale * AddScale);
					if (IsCalcDistance)
					{
						IsCalcDistance = false;
						// Screen position of the image's top-left, so each point times NewScale
						// lands in the same space as the touch.
						var imagePos = SpritePos + AddPos + new Vector2(Rectf.X, Rectf.Y);
						DistanceL0 = Vector2.Distance(p1, imagePos + L0Pos * (NewScale));
						DistanceL1 = Vector2.Distance(p1, imagePos + L1Pos * (NewScale));
						DistanceL2 = Vector2.Distance(p1, imagePos + L2Pos * (NewScale));
						DistanceL3 = Vector2.Distance(p1, imagePos + L3Pos * (NewScale));
						DistanceR0 = Vector2.Distance(p1, imagePos + R0Pos * (NewScale));
						DistanceR1 = Vector2.Distance(p1, imagePos + R1Pos * (NewScale));
						DistanceR2 = Vector2.Distance(p1, imagePos + R2Pos * (NewScale));
						DistanceR3 = Vector2.Distance(p1, imagePos + R3Pos * (NewScale));
					}
					// Turns the finger's screen delta into source pixels and drops Y, so points
					// only slide sideways. Example: at NewScale 0.5, a 10 px move right shifts the
					// point by 20 source pixels.
					var tPos = tPos1 / NewScale;
					tPos.Y = 0;
					// Despite its name this is one third of the width. Left points stay in 0 to
					// W/3 and right points in W - W/3 to W; a 900 px source gives 0..300 and
					// 600..900.
					var halfWidth = Text2DSource.Width / 3f;
					// Each branch requires its point to be strictly nearest; if two points tie for
					// nearest, no point moves.
					if (DistanceL0 < DistanceL1
						&& DistanceL0 < DistanceL2
						&& DistanceL0 < DistanceL3
						&& DistanceL0 < DistanceR0
						&& DistanceL0 < DistanceR1
						&& DistanceL0 < DistanceR2
						&& DistanceL0 < DistanceR3)
					{
						L0Pos += tPos;
						if (L0Pos.X < 0)
							L0Pos.X = 0;
						if (L0Pos.X > halfWidth)
							L0Pos.X = halfWidth;
					}
					else if (DistanceL1 < DistanceL0
						&& DistanceL1 < DistanceL2
						&& DistanceL1 < DistanceL3
						&& DistanceL1 < DistanceR0
						&& DistanceL1 < DistanceR1
						&& DistanceL1 < DistanceR2
						&& DistanceL1 < DistanceR3)
					{
						L1Pos += tPos;
						if(L1Pos.X < 0)
							L1Pos.X = 0;
						if(L1Pos.X > halfWidth)
							L1Pos.X = halfWidth;
					}
					else if (DistanceL2 < DistanceL0
						&& DistanceL2 < DistanceL1
						&& DistanceL2 < DistanceL3
						&& DistanceL2 < DistanceR0
						&& DistanceL2 < DistanceR1
						&& DistanceL2 < DistanceR2
						&& DistanceL2 < DistanceR3)
					{
						L2Pos += tPos;
						if (L2Pos.X < 0)
							L2Pos.X = 0;
						if (L2Pos.X > halfWidth)
							L2Pos.X = halfWidth;
					}
					else if (DistanceL3 < DistanceL0
						&& DistanceL3 < DistanceL1
						&& DistanceL3 < DistanceL2
						&& DistanceL3 < DistanceR0
						&& DistanceL3 < DistanceR1
						&& DistanceL3 < DistanceR2
						&& DistanceL3 < DistanceR3)
					{
						L3Pos += tPos;
						if (L3Pos.X < 0)
							L3Pos.X = 0;
						if (L3Pos.X > halfWidth)
							L3Pos.X = halfWidth; 
					}
					else if (DistanceR0 < DistanceL0
						&& DistanceR0 < DistanceL1
						&& DistanceR0 < DistanceL2
						&& DistanceR0 < DistanceL3
						&& DistanceR0 < DistanceR1
						&& DistanceR0 < DistanceR2
						&& DistanceR0 < DistanceR3)
					{
						R0Pos += tPos;
						if (R0Pos.X < Text2DSource.Width - halfWidth)
							R0Pos.X = Text2DSource.Width - halfWidth;
						if (R0Pos.X > Text2DSource.Width)
							R0Pos.X = Text2DSource.Width;
					}
					else if (DistanceR1 < DistanceL0
						&& DistanceR1 < DistanceL1
						&& DistanceR1 < DistanceL2
						&& DistanceR1 < DistanceL3
						&& DistanceR1 < DistanceR0
						&& DistanceR1 < DistanceR2
						&& DistanceR1 < DistanceR3)
					{
						R1Pos += tPos;
						if (R1Pos.X < Text2DSource.Width - halfWidth)
							R1Pos.X = Text2DSource.Width - halfWidth;
						if (R1Pos.X > Text2DSource.Width)
							R1Pos.X = Text2DSource.Width;
					}
					else if (DistanceR2 < DistanceL0
						&& DistanceR2 < DistanceL1
						&& DistanceR2 < DistanceL2
						&& DistanceR2 < DistanceL3
						&& DistanceR2 < DistanceR0
						&& DistanceR2 < DistanceR1
						&& DistanceR2 < DistanceR3)
					{
						R2Pos += tPos;
						if (R2Pos.X < Text2DSource.Width - halfWidth)
							R2Pos.X = Text2DSource.Width - halfWidth;
						if (R2Pos.X > Text2DSource.Width)
							R2Pos.X = Text2DSource.Width; 
					}
					else if (
						DistanceR3 < DistanceL0 &&
						DistanceR3 < DistanceL1 &&
						DistanceR3 < DistanceL2 &&
						DistanceR3 < DistanceL3 &&
						DistanceR3 < DistanceR0 &&
						DistanceR3 < DistanceR1 &&
						DistanceR3 < DistanceR2)
					{
						R3Pos += tPos;
						if (R3Pos.X < Text2DSource.Width - halfWidth)
							R3Pos.X = Text2DSource.Width - halfWidth;
						if (R3Pos.X > Text2DSource.Width)
							R3Pos.X = Text2DSource.Width;
					}
					// The return skips CheckDrawableArea, so a point drag never pans the image.
					UpdateEffect(false);
					IsUpdateLayoutInDraw = true;
					return;
				}
				CheckDrawableArea();
			}
		}

		/// <summary>
		/// Works on each axis separately. When the image fits the axis (scale at or below the
		/// full-screen scale), it is pushed back inside the area. When it is larger, its edges may
		/// not pull inside: the left edge stays at or below 0 and the right edge at or beyond the
		/// width. Example: area 1000 wide, 800 px image at scale 1 with SpritePos.X 300 gives testX
		/// 1100, so X moves to 200.
		/// </summary>
		private void CheckDrawableArea()
		{
			float testX = SpritePos.X + Text2DSource.Width * SpriteScale;
			if (SpritePos.X < 0 && SpriteScale <= FullScreenScaleWidth)
			{
				SpritePos.X = 0;
			}
			else if (testX > ImageBgRectf.Width && SpriteScale <= FullScreenScaleWidth)
			{
				SpritePos.X += (ImageBgRectf.Width - testX);
			}
			else if (SpritePos.X > 0 && SpriteScale > FullScreenScaleWidth)
			{
				SpritePos.X = 0;
			}
			else if (testX < ImageBgRectf.Width && SpriteScale > FullScreenScaleWidth)
			{
				SpritePos.X += ImageBgRectf.Width - testX;
			}

			float testY = SpritePos.Y + Text2DSource.Height * SpriteScale;
			if (SpritePos.Y < 0 && SpriteScale <= FullScreenScaleHeight)
			{
				SpritePos.Y = 0;
			}
			else if (testY > ImageBgRectf.Height && SpriteScale <= FullScreenScaleHeight)
			{
				SpritePos.Y += (ImageBgRectf.Height - testY);
			}
			else if (SpritePos.Y > 0 && SpriteScale > FullScreenScaleHeight)
			{
				SpritePos.Y = 0;
			}
			else if (testY < ImageBgRectf.Height && SpriteScale > FullScreenScaleHeight)
			{
				SpritePos.Y += ImageBgRectf.Height - testY;
			}
			IsUpdateLayoutInDraw = true;
		}

		/// <summary>
		/// True when the area of the start-to-end rectangle is at least 300 * 300 or at least the
		/// area of lastSize. Example: a diff of (200, 500) gives 100000, which is at least 90000.
		/// </summary>
		bool IsApplyTransform(Vector2 lastSize, Vector2 start, Vector2 end)
		{
			var diff = end - start;
			float isAmount = diff.X * diff.Y;
			float lastAmount = lastSize.X * lastSize.Y;
			var min = 300 * 300;
			return isAmount >= min || isAmount >= lastAmount;
		}

		/// <summary>
		/// Maps the current touch to source pixels by removing the component origin and the sprite
		/// offset and dividing by SpriteScale. Example: touch (500,300), Rectf at (0,100),
		/// SpritePos (100,0) and scale 2 give (200,100).
		/// </summary>
		Vector2 GetSpriteTouchPos()
		{
			var spriteScale = SpriteScale;  
			var imageScale = 1;  
			var scale = new Vector2(1, 1) / spriteScale * imageScale; 
			return new Vector2((TouchLoc.Position.X - Rectf.X - SpritePos.X) * scale.X, (TouchLoc.Position.Y - Rectf.Y - SpritePos.Y) * scale.Y);
		}

		/// <summary>
		/// Fits the image inside the rect keeping its aspect ratio and centres it; SpritePos is
		/// recentred even when update is false. Example: a 2000x1000 image in a 1000x1000 rect
		/// gives MinScale 0.5, a 1000x500 drawn size and SpritePos (0,250).
		/// </summary>
		void UpdateImageScale(Sizef imageSize, Rectanglef rectf, bool update = true)
		{
			var imageWidth = imageSize.Width;
			var imageHeight = imageSize.Height;
			var rectfWidth = rectf.Width;
			var rectfHeight = rectf.Height;

			MinScale = 0f;
			MinScale = Math.Min((float)rectfWidth / imageWidth, (float)rectfHeight / imageHeight);
			FullScreenScaleWidth = (float)rectfWidth / imageWidth;
			FullScreenScaleHeight = (float)rectfHeight / imageHeight;
			FullScreenScaledWidth = MinScale * imageWidth;
			FullScreenScaledHeight = MinScale * imageHeight;
			if(update)
				SpriteScale = MinScale;
			 
			SpritePos = new Vector2((rectfWidth - FullScreenScaledWidth) / 2, (rectfHeight - FullScreenScaledHeight) / 2);
		}
		 
		public override void Draw(GameTime gameTime)
		{
			// Gated on Enabled rather than Visible, so Unload and hide animations stop drawing by
			// clearing Enabled.
			if (!Enabled)
				return;
			// Deferred renders switch render targets, so they wait until no finger is down.
			if (IsUpdateEffectInDraw && !IsTouchCaptured)
			{
				IsUpdateEffectInDraw = false;
				UpdateEffect();
			}
			if (IsUpdateLayoutInDraw && !IsTouchCaptured)
			{
				IsUpdateLayoutInDraw = false;
				UpdateLayout();
			}
			if (IsComponentAnimation)
				SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, null, null, null, null,MatrixComponentAnimation);
			else
				SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, null, null, null);
		 
			// During a fade only the cached view is drawn, through the fade effect, and the method
			// returns early.
			if (FAnimationForFade.IsAnimation)
			{
				EffFade.Parameters["Progress"].SetValue(Fade); 
				EffFade.Parameters["TextureTransform"].SetValue(Text2DFade);
				EffFade.CurrentTechnique.Passes[0].Apply();  
				SBatch.Draw(RT2dControl, Rectf_Location, null, Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0);
				SBatch.End();
				
				base.Draw(gameTime);
				return;
			}
			if(!IsTouchCaptured || FAnimationForFade.IsAnimation)
			{ 
				SBatch.Draw(RT2dControl, Rectf_Location, null, Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0);
			}
			else
			{

				// Shader inputs are the X positions divided by the source width. Example: L0 at
				// 150 on a 900 px source becomes 0.1667.
				EffFluid.Parameters["LeftControlPoint0"].SetValue(L0Pos.X / Text2DSource.Width);
				EffFluid.Parameters["LeftControlPoint1"].SetValue(L1Pos.X / Text2DSource.Width);
				EffFluid.Parameters["LeftControlPoint2"].SetValue(L2Pos.X / Text2DSource.Width);
				EffFluid.Parameters["LeftControlPoint3"].SetValue(L3Pos.X / Text2DSource.Width);
				EffFluid.Parameters["RightControlPoint0"].SetValue(R0Pos.X / Text2DSource.Width);
				EffFluid.Parameters["RightControlPoint1"].SetValue(R1Pos.X / Text2DSource.Width);
				EffFluid.Parameters["RightControlPoint2"].SetValue(R2Pos.X / Text2DSource.Width);
				EffFluid.Parameters["RightControlPoint3"].SetValue(R3Pos.X / Text2DSource.Width);
				EffFluid.CurrentTechnique.Passes[0].Apply();
				// Same placement and scale as UpdateLayout uses, moved into screen space by adding
				// Rectf.Location.
				SBatch.Draw(Text2DSource, SpritePos + AddPos + Rectf.Location, null, Color.White, 0, Vector2.Zero, SpriteScale * AddScale, SpriteEffects.None, 0); 

				SBatch.End();
				// A new batch without the effect draws the background strip on top, covering
				// anything the warped image spills below the image area.
				SBatch.Begin(SpriteSortMode.BackToFront, PlatformSpec.BlendState, null, null, null);
				SBatch.Draw(Rt2dBgClip, BgPos, null, Color.White, 0, Vector2.Zero, Vector2.One, SpriteEffects.None, 0);
			}
			SBatch.End();
			base.Draw(gameTime);
		}

		/// <summary>
		/// Derives the crop rectangle SaveResultCrop uses, then renders the source through the
		/// fluid shader into RT2dEff. The crop spans the innermost middle points: X from the larger
		/// of L1 and L2 to the smaller of R1 and R2, and Y from 0 to R3.Y, clamped to the texture.
		/// Example: L1 100, L2 150, R1 800 and R2 760 give X 150..760, a width of 610.
		/// </summary>
		private void UpdateEffect()
		{
			var isShowCrop = IsShowCrop;
			CropStart = new Vector2(new float[] { L1Pos.X, L2Pos.X }.Max(), 0);
			CropEnd = new Vector2(new float[] { R1Pos.X, R2Pos.X }.Min(), R3Pos.Y);
			var cropSize = new Sizef(CropEnd.X - CropStart.X, CropEnd.Y - CropStart.Y);
			var cropWidth = cropSize.Width;
			var cropHeight = cropSize.Height;
			Color clipColor;
			clipColor = Color.FromNonPremultiplied(0, 0, 0, 180);
			Color clearColor;
			clearColor = Color.FromNonPremultiplied(200, 0, 0, 100);
			if (CropStart.X < 0)
				CropStart.X = 0;
			if (CropStart.Y < 0)
				CropStart.Y = 0;
			if (CropEnd.X > Text2DSource.Width)
				CropEnd.X = Text2DSource.Width;
			if (CropEnd.Y > Text2DSource.Height)
				CropEnd.Y = Text2DSource.Height;
			GraphicsDevice.SetRenderTarget(RT2dEff); 
			if (isShowCrop)
				GraphicsDevice.Clear(Color.Transparent);  
			else
				GraphicsDevice.Clear(Color.Transparent); 
			// Point-clamp sampling is applied for this offscreen render.
			SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, SamplerState.PointClamp, null, null);
			EffFluid.Parameters["LeftControlPoint0"].SetValue(L0Pos.X / Text2DSource.Width);
			EffFluid.Parameters["LeftControlPoint1"].SetValue(L1Pos.X / Text2DSource.Width);
			EffFluid.Parameters["LeftControlPoint2"].SetValue(L2Pos.X / Text2DSource.Width);
			EffFluid.Parameters["LeftControlPoint3"].SetValue(L3Pos.X / Text2DSource.Width);
			EffFluid.Parameters["RightControlPoint0"].SetValue(R0Pos.X / Text2DSource.Width);
			EffFluid.Parameters["RightControlPoint1"].SetValue(R1Pos.X / Text2DSource.Width);
			EffFluid.Parameters["RightControlPoint2"].SetValue(R2Pos.X / Text2DSource.Width);
			EffFluid.Parameters["RightControlPoint3"].SetValue(R3Pos.X / Text2DSource.Width);
			EffFluid.CurrentTechnique.Passes[0].Apply();
			SBatch.Draw(Text2DSource, Vector2.Zero, Color.White);
			 
			SBatch.End();
			GraphicsDevice.SetRenderTarget(null);
		}
		
		/// <summary>
		/// Records a request; Draw performs the render on the next frame without a captured touch.
		/// </summary>
		private void UpdateEffect(bool showCrop)
		{
			IsUpdateEffectInDraw = true;
			IsShowCrop = showCrop;
		}
	
		/// <summary>
		/// Composes RT2dControl in area-local coordinates. It draws the warped RT2dEff, or the
		/// untouched source while the before/after button is held. Then it draws the eight
		/// indicators centred on the points unless either overlay button is held.
		/// </summary>
		private void UpdateLayout()
		{ 
			GraphicsDevice.SetRenderTarget(RT2dControl); 
			GraphicsDevice.Clear(ControlBgColor);
			SBatch.Begin(SpriteSortMode.BackToFront, PlatformSpec.BlendState, null, null, null);

			if (!BtnBeforeAfter.IsTouchCaptured)
				SBatch.Draw(RT2dEff, SpritePos + AddPos, null, Color.White, 0, Vector2.Zero, SpriteScale * AddScale, SpriteEffects.None, 0); 
			else 
				SBatch.Draw(Text2DSource, SpritePos + AddPos, null, Color.White, 0, Vector2.Zero, SpriteScale * AddScale, SpriteEffects.None, 0);
			SBatch.End();
			if (!BtnBeforeAfter.IsTouchCaptured && !BtnHidePoints.IsTouchCaptured)
			{
				SBatch.Begin(SpriteSortMode.BackToFront, PlatformSpec.BlendState, null, null, null); 
				// Sizes the indicator so its larger side equals PlatformSpec.ScaleSFrameSize.
				var scale = PlatformSpec.ScaleSFrameSize / Math.Max(Rt2dIndicator.Width, Rt2dIndicator.Height);
				var origin = new Vector2(Rt2dIndicator.Width / 2f, Rt2dIndicator.Height / 2f);
				SBatch.Draw(Rt2dIndicator, SpritePos + AddPos + L0Pos * (SpriteScale * AddScale), null, Color.White, 0, origin, (scale), SpriteEffects.None, 0);
				SBatch.Draw(Rt2dIndicator, SpritePos + AddPos + L1Pos * (SpriteScale * AddScale), null, Color.White, 0, origin, (scale), SpriteEffects.None, 0);
				SBatch.Draw(Rt2dIndicator, SpritePos + AddPos + L2Pos * (SpriteScale * AddScale), null, Color.White, 0, origin, (scale), SpriteEffects.None, 0);
				SBatch.Draw(Rt2dIndicator, SpritePos + AddPos + L3Pos * (SpriteScale * AddScale), null, Color.White, 0, origin, (scale), SpriteEffects.None, 0);
				SBatch.Draw(Rt2dIndicator, SpritePos + AddPos + R0Pos * (SpriteScale * AddScale), null, Color.White, 0, origin, (scale), SpriteEffects.None, 0);
				SBatch.Draw(Rt2dIndicator, SpritePos + AddPos + R1Pos * (SpriteScale * AddScale), null, Color.White, 0, origin, (scale), SpriteEffects.None, 0);
				SBatch.Draw(Rt2dIndicator, SpritePos + AddPos + R2Pos * (SpriteScale * AddScale), null, Color.White, 0, origin, (scale), SpriteEffects.None, 0);
				SBatch.Draw(Rt2dIndicator, SpritePos + AddPos + R3Pos * (SpriteScale * AddScale), null, Color.White, 0, origin, (scale), SpriteEffects.None, 0);
				SBatch.End();
			}
			GraphicsDevice.SetRenderTarget(null);
		}

		/// <summary>
		/// Copies the crop rectangle of RT2dEff into a new render target of the crop size. Drawing
		/// at -CropStart puts the crop's top-left at the origin. Example: CropStart (150,0) and
		/// CropEnd (760,600) give a 610x600 target. The old source is disposed and replaced.
		/// </summary>
		public void SaveResultCrop()
		{ 
			var cropSize = new Sizef(CropEnd.X - CropStart.X, CropEnd.Y - CropStart.Y); 
			var cropTexture = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)cropSize.Width, (int)cropSize.Height);
			GraphicsDevice.SetRenderTarget(cropTexture);
			GraphicsDevice.Clear(Color.Transparent);
			SBatch.Begin(SpriteSortMode.BackToFront, PlatformSpec.BlendState, null, null, null);
			SBatch.Draw(RT2dEff, -CropStart, Color.White);
			SBatch.End();
			GraphicsDevice.SetRenderTarget(null);
			Text2DSource.Dispose();
			Text2DSource = null;
			Text2DSource = cropTexture;
		}

		public void SaveResult()
		{
			// The cast throws unless the source texture is a RenderTarget2D.
			GraphicsDevice.SetRenderTarget((RenderTarget2D)Text2DSource);
			GraphicsDevice.Clear(Color.Transparent);
			SBatch.Begin(SpriteSortMode.BackToFront, PlatformSpec.BlendState, null, null, null);
			// RT2dEff has the source's size, so the warped image replaces it pixel for pixel.
			SBatch.Draw(RT2dEff, Vector2.Zero, Color.White);
			SBatch.End();
			GraphicsDevice.SetRenderTarget(null);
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
		/// Stops drawing and updating, removes the component from Game.Components, ends all
		/// animations and disposes the render targets and 1x1 textures. The source texture is
		/// disposed only when IsDisposeSourceAfterUnload is set.
		/// </summary>
		public void Unload()
		{
			Enabled = false;
			Visible = false;
			Game.Components.Remove(this);
			FAnimationForFade.Unload();
			V4AnimationForResize.Unload();
			if (TransformAnimation != null)
				TransformAnimation.Unload();
			if (ScaleAnimation != null)
				ScaleAnimation.Unload();

			if (IsDisposeSourceAfterUnload)
			{
				Text2DSource.Dispose();
				Text2DSource = null;
			}

			RT2dControl.Dispose();
			RT2dControl = null;
			RT2dEff.Dispose();
			RT2dEff = null;
			if (Rt2dBgClip != null)
			{
				Rt2dBgClip.Dispose();
				Rt2dBgClip = null;
			}
			Text2DPoint.Dispose();
			Text2DPoint = null;
			Text2DPointBlack.Dispose();
			Text2DPointBlack = null;
			Text2DFade.Dispose();
			Text2DFade = null; 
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
