/*
 * Draws a horizontal ruler-style slider whose ticks scroll under a fixed center line, and turns
 * their scroll offset into a selected value. Transform.X holds the offset of the tick strip inside
 * the items rectangle, clamped so that either the first or the last tick can sit under the center
 * line. Update moves that offset from touch drags and from TAnimation flings or snaps, and
 * CalcCenterSliderValue converts it into the item under the center. Drawing is layered through
 * three render targets: the background and icon frame are rendered on load or resize, while the
 * tick strip is re-rendered only when IsRenderListItems is set. LoadContent must run before
 * Update, Draw, ReSize or SelectValue, since it builds the geometry and animations they use, and
 * Unload disposes the targets and textures and detaches the component.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using SharedClasses;
using System;
using System.Collections.Generic;
using XNAAnimation;

namespace XnaUI
{
    public class UIRulerSlider : DrawableGameComponent
    {
        /// <summary>
        /// Fling thresholds in pixels: a release whose last-frame horizontal movement passes one of
        /// these starts a fling animation instead of an immediate snap, and SliderSelectMode picks
        /// which one applies.
        /// </summary>
        private readonly float AnimationMinDistance = PlatformSpec.GetScaledSizeIfDemo(PlatformSpec.AnimationMinDistance * PlatformSpec.Scale);
        private readonly float AnimationNearMinDistance = PlatformSpec.GetScaledSizeIfDemo(PlatformSpec.AnimationNearMinDistance * PlatformSpec.Scale);
        private readonly float SliderMoventmentClickTolerance = PlatformSpec.ClickTolerance;

        /// <summary>
        /// When true, Value is recomputed on every frame of TAnimation, so readers see the passing
        /// value during a fling rather than only the final one.
        /// </summary>
        public bool IsCalcValueInAnimation = true;

        /// <summary>
        /// Measured once in LoadContent only to get a line height for the font, from which
        /// TextScale is derived.
        /// </summary>
        public string FullText = "-111110-";

        private SpriteBatch SBatch;
        /// <summary>
        /// Holds the flat background, rendered in LoadContent and ReSize.
        /// </summary>
        private RenderTarget2D RT2dControl;
        /// <summary>
        /// Holds the tick strip; Draw re-renders it only when IsRenderListItems is set.
        /// </summary>
        private RenderTarget2D RT2dItems;
        /// <summary>
        /// Holds the rounded items frame with the two icons.
        /// </summary>
        private RenderTarget2D RT2dItemsBg;
        private Texture2D Text2dPoint;
        private Texture2D Text2dLeftIcon;
        private Texture2D Text2dRightIcon;
        private SpriteFont Font;

        private Margin ItemsBgPadding;
        private Rectanglef ItemsBgRectf;
        private string LeftIconPath;
        private string RightIconPath;
        private bool IsSelectNearValue;
        /// <summary>
        /// Dirty flag set by anything that moves Transform; Draw clears it after re-rendering
        /// RT2dItems.
        /// </summary>
        private bool IsRenderListItems;
        /// <summary>
        /// X movement of the most recent drag frame only, not of the whole drag; DragCompleted uses
        /// it as the fling speed.
        /// </summary>
        private float LastDragDistance;
        /// <summary>
        /// Offset of the tick strip inside RT2dItems: X is the scroll position, and Y is the
        /// vertical offset driven by LoadingAnimation.
        /// </summary>
        private Vector2 Transform;
        /// <summary>
        /// MinTransformX is the upper bound of Transform.X (first item centered) and MaxTransformX
        /// the lower bound (last item centered); every clamp tests &gt;= against Min and &lt;=
        /// against Max.
        /// </summary>
        private float MinTransformX;
        private float MaxTransformX;
        private Vector2 DragStartPos;
        private Vector2 DragEndPos;
        private float ClickDistance;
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
        /// Pitch from one tick to the next; positioning, value conversion and snapping all multiply
        /// or divide by it.
        /// </summary>
        private float ItemSizeWidth_ItemLeftMargin;
        /// <summary>
        /// ItemRatio is the item width as a fraction of the pitch; half of it is the distance from
        /// an item's left edge to its center, in pitch units.
        /// </summary>
        private float ItemRatio;
        private float ItemRatioOrigin;
        private Vector2 ItemsRectfSizeOrigin;
        /// <summary>
        /// Half of (count - 1); subtracting it makes Value run from -(N-1)/2 to (N-1)/2, for
        /// example from -2 to 2 with five titles.
        /// </summary>
        private float LstTitlesCountCenter;
        private Vector2 _Padding;
        /// <summary>
        /// Number of pitches that fit across the items rectangle, used to bound the range of items
        /// drawn.
        /// </summary>
        private float Endf;
        private float TextScale;
        private bool _IsDontTouch;

        public bool IsDisposing { get; private set; }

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
        public Color RulerColor;
        public Color CenterIndicatorColor;
        public Color BorderColor;
        public Color GradientColor;

        public float ItemLeftMargin;
        public Margin Padding;
        public Sizef ItemSize;
        public SliderSelectModes SliderSelectMode;

        private Vector2Animation TransformAnimationComp;
        private FloatAnimation ScaleAnimationComp;

        /// <summary>
        /// Setting this drops any current capture without raising TouchCaptureFinished.
        /// </summary>
        public bool IsDontTouch
        {
            get
            {
                return _IsDontTouch;
            }

            set
            {
                _IsDontTouch = value;
                if (_IsDontTouch)
                {
                    IsTouchCaptured = false;
                }
            }
        }

        public List<string> LstTitles { get; private set; }
        public FloatAnimation TAnimation { get; private set; }
        public FloatAnimation LoadingAnimation { get; private set; }
        public Rectanglef Rectf { get; private set; }
        public Rectanglef ItemsRectf { get; private set; }
        public bool IsTouchCaptured { get; private set; }
        public float Value { get; private set; }

        public event EventHandler TouchCaptureStarted;
        public event EventHandler TouchCaptureFinished;

        /// <summary>
        /// Last shared touch snapshot index seen; starting at -1 makes the first Update read the
        /// snapshot.
        /// </summary>
        private int TCollectionIndex = -1;

        /// <summary>
        /// The rectangle is scaled by PlatformSpec.Scale here; Value holds the raw selected index
        /// only until LoadContent converts it to the centered range.
        /// </summary>
        public UIRulerSlider(Game game, Rectanglef rect, List<string> lstTitles, string leftIconPath, string rightIconPath, int selectedIndex) : base(game)
        {
            Rectf = rect.Scale(PlatformSpec.Scale);
            LstTitles = lstTitles;
            Value = selectedIndex;
            LeftIconPath = leftIconPath;
            RightIconPath = rightIconPath;
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        protected override void LoadContent()
        {
            // The SpriteBatch comes from the game's service container, so one must be registered
            // before content loads.
            SBatch = (SpriteBatch)Game.Services.GetService(typeof(SpriteBatch));

            XnaHelper.LoadTexture(out Text2dLeftIcon, LeftIconPath);
            XnaHelper.LoadTexture(out Text2dRightIcon, RightIconPath);

            // Each icon is scaled so its drawn height is ItemSize.Height times IconScale; a
            // 120-pixel-high texture with item height 60 and IconScale 0.5 gets scale 0.25 and
            // draws 30 pixels high. ItemSize and IconScale must be set before LoadContent.
            ScaleText2dLeftIcon = ItemSize.Height / Text2dLeftIcon.Height * IconScale;
            ScaleText2dRightIcon = ItemSize.Height / Text2dRightIcon.Height * IconScale;

            LeftIconSize = new Sizef((Text2dLeftIcon.Width * ScaleText2dLeftIcon), (Text2dLeftIcon.Height * ScaleText2dLeftIcon));
            RightIconSize = new Sizef((Text2dRightIcon.Width * ScaleText2dRightIcon), (Text2dRightIcon.Height * ScaleText2dRightIcon));

            // ItemsBgPadding is read before the icons widen Padding, so the frame uses the plain
            // padding while the tick area is further inset by each icon's width plus 1.5 icon
            // margins. Running this again would widen Padding a second time.
            ItemsBgPadding = Padding;
            Padding.Left += LeftIconSize.Width + IconMargin * 1.5f;
            Padding.Right += RightIconSize.Width + IconMargin * 1.5f;

            ItemsBgRectf = new Rectanglef(ItemsBgPadding.Left + Rectf.X,
                                         ItemsBgPadding.Top + Rectf.Y,
                                         Rectf.Width - (ItemsBgPadding.Left + ItemsBgPadding.Right),
                                         Rectf.Height - (ItemsBgPadding.Top + ItemsBgPadding.Bottom));

            ItemsRectf = new Rectanglef(Padding.Left + Rectf.X,
                                       Padding.Top + Rectf.Y,
                                       Rectf.Width - (Padding.Left + Padding.Right),
                                       Rectf.Height - (Padding.Top + Padding.Bottom));

            RT2dControl = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)Rectf.Width, (int)Rectf.Height);
            RT2dItems = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ItemsRectf.Width, (int)ItemsRectf.Height);
            RT2dItemsBg = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ItemsBgRectf.Width, (int)ItemsBgRectf.Height);

            // A 1x1 white texture, stretched by the draw scale into the ruler ticks and the center
            // indicator line.
            Text2dPoint = XnaHelper.CreateTexture2d(GraphicsDevice, 1, 1);
            Text2dPoint.SetData(new int[1] { -1 });

            XnaHelper.SetDefaultGradintParams();

            Font = LoaddedEffects.GetFont(ItemSize.Height / 3);

            Vector2 fontSize = Font.MeasureString(FullText);
            // The font is fetched near a third of the item height, and TextScale corrects it to
            // exactly that height as measured on FullText.
            TextScale = ItemSize.Height / 3f / fontSize.Y;
            ItemSizeV = new Vector2(ItemSize.Width, ItemSize.Height);
            ItemSizeOrigin = new Vector2(ItemSize.Width / 2f, ItemSize.Height / 2f);
            ItemSizeWidth_ItemLeftMargin = ItemSize.Width + ItemLeftMargin;
            ItemRatio = ItemSize.Width / ItemSizeWidth_ItemLeftMargin;
            ItemRatioOrigin = ItemRatio / 2f;
            ItemsRectfSizeOrigin = new Vector2(ItemsRectf.Width / 2f, ItemsRectf.Height / 2f);
            LstTitlesCountCenter = (LstTitles.Count - 1) / 2f;
            _Padding = new Vector2(-Padding.Left, 0f);
            Endf = ItemsRectf.Width / ItemSizeWidth_ItemLeftMargin;

            // Bounds that center the first or the last item. With items width 300, item width 20,
            // margin 10 (pitch 30) and five titles: contentWidth = 5*20 + 5*10 - 10 = 140,
            // MinTransformX = 150 - 10 = 140, MaxTransformX = -140 + 150 + 10 = 20, and item 4's
            // center then sits at 20 + 4*30 + 10 = 150, the middle.
            MinTransformX = ItemsRectf.Width / 2f - ItemSizeOrigin.X;
            float contentWidth = LstTitles.Count * ItemSize.Width + LstTitles.Count * ItemLeftMargin;
            contentWidth -= ItemLeftMargin;
            MaxTransformX = -contentWidth + ItemsRectf.Width / 2f + ItemSizeOrigin.X;

            // This sets Transform.Y to zero; the X given here is replaced by the selection below.
            Transform = new Vector2(ItemsRectf.Width / 2f - contentWidth / 2f, 0f);

            TAnimation = new FloatAnimation();
            // The finished handler is wired before any animation can run, so every fling and snap
            // ends there.
            TAnimation.Finished += TAnimation_Finished;
            LoadingAnimation = new FloatAnimation();

            // Background and icon frame are static and drawn here; the tick strip is drawn later
            // by Draw because SelectValue sets IsRenderListItems.
            GraphicsDevice.SetRenderTarget(RT2dControl);
            DrawBg();
            DrawItemsBg();
            GraphicsDevice.SetRenderTarget(null);

            RT2dControlLocation = Rectf.Location;
            RT2dItemsLocation = ItemsRectf.Location;
            RT2dItemsBgLocation = ItemsBgRectf.Location;
            // X lands on the horizontal center of ItemsRectf, the Rectf center plus (Padding.Left
            // - Padding.Right) / 2; Y is the center of the whole control.
            CenterIndicatorPos = Rectf.Center + new Vector2(-(Padding.Right - Padding.Left) / 2f, 0f);

            // SelectValue takes a raw index, so the constructor's selectedIndex is centered
            // without animation; Value is then rewritten in the centered range, so index 3 of five
            // titles becomes 1.
            Transform.X = MaxTransformX;
            SelectValue(Value, false);
            Value = CalcCenterSliderValue(false);

            base.LoadContent();
        }

        public void ReSize(Rectanglef rect)
        {
            // The raw index under the center is read before any geometry changes, so the same item
            // can be re-centered afterwards.
            var currValue = CalcCenterSliderValue(true);
            rect = rect.Scale(PlatformSpec.Scale);
            bool isSizeChanged = rect.X != Rectf.X || rect.Y != Rectf.Y ||
                                 rect.Width != Rectf.Width || rect.Height != Rectf.Height;

            // True for any change of width or height; a pure move only updates the rectangles and
            // draw locations.
            bool isItemsRectWidthChanged = rect.Width != Rectf.Width || rect.Height != Rectf.Height;

            if (isSizeChanged)
            {
                Rectf = rect;

                ItemsBgRectf = new Rectanglef(ItemsBgPadding.Left + Rectf.X,
                                             ItemsBgPadding.Top + Rectf.Y,
                                             Rectf.Width - (ItemsBgPadding.Left + ItemsBgPadding.Right),
                                             Rectf.Height - (ItemsBgPadding.Top + ItemsBgPadding.Bottom));

                ItemsRectf = new Rectanglef(Padding.Left + Rectf.X,
                                           Padding.Top + Rectf.Y,
                                           Rectf.Width - (Padding.Left + Padding.Right),
                                           Rectf.Height - (Padding.Top + Padding.Bottom));

                _Padding = new Vector2(-Padding.Left, 0f);

                RT2dControlLocation = Rectf.Location;
                RT2dItemsLocation = ItemsRectf.Location;
                RT2dItemsBgLocation = ItemsBgRectf.Location;
                CenterIndicatorPos = Rectf.Center + new Vector2(-(Padding.Right - Padding.Left) / 2f, 0f);
            }

            if (isItemsRectWidthChanged)
            {
                RT2dControl.Dispose();
                RT2dControl = null;
                RT2dControl = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)Rectf.Width, (int)Rectf.Height);

                RT2dItems.Dispose();
                RT2dItems = null;
                RT2dItems = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ItemsRectf.Width, (int)ItemsRectf.Height);

                RT2dItemsBg.Dispose();
                RT2dItemsBg = null;
                RT2dItemsBg = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ItemsBgRectf.Width, (int)ItemsBgRectf.Height);

                ItemsRectfSizeOrigin = new Vector2(ItemsRectf.Width / 2f, ItemsRectf.Height / 2f);
                Endf = ItemsRectf.Width / ItemSizeWidth_ItemLeftMargin;

                MinTransformX = ItemsRectf.Width / 2f - ItemSizeOrigin.X;
                float contentWidth = LstTitles.Count * ItemSize.Width + LstTitles.Count * ItemLeftMargin;
                contentWidth -= ItemLeftMargin;
                MaxTransformX = -contentWidth + ItemsRectf.Width / 2f + ItemSizeOrigin.X;

                // In Near mode the reselected, possibly fractional index is then snapped to the
                // closest item, which may start a snap animation.
                if (SliderSelectMode == SliderSelectModes.Near)
                {
                    SelectValue(currValue, false);
                    SelectNearValue();
                }
                else
                {
                    SelectValue(currValue, false);
                }

                // The render targets were recreated empty, so background, frame and strip are
                // redrawn now instead of waiting for Draw.
                GraphicsDevice.SetRenderTarget(RT2dControl);
                DrawBg();
                DrawItemsBg();

                GraphicsDevice.SetRenderTarget(RT2dItems);
                DrawListItems();
                GraphicsDevice.SetRenderTarget(null);
            }
        }

        /// <summary>
        /// Inverse of the constructor's scaling, returning the rectangle in unscaled units.
        /// </summary>
        public Rectanglef GetRectf()
        {
            return new Rectanglef(Rectf.X / PlatformSpec.Scale, Rectf.Y / PlatformSpec.Scale, Rectf.Width / PlatformSpec.Scale, Rectf.Height / PlatformSpec.Scale);
        }

        /// <summary>
        /// Runs when TAnimation ends. In the near-snapping modes a fling leaves IsSelectNearValue
        /// set, so the first finish starts a snap; SelectNearValue clears the flag only when it
        /// starts an animation, and this then returns to wait for the snap's own finish. The final
        /// pass stores Value and raises TouchCaptureFinished once for the gesture.
        /// </summary>
        private void TAnimation_Finished(object sender, EventArgs e)
        {
            if (SliderSelectMode == SliderSelectModes.Near || SliderSelectMode == SliderSelectModes.OnlyAnimationNear)
            {
                if (IsSelectNearValue)
                {
                    SelectNearValue();
                    if (!IsSelectNearValue)
                    {
                        return;
                    }
                }
            }

            Value = CalcCenterSliderValue(false);

            if (SendTouchCaptureFinished)
            {
                TouchCaptureFinished?.Invoke(this, null);
                SendTouchCaptureFinished = false;
            }
        }

        /// <summary>
        /// Remembered from SetMatrixAnimation and carried out by ComponentAnimation when the
        /// translation ends.
        /// </summary>
        bool IsHide;
        bool IsDispose;

        /// <summary>
        /// Uses centered animation but you need to set rect manualy instead of set the rect in the constructor.
        /// </summary>
        public void SetMatrixAnimation(AnimationFunction sAnimFunc, AnimationFunction tAnimFunc, float sFrom, float sTo,
            Vector2 tFrom, Vector2 tTo, float duralation, float delay, bool isHide = false, bool isDispose = false)
        {
            // Once a dispose animation has been requested, later animation requests are ignored.
            if (IsDisposing) { return; }

            if (isDispose)
            {
                IsDisposing = true;
            }

            // Enabled and Visible are forced on so a hidden component can animate back in.
            Enabled = true;
            Visible = true;

            TransformAnimationComp = new Vector2Animation();
            ScaleAnimationComp = new FloatAnimation();
            IsHide = isHide;
            IsDispose = isDispose;

            IsComponentAnimation = true;
            // Scale and translation share duration and delay, so they run in step.
            ScaleAnimationComp.Init(sFrom, sTo, sAnimFunc, duralation, false, false, delay);
            TransformAnimationComp.Init(tFrom, tTo, tAnimFunc, duralation, false, false, delay);
        }

        // This Scale function uses left top origin, we need it to be center origin.
        // So, we need to move it to left by half of the component width, then expand or shrink it, 
        // then move it back to right by half of the component width.
        // we used Rectf because the scaled slider is animated (used game vector2 animation - expanded or shrinked)
        // So, this is why we used two matrix (TransformAnimationComp + ScaleAnimationComp)

        // Note: MonoGame Matrix compines the matrixes like XNA.
        private void ComponentAnimation(GameTime gameTime)
        {
            // While translation runs, a non-zero scale uses the centered scale matrix; a scale of
            // exactly 0, which is also what remains once the scale animation has stopped, falls
            // back to translation only. The scale origin is the top center of Rectf, since the Y
            // translation uses Rectf.Y rather than its center.
            if (TransformAnimationComp.IsAnimation)
            {
                float value = 0f;
                if (ScaleAnimationComp.IsAnimation)
                {
                    value = ScaleAnimationComp.Update(gameTime);
                }

                if (value != 0)
                {
                    Vector2 value2 = TransformAnimationComp.Update(gameTime);
                    MatrixComponentAnimation = Matrix.CreateTranslation(new Vector3(-(Rectf.X + Rectf.Width / 2f), -Rectf.Y, 0)) *
                                               Matrix.CreateScale(new Vector3(value, value, 1f)) * Matrix.CreateTranslation(new Vector3((Rectf.X + Rectf.Width / 2f), Rectf.Y, 0)) *
                                               Matrix.CreateTranslation(new Vector3(value2, 0f));
                }
                else
                {
                    MatrixComponentAnimation = Matrix.CreateTranslation(new Vector3(TransformAnimationComp.Update(gameTime), 1f));
                }
            }
            else
            {
                // When translation ends the matrix stops being applied, and a pending hide or
                // dispose request is carried out now.
                IsComponentAnimation = false;

                if (IsHide)
                {
                    Enabled = false;
                    Visible = false;
                }

                if (IsDispose)
                {
                    Unload();
                }
            }
        }

        public override void Update(GameTime gameTime)
        {
            // Component animation runs before the IsDisposing check so a dispose animation can
            // finish and call Unload; the check then stops all further work on released resources.
            if (IsComponentAnimation)
            {
                ComponentAnimation(gameTime);
            }

            if (IsDisposing) { return; }

            if (TAnimation.IsAnimation)
            {
                // A fling or snap drives X, while LoadingAnimation below drives Y independently.
                Transform = new Vector2(TAnimation.Update(gameTime), Transform.Y);
                IsRenderListItems = true;

                if (IsCalcValueInAnimation)
                {
                    Value = CalcCenterSliderValue(false);
                }
            }

            if (LoadingAnimation.IsAnimation)
            {
                Transform = new Vector2(Transform.X, LoadingAnimation.Update(gameTime));
                IsRenderListItems = true;
            }

            // Touches come from a shared snapshot, and processing continues only when its index
            // changed, so each snapshot is handled once. These early returns also skip
            // base.Update.
            if (TCollectionIndex != LoaddedEffects.TCollectionIndex)
            {
                TCollectionIndex = LoaddedEffects.TCollectionIndex;
            }

            else
            {
                return;
            }

            TCollection = LoaddedEffects.TCollection;

            // Only the first touch counts, and it must be inside ItemsRectf unless a drag is
            // already captured, so a captured drag can continue outside the control. IsDontTouch
            // ignores all touches.
            if (TCollection.Count != 0 && !IsDontTouch)
            {
                if (IsTouchCaptured || ItemsRectf.Contains(TCollection[0].Position))
                { }
                else
                {
                    return;
                }
            }
            else
            {
                return;
            }

            TouchLoc = TCollection[0];
            PrevLoc = new TouchLocation();

            // A touch with no previous location is a new press. A drag frame needs a captured
            // touch that is still down and was pressed or moving in the previous frame; a release
            // counts only while captured.
            bool dragStarted = !TouchLoc.TryGetPreviousLocation(out PrevLoc);
            bool drag = !dragStarted && IsTouchCaptured && TouchLoc.State != TouchLocationState.Released
                && (PrevLoc.State == TouchLocationState.Moved || PrevLoc.State == TouchLocationState.Pressed);
            bool dragFinished = TouchLoc.State == TouchLocationState.Released && IsTouchCaptured;

            if (dragStarted)
            {
                // A new press stops any fling or snap so the strip stays under the finger.
                TAnimation.Stop();
                DragStarted();
            }

            if (drag && TouchLoc.Position != PrevLoc.Position)
            {
                Drag();
            }

            if (dragFinished)
            {
                DragCompleted();
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// Converts Transform.X into the item index under the center: (W/2 - X) / pitch, rounded to
        /// three decimals, minus half the item ratio. In the bounds example with X = 80: (150 - 80)
        /// / 30 = 2.333, minus (20/30)/2 = 0.333, gives raw 2.0; the centered value also subtracts
        /// (5 - 1)/2 and gives 0.
        /// </summary>
        private float CalcCenterSliderValue(bool realValue = false)
        {
            var item = (float)Math.Round(-(Transform - ItemsRectfSizeOrigin).X / ItemSizeWidth_ItemLeftMargin, 3);
            item -= ItemRatioOrigin;
            if (!realValue) { item -= LstTitlesCountCenter; }

            return (float)item;
        }


        /// <summary>
        /// TouchCaptureStarted is raised before the capture state is set.
        /// </summary>
        private void DragStarted()
        {
            TouchCaptureStarted?.Invoke(this, null);

            IsTouchCaptured = true;
            DragStartPos = TouchLoc.Position;
            ClickDistance = 0f;
            LastDragDistance = 0f;
        }

        private void Drag()
        {
            // Value reflects the position before this frame's movement is applied.
            Value = CalcCenterSliderValue(false);

            var deltaPos = TouchLoc.Position - PrevLoc.Position;

            LastDragDistance = deltaPos.X;

            // Moves the strip by the finger's X delta and clamps it so neither end can be dragged
            // past the center line.
            Transform.X += deltaPos.X;

            if (Transform.X >= MinTransformX) { Transform.X = MinTransformX; }
            if (Transform.X <= MaxTransformX) { Transform.X = MaxTransformX; }
            IsRenderListItems = true;
        }

        /// <summary>
        /// Set by DragCompleted and cleared by whichever path finally raises TouchCaptureFinished,
        /// so the event fires once per released drag.
        /// </summary>
        bool SendTouchCaptureFinished;

        private void DragCompleted()
        {
            SendTouchCaptureFinished = true;

            IsTouchCaptured = false;
            DragEndPos = TouchLoc.Position;

            // ClickDistance was reset to zero at press, so this adds the straight-line distance
            // from press to release while it is below SliderMoventmentClickTolerance.
            if (ClickDistance < SliderMoventmentClickTolerance)
            {
                ClickDistance += Vector2.Distance(DragStartPos, DragEndPos);
            }

            var significantDistance = LastDragDistance;

            // A fast last movement flings: the target is X plus the last delta times the scaled
            // swipe multiplier, clamped, and IsSelectNearValue asks the finished handler to snap
            // afterwards in the near-snapping modes. OnlyAnimationNear uses its own threshold with
            // >=, other modes need more than AnimationMinDistance. A slow release snaps at once in
            // Near mode; otherwise the finish event is raised now.
            if ((SliderSelectMode == SliderSelectModes.OnlyAnimationNear && Math.Abs(significantDistance) >= AnimationNearMinDistance)
               || (SliderSelectMode != SliderSelectModes.OnlyAnimationNear && Math.Abs(significantDistance) > AnimationMinDistance))
            {
                float tFrom = Transform.X;
                float tTo = Transform.X + (significantDistance * PlatformSpec.GetScaledSizeIfDemo(PlatformSpec.SwipeMultiplier * PlatformSpec.Scale));
                if (tTo >= MinTransformX) { tTo = MinTransformX; }
                if (tTo <= MaxTransformX) { tTo = MaxTransformX; }
                TAnimation.Init(tFrom, tTo, 0f, ItemsRectf.Width, Quadratic.EaseOut, MaxDuralation, false, false, 0f);
                IsSelectNearValue = true;
            }
            else if (SliderSelectMode == SliderSelectModes.Near)
            {
                SelectNearValue();
                IsRenderListItems = true;
            }

            else
            {
                if (SendTouchCaptureFinished)
                {
                    TouchCaptureFinished?.Invoke(this, null);
                    SendTouchCaptureFinished = false;
                }
            }
        }

        /// <summary>
        /// Snaps to the closest item from the fractional raw index. At 2.3 the fraction 0.3 moves X
        /// right by 0.3 pitches to reach 2.0; at 2.7 it moves X left by 0.3 pitches to reach 3.0; a
        /// fraction of exactly 0.5 goes down.
        /// </summary>
        private void SelectNearValue()
        {
            var currVal = Math.Abs(CalcCenterSliderValue(true));
            float itemSelect = (int)currVal;
            var itemDec = currVal - itemSelect;

            var tFrom = Transform.X;
            float tTo = 0;
            if (itemDec <= 0.5f)
            {
                tTo = Transform.X + (ItemSizeWidth_ItemLeftMargin * itemDec);
            }
            else
            {
                tTo = Transform.X - (ItemSizeWidth_ItemLeftMargin * (1 - itemDec));
            }

            // Already on an item: Value is stored and any pending finish event raised without
            // animating, and IsSelectNearValue is left as it was.
            if (Transform.X == tTo)
            {
                Value = CalcCenterSliderValue(false);
                if (SendTouchCaptureFinished)
                {
                    TouchCaptureFinished?.Invoke(this, null);
                    SendTouchCaptureFinished = false;
                }
                return;
            }

            if (tTo >= MinTransformX) { tTo = MinTransformX; }
            if (tTo <= MaxTransformX) { tTo = MaxTransformX; }

            // Clearing the flag tells TAnimation_Finished that the coming animation is the snap
            // itself.
            IsSelectNearValue = false;
            TAnimation.Init(tFrom, tTo, 0f, ItemsRectf.Width, Quadratic.EaseOut, MaxDuralation, false, false, 0f);
        }

        /// <summary>
        /// Takes a raw index (0 for the first title), unlike Value, and fractions are allowed. The
        /// target is MinTransformX - index * pitch, clamped, so index 2 in the bounds example gives
        /// 140 - 60 = 80. Without animation Value updates at once; with it, Update and the finished
        /// handler update it.
        /// </summary>
        public void SelectValue(float selectValue, bool animated = true)
        {
            TAnimation.Stop();
            var selValX = ItemSizeWidth_ItemLeftMargin * selectValue;
            selValX = MinTransformX - selValX;

            var tFrom = Transform.X;
            float tTo = selValX;
            if (tTo >= MinTransformX) { tTo = MinTransformX; }
            if (tTo <= MaxTransformX) { tTo = MaxTransformX; }

            if (!animated)
            {
                Transform.X = tTo;
                IsRenderListItems = true;
                Value = CalcCenterSliderValue(false);
            }
            else
            {
                TAnimation.Init(tFrom, tTo, 0f, ItemsRectf.Width, Quadratic.EaseOut, MaxDuralation, false, false, 0f);
            }
        }

        private void StartLoadAnimation()
        {
            // Slides the strip's Y offset from the screen height to 0, bringing the ticks in from
            // below; the unload variant below does the reverse.
            float tFrom = PlatformSpec.RealResolution.Height;
            float tTo = 0;
            LoadingAnimation.Init(tFrom, tTo, Quadratic.EaseOut, LoadingAnimMaxDuralation, false, false, 0f);
        }

        private void StartUnLoadAnimation()
        {
            float tFrom = 0;
            float tTo = PlatformSpec.RealResolution.Height;
            LoadingAnimation.Init(tFrom, tTo, Quadratic.EaseOut, LoadingAnimMaxDuralation, false, false, 0f);
        }

        public override void Draw(GameTime gameTime)
        {
            // Only Enabled is checked here. A flagged strip is re-rendered into RT2dItems, then
            // the layers are drawn back to front: background, icon frame, ticks, and the center
            // line, which is hidden while LoadingAnimation runs.
            if (!Enabled) { return; }

            if (IsRenderListItems)
            {
                IsRenderListItems = false;
                GraphicsDevice.SetRenderTarget(RT2dItems);
                DrawListItems();
                GraphicsDevice.SetRenderTarget(null);
            }

            if (IsComponentAnimation)
            {
                // Can't use BasicSpriteBatch because we need to use the Matrix
                SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, null, null, null, null, MatrixComponentAnimation);
            }
            else
            {
                SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            }
            SBatch.Draw(RT2dControl, RT2dControlLocation, Color.White);
            SBatch.Draw(RT2dItemsBg, RT2dItemsBgLocation, Color.White);
            SBatch.Draw(RT2dItems, RT2dItemsLocation, Color.White);
            if (!LoadingAnimation.IsAnimation)
            {
                // The 1x1 pixel is centered on CenterIndicatorPos by the 0.5 origin and stretched
                // to RulerLineWidth wide and the items height minus both borders tall.
                SBatch.Draw(Text2dPoint, CenterIndicatorPos, null, CenterIndicatorColor, 0,
                    new Vector2(0.5f, 0.5f), new Vector2(RulerLineWidth, ItemsRectf.Height - BorderThickness * 2), SpriteEffects.None, 1f);
            }
            SBatch.End();

            base.Draw(gameTime);
        }

        private void DrawBg()
        {
            GraphicsDevice.Clear(ControlBgColor);
        }

        private void DrawItemsBg()
        {
            // The icons are drawn in a callback handed to the gradient helper together with the
            // frame target; the left icon sits one border plus IconMargin from the left edge and
            // the right icon the same distance from the right edge, both centered on ItemsRectf's
            // height.
            XnaHelper.DrawItemsBgGradient(ref RT2dItemsBg, ItemsBgRectf.Width, ItemsBgRectf.Height, CornerRadius, BorderThickness, GradientColor, BorderColor, () =>
            {
                SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
                SBatch.Draw(Text2dLeftIcon, new Vector2(BorderThickness + IconMargin, ItemsRectf.Height / 2f - LeftIconSize.Height / 2), null, Color.White,
                    0, Vector2.Zero, ScaleText2dLeftIcon, SpriteEffects.None, 1f);
                SBatch.Draw(Text2dRightIcon, new Vector2(ItemsBgRectf.Width - RightIconSize.Width - BorderThickness - IconMargin, ItemsRectf.Height / 2f - RightIconSize.Height / 2), null, Color.White,
                    0, Vector2.Zero, ScaleText2dRightIcon, SpriteEffects.None, 1f);
                SBatch.End();
            });
        }

        private void DrawListItems()
        {
            GraphicsDevice.Clear(Color.Transparent);

            var transf = Transform;

            // Only items overlapping the visible width are drawn. With pitch 30, items width 300
            // and X = -95, startF is 3.17, so items 3 through 13 are visited, with the end clamped
            // to the title count; a positive X gives a negative start, clamped to 0.
            float startF = -transf.X / ItemSizeWidth_ItemLeftMargin;
            int start = (int)startF;
            int end = (int)Math.Ceiling(startF + Endf);

            if (start < 0) { start = 0; }
            if (end > LstTitles.Count) { end = LstTitles.Count; }

            float itemY = Transform.Y;
            float animRatio = 0f;

            // During the loading slide each item gets a share of the Y offset: the first drawn
            // item gets all of it and the last gets 1/(end - start), so items arrive one after
            // another.
            if (LoadingAnimation.IsAnimation)
            {
                animRatio = 1.0f / (end - start);
            }

            for (int i = start; i < end; i++)
            {
                if (LoadingAnimation.IsAnimation)
                {
                    itemY = transf.Y * (animRatio * (end - i));
                }

                // Each item's left edge is X + i * pitch; vertically it is centered in the strip
                // and shifted by itemY.
                DrawListItem(new Vector2(transf.X + i * ItemSize.Width + i * ItemLeftMargin, itemY + ItemsRectfSizeOrigin.Y - ItemSizeOrigin.Y), LstTitles[i], Color.Transparent, i, end - i);
            }
        }

        private void DrawListItem(Vector2 pos, string content, Color color, int index, int count)
        {
            // Every fifth index, starting at 0, is a major mark with a tick 45% of the item height
            // plus its title; other items get a 28% tick and no text.
            var isCenter = index % 5 == 0;

            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            var lineRatio = isCenter ? 0.45f : 0.28f;
            SBatch.Draw(Text2dPoint, pos + ItemSizeOrigin, null, RulerColor, 0, new Vector2(0.5f, 0.5f), new Vector2(RulerLineWidth, ItemSize.Height * lineRatio), SpriteEffects.None, 1f);

            SBatch.End();

            if (isCenter)
            {
                SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
                var textLen = Font.MeasureString(content) * TextScale / 2f;
                // The title is centered horizontally on the item, with its middle placed
                // ItemSize.Height / TextCenter below the item's top.
                SBatch.DrawString(Font, content, pos + new Vector2(ItemSizeOrigin.X - textLen.X, ItemSize.Height / TextCenter - textLen.Y),
                    TextColor, 0, Vector2.Zero, TextScale, SpriteEffects.None, 1f);
                SBatch.End();
            }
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
        /// Removes every subscriber found in each event's invocation list, so the component keeps
        /// no references to handlers after Unload.
        /// </summary>
        private void ClearAllDelegatesOfTheEventHandler()
        {
            if (TouchCaptureStarted != null)
            {
                var delarr = TouchCaptureStarted.GetInvocationList();
                foreach (var del in delarr)
                {
                    TouchCaptureStarted -= (EventHandler)del;
                }
            }

            if (TouchCaptureFinished != null)
            {
                var delarr = TouchCaptureFinished.GetInvocationList();
                foreach (var del in delarr)
                {
                    TouchCaptureFinished -= (EventHandler)del;
                }
            }
        }

        /// <summary>
        /// Detaches and releases the component: it is disabled, removed from Game.Components, its
        /// events and animations are cleared, and its render targets and textures are disposed
        /// before Dispose runs. Nothing may update or draw it afterwards.
        /// </summary>
        public void Unload()
        {
            Enabled = false;
            Visible = false;
            Game.Components.Remove(this);
            ClearAllDelegatesOfTheEventHandler();
            TAnimation.Unload();
            LoadingAnimation.Unload();
            if (TransformAnimationComp != null) { TransformAnimationComp.Unload(); }
            if (ScaleAnimationComp != null) { ScaleAnimationComp.Unload(); }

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
