/*
 * Turns a source texture into a square image, with the source centred over a blurred, stretched
 * copy of itself, and shows it in a zoomable, pannable panel with Cancel, Ok and before/after
 * buttons. LoadContent builds the buttons, the layout rectangles and the render targets, and
 * UpdateEffect then composes the square once into RT2dEff. Draw re-renders RT2dEff into
 * RT2dControl only when IsUpdateLayoutInDraw is set, then draws that target to the screen. Update
 * reads the shared touch collection from LoaddedEffects and turns drags and pinches into SpritePos
 * and SpriteScale, which CheckDrawableArea then clamps. Ok hands RT2dEff to ImageSizeChanged
 * listeners, and both buttons start close animations whose fade ends in Unload.
 */
using System;
using System.Collections.Generic;
using XNAAnimation;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;

using SharedClasses;
namespace XnaUI
{
	/// <summary>
	/// Rectangles exist in two unit systems: they are built in unscaled units and multiplied by
	/// PlatformSpec.Scale, GetRectf converts back, and ReSize takes the unscaled form.
	/// </summary>
	public class SquareFitComp : DrawableGameComponent
	{
		SpriteBatch SBatch;
		/// <summary>
		/// Panel-sized target holding the current zoomed view; UpdateLayout redraws it and Draw
		/// puts it on screen every frame.
		/// </summary>
		RenderTarget2D RT2dControl;
		/// <summary>
		/// Square whose side is the larger source dimension, holding the composed result; an
		/// 800x600 source gives 800x800. SaveResult hands it over as the new source.
		/// </summary>
		RenderTarget2D RT2dEff;
		/// <summary>
		/// Copy of the source at a limited size, blurred in place by UpdateEffect and stretched
		/// behind the source.
		/// </summary>
		RenderTarget2D RT2dBlur;

		Texture2D Text2DSource;
		/// <summary>
		/// One transparent pixel, passed to the fade shader as TextureTransform.
		/// </summary>
		Texture2D Text2DFade;
		Texture2D Text2DPoint;

		UIButtonView BtnBeforeAfter;

        Effect EffFade;

        Vector2 Rectf_Location;
		Vector2 ItemsRectf_Location;

		
		Vector2 OriginSource;

		/// <summary>
		/// Fade shader progress: it goes from 1 to 0 while opening and from 0 to 1 while closing.
		/// </summary>
		float Fade = 1;

		float Duralation = 1f;

		TouchCollection TCollection;
		TouchLocation TouchLoc;
        TouchLocation PrevLoc;

        public UIButtonView CancelButton { get; private set; }
		public UIButtonView OkButton { get; private set; }

		Sizef SizeSource;

		//
		// zoom & pan
		float AddScale = 1;
		/// <summary>
		/// Extra offset and scale applied on top of SpritePos and SpriteScale while the
		/// before/after button is held; released, they return to zero and 1.
		/// </summary>
		Vector2 AddPos = Vector2.Zero;
		float Delay = 0;

		Vector2 SpritePos;
		/// <summary>
		/// Compared with LoaddedEffects.TCollectionIndex so that each shared touch collection is
		/// handled once.
		/// </summary>
		int TCollectionIndex = -1;
		//
		public bool IsDisposing { get; private set; }
		bool _IsDontTouch = false;
		public bool IsDontTouch
		{
			get => _IsDontTouch;
			// Turning touch off also drops any capture in progress, so a drag does not resume when
			// touch is turned back on.
			set
			{
				_IsDontTouch = value;

				if ( _IsDontTouch )
					IsTouchCaptured = false;
			}
		}

		public bool IsTouchCaptured { get; private set; }
		public Rectanglef Rectf { get; private set; }
		public Rectanglef ItemsRectf { get; private set; }

		public Margin Padding = new Margin(0f, 0f, 0f, 0f);
		public Matrix MatrixComponentAnimation = Matrix.Identity;

		public float FullScreenScaleWidth { get; private set; }
		public float FullScreenScaleHeight { get; private set; }
		public float FullScreenScaledWidth { get; private set; }
		public float FullScreenScaledHeight { get; private set; }
		public float ScaleFactor { get; private set; }
		public float SpriteScale { get; private set; }

		/// <summary>
		/// Forece UpdateLayout() in the Draw method
		/// </summary>
		public bool IsUpdateLayoutInDraw { get; private set; } = false;
		/// <summary>
		/// Scaled area above the button row where the image shows; a gesture must start inside it,
		/// and it bounds panning.
		/// </summary>
		Rectanglef ImageBgRectf;

		/// <summary>
		/// Top of the button row in unscaled units, set in LoadComponents; ReSize reuses it without
		/// recomputing.
		/// </summary>
		float ComponentsStartY;
		Sizef WindowSize;
		Vector2 ScreenCenter;

		public bool IsComponentAnimation = false;
		/// <summary>
		/// Set once more than one finger is down and cleared only when all are lifted, so a pinch
		/// never turns into a drag when one finger leaves.
		/// </summary>
		bool IsMultiTouchStarted = false;

		Vector2Animation TransformAnimation;
		FloatAnimation ScaleAnimation;
		Vector4Animation V4AnimationForResize;

		FloatAnimation FAnimationForFade;


		public bool IsInitWithFadeAnimation = false;
		/// <summary>
		/// When true, Unload disposes the source texture; SaveResult clears it because the source
		/// is then the result handed to listeners.
		/// </summary>
		public bool IsDisposeSourceAfterUnload = false;

		bool IsHide = false;
		bool IsDispose = false;

		public bool IsDemoFinished = false;

		public bool IsDemo = false;


		//
		public Color ControlBgColor;
		public Color BgColor;

		/// <summary>
		/// MinScale is the fit scale from UpdateImageScale and MaxScale is a multiplier on it, so
		/// pinching ranges from MinScale to MinScale*MaxScale.
		/// </summary>
		public float MinScale;
		public float MaxScale;
		public float FadeAnimDuralation;

		/// <summary>
		/// Static, so it is shared by all instances; SaveResult raises it with the composed square
		/// as Text2dResult.
		/// </summary>
		public static event EventHandler<ImageSizeChangedEventArgs> ImageSizeChanged;

        /// <summary>
        /// Example: 90 degrees gives about 1.5708.
        /// </summary>
        public float ConvertToRadian(float degree)
        {
            return degree * (float)(Math.PI / 180);
        }

        /// <summary>
        /// Only stores the unscaled rectangle and the texture; everything else waits for
        /// LoadContent, which needs the SpriteBatch service and the graphics device.
        /// </summary>
        public SquareFitComp(Game game, Rectanglef rect, ref Texture2D text2DSource)
			: base(game)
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
			SBatch = (SpriteBatch)Game.Services.GetService(typeof(SpriteBatch));

			Text2DPoint = XnaHelper.CreateTexture2d(GraphicsDevice, 1, 1);
			Text2DPoint.SetData(new[] {
								Color.White.PackedValue });

			Text2DFade = XnaHelper.CreateTexture2d(GraphicsDevice, 1, 1);
			Text2DFade.SetData(new[] {
								Color.Transparent.PackedValue });

			// A centre origin lets UpdateEffect draw the source centred in RT2dEff at scale 1.
			SizeSource = new Sizef(Text2DSource.Width, Text2DSource.Height);
			OriginSource = new Vector2(SizeSource.Width / 2, SizeSource.Height / 2);

			// Must run before ImageBgRectf is built, because it sets ItemsRectf and
			// ComponentsStartY and scales Rectf and ItemsRectf.
			LoadComponents();

			// ComponentsStartY is unscaled, so it is scaled before the already scaled Rectf.Y is
			// subtracted.
			ImageBgRectf = new Rectanglef(
				ItemsRectf.X, 
				ItemsRectf.Y,
				Rectf.Width,
				(ComponentsStartY - PlatformSpec.ItemsMargin) * PlatformSpec.Scale - Rectf.Y
				);

			RT2dControl = XnaHelper.CreateRenderTarget(GraphicsDevice,
				(int)ImageBgRectf.Width, (int)ImageBgRectf.Height, 
				RenderTargetUsage.DiscardContents);

			int RT2dEffSize = Math.Max(Text2DSource.Width, Text2DSource.Height);
			RT2dEff = XnaHelper.CreateRenderTarget(GraphicsDevice, RT2dEffSize, RT2dEffSize,
				RenderTargetUsage.DiscardContents);

			//

			float RatioXY = 0;
			Sizef RT2dBlurSize;
			float MaxSize = PlatformSpec.PaintViewMaxSize;

			// The blur target keeps the source aspect ratio with MaxSize as its longer side, and a
			// source under the limit on both sides keeps its own size. Example: 800x600 gives
			// MaxSize 800, RatioXY 1.333 and an 800x600 target; a 600x900 portrait gives 600x900.
			if (SizeSource.Width < MaxSize && SizeSource.Height < MaxSize)
			{
				MaxSize = (float)Math.Max(SizeSource.Width, SizeSource.Height);
            }

            if (Text2DSource.Height > Text2DSource.Width) // portrait
            {
                RatioXY = (float)SizeSource.Height / SizeSource.Width;
                RT2dBlurSize = new Sizef(MaxSize / RatioXY, MaxSize);
            }
            else // landscape
            {
                RatioXY = (float)SizeSource.Width / SizeSource.Height;
                RT2dBlurSize = new Sizef(MaxSize, MaxSize / RatioXY);
            }

			RT2dBlur = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)RT2dBlurSize.Width, (int)RT2dBlurSize.Height,
				RenderTargetUsage.DiscardContents);

			// The effect object comes from LoaddedEffects, so the parameters set here and in Draw
			// act on that shared instance.
			EffFade = LoaddedEffects.TransitionFadeCircle;
			EffFade.Parameters["FuzzyAmount"].SetValue(1f);

			//
			Rectf_Location = Rectf.Location;
			ItemsRectf_Location = ItemsRectf.Location;

			WindowSize = new Sizef(PlatformSpec.RealResolution.Width, PlatformSpec.RealResolution.Height);

			ScreenCenter = new Vector2(ImageBgRectf.Width / 2 + ImageBgRectf.X,
				ImageBgRectf.Height / 2 + ImageBgRectf.Y);
			
			//
			// zoom & pan
			UpdateImageScale(new Sizef(RT2dEff.Width, RT2dEff.Height), ImageBgRectf, true);

            AddScale = 1;
			AddPos = Vector2.Zero;

			FAnimationForFade = new FloatAnimation();
			FAnimationForFade.Finished += FAnimationForFade_Finished;

			V4AnimationForResize = new Vector4Animation();

			// The square is composed only here; resizing re-fits it but does not rebuild it.
			UpdateEffect();
			
			
			// RT2dControl starts empty, so the first Draw must render the layout.
			IsUpdateLayoutInDraw = true;


			if (IsInitWithFadeAnimation)
				FadeOpenAnimation();

			base.LoadContent();
		}

		void LoadComponents()
		{
			// ItemsRectf
			ItemsRectf = new Rectanglef(
				Padding.Left + Rectf.X,
				Padding.Top + Rectf.Y,
				Rectf.Width - (Padding.Left + Padding.Right),
				Rectf.Height - (Padding.Top + Padding.Bottom));

			float ComponentRowHeight = PlatformSpec.PanelHeight;
			float Scale = PlatformSpec.Scale;
			float ItemsMargin = PlatformSpec.ItemsMargin;
			float ItemsCornerRadius = PlatformSpec.ItemsCornerRadius;

			// The button row sits one margin plus one row height above the bottom of the item
			// area.
			ComponentsStartY = ItemsRectf.Y + ItemsRectf.Height - (ItemsMargin + ComponentRowHeight);

            // The Cancel button is shifted left by half a row height times the corner radius.
            Rectanglef CancelButtonRectf = new Rectanglef(
				ItemsRectf.X + (-ComponentRowHeight / 2 * ItemsCornerRadius),
				ComponentsStartY,
				ComponentRowHeight, 
				ComponentRowHeight);

			CancelButton = new UIButtonView(Game, CancelButtonRectf,
				SwitchModes.Ripple, 
				"Content/ComponentIcons/Cancel.png", null, 
				ButtonContentModes.BgColor, "")
			{
				IsBackButton = true,

				CornerRadius = ItemsCornerRadius,
				BorderThickness = 1 * Scale,
				TextScaleHeightRatio = 0.15f,
				IconCenterIsCornerRadius = true,

				BgColor = Color.Transparent,
				TextColor = (Color)PlatformSpec.UITextColor,
				ItemsBgColor = PlatformSpec.UIItemsBgColor,
				BorderColor = (Color)PlatformSpec.UIBorderColor,
				ThumbColor = (Color)PlatformSpec.UIThumbColor,

			};
			
			// Cancel and Ok start disabled and hidden until ComponentOpenAnimation runs.
			CancelButton.Initialize();
			CancelButton.Enabled = false;
			CancelButton.Visible = false;
			CancelButton.DrawOrder = 101;
			Game.Components.Add(CancelButton);

			CancelButton.Clicked += CancelButton_Clicked;

            Rectanglef OkButtonRectf = new Rectanglef(
				ItemsRectf.X + ItemsRectf.Width - ComponentRowHeight,
				ComponentsStartY,
				ComponentRowHeight,
				ComponentRowHeight);



			OkButton = new UIButtonView(Game, OkButtonRectf,
				SwitchModes.Ripple, 
				"Content/ComponentIcons/Ok.png", null,
				ButtonContentModes.BgColor, "")
			{
				CornerRadius = ItemsCornerRadius,
				BorderThickness = 1 * Scale,
				TextScaleHeightRatio = 0.25f,
				IconCenterIsCornerRadius = false,

				BgColor = Color.Transparent,
				TextColor = Color.White,
				ItemsBgColor = (Color)PlatformSpec.UIItemsBgColor,
				BorderColor = (Color)PlatformSpec.UIBorderColor,
				ThumbColor = (Color)PlatformSpec.UIThumbColor,
			};
			
			OkButton.Initialize();
			OkButton.Enabled = false;
			OkButton.Visible = false;
			OkButton.DrawOrder = 102;
			Game.Components.Add(OkButton);

			OkButton.Clicked += OkButton_Clicked;

			//

            Rectanglef BtnBeforeAfterRectf = new Rectanglef(
				Rectf.X + Rectf.Width
				- (PlatformSpec.BeforeAfterButtonSize + PlatformSpec.ItemsMargin),
				Rectf.Y + PlatformSpec.ItemsMargin,
				PlatformSpec.BeforeAfterButtonSize,
				PlatformSpec.BeforeAfterButtonSize);

		
			BtnBeforeAfter = new UIButtonView(Game, BtnBeforeAfterRectf,
				SwitchModes.Ripple, 
				"Content/ComponentIcons/BeforeAfter.png", null,
				ButtonContentModes.BgColor, "")
			{
				CornerRadius = 1,
				BorderThickness = 1 * Scale,
				TextScaleHeightRatio = 0.25f,
				IconCenterIsCornerRadius = false,

				BgColor = Color.Transparent,
				TextColor = Color.White,
				ItemsBgColor = PlatformSpec.UIItemsBgColor,
				BorderColor = (Color)PlatformSpec.UIBorderColor,
				ThumbColor = (Color)PlatformSpec.UIThumbColor,
			};
			
			BtnBeforeAfter.Initialize();
			Game.Components.Add(BtnBeforeAfter);

			// While this button is held, UpdateLayout draws the plain source and Update ignores
			// touches.
			BtnBeforeAfter.TouchCaptureStarted += BtnBeforeAfter_TouchCaptureStarted;
			BtnBeforeAfter.TouchCaptureFinished += BtnBeforeAfter_TouchCaptureFinished;
			BtnBeforeAfter.DrawOrder = 300;
			
			//
			Rectf = Rectf.Scale(PlatformSpec.Scale);
			ItemsRectf = ItemsRectf.Scale(PlatformSpec.Scale);

			ComponentOpenAnimation();
		}

		

		void ComponentOpenAnimation()
		{

			// The buttons rise from below: the translation starts at the distance from the button
			// top to the screen bottom and eases to zero while scale grows from 0 to 1. In demo
			// mode Ok is not animated.
			if ( !IsDemo)
			OkButton.SetMatrixAnimation(
               Elastic.EaseOut, Elastic.EaseOut,
				0f, 1f,
				new Vector2(0, PlatformSpec.RealResolution.Height - OkButton.Rectf.Y), Vector2.Zero,
               Duralation, Delay, false, false);

			CancelButton.SetMatrixAnimation(
                 Elastic.EaseOut, Elastic.EaseOut,
				0f, 1f,
				new Vector2(0, PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y), Vector2.Zero,
                Duralation, Delay, false, false);
		}
		public void ComponentCloseAnimation()
		{
			// The reverse of the open animation over 0.4 s, with hide and dispose requested; in
			// demo mode Ok is unloaded at once. The before/after button goes at once, and
			// FadeCloseAnimation starts the fade that ends in Unload.
			float duralation = 0.4f;

			if (!IsDemo)
				OkButton.SetMatrixAnimation(
                    Elastic.EaseOut, Elastic.EaseIn,
					1.0f, 0.8f,
					Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - OkButton.Rectf.Y),
					duralation, Delay, true, true);
			else
				OkButton.Unload();


            CancelButton.SetMatrixAnimation(
            Elastic.EaseOut, Elastic.EaseIn,
				1.0f, 0.8f,
				Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y),
				duralation, Delay, true, true);

			BtnBeforeAfter.Unload();

			FadeCloseAnimation();
		}


		void BtnBeforeAfter_TouchCaptureStarted(object sender, EventArgs e)
		{
			// Places the source where it sits inside the square. Example: 800x600 in 800x800 gives
			// AddScale min(1, 1.333) = 1 and AddPos (0, 100), scaled by a SpriteScale of 0.375 to
			// (0, 37.5).
			AddScale = Math.Min(
				(RT2dEff.Width - 0) / SizeSource.Width,
				(RT2dEff.Height - 0) / SizeSource.Height);
			
			AddPos = new Vector2(
				((RT2dEff.Width - SizeSource.Width * AddScale) / 2),
				((RT2dEff.Height - SizeSource.Height * AddScale) / 2));
			AddPos *= SpriteScale;

			IsUpdateLayoutInDraw = true;
		}

		void BtnBeforeAfter_TouchCaptureFinished(object sender, EventArgs e)
		{
			// Returns to the plain zoomed view of the composed square.
			AddScale = 1;
			AddPos = Vector2.Zero;
			IsUpdateLayoutInDraw = true;
		}


		
		public void Clean()
		{
			// Only demo mode records completion here.
			if ( IsDemo )
				IsDemoFinished = true;
		}
		void CancelButton_Clicked(object sender, EventArgs e)
		{
			// Both handlers are detached first, so a second tap during the close animation cannot
			// start it again.
			OkButton.Clicked -= OkButton_Clicked;
			CancelButton.Clicked -= CancelButton_Clicked;

			ComponentCloseAnimation();
		}

		void OkButton_Clicked(object sender, EventArgs e)
		{
			// Runs before the close starts, while RT2dEff still holds the composed square.
			SaveResult();

			OkButton.Clicked -= OkButton_Clicked;
			CancelButton.Clicked -= CancelButton_Clicked;

			ComponentCloseAnimation();
		}


		/// <summary>
		/// rectf is in unscaled units. Without animation this rebuilds the rectangles and
		/// RT2dControl and resets zoom and pan to the fit state; with animation it starts a 0.5 s
		/// tween, and Update calls back here with animated false on each frame.
		/// </summary>
		public void ReSize(Rectanglef rectf, bool animated = false)
		{
			if (!animated)
			{
				Rectf = rectf.Scale(PlatformSpec.Scale);

				ItemsRectf = new Rectanglef(Padding.Left + Rectf.X, Padding.Top + Rectf.Y,
					Rectf.Width - (Padding.Left + Padding.Right),
					Rectf.Height - (Padding.Top + Padding.Bottom));

				ImageBgRectf = new Rectanglef(ItemsRectf.X, ItemsRectf.Y, Rectf.Width, (ComponentsStartY - PlatformSpec.ItemsMargin) * PlatformSpec.Scale - Rectf.Y);

				
				RT2dControl.Dispose();
				RT2dControl = null;

				RT2dControl = XnaHelper.CreateRenderTarget(GraphicsDevice,
					(int)ImageBgRectf.Width, (int)ImageBgRectf.Height);

				//
				Rectf_Location = Rectf.Location;
				ItemsRectf_Location = ItemsRectf.Location;

				//
				// zoom & pan
				UpdateImageScale(new Sizef(RT2dEff.Width, RT2dEff.Height), ImageBgRectf, true);

				//
				{
					IsUpdateLayoutInDraw = true;
				}
			}
			else
			{
				// The current rectangle is converted to unscaled units so the tween runs in the
				// same units as the target.
				Rectanglef NewRectf = GetRectf();

				V4AnimationForResize.Init(
					new Vector4(NewRectf.X, NewRectf.Y, NewRectf.Width, NewRectf.Height), 
					new Vector4(rectf.X, rectf.Y, rectf.Width, rectf.Height),
					Linear.EaseNone, 0.5f, false, false);
			}
		}

		public void FadeOpenAnimation()
		{
			Visible = true;
			Enabled = true;


			// The fade runs from 1 to 0, so FAnimationForFade_Finished sees a low Fade and keeps
			// the component.
			FAnimationForFade.Init(1, 0, Linear.EaseNone, FadeAnimDuralation, false, false);
		}
		public void FadeCloseAnimation()
		{
			Enabled = true;
			// IsDisposing stops input handling in Update and blocks any new SetMatrixAnimation.
			IsDisposing = true;

			FAnimationForFade.Init(0, 1, Linear.EaseNone, FadeAnimDuralation, false, false);
		}
		void FAnimationForFade_Finished(object sender, EventArgs e)
		{
			
			// Only a close fade, which ends at 1, passes this test; an open fade ends at 0.
			if (Fade > 0.5f)
				Unload();
		}

		#region Hidden methods
		/// <summary>
		/// Example: Rectf.X of 200 with Scale 2 returns X 100.
		/// </summary>
		public Rectanglef GetRectf()
		{
			Rectanglef Rectf2 = new Rectanglef(Rectf.X / PlatformSpec.Scale, Rectf.Y / PlatformSpec.Scale,
				 Rectf.Width / PlatformSpec.Scale, Rectf.Height / PlatformSpec.Scale);

			return Rectf2;
		}

		public void SetMatrixAnimation(AnimationFunction sAnimFunc, AnimationFunction tAnimFunc, float sFrom, float sTo,
			Vector2 tFrom, Vector2 tTo, float duralation, float delay, bool isHide = false, bool isDispose = false)
		{
			// if is disposing, it can't be initiated
			// while Unload() is being performed, error can occur
			if (IsDisposing)
				return;


			// A dispose request marks the component as disposing at once, so input stops for the
			// whole animation.
			if (isDispose)
				IsDisposing = true;
			
			Enabled = true;
			Visible = true;

			// Fresh animation objects on each call, so a new request replaces a running one.
			TransformAnimation = new Vector2Animation();
			ScaleAnimation = new FloatAnimation();

			IsHide = isHide;
			IsDispose = isDispose;

			IsComponentAnimation = true;

			ScaleAnimation.Init(sFrom, sTo, sAnimFunc, duralation, false, false, delay);
			TransformAnimation.Init(tFrom, tTo, tAnimFunc, duralation, false, false, delay);
		}

		
		void ComponentAnimation(GameTime gameTime)
		{
			if (TransformAnimation.IsAnimation)
			{
				float Scale = 0;
				
				if (ScaleAnimation.IsAnimation)
					Scale = ScaleAnimation.Update(gameTime);
				
				if (Scale != 0)
				{
					Vector2 Pos = TransformAnimation.Update(gameTime);
					// The pivot is the top centre of Rectf: it is moved to the origin, scaled,
					// moved back, and the animated offset is added.
					MatrixComponentAnimation =
						Matrix.CreateTranslation(new Vector3(-(Rectf.X + Rectf.Width / 2), -Rectf.Y, 0))
						* Matrix.CreateScale(new Vector3(Scale, Scale, 1))
						* Matrix.CreateTranslation(new Vector3(Rectf.X + Rectf.Width / 2, Rectf.Y, 0))
						* Matrix.CreateTranslation(new Vector3(Pos.X, Pos.Y, 0));
				}
				else
				{
					// Once ScaleAnimation stops, Scale stays 0 and only the translation is
					// applied.
					MatrixComponentAnimation = Matrix.CreateTranslation(new Vector3(TransformAnimation.Update(gameTime), 1));
				}

			}
			else
			{
				// When the translation ends, the component hides or unloads as SetMatrixAnimation
				// requested.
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
		
		public override void Update(GameTime gameTime)
		{
			//
			// Animations
			if (IsComponentAnimation)
				ComponentAnimation(gameTime);

			// Animations advance before the IsDisposing check, so closing animations keep running
			// after input stops.
			if (FAnimationForFade.IsAnimation)
				Fade = FAnimationForFade.Update(gameTime);

			if (IsDisposing)
				return;

			bool IsPressed = false;
			bool IsReleased = false;

			if (V4AnimationForResize.IsAnimation)
			{
				// Each tween frame is applied as an immediate resize.
				Vector4 pos = V4AnimationForResize.Update(gameTime);
				ReSize(new Rectanglef(
					(float)pos.X, (float)pos.Y, (float)pos.Z, (float)pos.W),
					false
					);
			}

			//
			if (TCollectionIndex != LoaddedEffects.TCollectionIndex)
			{
				// When the shared index has not changed, the method returns early and skips
				// base.Update.
				TCollectionIndex = LoaddedEffects.TCollectionIndex;
			}
			else
				return;

			TCollection = LoaddedEffects.TCollection;

			if (TCollection.Count == 0)
			{
				IsTouchCaptured = false;
				IsMultiTouchStarted = false;
			}
			else if (TCollection.Count > 1)
			{
				IsMultiTouchStarted = true;
			}

			// A gesture must begin inside ImageBgRectf; once captured, it is followed outside too.
			if (TCollection.Count == 0 || IsDontTouch
				|| BtnBeforeAfter.IsTouchCaptured
				|| (!IsTouchCaptured && !ImageBgRectf.Contains(TCollection[0].Position)))
				return;


			TouchLoc = TCollection[0];
            PrevLoc = new TouchLocation();

			// A touch with no previous location has just started, and that begins capture.
			IsPressed = !TouchLoc.TryGetPreviousLocation(out PrevLoc);

			// when the touch location state is 'Released'
			IsReleased = (TouchLoc.State == TouchLocationState.Released) && IsTouchCaptured;

			// Only a captured touch whose previous state was Pressed or Moved counts as moving.
			bool IsMoving = !IsPressed && !IsReleased && IsTouchCaptured
				&& (PrevLoc.State == TouchLocationState.Pressed || PrevLoc.State == TouchLocationState.Moved);

			// when the touch location state is 'Pressed'
			if (IsPressed)
				IsTouchCaptured = true;

			// when the touch location state is 'Released'
			if (IsReleased)
				IsTouchCaptured = false;

			// While multi-touch is flagged, HandleInput runs on every new collection, even when
			// the first touch is not moving.
			if (IsMoving || IsMultiTouchStarted)
			{
				HandleInput();
			}

			base.Update(gameTime);
		}

		void HandleInput()
		{
			TouchCollection TCollection = LoaddedEffects.TCollection;

			TouchLocation tl1, tl2;
			//
			Vector2 TouchPos1 = Vector2.Zero; // current position
			Vector2 TouchPos2 = Vector2.Zero;
			Vector2 delta1 = Vector2.Zero;
			Vector2 delta2 = Vector2.Zero;

			bool IsHandleInput = false;
			GestureType GType = GestureType.None;

			int MovingCount = 0;

			for (int i = 0; i < TCollection.Count; i++)
			{
				if (TCollection[i].State == TouchLocationState.Moved)
					MovingCount++;
			}

			// Two moved touches make a pinch from the first two entries, and exactly one makes a
			// drag read from entry 0; any other count does nothing.
			if (MovingCount == 2)
			{
				bool isPreviousLocationAvailable1
					= TCollection[0].TryGetPreviousLocation(out tl1);

				bool isPreviousLocationAvailable2
					= TCollection[1].TryGetPreviousLocation(out tl2);

				if (isPreviousLocationAvailable1 & isPreviousLocationAvailable2)
				{
					TouchPos1 = TCollection[0].Position;
					TouchPos2 = TCollection[1].Position;

					delta1 = TouchPos1 - tl1.Position;
					delta2 = TouchPos2 - tl2.Position;

					IsHandleInput = true;
					GType = GestureType.Pinch;
				}
			}
			else if (MovingCount == 1)
			{
				bool isPreviousLocationAvailable = TCollection[0].TryGetPreviousLocation(out tl1);

				if (isPreviousLocationAvailable)
				{
					TouchPos1 = TCollection[0].Position;

					delta1 = TouchPos1 - tl1.Position;
					IsHandleInput = true;
					GType = GestureType.FreeDrag;
				}
			}

			if (IsHandleInput)
			{
				// zoom & pan
				if (IsMultiTouchStarted && GType == GestureType.Pinch)
				{
					// zoom & pan ++
					Vector2 Moffset = new Vector2(-Rectf.X, -Rectf.Y);

					// Touch positions are shifted into Rectf-relative coordinates, the space
					// SpritePos uses.
					ScaleFactor = PinchZoom.GetScaleFactor(TouchPos1 + Moffset, TouchPos2 + Moffset, delta1, delta2);

					// zoom & pan --
					if (SpriteScale * ScaleFactor < MinScale)
					{
						// A step that would leave the range pins SpriteScale to the bound and
						// cancels itself with ScaleFactor 1. Example: MinScale 0.375 and MaxScale
						// 4 allow 0.375 to 1.5.
						SpriteScale = MinScale;
						ScaleFactor = 1;
					}
					else if (SpriteScale * ScaleFactor > MinScale * MaxScale)
					{
						SpriteScale = MinScale * MaxScale;
						ScaleFactor = 1;
					}

					// The translation uses the final ScaleFactor, so a clamped step adds no
					// zoom-driven shift.
					Vector2 TouchMovement = PinchZoom.GetTranslationDelta(TouchPos1 + Moffset, TouchPos2 + Moffset,
						delta1, delta2, SpritePos, ScaleFactor);

					SpriteScale *= ScaleFactor;
					SpritePos += TouchMovement;
				}
				else if (GType == GestureType.FreeDrag && !IsMultiTouchStarted)
				{
					// Drags are ignored while multi-touch is flagged.
					SpritePos += delta1;
				}

				CheckDrawableArea();
			}
		}

		/// <summary>
		/// Per axis, an image no larger than the area must stay inside it, and a larger image must
		/// leave no gap; only the first matching branch runs. Example: area 400 wide at scale 0.375
		/// with a 300-pixel image dragged to X 150 gives a right edge of 450, so X becomes 100.
		/// </summary>
		void CheckDrawableArea()
		{
			//
			// X processing

			float RightLimit = SpritePos.X + RT2dEff.Width * SpriteScale;

			if (SpritePos.X < 0 && SpriteScale <= FullScreenScaleWidth)
			{
				SpritePos.X = 0;
			}
			else if (RightLimit > ImageBgRectf.Width && SpriteScale <= FullScreenScaleWidth)
			{
				SpritePos.X += ImageBgRectf.Width - RightLimit;
			}
			else if (SpritePos.X > 0 && SpriteScale > FullScreenScaleWidth)
			{
				SpritePos.X = 0;
			}
			else if (RightLimit < ImageBgRectf.Width && SpriteScale > FullScreenScaleWidth)
			{
				SpritePos.X += ImageBgRectf.Width - RightLimit;
			}

			//
			// Y processing

			float BtmLimit = SpritePos.Y + RT2dEff.Height * SpriteScale;

			if (SpritePos.Y < 0 && SpriteScale <= FullScreenScaleHeight)
			{
				SpritePos.Y = 0;
			}
			else if (BtmLimit > ImageBgRectf.Height && SpriteScale <= FullScreenScaleHeight)
			{
				SpritePos.Y += ImageBgRectf.Height - BtmLimit;
			}
			else if (SpritePos.Y > 0 && SpriteScale > FullScreenScaleHeight)
			{
				SpritePos.Y = 0;
			}
			else if (BtmLimit < ImageBgRectf.Height && SpriteScale > FullScreenScaleHeight)
			{
				SpritePos.Y += ImageBgRectf.Height - BtmLimit;
			}

			IsUpdateLayoutInDraw = true;
		}

		/// <summary>
		/// Maps the current touch into unscaled image coordinates. Example: touch X 250, Rectf.X 0,
		/// SpritePos.X 50 and scale 0.375 give 200 / 0.375 = 533.3.
		/// </summary>
		Vector2 GetSpriteTouchPos()
		{
			// zoom & pan
			float RotationScale = SpriteScale;
			float DiagonalScale = 1;

			Vector2 XYScale = new Vector2(1, 1) /
				RotationScale * DiagonalScale;

			return new Vector2((TouchLoc.Position.X - Rectf.X - SpritePos.X) * XYScale.X,
				(TouchLoc.Position.Y - Rectf.Y - SpritePos.Y) * XYScale.Y);
		}
		#endregion

		/// <summary>
		/// Example: an 800x800 image in a 400x300 area gives full-screen scales 0.5 and 0.375,
		/// MinScale 0.375, a 300x300 fitted size and SpritePos (50, 0).
		/// </summary>
		void UpdateImageScale(Sizef imageSize, Rectanglef rectf, bool update = true)
		{
			float imageWidth = imageSize.Width;
			float imageHeight = imageSize.Height;
			float screenWidth = rectf.Width;
			float screenHeight = rectf.Height;


			MinScale = 0;
			// Maximum magnification range of the canvas
			// The size of the canvas is screenWidth x screenHeight.
			// As the canvas is zoomed in, the maximum size that can be viewed at once is displayed.
			MinScale = Math.Min((float)screenWidth / imageWidth, (float)screenHeight / imageHeight);
			FullScreenScaleWidth = (float)screenWidth / imageWidth;
			FullScreenScaleHeight = (float)screenHeight / imageHeight;
			FullScreenScaledWidth = (MinScale * imageWidth);
			FullScreenScaledHeight = (MinScale * imageHeight);

			// SpriteScale is reset only on request, but SpritePos is always re-centred.
			if (update)
				SpriteScale = MinScale;
			
			//
			// set the starting point of the sprite.
			SpritePos = new Vector2((screenWidth - FullScreenScaledWidth) / 2,
									(screenHeight - FullScreenScaledHeight) / 2);

		}

		//
		public override void Draw(GameTime gameTime)
		{
			// A disabled component draws nothing, which is why FadeCloseAnimation re-enables it.
			if (!Enabled)
				return;

			// zoom & pan --
			if (IsUpdateLayoutInDraw)
			{
				// The flag is cleared first, so the offscreen pass runs once per change.
				IsUpdateLayoutInDraw = false;
				UpdateLayout();
			}

			// During a component animation, its matrix moves and scales the whole panel.
			if (IsComponentAnimation)
				SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState,
						  null, null, null, null, MatrixComponentAnimation);
			else
				SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState,
						  null, null, null, null, null);


            // With Immediate sorting, a pass applied after Begin affects the following draw, so
            // the fade shader processes RT2dControl.
            if (FAnimationForFade.IsAnimation)
			{
				EffFade.Parameters["Progress"].SetValue(Fade);
				EffFade.Parameters["TextureTransform"].SetValue(Text2DFade);
                EffFade.CurrentTechnique.Passes[0].Apply();
			}

			// RT2dControl already holds the zoomed view, so it is drawn at scale 1.
			SBatch.Draw(RT2dControl, Rectf_Location, null, Color.White, 0,
								Vector2.Zero, 1, SpriteEffects.None, 0);

            SBatch.End();

			base.Draw(gameTime);
		}

		//

		void UpdateEffect()
		{
            // First the source is copied into RT2dBlur, shrinking it when it exceeds the size
            // limit.
            GraphicsDevice.SetRenderTarget(RT2dBlur);
            SBatch.Begin(SpriteSortMode.BackToFront, PlatformSpec.BlendState, null, null, null, null, null);

			GraphicsDevice.Clear(Color.Transparent);

			SBatch.Draw(Text2DSource, new Rectangle(0,0,RT2dBlur.Width, RT2dBlur.Height), Color.White);

			SBatch.End();
			GraphicsDevice.SetRenderTarget(null);

			//

			int W = RT2dBlur.Width;
			int H = RT2dBlur.Height;

		
			// The blur deltas are widened on the shorter axis. Example: W 800 and H 600 give
			// RangeX 0.15 and RangeY 0.2.
			float RangeX = 0.15f;
			float RangeY = 0.15f;

			if (W > H)
			{
				RangeY = RangeX * ((float)W/H);

			}
			else
			{
				RangeX = RangeY * ((float)H / W);
			}

			//

			RenderTarget2D RT2dSub1 = XnaHelper.CreateRenderTarget(GraphicsDevice, W, H);

            // A temporary target holds the horizontal pass, because RT2dBlur cannot be read while
            // it is being drawn to.
            GraphicsDevice.SetRenderTarget(RT2dSub1);
			SBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, null, null, null, null, null);

			GraphicsDevice.Clear(Color.Transparent);

			LoaddedEffects.TriangleBlur.Parameters["delta"].SetValue(new Vector2(RangeX, 0));
			LoaddedEffects.TriangleBlur.CurrentTechnique.Passes[0].Apply();

      SBatch.Draw(RT2dBlur, Vector2.Zero, null, Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0);
			SBatch.End();

			GraphicsDevice.SetRenderTarget(null);
			
			// The vertical pass writes back into RT2dBlur, completing a separable two-pass blur.
			GraphicsDevice.SetRenderTarget(RT2dBlur);
			SBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, null, null, null, null, null);

			GraphicsDevice.Clear(Color.Transparent);

			LoaddedEffects.TriangleBlur.Parameters["delta"].SetValue(new Vector2(0, RangeY));
			LoaddedEffects.TriangleBlur.CurrentTechnique.Passes[0].Apply();

			SBatch.Draw(RT2dSub1, Vector2.Zero, null, Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0);
			SBatch.End();
			GraphicsDevice.SetRenderTarget(null);

			// The temporary target is needed only inside this method.
			RT2dSub1.Dispose();
			RT2dSub1 = null;

			//

			GraphicsDevice.SetRenderTarget(RT2dEff);
			// The blur is stretched over the whole square, then the source is drawn centred at its
			// own size. Example: for 800x600 the blur shows above and below the source, which
			// covers rows 100 to 700.
			SBatch.Begin(SpriteSortMode.BackToFront, PlatformSpec.BlendState, null, null, null, null, null);

			GraphicsDevice.Clear(Color.Transparent);

			SBatch.Draw(RT2dBlur, new Rectangle(0,0,RT2dEff.Width, RT2dEff.Height), Color.White);

			SBatch.Draw(Text2DSource, new Vector2(RT2dEff.Width / 2, RT2dEff.Height / 2), null,
				Color.White, 0, OriginSource, 1, SpriteEffects.None, 0);
			
			SBatch.End();
			GraphicsDevice.SetRenderTarget(null);
		}

		void UpdateLayout()
		{
			// Redraws the panel from SpritePos and SpriteScale, plus the before/after offsets.
			GraphicsDevice.SetRenderTarget(RT2dControl);
			SBatch.Begin(SpriteSortMode.BackToFront, PlatformSpec.BlendState, null, null, null, null, null);

			GraphicsDevice.Clear(ControlBgColor);

			// Holding the before/after button shows the original source instead of the composed
			// square.
			if (!BtnBeforeAfter.IsTouchCaptured)
			{
				SBatch.Draw(RT2dEff, SpritePos + AddPos, null,
					Color.White, 0, Vector2.Zero, SpriteScale * AddScale, SpriteEffects.None, 0);
			}
			else
			{
				SBatch.Draw(Text2DSource, SpritePos + AddPos, null,
					Color.White, 0, Vector2.Zero, SpriteScale * AddScale, SpriteEffects.None, 0);
			}

			SBatch.End();
			GraphicsDevice.SetRenderTarget(null);
		}

		public void SaveResult()
		{
			// Ownership moves: the old source is disposed, RT2dEff becomes the source, and
			// IsDisposeSourceAfterUnload is cleared so Unload leaves the result alone.
			Text2DSource.Dispose();
			Text2DSource = null;

			Text2DSource = RT2dEff;			
			IsDisposeSourceAfterUnload = false;
			// A 1x1 placeholder keeps RT2dEff non-null, so Unload can dispose it.
			RT2dEff = new RenderTarget2D(GraphicsDevice, 1, 1);

			// Listeners receive the same texture this component now holds as its source.
			if (ImageSizeChanged != null)
				ImageSizeChanged(this, new ImageSizeChangedEventArgs()
				{
					
					Text2dResult = Text2DSource,

				});
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}
		protected override void UnloadContent()
		{
			base.UnloadContent();
		}

		void ClearAllDelegatesOfTheEventHandler()
		{

		}

		/// <summary>
		/// Stops and removes the component, then releases its animations and GPU resources; it
		/// expects LoadContent to have run, since these fields are used without null checks.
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

			ClearAllDelegatesOfTheEventHandler();
			
			if (IsDisposeSourceAfterUnload)
			{
				Text2DSource.Dispose();
				Text2DSource = null;
			}

			//
			RT2dControl.Dispose();
			RT2dControl = null;

			// After SaveResult, this disposes only the placeholder, so the result texture
			// survives.
			RT2dEff.Dispose();
			RT2dEff = null;

			Text2DPoint.Dispose();
			Text2DPoint = null;

			Text2DFade.Dispose();
			Text2DFade = null;

			RT2dBlur.Dispose();
			RT2dBlur = null;

			// Runs last, after every resource has been released.
			Dispose();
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
