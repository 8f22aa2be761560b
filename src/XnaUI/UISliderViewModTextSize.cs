/*
 * A touch-driven horizontal step slider for the XNA game loop, drawn from cached render targets
 * with a left and a right icon around a ruler track. The public layout and appearance fields
 * (Padding, IconScale, IconMargin, icon paths, ThumbFile, modes, colours) must be set before
 * LoadContent runs, because LoadContent computes all geometry from them. ReSize repeats the same
 * computation for a new rectangle. Update reads the shared touch snapshot in LoaddedEffects, maps
 * the first touch's X to a step index and moves the thumb offset (Transform.X), either directly or
 * through TAnimation. CalcValue then derives Value. SetMatrixAnimation drives a whole-component
 * scale and translation matrix that Draw applies, and it can end in Unload.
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
	public class UISliderViewModTextSize : DrawableGameComponent
	{
		#region Variables
		RenderTarget2D RT2dControl;
		RenderTarget2D RT2dItemsBg;
		Texture2D RT2dThumb;
		Texture2D Text2dPoint;
		Texture2D Text2dLeftIcon;
		Texture2D Text2dRightIcon;

		SpriteBatch SBatch;
		/// <summary>
		/// Fraction of the padded control height given to each icon; in R2dHeight mode it also
		/// scales the half-height added to MinTransformX.
		/// </summary>
		new public float IconScale;
		/// <summary>
		/// Added twice to Padding.Right and once to MinTransformX, so it spaces the icons from the
		/// ruler area.
		/// </summary>
		new public float IconMargin;
		public string LeftIconPath;
		public string RightIconPath;
		string status = "";

		public Matrix MatrixComponentAnimation;
		public bool IsComponentAnimation;
		bool _IsDontTouch;

		public bool IsDisposing { get; private set; }
		/// <summary>
		/// Setting this to true also drops any touch capture, so a drag in progress stops; Update
		/// ignores touches while it is true.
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
		float ScaleText2dLeftIcon;
		float ScaleText2dRightIcon;

		Sizef LeftIconSize;
		Sizef RightIconSize;

		/// <summary>
		/// Holds the padding of the track background; ReSize restores Padding from it before
		/// widening Padding.Right again, so repeated resizes do not keep adding icon widths.
		/// </summary>
		Margin ItemsBgPadding;

		Rectanglef ItemsBgRectf;

		public float RulerWidth;
		/// <summary>
		/// RulerScaleMod and RulerScaleNormal are tick heights as fractions of ItemSize.Height;
		/// MaxDuralation is the thumb animation duration.
		/// </summary>
		public float RulerScaleMod;
		public float RulerScaleNormal;
		public float BorderThickness;
		public float MaxDuralation;
		public float CornerRadius;
		public float CornerRadiusThumb;
		public float ThumbScaleB;

		public Margin Padding;

		TouchCollection TCollection;
		TouchLocation TouchLoc;
		TouchLocation PrevLoc;
		Vector2 Rectf_Location;
		Vector2 ItemsRectf_Location;
		Vector2 ItemSizeOrigin;
		Vector2 ThumbOrigin;
		Vector2 ThumbScaleV;
		/// <summary>
		/// Thumb offset inside ItemsRectf; only X changes, kept within
		/// MinTransformX..MaxTransformX.
		/// </summary>
		Vector2 Transform = Vector2.Zero;
		/// <summary>
		/// Area where a new touch must land to begin a drag; once a touch is captured it is no
		/// longer checked.
		/// </summary>
		Rectanglef ItemsRectfForDrag;
		Sizef ItemSize;

		float MinTransformX;
		float MaxTransformX;

		public Color BgColor;
		public Color BorderColor;
		public Color ItemsBgColor;
		public Color ThumbColor;
		public Color CenterTextColor;
		public Color RulerColor;

		public FloatAnimation TAnimation { get; private set; }
		Vector2Animation TransformAnimationComp;
		FloatAnimation ScaleAnimationComp;

		public Rectanglef Rectf { get; private set; }
		public Rectanglef ItemsRectf { get; private set; }

		public float Value { get; private set; }
		public float Min { get; private set; }
		public float Max { get; private set; }

		/// <summary>
		/// Every ModRuler-th tick, counting from the first, is drawn with RulerScaleMod.
		/// </summary>
		public int ModRuler = 2;
		public bool IsTouchCaptured { get; private set; }
		public int SelectedIndex { get; private set; }

		public string ThumbFile;
		new public string CenterText;

		public bool IsRulerLine;
		public bool IsGradient;
		bool IsHide;
		bool IsDispose;
		new public bool FloatingPoint;
		/// <summary>
		/// When true, Value is recomputed on every animated frame; otherwise only once, when
		/// TAnimation finishes.
		/// </summary>
		public bool IsCalcValueInAnimation;

		public ThumbPosModes ThumbPosMode;
		public ThumbRenderModes ThumbRenderMode;
		/// <summary>
		/// Last seen LoaddedEffects.TCollectionIndex; touches are handled only when that index
		/// changes.
		/// </summary>
		int TCollectionIndex = -1;
		#endregion

		#region Constructors

		// <param name="rect">In 375X667. </param>
		// <param name="min">Minimum ruler value.</param>
		// <param name="max">Maximum ruler value.</param>
		// <param name="value">Start value.If a floating point, this value is split.</param>
		public UISliderViewModTextSize(Game game, Rectanglef rect, float min, float max, float value)
			: base(game)
		{
			// The rectangle is given in 375x667 design units and scaled to device pixels; GetRectf
			// reverses this scaling.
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
			// The SpriteBatch must already be registered as a game service.
			SBatch = (SpriteBatch)Game.Services.GetService(typeof(SpriteBatch));

			XnaHelper.LoadTexture(out Text2dLeftIcon, LeftIconPath);
			XnaHelper.LoadTexture(out Text2dRightIcon, RightIconPath);

			if(IsGradient)
			{
				XnaHelper.SetDefaultGradintParams();
			}

			// Example: Rectf.Height 40 with top and bottom padding of 5 gives hpad 30; an icon 60
			// px high with IconScale 0.5 gets scale 30 / 60 * 0.5 = 0.25.
			var hpad = Rectf.Height - (Padding.Top + Padding.Bottom);
			ScaleText2dLeftIcon = hpad / Text2dLeftIcon.Height * IconScale;
			ScaleText2dRightIcon = hpad / Text2dRightIcon.Height * IconScale;
			LeftIconSize = new Sizef(Text2dLeftIcon.Width * ScaleText2dLeftIcon, Text2dLeftIcon.Height * ScaleText2dLeftIcon);
			RightIconSize = new Sizef(Text2dRightIcon.Width * ScaleText2dRightIcon, Text2dRightIcon.Height * ScaleText2dRightIcon);

			ItemsBgPadding = Padding;
			// Both icon widths and two margins are taken from the right of ItemsRectf, while the
			// left icon's space is added through MinTransformX instead.
			Padding.Right += LeftIconSize.Width + RightIconSize.Width + IconMargin * 2;

			ItemsBgRectf = new Rectanglef(ItemsBgPadding.Left + Rectf.X,
										  ItemsBgPadding.Top + Rectf.Y,
										  Rectf.Width - (ItemsBgPadding.Left + ItemsBgPadding.Right),
										  Rectf.Height - (ItemsBgPadding.Top + ItemsBgPadding.Bottom));

			ItemsRectf = new Rectanglef(Padding.Left + Rectf.X,
										Padding.Top + Rectf.Y,
										Rectf.Width - (Padding.Left + Padding.Right),
										Rectf.Height - (Padding.Top + Padding.Bottom));

			RT2dControl = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)Rectf.Width, (int)Rectf.Height);
			RT2dItemsBg = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ItemsBgRectf.Width, (int)ItemsBgRectf.Height);

			// A 1x1 white texture that DrawRuler stretches and tints to draw the ruler line and
			// ticks.
			Text2dPoint = XnaHelper.CreateTexture2d(GraphicsDevice, 1, 1);
			Text2dPoint.SetData(new[] { Color.White.PackedValue });

			if(ThumbRenderMode == ThumbRenderModes.File)
			{
				XnaHelper.LoadTexture(out RT2dThumb, ThumbFile);
			}
			else
			{
				RenderThumb();
			}

			// Масштаб Thumb.Проверяем как текст обрезается,или видно фон под ним.
			var ScaleThumb = (ItemsRectf.Height - BorderThickness * 3) / ItemsRectf.Height;
			// Example: ItemsRectf.Height 30 and BorderThickness 2 give ScaleThumb (30 - 6) / 30 =
			// 0.8; with a rendered 30 px thumb and ThumbScaleB 1, the thumb draws 24 px high.
			ThumbScale = ScaleThumb * ThumbScaleB * (ItemsRectf.Height / RT2dThumb.Height);

			// Разные позиции Thumb для разныз методов позиционирования.
			if(ThumbPosMode == ThumbPosModes.R2dHeight)
			{
				MinTransformX = LeftIconSize.Width + IconMargin + ItemsRectf.Height / 2 * IconScale;
				MaxTransformX = MinTransformX + ItemsRectf.Width - ItemsRectf.Height / 2;
				ItemsRectfForDrag = ItemsBgRectf; // Драг.
			}
			else
			{
				MinTransformX = LeftIconSize.Width + IconMargin + BorderThickness;
				// This simplifies to MaxTransformX = ItemsRectf.Width.
				MaxTransformX = MinTransformX + ItemsRectf.Width - MinTransformX;
				Transform = new Vector2(MinTransformX, 0);
				ItemSize = new Sizef((MaxTransformX - MinTransformX) / (Max - Min), ItemsRectf.Height);
				// Widens the drag area by half a thumb on the left and extends its width by two
				// thumb widths, so touches slightly past the ends still start a drag.
				ItemsRectfForDrag = new Rectanglef((ItemsBgRectf.X - ThumbScale * RT2dThumb.Width / 2),
												   ItemsBgRectf.Y,
												   ItemsBgRectf.Width + ThumbScale * RT2dThumb.Width * 2,
												   ItemsBgRectf.Height);
			}

			var MaxMin = Max - Min;
			// Fraction of the range covered by Value; for example, Min 0, Max 4 and Value 1 give
			// 0.25.
			var MV = (Value - Min) / MaxMin;

			TAnimation = new FloatAnimation();
			TAnimation.Finished += FAnimation_Finished;

			// Continuing the example with MinTransformX 20 and MaxTransformX 200: 20 + 180 * 0.25
			// = 65.
			Transform = new Vector2(MinTransformX + (MaxTransformX - MinTransformX) * MV, 0);
			// One step per whole unit of the range: 180 / 4 = 45 px per step.
			ItemSize = new Sizef((MaxTransformX - MinTransformX) / (Max - Min), ItemsRectf.Height);
			// Ceiling minus one maps an offset in (k*w, (k+1)*w] to index k.
			SelectedIndex = (int)Math.Ceiling((Transform.X - MinTransformX) / ItemSize.Width) - 1;
			Rectf_Location = Rectf.Location;
			ItemsRectf_Location = ItemsRectf.Location;

			// ItemSizeOrigin.Y is the vertical centre of the track, used for the thumb, the ruler
			// line and the ticks.
			ItemSizeOrigin = new Vector2(ItemSize.Width / 2, ItemSize.Height / 2);
			ThumbOrigin = new Vector2((float)RT2dThumb.Width / 2, (float)RT2dThumb.Height / 2);
			ThumbScaleV = new Vector2(ThumbScale, ThumbScale);

			// The background is drawn once into its target; the null target restores the back
			// buffer before DrawItemsBg runs.
			GraphicsDevice.SetRenderTarget(RT2dControl);
			DrawBg();
			GraphicsDevice.SetRenderTarget(null);

			DrawItemsBg();
			GraphicsDevice.SetRenderTarget(null);

			base.LoadContent();
		}

		public void ReSize(Rectanglef rectf, bool applyShader = false)
		{
			// Recovers the thumb's fraction along the range by taking the reciprocal twice. A span
			// of 180 with an offset of 45 gives 4, then 0.25. With the thumb at MinTransformX,
			// float division gives infinity, and 1 / infinity gives 0.
			var PrevAnimPos = (MaxTransformX - MinTransformX) / (Transform.X - MinTransformX); // получаем предыдущее Значеие.
			PrevAnimPos = 1f / PrevAnimPos;

			Rectf = rectf.Scale(PlatformSpec.Scale);

			var hpad = Rectf.Height - (Padding.Top + Padding.Bottom);
			ScaleText2dLeftIcon = hpad / Text2dLeftIcon.Height * IconScale;
			ScaleText2dRightIcon = hpad / Text2dRightIcon.Height * IconScale;
			LeftIconSize = new Sizef(Text2dLeftIcon.Width * ScaleText2dLeftIcon, Text2dLeftIcon.Height * ScaleText2dLeftIcon);
			RightIconSize = new Sizef(Text2dRightIcon.Width * ScaleText2dRightIcon, Text2dRightIcon.Height * ScaleText2dRightIcon);

			Padding = ItemsBgPadding;
			Padding.Right += LeftIconSize.Width + RightIconSize.Width + IconMargin * 2;

			ItemsBgRectf = new Rectanglef(ItemsBgPadding.Left + Rectf.X,
										  ItemsBgPadding.Top + Rectf.Y,
										  Rectf.Width - (ItemsBgPadding.Left + ItemsBgPadding.Right),
										  Rectf.Height - (ItemsBgPadding.Top + ItemsBgPadding.Bottom));

			ItemsRectf = new Rectanglef(Padding.Left + Rectf.X,
										Padding.Top + Rectf.Y,
										Rectf.Width - (Padding.Left + Padding.Right),
										Rectf.Height - (Padding.Top + Padding.Bottom));

			// The render targets depend on the new size, so they are released and created again.
			RT2dControl.Dispose();
			RT2dControl = null;
			RT2dControl = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)Rectf.Width, (int)Rectf.Height);
			RT2dItemsBg.Dispose();
			RT2dItemsBg = null;
			RT2dItemsBg = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ItemsBgRectf.Width, (int)ItemsBgRectf.Height);

			// Only a rendered thumb depends on ItemsRectf.Height; a thumb loaded from a file is
			// kept as it is.
			if(ThumbRenderMode == ThumbRenderModes.Shader)
			{
				RT2dThumb.Dispose();
				RT2dThumb = null;
				RenderThumb();
			}

			// Масштаб Thumb.Проверяем как текст обрезается,или видно фон под ним.
			var ScaleThumb = (ItemsRectf.Height - BorderThickness * 3) / ItemsRectf.Height;
			ThumbScale = ScaleThumb * ThumbScaleB * (ItemsRectf.Height / RT2dThumb.Height);

			// Разные позиции Thumb для разныз методов позиционирования.
			if(ThumbPosMode == ThumbPosModes.R2dHeight)
			{
				MinTransformX = LeftIconSize.Width + IconMargin + ItemsRectf.Height / 2 * IconScale;
				MaxTransformX = MinTransformX + ItemsRectf.Width - ItemsRectf.Height / 2;
				// Puts the thumb back at the same fraction of the new range.
				Transform = new Vector2(MinTransformX + (MaxTransformX - MinTransformX) * PrevAnimPos, 0f);
				ItemSize = new Sizef((MaxTransformX - MinTransformX) / (Max - Min), ItemsRectf.Height);
				ItemsRectfForDrag = ItemsBgRectf; // Драг.
			}
			else
			{
				MinTransformX = LeftIconSize.Width + IconMargin + BorderThickness;
				MaxTransformX = MinTransformX + ItemsRectf.Width - MinTransformX;
				Transform = new Vector2(MinTransformX + (MaxTransformX - MinTransformX) * PrevAnimPos, 0f);
				ItemSize = new Sizef((MaxTransformX - MinTransformX) / (Max - Min), ItemsRectf.Height);
				ItemsRectfForDrag = new Rectanglef((ItemsBgRectf.X - ThumbScale * RT2dThumb.Width / 2),
												   ItemsBgRectf.Y,
												   ItemsBgRectf.Width + ThumbScale * RT2dThumb.Width * 2,
												   ItemsBgRectf.Height);
			}

			Rectf_Location = Rectf.Location;
			ItemsRectf_Location = ItemsRectf.Location;
			ItemSizeOrigin = new Vector2(ItemSize.Width / 2, ItemSize.Height / 2);
			ThumbOrigin = new Vector2((float)RT2dThumb.Width / 2, (float)RT2dThumb.Height / 2);
			ThumbScaleV = new Vector2(ThumbScale, ThumbScale);

			GraphicsDevice.SetRenderTarget(RT2dControl);
			DrawBg();
			GraphicsDevice.SetRenderTarget(null);
			DrawItemsBg();
			GraphicsDevice.SetRenderTarget(null);
		}

		/// <summary>
		/// When Value is not tracked per frame, it is computed once the thumb animation ends.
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
		/// <summary>
		/// Returns Rectf converted back to design units by dividing out PlatformSpec.Scale.
		/// </summary>
		public Rectanglef GetRectf()
		{
			return new Rectanglef(Rectf.X / PlatformSpec.Scale, Rectf.Y / PlatformSpec.Scale
								  , Rectf.Width / PlatformSpec.Scale, Rectf.Height / PlatformSpec.Scale);
		}
		/// <summary>
		/// Capture begins here, and the first selection is animated rather than jumped to.
		/// </summary>
		void DragStarted()
		{
			IsTouchCaptured = true;
			SelectNearItem(true);
		}

		void Drag()
		{
			SelectNearItem();
		}

		void DragCompleted()
		{
			IsTouchCaptured = false;
			SelectNearItem();
		}

		/// <summary>
		/// Returns while the thumb animates, so touches (including a release) that arrive during
		/// the animation are ignored.
		/// </summary>
		void SelectNearItem(bool anim = false)
		{
			if(TAnimation.IsAnimation)
			{
				return;
			}

			// Converts the touch to ItemsRectf-local coordinates, the same space as Transform.
			var TempTransform = new Vector2(TouchLoc.Position.X - Rectf.X - Padding.Left, TouchLoc.Position.Y - Rectf.Y - Padding.Top);

			// Example: ItemSize.Width 45, MinTransformX 20 and a local X of 100 give ceil(80 / 45)
			// - 1 = 1.
			var indexf = (float)Math.Ceiling((TempTransform.X - MinTransformX) / ItemSize.Width) - 1;
			// Clamps the index to 0..Max-Min, so touches past either end select the first or last
			// step.
			if(indexf < 0)
			{
				indexf = 0;
			}
			else if(indexf > Max - Min)
			{
				indexf = Max - Min;
			}

			// In floating mode, any change in X moves the thumb, even within the same step.
			if(SelectedIndex != indexf || (FloatingPoint && Transform.X != TempTransform.X))
			{
				if(!anim)
				{
					SelectedIndex = (int)indexf;
					if(!FloatingPoint)
					{
						// Snaps to the left edge of the step.
						Transform.X = MinTransformX + (ItemSize.Width * (int)indexf);
					}
					else
					{
						Transform.X = TempTransform.X;
					}

					if(Transform.X > MaxTransformX)
					{
						Transform.X = MaxTransformX;
					}

					if(Transform.X < MinTransformX)
					{
						Transform.X = MinTransformX;
					}

					CalcValue();
				}
				else
				{
					// Animated path: SelectedIndex changes at once, while Value follows through
					// CalcValue, either per frame or when the animation finishes.
					var PrevPos = Transform.X;
					var NextPos = 0f;

					if(!FloatingPoint)
					{
						NextPos = MinTransformX + ItemSize.Width * (int)indexf;
					}
					else
					{
						NextPos = TempTransform.X;
					}

					if(NextPos <= MinTransformX)
					{
						NextPos = MinTransformX;
					}
					else if(NextPos >= MaxTransformX)
					{
						NextPos = MaxTransformX;
					}

					TAnimation.Init(PrevPos, NextPos, MinTransformX, MaxTransformX, Linear.EaseNone, MaxDuralation);
					SelectedIndex = (int)indexf;
				}
			}
		}

		/// <summary>
		/// Does nothing once a disposing animation has started; it turns the component on and
		/// starts scale and translation animations with the same duration and delay.
		/// </summary>
		public void SetMatrixAnimation(AnimationFunction sAnimFunc, AnimationFunction tAnimFunc, float sFrom, float sTo
									   ,Vector2 tFrom, Vector2 tTo, float duralation, float delay, bool isHide = false
									   , bool isDispose = false)
		{
			if(IsDisposing) return;
			if(isDispose) IsDisposing = true;
			Enabled = true;
			Visible = true;
			TransformAnimationComp = new Vector2Animation();
			ScaleAnimationComp = new FloatAnimation();
			IsHide = isHide;
			IsDispose = isDispose;
			IsComponentAnimation = true;

			ScaleAnimationComp.Init(sFrom, sTo, sAnimFunc, duralation, false, false, delay);
			TransformAnimationComp.Init(tFrom, tTo, tAnimFunc, duralation, false, false, delay);
		}

		/// <summary>
		/// While the translation runs, the matrix scales around the top centre of Rectf and then
		/// shifts by the animated offset. If the scale animation has ended, scale is 0 and only the
		/// translation is used (with z = 1). When the translation ends, the component is optionally
		/// hidden and unloaded.
		/// </summary>
		void ComponentAnimation(GameTime gameTime)
		{
			if(TransformAnimationComp.IsAnimation)
			{
				var scale = 0f;
				if(ScaleAnimationComp.IsAnimation)
				{
					scale = ScaleAnimationComp.Update(gameTime);
				}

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

		/// <summary>
		/// Order matters: the component animation runs first, a disposing component stops there,
		/// and the thumb animation advances before any touch input is read.
		/// </summary>
		public override void Update(GameTime gameTime)
		{
			if (IsComponentAnimation)
			{
				ComponentAnimation(gameTime);
			}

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

			// The shared touch snapshot is processed only once per new LoaddedEffects index;
			// otherwise Update returns here.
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

			// Only the first touch point is used; it must start inside ItemsRectfForDrag unless a
			// drag is already captured.
			if(!IsTouchCaptured && !ItemsRectfForDrag.Contains(TCollection[0].Position))
			{
				return;
			}

			TouchLoc = TCollection[0];
			PrevLoc = new TouchLocation();
			status = TouchLoc.ToString();

			// No previous location means the touch has just begun, and this starts a drag.
			var IsDragStarted = TouchLoc.TryGetPreviousLocation(out PrevLoc) == false;
			var IsDrag = !IsDragStarted && IsTouchCaptured && (PrevLoc.State == TouchLocationState.Pressed || PrevLoc.State == TouchLocationState.Moved);
			// A release counts only when this slider holds the capture.
			var IsDragCompleted = TouchLoc.State == TouchLocationState.Released && IsTouchCaptured;

			if(IsDragStarted)
			{
				DragStarted();
			}

			if(IsDrag && TouchLoc.Position != PrevLoc.Position)
			{
				Drag();
			}

			if(IsDragCompleted)
			{
				DragCompleted();
			}

			base.Update(gameTime);
		}

		/// <summary>
		/// Moves the thumb to a value from code, rounding to the nearest step. Example: range 0..4,
		/// span 180 from 20, value 2.6 gives X 137, index round(2.6) = 3 and, in step mode, target
		/// 20 + 135 = 155. Value itself changes only through CalcValue.
		/// </summary>
		public void SelectValue(float value)
		{
			var MaxMin = Max - Min;
			var MV = (value - Min) / MaxMin;

			var NextPos = new Vector2(MinTransformX + (MaxTransformX - MinTransformX) * MV, 0);

			var indexf = (float)Math.Round((double)((NextPos.X - MinTransformX) / ItemSize.Width));

			var PrevPos = Transform.X;

			var NN = 0f;

			if(!FloatingPoint)
			{
				NN = MinTransformX + (ItemSize.Width * (int)indexf);
			}
			else
			{
				NN = NextPos.X;
			}

			if(NN <= MinTransformX)
			{
				NN = MinTransformX;
			}
			else if(NN >= MaxTransformX)
			{
				NN = MaxTransformX;
			}

			TAnimation.Init(PrevPos, NN, MinTransformX, MaxTransformX, Linear.EaseNone, MaxDuralation);
			SelectedIndex = (int)indexf;
		}

		/// <summary>
		/// In floating mode valuePart is span / offset, so Value = Min + (Max - Min) * offset /
		/// span. For example, a span of 180 and an offset of 90 give valuePart 2 and Value 2 over
		/// 0..4. An offset of 0 gives infinity and Value = Min. In step mode Value is Min +
		/// SelectedIndex.
		/// </summary>
		void CalcValue()
		{
			if(FloatingPoint)
			{
				var valuePart = (MaxTransformX - MinTransformX) / (((float)Math.Round(Transform.X, 3)) - (float)(Math.Round(MinTransformX, 3)));

				var maxmin = Max - Min;
				Value = Min + maxmin / valuePart;
			}
			else
			{
				Value = Min + SelectedIndex;
			}
		}

		#endregion

		#region Rendering
		/// <summary>
		/// Skips drawing when Enabled is false, even if Visible is true.
		/// </summary>
		public override void Draw(GameTime gameTime)
		{
			if(!Enabled)return;

			if(IsComponentAnimation)
			{
				SBatch.Begin(SpriteSortMode.BackToFront, PlatformSpec.BlendState,null,null,null, null,MatrixComponentAnimation);
			}
			else
			{
				SBatch.Begin(SpriteSortMode.BackToFront, PlatformSpec.BlendState);
			}

			SBatch.Draw(RT2dControl, Rectf_Location, Color.White);
			SBatch.Draw(RT2dItemsBg, ItemsRectf_Location, Color.White);
			// The thumb is centred, through ThumbOrigin, on the track's vertical middle at the
			// current Transform.X.
			SBatch.Draw(RT2dThumb, ItemsRectf_Location + Transform + new Vector2(0, ItemSizeOrigin.Y), null, Color.White, 0, ThumbOrigin, ThumbScaleV, SpriteEffects.None, 0);
		   
			SBatch.End();

			base.Draw(gameTime);
		}

		/// <summary>
		/// Clears the current render target to BgColor.
		/// </summary>
		void DrawBg()
		{
			GraphicsDevice.Clear(BgColor);

			SBatch.Begin(SpriteSortMode.BackToFront, PlatformSpec.BlendState);

			SBatch.End();
		}

		/// <summary>
		/// The Clear applies to whichever target is current; the helper receives DrawRuler as the
		/// callback that draws the icons and ruler.
		/// </summary>
		void DrawItemsBg()
		{
			GraphicsDevice.Clear(Color.Transparent);

			if(IsGradient)
			{
				XnaHelper.DrawItemsBgGradient(ref RT2dItemsBg, ItemsBgRectf.Width, ItemsBgRectf.Height, CornerRadius, BorderThickness, ItemsBgColor, BorderColor, DrawRuler);
			}
			else
			{
				XnaHelper.DrawItemsBg(ref RT2dItemsBg, ItemsBgRectf.Width, ItemsBgRectf.Height, CornerRadius, BorderThickness, ItemsBgColor, BorderColor, DrawRuler);
			}
		}

		/// <summary>
		/// Coordinates here are local to the track texture; the 1x1 point texture is scaled to span
		/// MaxTransformX - MinTransformX wide and RulerWidth high, with origin Y 0.5 so the line is
		/// centred.
		/// </summary>
		void DrawRuler()
		{
			SBatch.Begin(SpriteSortMode.BackToFront, PlatformSpec.BlendState);

			if(IsRulerLine)
			{
				// разделительная линия
				SBatch.Draw(Text2dPoint, new Vector2(MinTransformX, ItemSizeOrigin.Y), null, RulerColor, 0.0f, new Vector2(0f, 0.5f), new Vector2(MaxTransformX - MinTransformX, RulerWidth), SpriteEffects.None, 1);
			}

			// The icons are inset 5 px inside the border.
			var dist = 5f;

			SBatch.Draw(Text2dLeftIcon, new Vector2(BorderThickness + dist, ItemsBgRectf.Height / 2 - LeftIconSize.Height / 2), null,
						Color.White, 0.0f, new Vector2(0, 0), ScaleText2dLeftIcon, SpriteEffects.None, 1);
			SBatch.Draw(Text2dRightIcon, new Vector2((ItemsBgRectf.Width - RightIconSize.Width - BorderThickness - dist), ItemsBgRectf.Height / 2 - RightIconSize.Height / 2), null,
						Color.White, 0.0f, new Vector2(0, 0), ScaleText2dRightIcon, SpriteEffects.None, 1);

			var Spacing = 0;

			// One tick per step, starting at MinTransformX; the +1 keeps the final tick even with
			// float drift. A span of 180 over 4 steps from 20 gives ticks at 20, 65, 110, 155 and
			// 200.
			for(float i = MinTransformX; i < MaxTransformX + 1; i += ItemSize.Width)
			{
				var ScaleItem = Spacing % ModRuler == 0 ? RulerScaleMod : RulerScaleNormal;
				// разделительные штрихи
				SBatch.Draw(Text2dPoint, new Vector2(i, ItemSizeOrigin.Y), null, RulerColor, 0.0f, new Vector2(0.5f, 0.5f), new Vector2(RulerWidth, ItemSize.Height * ScaleItem), SpriteEffects.None, 1);
				Spacing++;
			}

			SBatch.End();
		}

		/// <summary>
		/// Renders a square thumb with a side of ItemsRectf.Height, using CornerRadiusThumb and
		/// ThumbColor.
		/// </summary>
		void RenderThumb()
		{
			if(RT2dThumb != null)
			{
				RT2dThumb.Dispose();
				RT2dThumb = null;
			}

			RT2dThumb = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ItemsRectf.Height, (int)ItemsRectf.Height);
			GraphicsDevice.SetRenderTarget((RenderTarget2D)RT2dThumb);
			var RT2dThumbR = (RenderTarget2D)RT2dThumb;

			GraphicsDevice.Clear(Color.Transparent);
			XnaHelper.DrawItemsBg(ref RT2dThumbR, ItemsRectf.Height, ItemsRectf.Height
										  , CornerRadiusThumb, BorderThickness, ThumbColor, BorderColor);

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

		/// <summary>
		/// Turns the component off, removes it from Game.Components, releases the animations and
		/// textures, then disposes the component; ComponentAnimation calls it when a disposing
		/// animation ends.
		/// </summary>
		public void Unload()
		{
			Enabled = false;
			Visible = false;
			Game.Components.Remove(this);
			TAnimation.Unload();
			if(TransformAnimationComp != null)
			{
				TransformAnimationComp.Unload();
			}

			if(ScaleAnimationComp != null)
			{
				ScaleAnimationComp.Unload();
			}

			RT2dControl.Dispose();
			RT2dControl = null;
			RT2dItemsBg.Dispose();
			RT2dItemsBg = null;
			RT2dThumb.Dispose();
			RT2dThumb = null;
			Text2dPoint.Dispose();
			Text2dPoint = null;
			Text2dLeftIcon.Dispose();
			Text2dLeftIcon = null;
			Text2dRightIcon.Dispose();
			Text2dRightIcon = null;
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
