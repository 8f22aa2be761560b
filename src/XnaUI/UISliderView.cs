/*
 * Draws a horizontal slider from three render targets (control background, padded track, square
 * thumb) and maps the thumb's pixel position to a numeric Value between Min and Max. Update reads
 * the first touch from the shared LoaddedEffects collection once per new collection index. It
 * passes that touch to HandleTouch, which sorts it into drag start, move or completion. Each of
 * these snaps the touch X to a thumb position and recomputes Value. LoadContent must run before
 * ReSize, ReInit, UpdateValues or SelectValue, because it creates TAnimation and the layout
 * limits. A separate scale-and-translate matrix animation can show, hide or unload the whole
 * component.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using XNAAnimation;
using SharedClasses;

using Color = Microsoft.Xna.Framework.Color;

namespace XnaUI
{
	public class UISliderView : DrawableGameComponent
	{
		#region Variables
		RenderTarget2D RT2dControl;
		RenderTarget2D RT2dItemsBg;
		RenderTarget2D RT2dThumb;

		SpriteBatch SBatch;
		SpriteFont Font;

		public Matrix MatrixComponentAnimation;
		public bool IsComponentAnimation;
		bool _IsDontTouch;

		public bool IsDisposing { get; private set; }
		/// <summary>
		/// Setting this to true also clears the capture. Update then returns before HandleTouch, so
		/// a drag in progress ends without DragCompleted or TouchCaptureFinished.
		/// </summary>
		public bool IsDontTouch
		{
			get { return _IsDontTouch; }
			set
			{
				_IsDontTouch = value;
				if(_IsDontTouch)
				{
					IsTouchCaptured = false;
				}
			}
		}

		float ThumbScale;
		float TextScale;

		public float BorderThickness;
		public float MaxDuralation;
		public float CornerRadius;
		/// <summary>
		/// Extra multiplier on the thumb size, applied in CalcLayout after the border-based shrink.
		/// </summary>
		public float ThumbScaleB = 1f;

		public Margin Padding;

		TouchCollection TCollection;
		TouchLocation TouchLoc;
		TouchLocation PrevLoc;
		Vector2 Rectf_Location;
		Vector2 ItemsRectf_Location;
		Vector2 ThumbOrigin;
		Vector2 ThumbScaleV;
		Vector2 TextLocation;
		/// <summary>
		/// X is the thumb centre in pixels from the left edge of ItemsRectf. Draw ignores Y and
		/// always centres the thumb vertically.
		/// </summary>
		Vector2 Transform = Vector2.Zero;

		/// <summary>
		/// Limits for Transform.X, set in CalcLayout so the whole square thumb stays inside the
		/// track.
		/// </summary>
		float MinTransformX;
		float MaxTransformX;

		public Color BgColor;
		public Color BorderColor;
		public Color ItemsBgColor;
		public Color ThumbColor;
		public Color CenterTextColor;

		public FloatAnimation TAnimation { get; private set; }
		Vector2Animation TransformAnimationComp;
		FloatAnimation ScaleAnimationComp;

		public Rectanglef Rectf { get; private set; }
		public Rectanglef ItemsRectf { get; private set; }

		public float Value { get; private set; }
		public float Min { get; private set; }
		public float Max { get; private set; }

		public bool IsTouchCaptured { get; private set; }

		public string CenterText = "";

		bool IsHide;
		bool IsDispose;
		public bool FloatingPoint;
		public bool IsCalcValueInAnimation;
		public bool IsHuePaint;
		public bool IsGrayScalePaint;

		public ThumbPosModes ThumbPosMode;
		public ThumbRenderModes ThumbRenderMode;
		/// <summary>
		/// Last LoaddedEffects.TCollectionIndex seen. Update handles touches only when that index
		/// changes, so each touch snapshot is processed once.
		/// </summary>
		int TCollectionIndex = -1;

		public event EventHandler TouchCaptureStarted;
		public event EventHandler TouchCaptureFinished;
		#endregion

		#region Constructors

		// <param name="rect">In 375X667. </param>
		// <param name="min">Minimum value.</param>
		// <param name="max">Maximum value.</param>
		// <param name="value">Start value.</param>
		public UISliderView(Game game, Rectanglef rect, float min, float max, float value)
			: base(game)
		{
			// Only the rectangle is scaled here. Tracks, targets and limits are built later in
			// CalcLayout.
			Rectf = rect.Scale(PlatformSpec.Scale);
			Min = min;
			Max = max;
			Value = value;
		}
		#endregion

		#region Initialization

		public override void Initialize()
		{
			base.Initialize();
		}

		protected override void LoadContent()
		{
			SBatch = (SpriteBatch)Game.Services.GetService(typeof(SpriteBatch));

			TAnimation = new FloatAnimation();
			TAnimation.Finished += FAnimation_Finished;

			CalcLayout();
			// Must follow CalcLayout, because ValueToTransformX needs MinTransformX and
			// MaxTransformX.
			Transform = new Vector2(ValueToTransformX(Value), 0);

			base.LoadContent();
		}

		void CalcLayout()
		{
			// The track is the control rectangle inset by Padding on every side.
			ItemsRectf = new Rectanglef(Padding.Left + Rectf.X,
										Padding.Top + Rectf.Y,
										Rectf.Width - (Padding.Left + Padding.Right),
										Rectf.Height - (Padding.Top + Padding.Bottom));

			RT2dControl = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)Rectf.Width, (int)Rectf.Height);
			RT2dItemsBg = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ItemsRectf.Width, (int)ItemsRectf.Height);
			RenderThumb();

			// Масштаб Thumb: чуть меньше высоты, чтобы была видна рамка.
			var ScaleThumb = (ItemsRectf.Height - BorderThickness * 3) / ItemsRectf.Height;
			// Example: a track 40 high with BorderThickness 2 gives (40 - 6) / 40 = 0.85. The
			// thumb target is also 40 high, so ThumbScale = 0.85 * ThumbScaleB.
			ThumbScale = ScaleThumb * ThumbScaleB * (ItemsRectf.Height / RT2dThumb.Height);

			// The thumb centre runs from half a thumb after the left edge to half a thumb before the right edge.
			MinTransformX = ItemsRectf.Height / 2;
			// Example: a track 200 wide and 40 high gives a range of 20 to 180.
			MaxTransformX = ItemsRectf.Width - ItemsRectf.Height / 2;

			Rectf_Location = Rectf.Location;
			ItemsRectf_Location = ItemsRectf.Location;
			ThumbOrigin = new Vector2((float)RT2dThumb.Width / 2, (float)RT2dThumb.Height / 2);
			ThumbScaleV = new Vector2(ThumbScale, ThumbScale);

			var textHeight = ItemsRectf.Height * 0.5f;
			Font = LoaddedEffects.GetFont(textHeight);
			var textSize = Font.MeasureString(CenterText ?? "");
			// The text targets half the track height. If it is wider than the track minus two
			// thumb widths, it shrinks to fit. For 200 by 40 that leaves 120 pixels.
			TextScale = textSize.Y > 0 ? textHeight / textSize.Y : 1f;
			if(textSize.X * TextScale > ItemsRectf.Width - ItemsRectf.Height * 2)
			{
				TextScale = Math.Max(0.01f, (ItemsRectf.Width - ItemsRectf.Height * 2) / textSize.X);
			}
			TextLocation = new Vector2(ItemsRectf.Width / 2 - textSize.X * TextScale / 2, ItemsRectf.Height / 2 - textSize.Y * TextScale / 2);

			// The background colour is baked in once here. Changing BgColor or the paint flags
			// shows only after ReSize rebuilds the layout.
			GraphicsDevice.SetRenderTarget(RT2dControl);
			GraphicsDevice.Clear(BgColor);
			GraphicsDevice.SetRenderTarget(null);

			DrawItemsBg();
			GraphicsDevice.SetRenderTarget(null);
		}

		public void ReSize(Rectanglef rectf, bool applyShader = false)
		{
			Rectf = rectf.Scale(PlatformSpec.Scale);

			// Only these two targets are freed here. RenderThumb frees and rebuilds the thumb
			// target itself.
			RT2dControl.Dispose();
			RT2dControl = null;
			RT2dItemsBg.Dispose();
			RT2dItemsBg = null;

			CalcLayout();
			Transform = new Vector2(ValueToTransformX(Value), 0);
		}

		/// <summary>
		/// New range and value, placed at once.
		/// </summary>
		public void ReInit(float min, float max, float value)
		{
			// Stopped first so a running animation cannot overwrite the new position. Value is
			// stored as given, without clamping or snapping.
			TAnimation.Stop();
			Min = min;
			Max = max;
			Value = value;
			Transform = new Vector2(ValueToTransformX(Value), 0);
		}

		/// <summary>
		/// New range, then the thumb moves to the value.
		/// </summary>
		public void UpdateValues(float min, float max, float value)
		{
			// The thumb keeps its current pixel position and then animates to the new value under
			// the new range. Value itself changes only through CalcValue during or after the
			// animation.
			var x = Transform.X;
			Min = min;
			Max = max;
			Transform.X = x;
			SelectValue(value, true);
		}

		/// <summary>
		/// With per-frame calculation off, Value is computed once, where the thumb comes to rest.
		/// </summary>
		void FAnimation_Finished(object sender, EventArgs e)
		{
			if(!IsCalcValueInAnimation)
			{
				CalcValue();
			}
		}

		#endregion

		#region Functions
		float ValueToTransformX(float value)
		{
			// Example: Min 0, Max 10, value 5 and limits 20 to 180 give 0.5, so X is 100. Equal
			// Min and Max put the thumb at the left end. Out-of-range values clamp to the ends.
			var MaxMin = Max - Min;
			var MV = MaxMin == 0 ? 0 : (value - Min) / MaxMin;
			MV = MathHelper.Clamp(MV, 0, 1);
			return MinTransformX + (MaxTransformX - MinTransformX) * MV;
		}

		float SnapTransformX(float x)
		{
			x = MathHelper.Clamp(x, MinTransformX, MaxTransformX);
			if(!FloatingPoint && Max != Min)
			{
				// The step is pixels per whole unit. Example: 160 / 10 = 16. A touch at 107 gives
				// 87 / 16 = 5.44, which rounds to 5, so X is 100. When FloatingPoint is true,
				// positions are only clamped.
				var step = (MaxTransformX - MinTransformX) / (Max - Min);
				x = MinTransformX + (float)Math.Round((x - MinTransformX) / step) * step;
			}
			return x;
		}

		void DragStarted()
		{
			// The first contact animates the thumb toward the finger instead of jumping. Value
			// follows when the animation ends, or on each frame if IsCalcValueInAnimation is set.
			IsTouchCaptured = true;
			TouchCaptureStarted?.Invoke(this, EventArgs.Empty);
			SelectNearItem(true);
		}

		void Drag()
		{
			SelectNearItem();
		}

		void DragCompleted()
		{
			// The final position is set without animation, and Value is recomputed before
			// listeners hear that the drag ended.
			IsTouchCaptured = false;
			SelectNearItem();
			CalcValue();
			TouchCaptureFinished?.Invoke(this, EventArgs.Empty);
		}

		void SelectNearItem(bool anim = false)
		{
			// The touch is in screen coordinates, so the track's X is subtracted to get a
			// track-local position.
			var NextPos = SnapTransformX(TouchLoc.Position.X - ItemsRectf.X);

			if(!anim)
			{
				TAnimation.Stop();
				Transform.X = NextPos;
				CalcValue();
			}
			else
			{
				TAnimation.Init(Transform.X, NextPos, Linear.EaseNone, MaxDuralation);
			}
		}

		/// <summary>
		/// The slider's own touch handling for one point of the first finger.
		/// </summary>
		public void HandleTouch(TouchLocation touchLoc)
		{
			TouchLoc = touchLoc;
			PrevLoc = new TouchLocation();

			// A touch with no previous location is the first report of that contact. Moves need an
			// active capture and a previous Pressed or Moved state. Completion needs a Released
			// touch while captured.
			var IsDragStarted = TouchLoc.TryGetPreviousLocation(out PrevLoc) == false;
			var IsDrag = !IsDragStarted && IsTouchCaptured && TouchLoc.State != TouchLocationState.Released && (PrevLoc.State == TouchLocationState.Pressed || PrevLoc.State == TouchLocationState.Moved);
			var IsDragCompleted = TouchLoc.State == TouchLocationState.Released && IsTouchCaptured;

			if(IsDragStarted && !IsTouchCaptured)
			{
				DragStarted();
			}

			// Drag runs only if the finger actually moved, so stationary reports cause no work.
			if(IsDrag && TouchLoc.Position != PrevLoc.Position)
			{
				Drag();
			}

			if(IsDragCompleted)
			{
				DragCompleted();
			}
		}

		public void SetMatrixAnimation(AnimationFunction animFuncScale, AnimationFunction animFuncTransform, float sFrom, float sTo
									   ,Vector2 tFrom, Vector2 tTo, float duralation, float delay, bool isHide = false
									   , bool isDispose = false)
		{
			// Once a disposing animation has started, later calls are ignored. Scale and
			// translation share the same duration and delay.
			if(IsDisposing) return;
			if(isDispose) IsDisposing = true;
			Enabled = true;
			Visible = true;
			TransformAnimationComp = new Vector2Animation();
			ScaleAnimationComp = new FloatAnimation();
			IsHide = isHide;
			IsDispose = isDispose;
			IsComponentAnimation = true;

			ScaleAnimationComp.Init(sFrom, sTo, animFuncScale, duralation, false, false, delay);
			TransformAnimationComp.Init(tFrom, tTo, animFuncTransform, duralation, false, false, delay);
		}

		void ComponentAnimation(GameTime gameTime)
		{
			if(TransformAnimationComp.IsAnimation)
			{
				var scale = 0f;
				if(ScaleAnimationComp.IsAnimation)
				{
					scale = ScaleAnimationComp.Update(gameTime);
				}

				// A scale of 0 means the scale animation is not running. In that case only the
				// translation applies. Otherwise the control scales about the top-centre of Rectf,
				// then shifts by pos.
				if(scale != 0)
				{
					var pos = TransformAnimationComp.Update(gameTime);
					MatrixComponentAnimation = Matrix.CreateTranslation(new Vector3(-(Rectf.X + Rectf.Width/2)
																					,-(Rectf.Y), 0))
												* Matrix.CreateScale(scale, scale, 1)
												* Matrix.CreateTranslation(new Vector3(Rectf.X + Rectf.Width/2,
																					   Rectf.Y, 0))
												* Matrix.CreateTranslation(new Vector3(pos.X,
																					   pos.Y, 0));
				}
				else
				{
					MatrixComponentAnimation = Matrix.CreateTranslation(new Vector3(TransformAnimationComp.Update(gameTime) , 1));
				}
			}
			else
			{
				// When the translation finishes, the matrix is no longer used. The flags stored by
				// SetMatrixAnimation then decide whether to hide or unload.
				IsComponentAnimation = false;
				if(IsHide)
				{
					Enabled = false;
					Visible = false;
				}
				if(IsDispose)
				{
					Unload();
				}
			}
		}
		#endregion

		#region Updating

		public override void Update(GameTime gameTime)
		{
			if (IsComponentAnimation)
			{
				ComponentAnimation(gameTime);
			}

			// ComponentAnimation runs before this check so a dispose animation can finish. Value
			// and touch handling stop once disposal is requested.
			if(IsDisposing)
			{
				return;
			}

			if(TAnimation.IsAnimation)
			{
				Transform = new Vector2(TAnimation.Update(gameTime), Transform.Y);
				if(IsCalcValueInAnimation)
				{
					CalcValue();
				}
			}

			if (TCollectionIndex != LoaddedEffects.TCollectionIndex)
			{
				TCollectionIndex = LoaddedEffects.TCollectionIndex;
			}
			else
			{
				return;
			}
			TCollection = LoaddedEffects.TCollection;

			if(TCollection.Count == 0 || IsDontTouch)
			{
				return;
			}

			// Only the first touch counts. It is ignored unless a drag is already captured or the
			// touch lands inside the track.
			if(!IsTouchCaptured && !ItemsRectf.Contains(TCollection[0].Position))
			{
				return;
			}

			HandleTouch(TCollection[0]);

			// This line is reached only on frames where a touch was handled.
			base.Update(gameTime);
		}

		public void SelectValue(float value, bool animated = true)
		{
			// In the unanimated branch, Value stores the clamped requested value rather than the
			// snapped one. Clamping works with Min and Max in either order.
			var NN = SnapTransformX(ValueToTransformX(value));

			if(!animated)
			{
				TAnimation.Stop();
				Transform.X = NN;
				Value = MathHelper.Clamp(value, Math.Min(Min, Max), Math.Max(Min, Max));
				return;
			}

			TAnimation.Init(Transform.X, NN, Linear.EaseNone, MaxDuralation);
		}

		void CalcValue()
		{
			// This inverts ValueToTransformX. Example: X = 100 on a 20-to-180 track gives 0.5, so
			// Value is 5. Values round to whole numbers unless FloatingPoint is set.
			var part = (MaxTransformX - MinTransformX) == 0 ? 0 : (Transform.X - MinTransformX) / (MaxTransformX - MinTransformX);
			Value = Min + (Max - Min) * part;
			if(!FloatingPoint)
			{
				Value = (float)Math.Round(Value);
			}
		}

		#endregion

		#region Rendering
		public override void Draw(GameTime gameTime)
		{
			if(!Enabled)return;

			if(IsComponentAnimation)
			{
				// The component animation matrix moves and scales every sprite in the batch
				// together.
				SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState,null,null,null, null,MatrixComponentAnimation);
			}
			else
			{
				SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
			}

			// Draw order is background, track, centre text, then the thumb on top. The thumb is
			// centred on Transform.X at mid-height through ThumbOrigin.
			SBatch.Draw(RT2dControl, Rectf_Location, Color.White);
			SBatch.Draw(RT2dItemsBg, ItemsRectf_Location, Color.White);
			if(!string.IsNullOrEmpty(CenterText))
			{
				SBatch.DrawString(Font, CenterText, ItemsRectf_Location + TextLocation, CenterTextColor, 0, Vector2.Zero, TextScale, SpriteEffects.None, 0);
			}
			SBatch.Draw(RT2dThumb, ItemsRectf_Location + new Vector2(Transform.X, ItemsRectf.Height / 2), null, Color.White, 0, ThumbOrigin, ThumbScaleV, SpriteEffects.None, 0);

			SBatch.End();

			base.Draw(gameTime);
		}

		void DrawItemsBg()
		{
			// Hue paint takes precedence over grayscale. Both tint with white, so ItemsBgColor
			// applies only to the plain fill.
			if(IsHuePaint)
			{
				XnaHelper.DrawItemsBgHue(ref RT2dItemsBg, ItemsRectf.Width, ItemsRectf.Height, CornerRadius, BorderThickness, Color.White, BorderColor, null);
			}
			else if(IsGrayScalePaint)
			{
				// чёрный слева, белый справа
				XnaHelper.SetGradintParams(new Vector2(0, 0.5f), new Vector2(1, 0.5f), 0, 0.5f, 1,
										   new Vector4(0, 0, 0, 1), new Vector4(0.5f, 0.5f, 0.5f, 1), new Vector4(1, 1, 1, 1));
				XnaHelper.DrawItemsBgGradient(ref RT2dItemsBg, ItemsRectf.Width, ItemsRectf.Height, CornerRadius, BorderThickness, Color.White, BorderColor, null);
			}
			else
			{
				XnaHelper.DrawItemsBg(ref RT2dItemsBg, ItemsRectf.Width, ItemsRectf.Height, CornerRadius, BorderThickness, ItemsBgColor, BorderColor, null);
			}
		}

		void RenderThumb()
		{
			if(RT2dThumb != null)
			{
				RT2dThumb.Dispose();
				RT2dThumb = null;
			}

			// The thumb is a square as high as the track, drawn with the same corner radius and
			// border as the track.
			RT2dThumb = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ItemsRectf.Height, (int)ItemsRectf.Height);
			XnaHelper.DrawItemsBg(ref RT2dThumb, ItemsRectf.Height, ItemsRectf.Height
										  , CornerRadius, BorderThickness, ThumbColor, BorderColor, null);

			GraphicsDevice.SetRenderTarget(null);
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

		public void Unload()
		{
			Enabled = false;
			Visible = false;
			// Removal from Game.Components stops further Update and Draw calls. Clearing the
			// events drops all subscribers before the graphics resources are released.
			Game.Components.Remove(this);
			TouchCaptureStarted = null;
			TouchCaptureFinished = null;
			if(TAnimation != null)
			{
				TAnimation.Unload();
			}
			if(TransformAnimationComp != null)
			{
				TransformAnimationComp.Unload();
			}

			if(ScaleAnimationComp != null)
			{
				ScaleAnimationComp.Unload();
			}

			if(RT2dControl != null)
			{
				RT2dControl.Dispose();
				RT2dControl = null;
				RT2dItemsBg.Dispose();
				RT2dItemsBg = null;
				RT2dThumb.Dispose();
				RT2dThumb = null;
			}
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

		#endregion
	}
}
