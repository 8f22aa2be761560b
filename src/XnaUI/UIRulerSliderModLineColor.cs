/*
 * A horizontal ruler-style slider drawn as an XNA game component: a row of tick marks, tinted
 * along a colour gradient by index, scrolls sideways under a fixed center indicator, and every
 * fifth tick shows its title. The horizontal offset Transform.X ties the parts together: touch
 * drags and flings in Update move it, TAnimation eases it to a target, CalcCenterSliderValue turns
 * it into Value, and DrawListItems uses it to pick and place the visible ticks. Drawing uses three
 * render targets. The background and the icon-framed items background are rendered in LoadContent
 * or ReSize, while the tick strip is re-rendered only when IsRenderListItems is set. Public layout
 * fields such as ItemSize, Padding, IconScale and IconMargin must be assigned before LoadContent,
 * since all geometry is derived from them there.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using SharedClasses;
using System;
using System.Collections.Generic;
using XNAAnimation;

namespace XnaUI {
	public class UIRulerSliderModLineColor : DrawableGameComponent {
		private SpriteBatch SBatch;
		private RenderTarget2D RT2dControl;
		private RenderTarget2D RT2dItems;
		private RenderTarget2D RT2dItemsBg;
		private Texture2D Text2dPoint;
		private Texture2D Text2dLeftIcon;
		private Texture2D Text2dRightIcon;
		private SpriteFont Font;
		/// <summary>
		/// Copy of Padding as it was before LoadContent widened Padding by the icon sizes; it
		/// bounds the items background, while the widened Padding bounds the scrolling tick strip
		/// between the icons.
		/// </summary>
		private Margin ItemsBgPadding;
		private Rectanglef ItemsBgRectf;
		private string LeftIconPath;
		private string RightIconPath;
		private bool IsSelectNearValue;
		private bool IsRenderListItems;
		/// <summary>
		/// Horizontal movement of the most recent drag frame only, not the whole drag;
		/// DragCompleted uses it as the fling speed.
		/// </summary>
		private float LastDragDistance;
		/// <summary>
		/// Offset of the tick strip inside RT2dItems; X is scrolled by touch and TAnimation, Y is
		/// driven only by LoadingAnimation.
		/// </summary>
		private Vector2 Transform;
		/// <summary>
		/// Largest allowed Transform.X, where item 0 sits under the center indicator; MaxTransformX
		/// is the smallest, where the last item does, so every clamp tests "&gt;= Min" and "&lt;=
		/// Max".
		/// </summary>
		private float MinTransformX;
		private float MaxTransformX;
		private Vector2 DragStartPos;
		private Vector2 DragEndPos;
		/// <summary>
		/// Distance between press and release, used to compare against
		/// SliderMoventmentClickTolerance.
		/// </summary>
		private float ClickDistance;
		private Color RulerColor;
		/// <summary>
		/// Colour step per index, 255 divided by the title count, so the gradient spans the whole
		/// list.
		/// </summary>
		private float ColorRatio;
		private float ScaleText2dLeftIcon;
		private float ScaleText2dRightIcon;
		private Sizef LeftIconSize;
		private Sizef RightIconSize;
		private TouchCollection TCollection;
		private TouchLocation TouchLoc;
		private TouchLocation PrevLoc;
		private Vector2 CenterIndicatorPos;
		private Vector2 RT2dControlLocation;
		private Vector2 RT2dItemsLocation;
		private Vector2 RT2dItemsBgLocation;
		private Vector2 ItemSizeOrigin;
		private Vector2 ItemSizeV;
		/// <summary>
		/// Pitch between neighbouring tick centers (item width plus gap); every position-to-value
		/// conversion divides by it.
		/// </summary>
		private float ItemSizeWidth_ItemLeftMargin;
		private float ItemRatio;
		private float ItemRatioOrigin;
		private Vector2 ItemsRectfSizeOrigin;
		/// <summary>
		/// Middle index of the list, subtracted so that the non-real Value is zero when the middle
		/// item is centered.
		/// </summary>
		private float LstTitlesCountCenter;
		private Vector2 _Padding;
		/// <summary>
		/// Number of pitches that fit across the items area, used to bound the last visible tick.
		/// </summary>
		private float Endf;
		private float TextScale;
		private bool _IsDontTouch;

		public Matrix MatrixComponentAnimation;
		public bool IsComponentAnimation;

		public float RulerLineWidth;
		public float IconMargin;
		public float TextCenter;
		public float BorderThickness;
		public float CornerRadius;
		public float IconScale;
		public float MaxDuralation;
		public float LoadingAnimMaxDuralation;
		public Color ControlBgColor;
		public Color TextColor;

		/// <summary>
		/// Picks the channel that rises with index in DrawListItem: 0 red, 1 green, 2 blue; any
		/// other value leaves RulerColor at its previous value.
		/// </summary>
		public byte RgbMod;

		public Color CenterIndicatorColor;
		public Color BorderColor;
		public Color GradientColor;

		public float ItemLeftMargin;
		public Margin Padding;
		public Sizef ItemSize;
		public SliderSelectModes SliderSelectMode;

		/// <summary>
		/// Swipe and click thresholds come from PlatformSpec, multiplied by its Scale like all
		/// other sizes here.
		/// </summary>
		private float AnimationMinDistance = PlatformSpec.GetScaledSizeIfDemo(PlatformSpec.AnimationMinDistance * PlatformSpec.Scale);
		private float AnimationNearMinDistance = PlatformSpec.GetScaledSizeIfDemo(PlatformSpec.AnimationNearMinDistance * PlatformSpec.Scale);
		private float SliderMoventmentClickTolerance = PlatformSpec.GetScaledSizeIfDemo(PlatformSpec.ClickTolerance * PlatformSpec.Scale);
		public FloatAnimation TAnimation { get; private set; }
		public FloatAnimation LoadingAnimation { get; private set; }

		private Vector2Animation TransformAnimationComp;
		private FloatAnimation ScaleAnimationComp;

		private bool IsHide;
		private bool IsDispose;
		public bool IsDisposing { get; private set; }

		/// <summary>
		/// Only measured in LoadContent to derive TextScale; it is never drawn.
		/// </summary>
		public string FullText = "-111110-";

		/// <summary>
		/// While true, Update ignores all touches; setting it ends any capture without raising
		/// TouchCaptureFinished.
		/// </summary>
		public bool IsDontTouch {
			get {
				return _IsDontTouch;
			}

			set {
				_IsDontTouch = value;
				if (_IsDontTouch) {
					IsTouchCaptured = false;
				}
			}
		}

		/// <summary>
		/// Set on release so that TouchCaptureFinished is raised once, after any fling or snap
		/// animation has settled, and then cleared.
		/// </summary>
		private bool SendTouchCaptureFinished;

		public List<string> LstTitles { get; private set; }

		public Rectanglef Rectf { get; private set; }

		public Rectanglef ItemsRectf { get; private set; }

		public bool IsTouchCaptured { get; private set; }

		/// <summary>
		/// Slider position in item units, fractional while moving; offset by LstTitlesCountCenter
		/// unless computed with realValue.
		/// </summary>
		public float Value { get; private set; }

		/// <summary>
		/// When true, Value follows Transform on every animation frame and on release, not only
		/// when TAnimation finishes.
		/// </summary>
		public bool IsCalcValueInAnimation = true;

		/// <summary>
		/// Starts at -1 so the first shared touch frame is always processed.
		/// </summary>
		private int TCollectionIndex = -1;

		public event EventHandler TouchCaptureStarted;

		public event EventHandler TouchCaptureFinished;

		/// <summary>
		/// The rectangle is scaled by PlatformSpec.Scale here; Value temporarily holds the selected
		/// index until LoadContent converts it.
		/// </summary>
		public UIRulerSliderModLineColor(Game game,
			Rectanglef rect, List<string> lstTitles, string leftIconPath,
			string rightIconPath, int selectedIndex) : base(game) {
			Rectf = rect.Scale(PlatformSpec.Scale);

			LstTitles = lstTitles;

			Value = selectedIndex;

			LeftIconPath = leftIconPath;
			RightIconPath = rightIconPath;
		}

		public override void Initialize() {
			base.Initialize();
		}

		/// <summary>
		/// Derives all layout from the public fields, creates the render targets and renders the
		/// static layers. It must run after SpriteBatch is registered as a game service.
		/// </summary>
		protected override void LoadContent() {
			SBatch = (SpriteBatch)Game.Services.GetService(typeof(SpriteBatch));

			// Example: 10 titles give 25.5, so index 4 gets colour step 102.
			ColorRatio = 255.0f / LstTitles.Count;
			XnaHelper.LoadTexture(out Text2dLeftIcon, LeftIconPath, true);
			XnaHelper.LoadTexture(out Text2dRightIcon, RightIconPath, true);

			// Each icon is scaled to the item height times IconScale, keeping its aspect ratio.
			ScaleText2dLeftIcon = (ItemSize.Height / (float)Text2dLeftIcon.Height) * IconScale;
			ScaleText2dRightIcon = (ItemSize.Height / (float)Text2dRightIcon.Height) * IconScale;

			LeftIconSize = new Sizef(Text2dLeftIcon.Width * ScaleText2dLeftIcon,
				Text2dLeftIcon.Height * ScaleText2dLeftIcon);
			RightIconSize = new Sizef(Text2dRightIcon.Width * ScaleText2dRightIcon,
				Text2dRightIcon.Height * ScaleText2dRightIcon);

			ItemsBgPadding = Padding;

			// Reserves room for each icon plus one and a half IconMargin, so ticks scroll only
			// between the icons.
			Padding.Left += LeftIconSize.Width + (IconMargin * 1.5f);
			Padding.Right += RightIconSize.Width + (IconMargin * 1.5f);

			ItemsBgRectf = new Rectanglef(ItemsBgPadding.Left + Rectf.X, ItemsBgPadding.Top + Rectf.Y,
				Rectf.Width - (ItemsBgPadding.Left + ItemsBgPadding.Right), Rectf.Height - (ItemsBgPadding.Top + ItemsBgPadding.Bottom));
			ItemsRectf = new Rectanglef(Padding.Left + Rectf.X, Padding.Top + Rectf.Y,
				Rectf.Width - (Padding.Left + Padding.Right), Rectf.Height - (Padding.Top + Padding.Bottom));

			RT2dControl = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)Rectf.Width, (int)Rectf.Height, RenderTargetUsage.DiscardContents);
			RT2dItems = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ItemsRectf.Width, (int)ItemsRectf.Height, RenderTargetUsage.DiscardContents);
			RT2dItemsBg = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ItemsBgRectf.Width, (int)ItemsBgRectf.Height, RenderTargetUsage.DiscardContents);

			// A 1x1 texture whose pixel has all bits set (opaque white); it is stretched and
			// tinted for every tick and the indicator.
			Text2dPoint = XnaHelper.CreateTexture2d(GraphicsDevice, 1, 1);
			Text2dPoint.SetData(new[] { -1 });

			XnaHelper.SetDefaultGradintParams();

			Font = LoaddedEffects.GetFont(ItemSize.Height / 3.0f);

			Vector2 Size = Font.MeasureString(FullText);
			// Scale that makes the measured text height one third of the item height.
			TextScale = ((ItemSize.Height / 3.0f) / Size.Y);

			ItemSizeV = new Vector2(ItemSize.Width, ItemSize.Height);
			ItemSizeOrigin = new Vector2(ItemSize.Width / 2.0f, ItemSize.Height / 2.0f);
			ItemSizeWidth_ItemLeftMargin = ItemSize.Width + ItemLeftMargin;
			ItemRatio = ItemSize.Width / ItemSizeWidth_ItemLeftMargin;
			ItemRatioOrigin = ItemRatio / 2.0f;
			ItemsRectfSizeOrigin = new Vector2(ItemsRectf.Width / 2.0f, ItemsRectf.Height / 2.0f);
			LstTitlesCountCenter = (LstTitles.Count - 1) / 2.0f;

			_Padding = new Vector2(-Padding.Left, 0);
			Endf = ItemsRectf.Width / ItemSizeWidth_ItemLeftMargin;

			// Example: ItemsRectf width 300 and item width 20 give 140; with 5 items and gap 20,
			// ItemsWidth is 180 and MaxTransformX is -20, where item 4's center lands at -20 +
			// 4*40 + 10 = 150.
			MinTransformX = ItemsRectf.Width / 2.0f - ItemSizeOrigin.X;

			float ItemsWidth = LstTitles.Count * ItemSize.Width + (LstTitles.Count * ItemLeftMargin);
			ItemsWidth -= ItemLeftMargin;
			MaxTransformX = -ItemsWidth + ItemsRectf.Width / 2.0f + ItemSizeOrigin.X;

			// Centers the whole strip, but Transform.X is overwritten below before it is ever
			// drawn.
			Transform = new Vector2(ItemsRectf.Width / 2.0f - ItemsWidth / 2.0f, 0);

			TAnimation = new FloatAnimation();
			TAnimation.Finished += TAnimation_Finished;

			LoadingAnimation = new FloatAnimation();

			// Only the static layers are rendered here; RT2dItems is filled on the next Draw
			// because SelectValue sets IsRenderListItems.
			GraphicsDevice.SetRenderTarget(RT2dControl);
			{
				DrawBg();
				DrawItemsBg();
			}
			GraphicsDevice.SetRenderTarget(null);

			RT2dControlLocation = Rectf.Location;
			RT2dItemsLocation = ItemsRectf.Location;
			RT2dItemsBgLocation = ItemsBgRectf.Location;
			// Shifting by half the padding difference puts the indicator at the horizontal center
			// of ItemsRectf, which is where CalcCenterSliderValue measures from.
			CenterIndicatorPos = Rectf.Center + new Vector2(-(Padding.Right - Padding.Left) / 2.0f, 0);
			Transform.X = MaxTransformX;
			// Places the strip without animation at the constructor's index, then turns Value into
			// the list-centered form.
			SelectValue(Value, false);
			Value = CalcCenterSliderValue();
			base.LoadContent();
		}

		/// <summary>
		/// Moves or resizes the control while keeping the selected position. Render targets and
		/// scroll limits are rebuilt only when the size changes.
		/// </summary>
		public void ReSize(Rectanglef rect) {
			// Taken before Rectf changes, in the real index form that SelectValue expects.
			float LastValue = CalcCenterSliderValue(realValue: true);

			rect = rect.Scale(PlatformSpec.Scale);

			// True for any change, position or size, so layout rectangles are always refreshed;
			// ChangedSize guards the costlier rebuild.
			bool ChangedX = !(
				rect.X == Rectf.X &&
				rect.Y == Rectf.Y &&
				rect.Width == Rectf.Width &&
				rect.Height == Rectf.Height);
			bool ChangedSize = !(
				rect.Width == Rectf.Width &&
				rect.Height == Rectf.Height);

			if (ChangedX) {
				Rectf = rect;
				ItemsBgRectf = new Rectanglef(ItemsBgPadding.Left + Rectf.X, ItemsBgPadding.Top + Rectf.Y,
				Rectf.Width - (ItemsBgPadding.Left + ItemsBgPadding.Right), Rectf.Height - (ItemsBgPadding.Top + ItemsBgPadding.Bottom));
				// Padding already includes the icon widths added in LoadContent, so it is reused
				// directly.
				ItemsRectf = new Rectanglef(Padding.Left + Rectf.X, Padding.Top + Rectf.Y,
					Rectf.Width - (Padding.Left + Padding.Right), Rectf.Height - (Padding.Top + Padding.Bottom));
				_Padding = new Vector2(-Padding.Left, 0);

				RT2dControlLocation = Rectf.Location;
				RT2dItemsLocation = ItemsRectf.Location;
				RT2dItemsBgLocation = ItemsBgRectf.Location;
				CenterIndicatorPos = Rectf.Center + new Vector2(-(Padding.Right - Padding.Left) / 2.0f, 0);
			}

			if (ChangedSize) {
				RT2dControl.Dispose();
				RT2dControl = null;
				RT2dControl = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)Rectf.Width, (int)Rectf.Height, RenderTargetUsage.DiscardContents);

				RT2dItems.Dispose();
				RT2dItems = null;
				RT2dItems = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ItemsRectf.Width, (int)ItemsRectf.Height, RenderTargetUsage.DiscardContents);

				RT2dItemsBg.Dispose();
				RT2dItemsBg = null;
				RT2dItemsBg = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ItemsBgRectf.Width, (int)ItemsBgRectf.Height, RenderTargetUsage.DiscardContents);

				ItemsRectfSizeOrigin = new Vector2(ItemsRectf.Width / 2.0f, ItemsRectf.Height / 2.0f);

				Endf = ItemsRectf.Width / ItemSizeWidth_ItemLeftMargin;

				MinTransformX = ItemsRectf.Width / 2.0f - ItemSizeOrigin.X;

				float ItemsWidth = LstTitles.Count * ItemSize.Width + (LstTitles.Count * ItemLeftMargin);
				ItemsWidth -= ItemLeftMargin;
				MaxTransformX = -ItemsWidth + ItemsRectf.Width / 2.0f + ItemSizeOrigin.X;

				// In Near mode the restored position is snapped to the nearest item, which may
				// start an animation.
				if (SliderSelectMode == SliderSelectModes.Near) {
					SelectValue(LastValue, false);
					SelectNearValue();
				} else {
					SelectValue(LastValue, false);
				}

				GraphicsDevice.SetRenderTarget(RT2dControl);
				{
					DrawBg();
					DrawItemsBg();
				}
				GraphicsDevice.SetRenderTarget(RT2dItems);
				{
					DrawListItems();
				}
				GraphicsDevice.SetRenderTarget(null);
			}
		}

		/// <summary>
		/// Undoes the PlatformSpec.Scale applied in the constructor and ReSize.
		/// </summary>
		public Rectanglef GetRectf() {
			return new Rectanglef(
				Rectf.X / PlatformSpec.Scale, Rectf.Y / PlatformSpec.Scale,
				Rectf.Width / PlatformSpec.Scale, Rectf.Height / PlatformSpec.Scale);
		}

		/// <summary>
		/// In Near modes a fling leaves IsSelectNearValue set, so its end starts a snap.
		/// SelectNearValue clears the flag when it starts a new animation, and the early return
		/// defers Value and the finish event to that animation's own end.
		/// </summary>
		private void TAnimation_Finished(object sender, EventArgs e) {
			if (SliderSelectMode == SliderSelectModes.Near ||
				SliderSelectMode == SliderSelectModes.OnlyAnimationNear) {
				if (IsSelectNearValue) {
					SelectNearValue();
					if (!IsSelectNearValue) {
						return;
					}
				}
			}
			Value = CalcCenterSliderValue();

			if (SendTouchCaptureFinished) {
				if (TouchCaptureFinished != null) {
					TouchCaptureFinished(this, null);
				}
				SendTouchCaptureFinished = false;
			}
		}

		/// <summary>
		/// Starts a scale-and-move animation of the whole control. Once called with isDispose,
		/// IsDisposing stops slider input and later calls are ignored.
		/// </summary>
		public void SetMatrixAnimation(AnimationFunction sAnimFunc, AnimationFunction tAnimFunc, float sFrom, float sTo,
			Vector2 tFrom, Vector2 tTo, float duralation, float delay, bool isHide = false, bool isDispose = false) {

			if (IsDisposing) {
				return;
			}

			if (isDispose) {
				IsDisposing = true;
			}

			Enabled = true;
			Visible = true;


			TransformAnimationComp = new Vector2Animation();
			ScaleAnimationComp = new FloatAnimation();

			IsHide = isHide;
			IsDispose = isDispose;

			IsComponentAnimation = true;

			ScaleAnimationComp.Init(sFrom, sTo, sAnimFunc, duralation, false, false, delay);
			TransformAnimationComp.Init(tFrom, tTo, tAnimFunc, duralation, delay: delay);
		}


		/// <summary>
		/// Runs while the move animation lasts; when it stops, the control is hidden or unloaded as
		/// requested.
		/// </summary>
		private void ComponentAnimation(GameTime gameTime) {
			if (TransformAnimationComp.IsAnimation) {
				float ScaleAnim = 0.0f;

				if (ScaleAnimationComp.IsAnimation) {
					ScaleAnim = ScaleAnimationComp.Update(gameTime);
				}

				if (ScaleAnim != 0.0f) {
					Vector2 TransformAnim = TransformAnimationComp.Update(gameTime);
					// Scales about the top center of Rectf (moved to the origin, scaled, moved
					// back), then applies the animated offset. A scale value of 0, including when
					// the scale animation is not running, falls back to translation only.
					MatrixComponentAnimation =
						Matrix.CreateTranslation(new Vector3(-(Rectf.X + Rectf.Width / 2.0f), -Rectf.Y, 0)) *
						Matrix.CreateScale(new Vector3(ScaleAnim, ScaleAnim, 1)) *
						Matrix.CreateTranslation(new Vector3((Rectf.X + Rectf.Width / 2.0f), Rectf.Y, 0)) *
						Matrix.CreateTranslation(new Vector3(TransformAnim.X, TransformAnim.Y, 0));
				} else {
					MatrixComponentAnimation = Matrix.CreateTranslation(new Vector3(TransformAnimationComp.Update(gameTime), 1));
				}
			} else {
				IsComponentAnimation = false;
				if (IsHide) {
					Enabled = false;
					Visible = false;
				}
				if (IsDispose) {
					Unload();
				}
			}
		}

		/// <summary>
		/// Component animation runs first so disposal can finish. Then slider animations advance,
		/// and touch is handled only once per new shared touch frame, using only the first touch
		/// point.
		/// </summary>
		public override void Update(GameTime gameTime) {
			if (IsComponentAnimation) {
				ComponentAnimation(gameTime);
			}

			if (IsDisposing) {
				return;
			}

			if (TAnimation.IsAnimation) {
				Transform = new Vector2(TAnimation.Update(gameTime), Transform.Y);
				IsRenderListItems = true;
				if (IsCalcValueInAnimation) {
					Value = CalcCenterSliderValue();
				}
			}

			if (LoadingAnimation.IsAnimation) {
				Transform = new Vector2(Transform.X, LoadingAnimation.Update(gameTime));
				IsRenderListItems = true;
			}

			if (TCollectionIndex != LoaddedEffects.TCollectionIndex) {
				TCollectionIndex = LoaddedEffects.TCollectionIndex;
			} else {
				return;
			}

			TCollection = LoaddedEffects.TCollection;

			// A touch is handled only if it is already captured or begins inside ItemsRectf.
			if (TCollection.Count != 0) {
				bool BorderTouch = (
					IsTouchCaptured || ItemsRectf.Contains(TCollection[0].Position)
					) && !IsDontTouch;
				if (BorderTouch == false) {
					return;
				}
			} else {
				return;
			}

			TouchLoc = TCollection[0];
			PrevLoc = new TouchLocation();
			// A touch with no previous location is a new press; it stops any running scroll
			// animation and captures.
			bool DragStart = !TouchLoc.TryGetPreviousLocation(out PrevLoc);
			bool Drag = (
						   !DragStart &&
						   IsTouchCaptured &&
						   TouchLoc.State != TouchLocationState.Released &&
						   (PrevLoc.State == TouchLocationState.Moved || PrevLoc.State == TouchLocationState.Pressed)
					  );
			bool DragComplited = (
									TouchLoc.State == TouchLocationState.Released &&
									IsTouchCaptured
								 );

			if (DragStart) {
				TAnimation.Stop();
				DragStarted();
			}

			if (Drag) {
				if (TouchLoc.Position != PrevLoc.Position) {
					Drag_(); ;
				}
			}

			if (DragComplited) {
				DragCompleted();
				if (IsCalcValueInAnimation) {
					Value = CalcCenterSliderValue();
				}
			}

			bool IsSliderClick = DragComplited == true ? ClickDistance < SliderMoventmentClickTolerance : false;

			base.Update(gameTime);
		}

		/// <summary>
		/// Example with pitch 40, item width 20 and ItemsRectf width 300: Transform.X 100 gives
		/// -(100-150)/40 = 1.25, minus 0.25 = 1 as the real value. With 5 titles, the default
		/// result is 1 - 2 = -1.
		/// </summary>
		private float CalcCenterSliderValue(bool realValue = false) {
			float Center =
				(float)Math.Round(-(Transform - ItemsRectfSizeOrigin).X / ItemSizeWidth_ItemLeftMargin, 3);
			Center -= ItemRatioOrigin;
			if (!realValue) { Center -= LstTitlesCountCenter; }
			return Center;
		}

		private void DragStarted() {
			if (TouchCaptureStarted != null) {
				TouchCaptureStarted(this, null);
			}

			IsTouchCaptured = true;
			DragStartPos = TouchLoc.Position;
			ClickDistance = 0;
			LastDragDistance = 0;
		}

		/// <summary>
		/// Moves the strip by the horizontal finger delta, clamped to the scroll limits.
		/// </summary>
		private void Drag_() {
			// Computed before the move, so Value lags one frame during a drag.
			Value = CalcCenterSliderValue();

			Vector2 Delta = (TouchLoc.Position - PrevLoc.Position);
			LastDragDistance = Delta.X;
			Transform.X += Delta.X;

			if (Transform.X >= MinTransformX) {
				Transform.X = MinTransformX;
			}

			if (Transform.X <= MaxTransformX) {
				Transform.X = MaxTransformX;
			}

			IsRenderListItems = true;
		}

		/// <summary>
		/// On release, a fast last movement starts a fling animation that snaps afterwards in Near
		/// modes. A slow release snaps at once in Near mode; otherwise TouchCaptureFinished is
		/// raised immediately.
		/// </summary>
		private void DragCompleted() {
			SendTouchCaptureFinished = true;
			IsTouchCaptured = false;
			DragEndPos = TouchLoc.Position;
			// Adds the press-to-release distance only while still under the click tolerance.
			if (ClickDistance < SliderMoventmentClickTolerance) {
				ClickDistance += Vector2.Distance(DragStartPos, DragEndPos);
			}

			float x = LastDragDistance;

			// OnlyAnimationNear uses its own threshold, inclusive; the other modes use
			// AnimationMinDistance, exclusive.
			if (SliderSelectMode == SliderSelectModes.OnlyAnimationNear &&
			   Math.Abs(x) >= AnimationNearMinDistance ||
			   SliderSelectMode != SliderSelectModes.OnlyAnimationNear &&
			   Math.Abs(x) > AnimationMinDistance) {
				float InitX = Transform.X;
				float TargetX = Transform.X + x * PlatformSpec.GetScaledSizeIfDemo(PlatformSpec.SwipeMultiplier * PlatformSpec.Scale);
				if (TargetX >= MinTransformX) {
					TargetX = MinTransformX;
				}
				if (TargetX <= MaxTransformX) {
					TargetX = MaxTransformX;
				}

				TAnimation.Init(InitX, TargetX, 0, ItemsRectf.Width,
							 Quadratic.EaseOut, MaxDuralation);
				IsSelectNearValue = true;
			} else if (SliderSelectMode == SliderSelectModes.Near) {
				SelectNearValue();
				IsRenderListItems = true;
			} else {
				if (SendTouchCaptureFinished) {
					if (TouchCaptureFinished != null) {
						TouchCaptureFinished(this, null);
					}
					SendTouchCaptureFinished = false;
				}
			}
		}

		/// <summary>
		/// Animates to the nearest whole item. Example with pitch 40: real value 1.3 at Transform.X
		/// 88 has fraction 0.3, so the target is 88 + 12 = 100, which is item 1. A fraction of 0.7
		/// instead moves left to the next item.
		/// </summary>
		private void SelectNearValue() {
			float dCenter = Math.Abs(CalcCenterSliderValue(realValue: true));

			float Integer = (int)dCenter;
			float Decimal = dCenter - Integer;

			float InitX = Transform.X;
			float TargetX = 0;

			if (Decimal <= 0.5f) {
				TargetX = Transform.X + ItemSizeWidth_ItemLeftMargin * Decimal;
			} else {
				TargetX = Transform.X - ItemSizeWidth_ItemLeftMargin * (1 - Decimal);
			}

			// Already aligned: no animation is started, so Value is settled and the pending finish
			// event is raised here, and IsSelectNearValue stays as it was.
			if (Transform.X == TargetX) {
				Value = CalcCenterSliderValue();
				if (SendTouchCaptureFinished) {
					if (TouchCaptureFinished != null) {
						TouchCaptureFinished(this, null);
					}
					SendTouchCaptureFinished = false;
				}
				return;
			}

			if (TargetX >= MinTransformX) {
				TargetX = MinTransformX;
			}

			if (TargetX <= MaxTransformX) {
				TargetX = MaxTransformX;
			}

			IsSelectNearValue = false;
			TAnimation.Init(InitX, TargetX, 0, ItemsRectf.Width,
				Quadratic.EaseOut, MaxDuralation);
		}

		/// <summary>
		/// Example with MinTransformX 140 and pitch 40: selectValue 2 gives 140 - 80 = 60, which
		/// CalcCenterSliderValue reads back as real value 2. The target is clamped to the list
		/// ends.
		/// </summary>
		public void SelectValue(float selectValue, bool animated = true) {
			TAnimation.Stop();
			float ItemValue = ItemSizeWidth_ItemLeftMargin * (selectValue);
			ItemValue = MinTransformX - ItemValue;
			float InitX = Transform.X;
			float TargetX = ItemValue;
			if (TargetX >= MinTransformX) {
				TargetX = MinTransformX;
			}

			if (TargetX <= MaxTransformX) {
				TargetX = MaxTransformX;
			}

			if (!animated) {
				Transform.X = TargetX;
				IsRenderListItems = true;
				Value = CalcCenterSliderValue();
			} else {
				TAnimation.Init(InitX, TargetX, 0, ItemsRectf.Width,
							 Quadratic.EaseOut, MaxDuralation);
			}
		}

		/// <summary>
		/// Slides the ticks up from the bottom of the screen to their place by animating
		/// Transform.Y; DrawListItems staggers them.
		/// </summary>
		private void StartLoadAnimation() {
			float InitY = PlatformSpec.RealResolution.Height;
			float TargetY = 0;
			LoadingAnimation.Init(InitY, TargetY, Quadratic.EaseOut, LoadingAnimMaxDuralation);
		}

		/// <summary>
		/// The reverse of StartLoadAnimation: ticks slide down off the screen.
		/// </summary>
		private void StartUnLoadAnimation() {
			float InitY = 0;
			float TargetY = PlatformSpec.RealResolution.Height;
			LoadingAnimation.Init(InitY, TargetY, Quadratic.EaseOut, LoadingAnimMaxDuralation);
		}

		/// <summary>
		/// Only Enabled is checked. The tick strip is re-rendered when marked dirty, then the three
		/// layers are composited, with the component matrix if one is active.
		/// </summary>
		public override void Draw(GameTime gameTime) {
			if (Enabled == false) {
				return;
			}

			if (IsRenderListItems) {
				IsRenderListItems = false;
				GraphicsDevice.SetRenderTarget(RT2dItems);
				{
					DrawListItems();
				}
				GraphicsDevice.SetRenderTarget(null);
			}

			if (IsComponentAnimation) {
				SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, null, null, null, null, MatrixComponentAnimation);
			} else {
				SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
			}

			SBatch.Draw(RT2dControl, RT2dControlLocation, Color.White);
			SBatch.Draw(RT2dItemsBg, RT2dItemsBgLocation, Color.White);
			SBatch.Draw(RT2dItems, RT2dItemsLocation, Color.White);

			// The center indicator is hidden during a load or unload animation and drawn as a line
			// spanning the items height inside the borders.
			if (!LoadingAnimation.IsAnimation) {
				SBatch.Draw(Text2dPoint, CenterIndicatorPos, null, CenterIndicatorColor, 0.0f, new Vector2(0.5f, 0.5f),
				new Vector2(RulerLineWidth, ItemsRectf.Height - BorderThickness * 2.0f), SpriteEffects.None, 1f);
			}

			SBatch.End();
			base.Draw(gameTime);
		}

		private void DrawBg() {
			GraphicsDevice.Clear(ControlBgColor);
		}

		/// <summary>
		/// The helper renders the gradient and border into RT2dItemsBg and runs the callback to
		/// draw both icons, positioned relative to that target.
		/// </summary>
		private void DrawItemsBg() {
			XnaHelper.DrawItemsBgGradient(ref RT2dItemsBg, ItemsBgRectf.Width, ItemsBgRectf.Height,
				CornerRadius, BorderThickness, GradientColor, BorderColor, () => {
					SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
					SBatch.Draw(Text2dLeftIcon, new Vector2(BorderThickness + IconMargin,
						ItemsRectf.Height / 2.0f - LeftIconSize.Height / 2.0f), null, Color.White, 0.0f,
						Vector2.Zero, ScaleText2dLeftIcon, SpriteEffects.None, 1f);

					SBatch.Draw(Text2dRightIcon, new Vector2(ItemsBgRectf.Width - RightIconSize.Width -
						BorderThickness - IconMargin, ItemsRectf.Height / 2.0f -
						RightIconSize.Height / 2.0f), null, Color.White, 0.0f, Vector2.Zero,
						ScaleText2dRightIcon, SpriteEffects.None, 1f);
					SBatch.End();
				});
		}

		/// <summary>
		/// Draws only the ticks that can be visible. Example with pitch 40 and Transform.X -20:
		/// Center 0.5 gives FirstIndex 0, and Endf 7.5 gives LastIndex 8, clamped to the title
		/// count.
		/// </summary>
		private void DrawListItems() {
			GraphicsDevice.Clear(Color.Transparent);

			// Local copies shadow the Transform field and the Value property, so drawing never
			// changes them.
			Vector2 Transform = this.Transform;

			float Center = (-Transform.X / ItemSizeWidth_ItemLeftMargin);
			int FirstIndex = (int)Center;
			int LastIndex = (int)Math.Ceiling(Center + Endf);

			if (FirstIndex < 0) { FirstIndex = 0; }

			if (LastIndex > LstTitles.Count) { LastIndex = LstTitles.Count; }

			float YTransform = Transform.Y;
			float Value = 0;

			if (LoadingAnimation.IsAnimation) {
				// During loading, item i is offset by Transform.Y times (LastIndex - i) /
				// (LastIndex - FirstIndex). With indices 0 to 4 that is 1.0 for the first item
				// down to 0.2 for the last, so items arrive one after another.
				Value = ((float)1 / ((float)LastIndex - (float)FirstIndex));
			}

			for (int i = FirstIndex; i < LastIndex; ++i) {

				if (LoadingAnimation.IsAnimation) {
					YTransform = Transform.Y * (Value * ((float)LastIndex - (float)i));
				}

				DrawListItem(new Vector2(Transform.X +
					i * ItemSize.Width + i * ItemLeftMargin, YTransform + ItemsRectfSizeOrigin.Y - ItemSizeOrigin.Y), LstTitles[i],
					Color.Transparent, i, LastIndex - i);
			}
		}

		/// <summary>
		/// Draws one tick centered in its cell. Indices divisible by 5 get a taller line (0.45 of
		/// the item height instead of 0.28) and their title.
		/// </summary>
		private void DrawListItem(Vector2 pos, string content, Color color, int index, int count) {
			bool IsBigLine = index % 5 == 0;

			SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
			float LineScaleFactor = IsBigLine ? 0.45f : 0.28f;

			// Example: step 25.5 and index 4 give 102, so RgbMod 0 yields colour (102, 153, 153).
			int ColorMod = (int)(index * ColorRatio);

			switch (RgbMod) {
				case 0: RulerColor = Color.FromNonPremultiplied(ColorMod, 255 - ColorMod, 255 - ColorMod, 255); break;
				case 1: RulerColor = Color.FromNonPremultiplied(255 - ColorMod, ColorMod, 255 - ColorMod, 255); break;
				case 2: RulerColor = Color.FromNonPremultiplied(255 - ColorMod, 255 - ColorMod, ColorMod, 255); break;

			}
			SBatch.Draw(Text2dPoint, pos + ItemSizeOrigin, null, RulerColor, 0.0f, new Vector2(0.5f, 0.5f),
				new Vector2(RulerLineWidth, ItemSize.Height * LineScaleFactor), SpriteEffects.None, 1f);
			SBatch.End();

			if (IsBigLine == true) {
				SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
				Vector2 ContentSize = Font.MeasureString(content) * TextScale / 2.0f;
				// The title is centered horizontally on the tick, and vertically on
				// ItemSize.Height divided by TextCenter.
				SBatch.DrawString(Font, content, pos + new Vector2(ItemSizeOrigin.X - ContentSize.X,
					(ItemSize.Height / TextCenter) - ContentSize.Y), TextColor, 0.0f, Vector2.Zero, TextScale, SpriteEffects.None, 1f);
				SBatch.End();
			}
		}

		protected override void Dispose(bool disposing) {
			base.Dispose(disposing);
		}

		protected override void UnloadContent() {
			base.UnloadContent();
		}

		/// <summary>
		/// GetInvocationList returns a separate array, so removing handlers inside the loop is
		/// allowed.
		/// </summary>
		private void ClearAllDelegatesOfTheEventHandler() {
			if (TouchCaptureStarted != null) {
				foreach (var del in TouchCaptureStarted.GetInvocationList()) {
					TouchCaptureStarted -= (EventHandler)del;
				}
			}

			if (TouchCaptureFinished != null) {
				foreach (var del in TouchCaptureFinished.GetInvocationList()) {
					TouchCaptureFinished -= (EventHandler)del;
				}
			}
		}

		/// <summary>
		/// Removes the component from the game, detaches all event handlers, stops the animations
		/// and disposes every texture and render target it created. ComponentAnimation calls it
		/// when a disposing animation ends.
		/// </summary>
		public void Unload() {
			Enabled = false;
			Visible = false;
			Game.Components.Remove(this);
			ClearAllDelegatesOfTheEventHandler();
			TAnimation.Unload();
			LoadingAnimation.Unload();
			if (TransformAnimationComp != null) {
				TransformAnimationComp.Unload();
			}
			if (ScaleAnimationComp != null) {
				ScaleAnimationComp.Unload();
			}
			RT2dControl.Dispose();
			RT2dControl = null;
			RT2dItems.Dispose();
			RT2dItems = null;
			RT2dItemsBg.Dispose();
			RT2dItemsBg = null;
			Text2dPoint.Dispose();
			Text2dPoint = null;
			Text2dLeftIcon.Dispose();
			Text2dLeftIcon = null;
			Text2dRightIcon.Dispose();
			Text2dRightIcon = null;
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
