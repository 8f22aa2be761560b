/*
 * Hosts an overlay editor as an XNA DrawableGameComponent. A source texture is fitted into an
 * image area, and the user adds text or speech-bubble textures through dialog components, then
 * moves, scales, rotates, fades and deletes them by touch. Update reads the shared touch snapshot
 * in LoaddedEffects and turns it into selection, item drags, corner-handle scale and rotate, or
 * pinch zoom and pan of the image, then sets IsUpdateLayoutInDraw. Draw re-renders the image and
 * items into the cached render target RT2dControl only when that flag is set, and blits it with an
 * optional slide or fade effect. Child buttons, an add switch and an opacity slider are added to
 * Game.Components and slide in or out as editing starts and ends. Ok flattens the items back into
 * the source texture through SaveResult, and both Ok and Cancel end in the close animations that
 * lead to Unload.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using System.Collections.Generic;
using System.Linq;
using XNAAnimation;
using System;
using System.IO;
using SharedClasses;

namespace XnaUI
{
    /// <summary>
    /// Item positions are kept in screen pixels relative to the top-left of the scaled source image
    /// (SpritePos). A zoom change therefore has to rescale them through ApplyZoom, while a pan
    /// moves them with the image for free.
    /// </summary>
    public class TextComp : Microsoft.Xna.Framework.DrawableGameComponent 
	{
        public UIButtonView CancelButton { get; private set; }
        public UIButtonView OkButton { get; private set; }
        bool IsPaintModeMove { get { return this.PaintMode == PaintModes.Move || this.PaintMode == PaintModes.MoveLayer; } }
        bool IsPaintModePaint { get { return this.PaintMode == PaintModes.Paint || this.PaintMode == PaintModes.PaintMore || this.PaintMode == PaintModes.Eraser; } }

        SpriteBatch SBatch;
        /// <summary>
        /// Items in draw order. UpdateLayout and SaveResult draw from first to last, so the last
        /// entry is on top, and CheckDragMode scans backwards so that it hits the topmost item
        /// first.
        /// </summary>
        List<SharedClasses.Text2d> text2dList = new List<SharedClasses.Text2d>();
	
		/// <summary>
		/// Cached rendering of the image area, sized to ImageBgRectf. UpdateLayout rebuilds it only
		/// when IsUpdateLayoutInDraw is set, and ReSize recreates it when the bounds change.
		/// </summary>
		RenderTarget2D RT2dControl;
		/// <summary>
		/// Item that Edit, Delete, the opacity slider and the corner handles act on. It is null
		/// when nothing is selected, and most handlers check for that first.
		/// </summary>
		SharedClasses.Text2d SelectedText2d;
        string Text = SharedClasses.Strings.GetString("EditBubbleText");
        string FontName = PlatformSpec.DefaultFontName;
        /// <summary>
        /// Progress value fed to the fade effect. The open animation runs it from 1 to 0 and the
        /// close animation from 0 to 1, and FAnimationForFade_Finished tells the two apart by
        /// whether it ended above 0.5.
        /// </summary>
        float Fade = 1;
        /// <summary>
        /// Texture being edited. SaveResult casts it to RenderTarget2D and draws the flattened
        /// result back into it, so the caller must pass a render target.
        /// </summary>
        Texture2D Text2DSource;
        Texture2D Text2DFade;
		/// <summary>
		/// Single-pixel texture that DrawText2d stretches over an item's frame, so the outline
		/// effects have a quad to shade.
		/// </summary>
		Texture2D Text2DPoint;
        public bool IsDisposing { get; private set; }

        public bool IsDemoFinished;
        public bool IsDemo;
        public FrameTypes FrameType = FrameTypes.Circle;
        UIButtonView BtnBeforeAfter;
        UIButtonView BtnEdit;
        UIButtonView BtnDelete;
        UISwitchButtonView SwitchViewAdd;
        UISliderView SliderOpacity;
        UIBubbleConfigComp BubbleConfigComp;
        UITextConfigComp TextConfigComp;
        /// <summary>
        /// Opacity in the slider's 0..255 range. Update compares it with SliderOpacity.Value to
        /// detect slider movement, and selection changes copy the selected item's opacity into it.
        /// </summary>
        float OpacityValue = 255;
        /// <summary>
        /// Starts as MoveLayer, in which single-finger drags act on items. Move would pan the image
        /// instead.
        /// </summary>
        private PaintModes PaintMode = PaintModes.MoveLayer;
        bool _IsDontTouch;
        public bool IsDontTouch
        {
            get { return _IsDontTouch; }
            // Setting it to true also drops any touch capture, so a drag in progress stops at
            // once. Update ignores all touches while it is true.
            set
            {
                _IsDontTouch = value;
                if (_IsDontTouch)
                {
                    IsTouchCaptured = false;
                }
            }
        }
        /// <summary>
        /// Becomes true on a new contact inside the image area and stays true until that touch is
        /// released or no touches remain. While it is true, the finger is followed even outside
        /// ImageBgRectf.
        /// </summary>
        public bool IsTouchCaptured { get; private set; }
        /// <summary>
        /// What the current single-finger drag acts on, chosen by CheckDragMode: the selected
        /// texture, one of the four corner handles, or nothing.
        /// </summary>
        DragModes DragMode = DragModes.Null;
		/// <summary>
		/// Scale of the selected item and its center in screen pixels, captured when a drag begins.
		/// FrameScaleRotate measures the gesture against these values, not against the previous
		/// frame.
		/// </summary>
		Vector2 StartScale = Vector2.Zero;
		Vector2 StartPos = Vector2.Zero;

		/// <summary>
		/// Four corner handles drawn around the selected item. UpdateArrowPosition places them and
		/// CheckDragMode hit-tests them.
		/// </summary>
		Text2d Text2DLTArrow;
        Text2d Text2DRTArrow;
        Text2d Text2DLBArrow;
        Text2d Text2DRBArrow;
		/// <summary>
		/// Probe sprite moved under the finger, in item coordinates (touch minus Rectf location
		/// minus SpritePos). IntersectWithMouse tests it against items and handles.
		/// </summary>
		Text2d text2d_Mouse;

        Microsoft.Xna.Framework.Graphics.Effect EffFade;
		Microsoft.Xna.Framework.Graphics.Effect EffCircleOutline;
        Microsoft.Xna.Framework.Graphics.Effect EffRectangleOutLine;

        /// <summary>
        /// Scaled screen pixels once LoadComponents has run. The constructor and ReSize receive
        /// unscaled values, and GetRectf converts back.
        /// </summary>
        public Rectanglef Rectf { get; private set; }
        public Rectanglef ItemsRectf { get; private set; }
        /// <summary>
        /// Copies of the locations used to place the blit and to convert touches. LoadContent and
        /// ReSize refresh them after Rectf changes.
        /// </summary>
        Vector2 Rectf_Location;
        Vector2 ItemsRectf_Location;
        TouchCollection TCollection;
		TouchLocation TouchLoc;
		TouchLocation PrevLoc;
        /// <summary>
        /// Last LoaddedEffects.TCollectionIndex that Update handled. Input is skipped while the
        /// shared index is unchanged, so each touch snapshot is processed once. It starts at -1.
        /// </summary>
        int TCollectionIndex = -1;

		/// <summary>
		/// True while a dialog opened by the Edit button is editing the selected item. On OK it
		/// makes the result replace the selected texture instead of adding a new item, and both OK
		/// and cancel reset it.
		/// </summary>
		bool IsEditStarted;
        /// <summary>
        /// True while a text or bubble dialog is open. It blocks canvas touch handling in Update
        /// and stops the add switch from opening a second dialog.
        /// </summary>
        bool IsAddTextDialogOnScreen;

		Vector3 ScaleFrameColorV3;
		float Duralation = 1;
        public Margin Padding;

		//rotate&scale
		float StartAngle;
        /// <summary>
        /// StartDistance is the distance measured at drag start from the line FrameScaleRotate
        /// rebuilds each frame. StartAngle is that line's angle minus the item's rotation, in
        /// degrees, so later rotation is applied relative to the grab.
        /// </summary>
        float StartDistance;
        /// <summary>
        /// Displayed height-to-width ratio of the selected item at drag start. A corner drag keeps
        /// this proportion.
        /// </summary>
        float wAspectRatio, hAspectRatio;
        /// <summary>
        /// Set as soon as two touches are seen, and cleared only when no touches remain. Lifting
        /// one finger after a pinch therefore never turns into an item drag.
        /// </summary>
        bool IsMultiTouchStarted;
        /// <summary>
        /// Texture width divided by its diagonal. For a 300x400 texture this is 300/500 = 0.6, and
        /// it converts a change of handle distance along the diagonal into a change of width.
        /// </summary>
        float StartDiagonal;

        bool IsDrawValues;
        /// <summary>
        /// Transform applied to the blit while IsComponentAnimation is set. ComponentAnimation
        /// rebuilds it every frame.
        /// </summary>
        public Matrix MatrixComponentAnimation;
        public bool IsComponentAnimation;
		public bool IsInitWithFadeAnimation;
        /// <summary>
        /// When true, Unload also disposes Text2DSource. Otherwise the caller keeps ownership of
        /// it.
        /// </summary>
        public bool IsDisposeSourceAfterUnload;

        public Color ControlBgColor;
        public Color BgColor;
        public Color ScaleArrowColor;
        public Color ScaleFrameColor;

		/// <summary>
		/// When true, a touch that changes the selection only selects, and moving the item needs a
		/// new touch on the already selected item.
		/// </summary>
		public bool IsClickForSelectToTexture;

		float Delay;
		float ComponentsStartY;

        /// <summary>
        /// MinScale is the scale that fits the source into the image area. Pinch zoom keeps
        /// SpriteScale between MinScale and MinScale times MaxScale, so MaxScale is a multiple of
        /// the fit scale, not an absolute scale.
        /// </summary>
        public float MinScale;
        public float MaxScale;
        /// <summary>
        /// Top-left of the scaled source image inside the image area. Items are drawn at their
        /// Position plus this offset.
        /// </summary>
        Vector2 SpritePos;
        /// <summary>
        /// Per-axis fit scales. CheckDrawableArea compares SpriteScale with them to tell whether
        /// the image is narrower or wider than the area on that axis.
        /// </summary>
        public float FullScreenScaleWidth { get; private set; }
        public float FullScreenScaleHeight { get; private set; }
        /// <summary>
        /// Size in pixels of the source at MinScale. New items and item size limits are derived
        /// from it.
        /// </summary>
        public float FullScreenScaledWidth { get; private set; }
        public float FullScreenScaledHeight { get; private set; }
        public float ScaleFactor { get; private set; }
        public float SpriteScale { get; private set; }
        Vector2 OriginSource;
        Rectanglef ImageBgRectf;
        /// <summary>
        /// Extra pixels added to an item's displayed width and height for its outline frame and
        /// handle placement.
        /// </summary>
        public float FrameDistance;
        /// <summary>
        /// Dirty flag. Changes to items, zoom, pan, selection or the before/after state set it, and
        /// Draw clears it after re-rendering RT2dControl.
        /// </summary>
        public bool IsUpdateLayoutInDraw { get; private set; }
		Vector2 LastMin;
		Sizef WindowSize;
		Vector2 ScreenCenter;
        Vector2Animation TransformAnimation;
        FloatAnimation ScaleAnimation;
        FloatAnimation FAnimationForFade;
        Vector4Animation V4AnimationForResize;
        public float FadeAnimDuralation;

        /// <summary>
        /// Only stores the bounds, in unscaled units, and the texture. Child views, render targets
        /// and effects are created in LoadContent, so nothing else is usable before LoadContent
        /// runs.
        /// </summary>
        public TextComp(Game game, SharedClasses.Rectanglef rect, ref Texture2D text2DSource)
            : base(game)
        {

            this.Rectf = rect;
            this.Text2DSource = text2DSource;
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        protected override void LoadContent()
        {
			// The shared SpriteBatch must already be registered as a game service.
			SBatch = (SpriteBatch)Game.Services.GetService(typeof(SpriteBatch));
			Text2DPoint = XnaHelper.CreateTexture2d(this.GraphicsDevice, 1, 1);
			Text2DPoint.SetData(new int[1] { -1 });
            // Passed to the fade effect as TextureTransform while a fade runs.
            Text2DFade = XnaHelper.CreateTexture2d(this.GraphicsDevice, 1, 1);
            Text2DFade.SetData(new int[1] { 0});
            this.OriginSource = new Vector2(Text2DSource.Width / 2f, Text2DSource.Height / 2f);

            // Must run first, because it sets ItemsRectf and ComponentsStartY and converts Rectf
            // and ItemsRectf to scaled pixels, which the image area below depends on.
            LoadComponents();

			// The image area runs from the top of the items rectangle down to one margin above the
			// bottom control row. ComponentsStartY is still unscaled, so it is multiplied by
			// PlatformSpec.Scale before the already scaled Rectf.Y is subtracted.
			ImageBgRectf = new Rectanglef(ItemsRectf.X, ItemsRectf.Y, this.Rectf.Width, ((this.ComponentsStartY - SharedClasses.PlatformSpec.ItemsMargin) * SharedClasses.PlatformSpec.Scale) - this.Rectf.Y);
			RT2dControl = XnaHelper.CreateRenderTarget(this.GraphicsDevice, (int)ImageBgRectf.Width, (int)ImageBgRectf.Height, RenderTargetUsage.DiscardContents);

            EffFade = SharedClasses.LoaddedEffects.TransitionFadeCircle;
            EffFade.Parameters["FuzzyAmount"].SetValue(1f);
            // Converts the 0..255 frame color to the 0..1 vector the outline shaders take.
            this.ScaleFrameColorV3 = new Vector3(ScaleFrameColor.R / 255f, ScaleFrameColor.G / 255f, ScaleFrameColor.B / 255f);

            // The outline effects are shared objects from LoaddedEffects, so the values set here
            // persist between uses. DrawText2d overwrites thickness, feather and aspect ratio for
            // each item.
            EffCircleOutline = SharedClasses.LoaddedEffects.CircleOutline;
            EffCircleOutline.Parameters["Thickness"].SetValue(0.04f);
            EffCircleOutline.Parameters["Zoom"].SetValue(1f);
            EffCircleOutline.Parameters["Alpha"].SetValue(1f);
            EffCircleOutline.Parameters["Color"].SetValue(this.ScaleFrameColorV3);

            EffRectangleOutLine = SharedClasses.LoaddedEffects.RectangleOutLine;
            EffRectangleOutLine.Parameters["feather"].SetValue(0.003f);
            EffRectangleOutLine.Parameters["Color"].SetValue(this.ScaleFrameColorV3);

			this.Rectf_Location = this.Rectf.Location;
            this.ItemsRectf_Location = ItemsRectf.Location;
            WindowSize = new Sizef(SharedClasses.PlatformSpec.RealResolution.Width, SharedClasses.PlatformSpec.RealResolution.Height);

            Sizef windowSize = this.WindowSize;
            // Center of the image area in screen pixels. AddTexture places new items there.
            this.ScreenCenter = new Vector2(this.ImageBgRectf.Width / 2f + this.ImageBgRectf.X, this.ImageBgRectf.Height / 2f + this.ImageBgRectf.Y);

			this.LastMin = new Vector2((windowSize.Width - Text2DSource.Width * this.SpriteScale) / 2f, (windowSize.Height - Text2DSource.Height * this.SpriteScale) / 2f);
            // Fits the source into the image area and sets MinScale, SpriteScale and SpritePos.
            // With an 800x400 source and a 400x300 area, MinScale is 0.5, the fitted size is
            // 400x200 and SpritePos is (0, 50).
            UpdateImageScale(new Sizef(Text2DSource.Width, Text2DSource.Height), this.ImageBgRectf);

            float size = SharedClasses.PlatformSpec.ScaleFrameSize;
            // The handles start at the center, but UpdateArrowPosition moves them to the selected
            // item's corners before they are drawn.
            Text2DLTArrow = XnaHelper.CreateText2d("Content/ScaleFrame/ScaleFrameS.png", size, ScreenCenter);
            Text2DRTArrow = XnaHelper.CreateText2d("Content/ScaleFrame/ScaleFrameS.png", size, ScreenCenter);
            Text2DLBArrow = XnaHelper.CreateText2d("Content/ScaleFrame/ScaleFrameS.png", size, ScreenCenter);
            Text2DRBArrow = XnaHelper.CreateText2d("Content/ScaleFrame/ScaleFrameS.png", size, ScreenCenter);
            text2d_Mouse = XnaHelper.CreateText2d("Content/ComponentIcons/1x1.png", size, new Vector2(0, 0));

			FAnimationForFade = new FloatAnimation();
			// Close detection happens in this handler, so the fade animation must exist before
			// FadeOpenAnimation or FadeCloseAnimation runs.
			FAnimationForFade.Finished += FAnimationForFade_Finished;
			V4AnimationForResize = new Vector4Animation();
			
			// Forces the first Draw to render the image into RT2dControl.
			IsUpdateLayoutInDraw = true;
			if (this.IsInitWithFadeAnimation)
				FadeOpenAnimation();

            base.LoadContent();
        }

        /// <summary>
        /// Builds each child view from unscaled rectangles derived from ItemsRectf, registers it
        /// with the game and hooks its events. Rectf and ItemsRectf are converted to scaled pixels
        /// only at the end, so every layout value in this method is unscaled.
        /// </summary>
        void LoadComponents()
        {
            ItemsRectf = new Rectanglef(Padding.Left + Rectf.X, Padding.Top + Rectf.Y, Rectf.Width - (Padding.Left + Padding.Right), Rectf.Height - (Padding.Top + Padding.Bottom));

			var panelHeight = SharedClasses.PlatformSpec.PanelHeight;
			var sHeight = SharedClasses.PlatformSpec.SliderHeight;
            var itemsMargin = SharedClasses.PlatformSpec.ItemsMargin;
            var cornerRadius = SharedClasses.PlatformSpec.ItemsCornerRadius;
            // Slider-based controls use twice the platform slider height. The bottom row is as
            // tall as the larger of this and the panel height.
            var sliderHeight = sHeight * 2;
            // Top of the bottom control row. For example, with ItemsRectf.Y 10, Height 500,
            // panelHeight 60, slider height 20 (doubled to 40) and margin 8, it is 510 - (60 + 8)
            // = 442.
            ComponentsStartY = ItemsRectf.Y + ItemsRectf.Height - (Math.Max(panelHeight, sliderHeight) + itemsMargin);

            #region Btn_Cancel_Init
            // X is moved left of the items rectangle by half the panel height times the corner
            // radius. With panelHeight 60 and radius 0.5 that is 15 units.
            var btnRect_Cancel = new Rectanglef(ItemsRectf.X + (-(panelHeight / 2f) * cornerRadius), ComponentsStartY, panelHeight, panelHeight);
            CancelButton = new UIButtonView(Game, btnRect_Cancel, SwitchModes.IconOnly, "Content/ComponentIcons/Cancel.png", null, ButtonContentModes.R2dMin, "")
            {
                IsBackButton = true,
                CornerRadius = cornerRadius,
                BorderThickness = 1 * SharedClasses.PlatformSpec.Scale,
                TextScaleHeightRatio = 0.15f,
                IconCenterIsCornerRadius = true,
                BgColor = Color.Transparent,
                TextColor = SharedClasses.PlatformSpec.UITextColor,
                ItemsBgColor = SharedClasses.PlatformSpec.UIItemsBgColor,
                BorderColor = SharedClasses.PlatformSpec.UIBorderColor,
                ThumbColor = SharedClasses.PlatformSpec.UIThumbColor
            };
            CancelButton.Initialize();
            // DrawOrder values above this component's default of 0 keep the child views drawn over
            // the canvas.
            CancelButton.DrawOrder = 101;
            Game.Components.Add(CancelButton);
            CancelButton.Clicked += this.CancelButton_Clicked;
            #endregion

            #region Btn_Ok_Init
            // Right-aligned in the bottom row, mirroring Cancel on the left.
            var btnRect_Ok = new Rectanglef(ItemsRectf.X + ItemsRectf.Width - panelHeight, ComponentsStartY, panelHeight, panelHeight);
            this.OkButton = new UIButtonView(Game, btnRect_Ok, SwitchModes.IconOnly, "Content/ComponentIcons/Ok.png", null, ButtonContentModes.R2dMin, "")
            {
				CornerRadius = cornerRadius,
                BorderThickness = 1 * SharedClasses.PlatformSpec.Scale,
                TextScaleHeightRatio = 0.25f,
                IconCenterIsCornerRadius = false,
                BgColor = Color.Transparent,
                TextColor = Color.White,
                ItemsBgColor = SharedClasses.PlatformSpec.UIItemsBgColor,
                BorderColor = SharedClasses.PlatformSpec.UIBorderColor,
                ThumbColor = SharedClasses.PlatformSpec.UIThumbColor
            };
            OkButton.Initialize();
			// Starts disabled and hidden.
			this.OkButton.Enabled = false;
			this.OkButton.Visible = false;
			this.OkButton.DrawOrder = 102;
            Game.Components.Add(OkButton);
            OkButton.Clicked += this.OkButton_Clicked;
            #endregion

            #region SwitchViewAddInit
            // Centered horizontally in the bottom row. Its width is two slider heights plus two
            // margins, one slot for each icon.
            var switchViewAddRect = new Rectanglef(ItemsRectf.X + (ItemsRectf.Width / 2) - (sliderHeight * 2 + itemsMargin * 2) / 2, ComponentsStartY, sliderHeight * 2 + itemsMargin * 2, sliderHeight);
            var texts = new List<string>() { "", "" };
            var icons = new List<string>() { "Content/ComponentIcons/AddText.png", "Content/ComponentIcons/AddBubble.png" };
            SwitchViewAdd = new UISwitchButtonView(Game, switchViewAddRect, texts, icons, -1)
            {
                BorderThickness = 1 * (float)SharedClasses.PlatformSpec.Scale,
                CornerRadius = .15f,
                ThumbScale = 1.0f,
                TextScaleHeightRatio = 0.18f,
                RoundCornerMode = RoundCornerModes.One,
                SwitchMode = SwitchModes.TextAndIcon,
                BorderMode = BorderModes.Single,
                UnselectItemAfterMouseCaptureFinished = true,
                BgColor = Color.Transparent,
                BorderColor = SharedClasses.PlatformSpec.UIBorderColor,
                ItemsBgColor = SharedClasses.PlatformSpec.UIItemsBgColor,
                ThumbColor = SharedClasses.PlatformSpec.UIThumbColor,
                TextColor = SharedClasses.PlatformSpec.UITextColor
            };
            SwitchViewAdd.Initialize();
            SwitchViewAdd.DrawOrder = 103;
            Game.Components.Add(SwitchViewAdd);
            SwitchViewAdd.DrawOrder = 115;
            // Opens the text or bubble dialog for the chosen icon.
            SwitchViewAdd.ItemSelected += this.SwitchViewAdd_ItemSelected;

            #endregion

            #region Btn_Slider_Init
            var sliderWidth = Rectf.Width / 1.5f;
            // The slider is half the control width wide after dividing by 1.5 of it (two thirds of
            // Rectf.Width), and it is centered vertically in the panel row by offsetting half the
            // height difference.
            var sliderRectf = new Rectanglef(ItemsRectf.X + (ItemsRectf.Width / 2) - sliderWidth / 2, ComponentsStartY + ((panelHeight - sHeight) / 2), sliderWidth, sHeight);
            // Range 0..255, starting at OpacityValue. It stays hidden and disabled until an item
            // is selected.
            SliderOpacity = new UISliderView(Game, sliderRectf, 0, 255, this.OpacityValue)
            {
                FloatingPoint = true,
                IsCalcValueInAnimation = true,
                CenterText = Strings.GetString("Opacity"),
                CornerRadius = 1,
                ThumbScaleB = .95f,
				MaxDuralation = .2f,
                BorderThickness = 1 * SharedClasses.PlatformSpec.Scale,
                ThumbPosMode = ThumbPosModes.R2dHeight,
                ThumbRenderMode = ThumbRenderModes.Shader,
                IsHuePaint = false,
                BgColor = Color.Transparent,
                BorderColor = SharedClasses.PlatformSpec.UIBorderColor,
                ItemsBgColor = SharedClasses.PlatformSpec.UIItemsBgColor,
                ThumbColor = SharedClasses.PlatformSpec.UIThumbColor,
                CenterTextColor = SharedClasses.PlatformSpec.UISliderTextColor,
            };
            SliderOpacity.Initialize();
            SliderOpacity.DrawOrder = 104;
			SliderOpacity.Visible = false;
            SliderOpacity.Enabled = false;
            Game.Components.Add(SliderOpacity);
            // These only toggle IsDrawValues. The actual opacity change is polled in Update.
            SliderOpacity.TouchCaptureStarted += SliderOpacity_TouchCaptureStarted;
            SliderOpacity.TouchCaptureFinished += SliderOpacity_TouchCaptureFinished;
            #endregion

            #region Btn_BeforeAfter_Init
            // Top-right corner of the control, inset by one margin on both sides.
            var rect_beforeafter = new Rectanglef(this.Rectf.X + this.Rectf.Width - (PlatformSpec.BeforeAfterButtonSize + PlatformSpec.ItemsMargin), this.Rectf.Y + PlatformSpec.ItemsMargin, PlatformSpec.BeforeAfterButtonSize, PlatformSpec.BeforeAfterButtonSize);
            this.BtnBeforeAfter = new UIButtonView(Game, rect_beforeafter, SwitchModes.IconOnly, "Content/ComponentIcons/BeforeAfter.png", null, ButtonContentModes.R2dMin, "")
            {
				CornerRadius = 1f,
                BorderThickness = 1 * SharedClasses.PlatformSpec.Scale,
                TextScaleHeightRatio = 0.25f,
                IconCenterIsCornerRadius = false,
                BgColor = Color.Transparent,
                TextColor = Color.White,
                ItemsBgColor = SharedClasses.PlatformSpec.UIItemsBgColor,
                BorderColor = SharedClasses.PlatformSpec.UIBorderColor,
                ThumbColor = SharedClasses.PlatformSpec.UIThumbColor
            };
            BtnBeforeAfter.Initialize();
            Game.Components.Add(BtnBeforeAfter);
            // Pressing and releasing only mark the layout dirty. UpdateLayout skips the items
            // while the button is held, so holding it shows the unedited source.
            BtnBeforeAfter.TouchCaptureStarted += BtnBeforeAfter_TouchCaptureStarted;
            BtnBeforeAfter.TouchCaptureFinished += BtnBeforeAfter_TouchCaptureFinished;
            BtnBeforeAfter.Enabled = false;
            BtnBeforeAfter.Visible = false;
            BtnBeforeAfter.DrawOrder = 300;
            #endregion

            #region Btn_Edit_Init
            float size = panelHeight * .8f;

            var editButtonSize = size;
            // Edit and Delete sit side by side at the right edge, one button height plus two
            // margins above the bottom row. Edit is one button and one margin further left than
            // Delete.
            var editButtonRectf = new Rectanglef(ItemsRectf.X + ItemsRectf.Width - ((editButtonSize * 2) + PlatformSpec.ItemsMargin * 2), ComponentsStartY - editButtonSize - PlatformSpec.ItemsMargin * 2, editButtonSize, editButtonSize);
            BtnEdit = new UIButtonView(Game, editButtonRectf, SwitchModes.IconOnly, "Content/ComponentIcons/Edit2.png", null, ButtonContentModes.R2dMin, "")
            {
                BlockMultiTouchDuralation = .5f,
                CornerRadius = 1f,
                BorderThickness = 1 * SharedClasses.PlatformSpec.Scale,
                TextScaleHeightRatio = 0.25f,
                IconCenterIsCornerRadius = false,
                BgColor = Color.Transparent,
                TextColor = Color.White,
                ItemsBgColor = SharedClasses.PlatformSpec.UIItemsBgColor,
                BorderColor = SharedClasses.PlatformSpec.UIBorderColor,
                ThumbColor = SharedClasses.PlatformSpec.UIThumbColor
            };
            BtnEdit.Initialize();
            BtnEdit.DrawOrder = 110;
            Game.Components.Add(BtnEdit);
            BtnEdit.Enabled = false;
            BtnEdit.Visible = false;
            BtnEdit.Clicked += BtnEdit_Clicked;
            #endregion

            #region Btn_Delete_Init
            var deleteButtonRectf = new Rectanglef(ItemsRectf.X + ItemsRectf.Width - (editButtonSize + PlatformSpec.ItemsMargin), ComponentsStartY - editButtonSize - PlatformSpec.ItemsMargin * 2, editButtonSize, editButtonSize);
            BtnDelete = new UIButtonView(Game, deleteButtonRectf, SwitchModes.IconOnly, "Content/ComponentIcons/DeleteIcon.png", null, ButtonContentModes.R2dMin, "")
            {
                BlockMultiTouchDuralation = .2f,
                CornerRadius = 1f,
                BorderThickness = 1 * SharedClasses.PlatformSpec.Scale,
                TextScaleHeightRatio = 0.25f,
                IconCenterIsCornerRadius = false,
                BgColor = Color.Transparent,
                TextColor = Color.White,
                ItemsBgColor = SharedClasses.PlatformSpec.UIItemsBgColor,
                BorderColor = SharedClasses.PlatformSpec.UIBorderColor,
                ThumbColor = SharedClasses.PlatformSpec.UIThumbColor
            };
            BtnDelete.Initialize();
            BtnDelete.DrawOrder = 111;
            Game.Components.Add(BtnDelete);
            BtnDelete.Enabled = false;
            BtnDelete.Visible = false;
            BtnDelete.Clicked += BtnDelete_Clicked;
            #endregion

            // From here on Rectf and ItemsRectf are in scaled pixels. The child rectangles above
            // were built before this point and stay unscaled.
            Rectf = Rectf.Scale(SharedClasses.PlatformSpec.Scale);
            ItemsRectf = ItemsRectf.Scale(SharedClasses.PlatformSpec.Scale);

			// Slides Ok, Cancel and the add switch in from the bottom of the screen.
			ComponentOpenAnimation();
        }

		/// <summary>
		/// Adds a dialog result as a new item and selects it. The position converts the image-area
		/// center into item space by removing the control location and SpritePos. The initial size
		/// is half the fitted image's shorter side, and the last two arguments are a twentieth of
		/// that shorter side and twice the longer side.
		/// </summary>
		void AddTexture(RenderTarget2D texture)
        {
			var demoSize = (float)Math.Min(FullScreenScaledWidth, FullScreenScaledHeight) / 2.0f;
            var pos = -Rectf_Location + this.ScreenCenter - SpritePos;
            // Resets the slider to full opacity for the new item.
            SliderOpacity.SelectValue(255f, true);
            SelectedText2d = XnaHelper.CreateText2d(texture, demoSize, pos, 0, Math.Min(FullScreenScaledWidth, FullScreenScaledHeight) / 20, Math.Max(FullScreenScaledWidth, FullScreenScaledHeight) * 2);
            text2dList.Add(SelectedText2d);
        }
        
		/// <summary>
		/// Replaces the selected item's texture while keeping it inside its previous on-screen box.
		/// SelectedText2d must not be null.
		/// </summary>
		public void UpdateSelectedTexture(RenderTarget2D texture)
        {
            var prevTxtSize = new Sizef(SelectedText2d.Texture2D.Width * SelectedText2d.Scale.X, SelectedText2d.Texture2D.Height * SelectedText2d.Scale.Y);
            // The old texture is disposed here, so it must belong to the item alone.
            SelectedText2d.Texture2D.Dispose();
            SelectedText2d.Texture2D = null;
            SelectedText2d.Texture2D = texture;
            // Rect and Origin follow the new texture size. Origin at the texture center keeps
            // Position as the item's center.
            SelectedText2d.Rect = new Rectanglef(SelectedText2d.Position.X, SelectedText2d.Position.Y, texture.Width, texture.Height);
            SelectedText2d.Origin = new Vector2(texture.Width / 2f, texture.Height / 2f);
            SelectedText2d.WAspectRatio = texture.Height / (float)texture.Width;
            SelectedText2d.HAspectRatio = texture.Width / (float)texture.Height;
            // The uniform scale is the smaller of the two ratios. For example, a previous display
            // of 200x100 and a new 500x300 texture give min(0.4, 0.333) = 0.333, so the new
            // display is about 167x100.
            var newScale = Math.Min(prevTxtSize.Width / (float)texture.Width, prevTxtSize.Height / (float)texture.Height);
            var vec = new Vector2(newScale, newScale);
            SelectedText2d.Scale = vec;
            IsUpdateLayoutInDraw = true;
        }

        /// <summary>
        /// Takes unscaled bounds, like the constructor. Without animation it relays out at once.
        /// With animation it starts a 0.5 s interpolation that Update feeds back into this method,
        /// one non-animated call per frame.
        /// </summary>
        public void ReSize(Rectanglef rectf, bool animated = false)
		{
            if (!animated)
            {
                this.Rectf = rectf.Scale(PlatformSpec.Scale);
                // Recomputed with the same padding formula as LoadComponents, but from the already
                // scaled Rectf.
                ItemsRectf = new Rectanglef(Padding.Left + Rectf.X, Padding.Top + Rectf.Y, Rectf.Width - (Padding.Left + Padding.Right), Rectf.Height - (Padding.Top + Padding.Bottom));

                RT2dControl.Dispose();
                RT2dControl = null;
                // ComponentsStartY is not recomputed here, so the bottom edge of the image area
                // still comes from the layout computed in LoadComponents.
                this.ImageBgRectf = new Rectanglef(ItemsRectf.X, ItemsRectf.Y, this.Rectf.Width, ((this.ComponentsStartY - SharedClasses.PlatformSpec.ItemsMargin) * SharedClasses.PlatformSpec.Scale) - this.Rectf.Y);
                RT2dControl = XnaHelper.CreateRenderTarget(this.GraphicsDevice, (int)ImageBgRectf.Width, (int)ImageBgRectf.Height, RenderTargetUsage.DiscardContents);

                this.Rectf_Location = this.Rectf.Location;
                this.ItemsRectf_Location = this.ItemsRectf.Location;
                this.ScreenCenter = new Vector2(this.ImageBgRectf.Width / 2f + this.ImageBgRectf.X, this.ImageBgRectf.Height / 2f + this.ImageBgRectf.Y);
                var prevSpriteScale = SpriteScale;
                // Refitting resets SpriteScale to the new fit scale and recenters SpritePos, which
                // discards any pinch zoom or pan.
                UpdateImageScale(new Sizef(Text2DSource.Width, Text2DSource.Height), this.ImageBgRectf);

                foreach (var item in text2dList)
                {
                    // Size limits follow the new fitted image.
                    item.MinSize = Math.Min(FullScreenScaledHeight, FullScreenScaledWidth) / 20;
                    item.MaxSize = Math.Min(FullScreenScaledWidth, FullScreenScaledHeight) / 1.2f;
                }

                // When the fit scale changed, existing items are rescaled by the same ratio, so
                // they stay on the same part of the image.
                if (this.SpriteScale != prevSpriteScale)
                {
                    ApplyZoom(prevSpriteScale, this.SpriteScale);
                }
                
                IsUpdateLayoutInDraw = true;

                return;
            }

            // GetRectf returns unscaled values, matching the units of rectf.
            var prevRect = this.GetRectf();
            this.V4AnimationForResize.Init(new Vector4(prevRect.X, prevRect.Y, prevRect.Width, prevRect.Height), new Vector4(rectf.X, rectf.Y, rectf.Width, rectf.Height), Linear.EaseNone, .5f);
        }

        /// <summary>
        /// Makes the component visible and runs Fade from 1 to 0 over FadeAnimDuralation.
        /// </summary>
        public void FadeOpenAnimation()
        {
            base.Visible = true;
            base.Enabled = true;
			FAnimationForFade.Init(1f, 0f, Linear.EaseNone, FadeAnimDuralation);
        }

        /// <summary>
        /// Enabled stays true so that Update keeps advancing the fade. IsDisposing makes Update
        /// stop after the animations and blocks further matrix animations.
        /// </summary>
        public void FadeCloseAnimation()
		{
            base.Enabled = true;
            IsDisposing = true;
			FAnimationForFade.Init(0f, 1f, Linear.EaseNone, FadeAnimDuralation);
        }

		/// <summary>
		/// A fade that ended above 0.5 was the close run, which ends at 1, so the component hides
		/// and unloads itself. The open run ends at 0 and leaves everything as it is.
		/// </summary>
		void FAnimationForFade_Finished(object sender, EventArgs e)
		{
			if (this.Fade > .5f){
                base.Visible = false;
                base.Enabled = false;
                Unload();
            }
		}

        /// <summary>
        /// Converts Rectf back to the unscaled units that the constructor and ReSize take.
        /// </summary>
        public Rectanglef GetRectf()
        {
            return new Rectanglef(Rectf.X / PlatformSpec.Scale, Rectf.Y / PlatformSpec.Scale, Rectf.Width / PlatformSpec.Scale, Rectf.Height / PlatformSpec.Scale);
        }

		/// <summary>
		/// Hide and dispose requests from SetMatrixAnimation. ComponentAnimation applies them once
		/// the translation finishes.
		/// </summary>
		bool IsHide;
        bool IsDispose;
		/// <summary>
		/// Starts a slide-and-scale of the blit. Calls are ignored once disposing has begun, and
		/// passing isDispose marks the component as disposing. Fresh animation objects are created
		/// on each call, so a new request replaces any running one.
		/// </summary>
		public void SetMatrixAnimation(AnimationFunction sAnimFunc, AnimationFunction tAnimFunc, float sFrom, float sTo, Vector2 tFrom, Vector2 tTo, float duralation, float delay, bool isHide = false, bool isDispose = false)
        {
            if (this.IsDisposing)
                return;

            if (isDispose)
                this.IsDisposing = true;

            // Enabled and visible are set first, so the animation is updated and drawn even for a
            // hidden component.
            base.Enabled = true;
            base.Visible = true;

            this.TransformAnimation = new Vector2Animation();
            this.ScaleAnimation = new FloatAnimation();
			this.IsHide = isHide;
            this.IsDispose = isDispose;
            this.IsComponentAnimation = true;
			this.ScaleAnimation.Init(sFrom, sTo, sAnimFunc, duralation, delay: delay);
            this.TransformAnimation.Init(tFrom, tTo, tAnimFunc, duralation, delay: delay);
        }

        /// <summary>
        /// Called from Update while IsComponentAnimation is set. It rebuilds
        /// MatrixComponentAnimation from the running animations, and when the translation is done
        /// it applies the stored hide and dispose requests.
        /// </summary>
        void ComponentAnimation(GameTime gameTime)
        {
            if (TransformAnimation.IsAnimation)
            {
                float scaleAnim = 0;
                if (ScaleAnimation.IsAnimation)
                    scaleAnim = ScaleAnimation.Update(gameTime);
                // When a scale value is available, the scale is applied about the top-center of
                // Rectf: translate that point to the origin, scale, translate back, then add the
                // animated offset. At scale 0.8 that point stays fixed while the rest shrinks
                // toward it.
                if (scaleAnim != 0)
				{
					var t = TransformAnimation.Update(gameTime);
					MatrixComponentAnimation = Matrix.CreateTranslation(new Vector3(-(Rectf.X + (Rectf.Width / 2)), -Rectf.Y, 0)) *
						Matrix.CreateScale(new Vector3(scaleAnim, scaleAnim, 1)) * Matrix.CreateTranslation(new Vector3((Rectf.X + (Rectf.Width / 2)), Rectf.Y, 0)) * Matrix.CreateTranslation(new Vector3(t.X, t.Y, 0));
				}
                else
				{
                    // Without a scale value, only the animated offset is applied.
                    var t = TransformAnimation.Update(gameTime);
                    MatrixComponentAnimation = Matrix.CreateTranslation(new Vector3(t, 1));
                }

                // Returning here keeps IsComponentAnimation set until the translation has
                // finished, even if the scale ended earlier.
                return;
            }

            this.IsComponentAnimation = false;
            if (this.IsHide){
                base.Enabled = false;
                base.Visible = false;
            }
            // Unload removes the component from the game and releases its resources, so no further
            // Update or Draw work may follow.
            if (this.IsDispose)
                Unload();
        }

        /// <summary>
        /// Clears the screen for an edit dialog. Each view moves down by RealResolution.Height
        /// minus its own top, which puts its top at the screen's bottom edge, shrinks from 1 to 0.8
        /// over 0.3 s and is hidden at the end. Ok is left alone in demo mode.
        /// </summary>
        void ComponentEditTextClickedAnimation()
        {
            var sAniFun1 = Elastic.EaseOut;
            var sAniFun2 = Elastic.EaseIn;
            var d = .3f;
			var delay = this.Delay;

            this.BtnEdit.SetMatrixAnimation(sAniFun1, sAniFun2, 1, .8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - this.BtnEdit.Rectf.Y), d, delay, true);
            this.BtnDelete.SetMatrixAnimation(sAniFun1, sAniFun2, 1, .8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - this.BtnDelete.Rectf.Y), d, delay, true);
            this.SliderOpacity.SetMatrixAnimation(sAniFun1, sAniFun2, 1, .8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - this.SliderOpacity.Rectf.Y), d, delay, true);
            if (!IsDemo)
                this.OkButton.SetMatrixAnimation(sAniFun1, sAniFun2, 1, .8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - this.OkButton.Rectf.Y), d, delay, true);
            this.CancelButton.SetMatrixAnimation(sAniFun1, sAniFun2, 1, .8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - this.CancelButton.Rectf.Y), d, delay, true);
        }

        /// <summary>
        /// Reverse of ComponentEditTextClickedAnimation: each view rises from the bottom edge back
        /// to its place, growing from 0 to 1 over 0.5 s.
        /// </summary>
        void ComponentEditCanceledAnimation()
        {
            var sAniFun1 = Elastic.EaseOut;
            var sAniFun2 = Elastic.EaseOut;
            var duralation = .5f;
			var delay = this.Delay;

            this.BtnEdit.SetMatrixAnimation(sAniFun1, sAniFun2, 0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - this.BtnEdit.Rectf.Y), Vector2.Zero, duralation, delay);
            this.BtnDelete.SetMatrixAnimation(sAniFun1, sAniFun2, 0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - this.BtnDelete.Rectf.Y), Vector2.Zero, duralation, delay);
            this.SliderOpacity.SetMatrixAnimation(sAniFun1, sAniFun2, 0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - this.SliderOpacity.Rectf.Y), Vector2.Zero, duralation, delay);
            if (!IsDemo)
                this.OkButton.SetMatrixAnimation(sAniFun1, sAniFun2, 0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - this.OkButton.Rectf.Y), Vector2.Zero, duralation, delay);
            this.CancelButton.SetMatrixAnimation(sAniFun1, sAniFun2, 0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - this.CancelButton.Rectf.Y), Vector2.Zero, duralation, delay);
        }

        /// <summary>
        /// Hides the add switch, Ok and Cancel over 0.2 s while an add dialog is open.
        /// </summary>
        void ComponentAddTextClickedAnimation()
        {
            var sAniFun1 = Elastic.EaseOut;
            var sAniFun2 = Elastic.EaseIn;
            var d = .2f;
			var delay = this.Delay;

            this.SwitchViewAdd.SetMatrixAnimation(sAniFun1, sAniFun2, 1, .8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - this.SwitchViewAdd.Rectf.Y), d, delay, true);
            if (!IsDemo)
                this.OkButton.SetMatrixAnimation(sAniFun1, sAniFun2, 1, .8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - this.OkButton.Rectf.Y), d, delay, true);
            this.CancelButton.SetMatrixAnimation(sAniFun1, sAniFun2, 1, .8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - this.CancelButton.Rectf.Y), d, delay, true);
        }

        /// <summary>
        /// Brings back only Ok and Cancel. The add switch stays hidden because the new item is
        /// selected, and ComponentEditStartedAnimation follows in the callers.
        /// </summary>
        void ComponentAddTextAddedAnimation()
        {
            var sAniFun1 = Elastic.EaseOut;
            var sAniFun2 = Elastic.EaseOut;
            var duralation = .5f;
			var delay = this.Delay;

            if (!IsDemo)
                this.OkButton.SetMatrixAnimation(sAniFun1, sAniFun2, 0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - this.OkButton.Rectf.Y), Vector2.Zero, duralation, delay);
            this.CancelButton.SetMatrixAnimation(sAniFun1, sAniFun2, 0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - this.CancelButton.Rectf.Y), Vector2.Zero, duralation, delay);
        }

        /// <summary>
        /// Brings back Ok, Cancel and the add switch after an add dialog is cancelled.
        /// </summary>
        void ComponentAddTextCanceledAnimation()
        {
            var sAniFun1 = Elastic.EaseOut;
            var sAniFun2 = Elastic.EaseOut;
            var duralation = .5f;
			var delay = this.Delay;

            if (!IsDemo)
                this.OkButton.SetMatrixAnimation(sAniFun1, sAniFun2, 0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - this.OkButton.Rectf.Y), Vector2.Zero, duralation, delay);
            this.CancelButton.SetMatrixAnimation(sAniFun1, sAniFun2, 0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - this.CancelButton.Rectf.Y), Vector2.Zero, duralation, delay);
            this.SwitchViewAdd.SetMatrixAnimation(sAniFun1, sAniFun2, 0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - this.SwitchViewAdd.Rectf.Y), Vector2.Zero, duralation, delay);
        }

        /// <summary>
        /// Shows the tools for a selected item and hides the add switch. The switch leaves in 0.2 s
        /// while the tools take 0.5 s to arrive.
        /// </summary>
        void ComponentEditStartedAnimation()
        {
            var sAniFun1 = Elastic.EaseOut;
            var sAniFun2 = Elastic.EaseOut;
            var duralation = .5f;
			var delay = this.Delay;

            this.BtnEdit.SetMatrixAnimation(sAniFun1, sAniFun2, 0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - this.BtnEdit.Rectf.Y), Vector2.Zero, duralation, delay);
            this.BtnDelete.SetMatrixAnimation(sAniFun1, sAniFun2, 0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - this.BtnDelete.Rectf.Y), Vector2.Zero, duralation, delay);
            this.SliderOpacity.SetMatrixAnimation(sAniFun1, sAniFun2, 0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - this.SliderOpacity.Rectf.Y), Vector2.Zero, duralation, delay);
            duralation = .2f;
            this.SwitchViewAdd.SetMatrixAnimation(sAniFun1 , Elastic.EaseIn, 1, .8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - this.SwitchViewAdd.Rectf.Y), duralation, delay, true);
        }

        /// <summary>
        /// Reverse of ComponentEditStartedAnimation: the add switch returns over 0.5 s and the item
        /// tools leave over 0.2 s.
        /// </summary>
        void ComponentEditFinishedAnimation()
        {
            var sAniFun1 = Elastic.EaseOut;
            var sAniFun2 = Elastic.EaseIn;
            var duralation = .5f;
			var delay = this.Delay;

            this.SwitchViewAdd.SetMatrixAnimation(sAniFun1, sAniFun1, 0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - this.SwitchViewAdd.Rectf.Y), Vector2.Zero, duralation, delay);
            duralation = .2f;
            this.BtnEdit.SetMatrixAnimation(sAniFun1, sAniFun2, 1, .8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - this.BtnEdit.Rectf.Y), duralation, delay, true);
            this.BtnDelete.SetMatrixAnimation(sAniFun1, sAniFun2, 1, .8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - this.BtnDelete.Rectf.Y), duralation, delay, true);
            this.SliderOpacity.SetMatrixAnimation(sAniFun1, sAniFun2, 1, .8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - this.SliderOpacity.Rectf.Y), duralation, delay, true);
        }

		/// <summary>
		/// Uses the Duralation and Delay fields, which default to 1 s and 0, for the initial
		/// slide-in.
		/// </summary>
		void ComponentOpenAnimation()
        {
            var easeFun1 = Elastic.EaseOut;
            var easeFun2 = Elastic.EaseOut;
            if (!IsDemo)
                this.OkButton.SetMatrixAnimation(easeFun1, easeFun2, 0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - this.OkButton.Rectf.Y), Vector2.Zero, this.Duralation, this.Delay);
            this.CancelButton.SetMatrixAnimation(easeFun1, easeFun2, 0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - this.CancelButton.Rectf.Y), Vector2.Zero, this.Duralation, this.Delay);
            this.SwitchViewAdd.SetMatrixAnimation(easeFun1, Elastic.EaseOut, 0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - this.SwitchViewAdd.Rectf.Y), Vector2.Zero, this.Duralation, this.Delay);
        }

        /// <summary>
        /// Starts the close. Views that are on screen slide out with hide and dispose requested.
        /// Views that are currently hidden are unloaded at once: the add switch when an item is
        /// selected, or the item tools when none is. In demo mode Ok is unloaded instead of
        /// animated. The component itself then fades out and unloads when the fade finishes.
        /// </summary>
        public void ComponentCloseAnimation()
        {
            var duralation = .4f;
            if (this.SelectedText2d != null)
            {
                this.SliderOpacity.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, .8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - this.SliderOpacity.Rectf.Y), duralation, this.Delay, true, true);
                this.BtnDelete.SetMatrixAnimation( Elastic.EaseOut, Elastic.EaseIn, 1, .8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - this.BtnDelete.Rectf.Y), duralation, this.Delay, true, true);
                this.BtnEdit.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, .8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - this.BtnEdit.Rectf.Y), duralation, this.Delay, true, true);
                this.SwitchViewAdd.Unload();
            }
            else
            {
                // The slide distance here is computed from OkButton's top, not the switch's own.
                this.SwitchViewAdd.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, .8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - this.OkButton.Rectf.Y), duralation, this.Delay, true, true);
                this.SliderOpacity.Unload();
                this.BtnDelete.Unload();
                this.BtnEdit.Unload();
            }
            if (!IsDemo)
                this.OkButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, .8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - this.OkButton.Rectf.Y), duralation, this.Delay, true, true);
            else
                this.OkButton.Unload();
            this.CancelButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, .8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - this.CancelButton.Rectf.Y), duralation, this.Delay, true, true);
            // The before/after button has no exit animation and is unloaded at once.
            this.BtnBeforeAfter.Unload();
            this.FadeCloseAnimation();
        }

        /// <summary>
        /// Only marks the layout dirty. UpdateLayout reads the button's capture state to decide
        /// whether the items are drawn.
        /// </summary>
        void BtnBeforeAfter_TouchCaptureFinished(object sender, EventArgs e)
        {
            IsUpdateLayoutInDraw = true;
        }

        void BtnBeforeAfter_TouchCaptureStarted(object sender, EventArgs e)
        {
            IsUpdateLayoutInDraw = true;
        }

		/// <summary>
		/// Opens the bubble dialog centered in the items area. The dialog takes an unscaled
		/// rectangle, so ItemsRectf is divided back by PlatformSpec.Scale first. On OK or cancel,
		/// control returns through the two BubbleConfigComp handlers.
		/// </summary>
		public void ShowBubbleDialog(string text, string fontName, int alignment, int bubbleIndex, SpriteEffects spriteEffect, Color bubbleBorderColor, Color bubbleInsadeColor, Color bubbleTextColor)
        {
            var newBubbSize = new Sizef(PlatformSpec.GetScaledSizeIfDemo(220), PlatformSpec.GetScaledSizeIfDemo(460));
            var itemsRectf = ItemsRectf.Scale(1 / PlatformSpec.Scale);
            // The dialog is 220x460 in unscaled units, or whatever GetScaledSizeIfDemo returns,
            // and is centered by subtracting half its size from the area's center.
            var newBubbRectf = new Rectanglef(itemsRectf.X + ((itemsRectf.Width / 2) - (float)newBubbSize.Width / 2), itemsRectf.Y + ((float)(itemsRectf.Height / 2) - (float)newBubbSize.Height / 2), newBubbSize.Width, newBubbSize.Height);
            this.BubbleConfigComp = new UIBubbleConfigComp(Game, newBubbRectf)
            {
                SelectText = !IsEditStarted,
                CornerRadius = .1f,
                BorderThickness = 1 * (float)SharedClasses.PlatformSpec.Scale,
                BgColor = Color.Transparent,
                ItemsBgColor = SharedClasses.PlatformSpec.UIItemsBgColor,
                BorderColor = SharedClasses.PlatformSpec.UIBorderColor,
                BubbleBorderColor = bubbleBorderColor,
                BubbleInsadeColor = bubbleInsadeColor,
                BubbleTextColor = bubbleTextColor,
                SpriteEffect = spriteEffect,
                Text = text,
                SwitchViewAlignmentIndex = 1,
                SwitchViewColorIndex = 1,
                SelectedBubble = bubbleIndex,
                FontName = fontName,
                Duralation = 1f,
                Delay = 0f
            };
            BubbleConfigComp.Initialize();
            Game.Components.Add(BubbleConfigComp);
            BubbleConfigComp.OkButton.Clicked += BubbleConfigComp_OkButton_Clicked;
            BubbleConfigComp.CancelButton.Clicked += BubbleConfigComp_CancelButton_Clicked;
            // Blocks canvas input and the add switch until one of the dialog handlers clears it.
            IsAddTextDialogOnScreen = true;
        }

		/// <summary>
		/// Text counterpart of ShowBubbleDialog. It uses a 220x436 dialog, with the alignment and
		/// size-slider values passed through, and results come back through the TextConfigComp
		/// handlers.
		/// </summary>
		public void ShowAddTextDialog(string text, string fontName, int alignment, float sliderHSizeValue, Color textBackgroundColor, Color textStokeColor, Color textForegroundColor)
        {
            var textColorsH = new Sizef(SharedClasses.PlatformSpec.GetScaledSizeIfDemo(220), SharedClasses.PlatformSpec.GetScaledSizeIfDemo(436));
            var itemsRectf = this.ItemsRectf.Scale(1 / PlatformSpec.Scale);
            var textColorsRectf = new Rectanglef(itemsRectf.X + (itemsRectf.Width / 2 - textColorsH.Width / 2), itemsRectf.Y + (itemsRectf.Height / 2 - textColorsH.Height / 2), textColorsH.Width, textColorsH.Height);
            var textSize = new Sizef(300, 300);
            this.TextConfigComp = new UITextConfigComp(Game, textColorsRectf)
            {
                SelectText = !IsEditStarted,
                CornerRadius = .1f,
                BorderThickness = 1 * SharedClasses.PlatformSpec.Scale,
                BgColor = Color.Transparent,
                ItemsBgColor = SharedClasses.PlatformSpec.UIItemsBgColor,
                BorderColor = SharedClasses.PlatformSpec.UIBorderColor,
                TextBackgroundColor = textBackgroundColor,
                TextForegroundColor = textForegroundColor,
                TextStokeColor = textStokeColor,
                TextSize = textSize,
                SliderHSizeValue = sliderHSizeValue,
                Text = text,
                SwitchViewAlignmentIndex = alignment,
                SwitchViewColorIndex = 0,
                FontName = fontName,
                Duralation = 1f,
                Delay = 0f
            };
            this.TextConfigComp.Initialize();
            Game.Components.Add(this.TextConfigComp);
            this.TextConfigComp.OkButton.Clicked += TextConfigComp_OkButton_Clicked;
            this.TextConfigComp.CancelButton.Clicked += TextConfigComp_CancelButton_Clicked;
            this.IsAddTextDialogOnScreen = true;
        }

        void SwitchViewAdd_ItemSelected(object sender, ItemSelectedEventArgs e)
        {
            // A second selection while a dialog is open is ignored, so only one dialog exists at a
            // time.
            if (IsAddTextDialogOnScreen)
                return;

            switch (e.Index)
            {
                case 0:
                    // Index 0 opens the text dialog with default alignment 1, size-slider value 5,
                    // a transparent background, black stroke and white foreground. Index 1 opens
                    // the bubble dialog with bubble 1, no flip, and black border, white fill and
                    // black text.
                    ShowAddTextDialog(this.Text, this.FontName, 1, 5, Color.Transparent, Color.Black, Color.White);
                    ComponentAddTextClickedAnimation();
                    break;
                case 1:
				ShowBubbleDialog(this.Text, this.FontName, 1, 1, SpriteEffects.None, Color.Black, Color.White, Color.Black);
                ComponentAddTextClickedAnimation();
                    break;
            }
        }

		//Confirm AddNewBubble
		void BubbleConfigComp_OkButton_Clicked(object sender, EventArgs e)
        {
            // The handlers are detached first, so a second click on the closing dialog cannot add
            // or replace the item again.
            this.BubbleConfigComp.OkButton.Clicked -= BubbleConfigComp_OkButton_Clicked;
            this.BubbleConfigComp.CancelButton.Clicked -= BubbleConfigComp_CancelButton_Clicked;
            // Tuple.Create with eight values nests the eighth in Rest as Tuple<Color>.
            // BtnEdit_Clicked relies on that exact tuple type to recognise a bubble item.
            var bubbleValue = Tuple.Create(BubbleConfigComp.Text, BubbleConfigComp.FontName, BubbleConfigComp.SwitchViewAlignmentIndex, BubbleConfigComp.SelectedBubble, BubbleConfigComp.SpriteEffect, BubbleConfigComp.BubbleBorderColor, BubbleConfigComp.BubbleInsadeColor, BubbleConfigComp.BubbleTextColor);
            // A new bubble is added as a new selected item, while an edit swaps the texture of the
            // selected one. In both cases SelectedText2d is set afterwards.
            if (!IsEditStarted)
            {
                AddTexture(BubbleConfigComp.Text2dBubble);
            }
            else 
            {
                UpdateSelectedTexture(BubbleConfigComp.Text2dBubble);
            }

            // Stores the dialog settings on the item so that Edit can reopen the dialog with them.
            SelectedText2d.Value = bubbleValue;
            // Keeps the slider in step with the item. An edited item keeps its opacity, and a new
            // item gets whatever its Text2d was created with.
            this.OpacityValue = SelectedText2d.Opacity;
            this.SliderOpacity.SelectValue(this.OpacityValue, true);
            // Brings back Ok and Cancel, then shows the item tools and hides the add switch.
            ComponentAddTextAddedAnimation();
            ComponentEditStartedAnimation();
            this.BtnBeforeAfter.Enabled = true;
            this.BtnBeforeAfter.Visible = true;
            IsUpdateLayoutInDraw = true;
			this.IsEditStarted = false;
            this.IsAddTextDialogOnScreen = false;
        }

        void BubbleConfigComp_CancelButton_Clicked(object sender, EventArgs e)
        {
            this.BubbleConfigComp.OkButton.Clicked -= BubbleConfigComp_OkButton_Clicked;
            this.BubbleConfigComp.CancelButton.Clicked -= BubbleConfigComp_CancelButton_Clicked;
            // The rendered bubble was never handed to an item, so it is disposed here.
            this.BubbleConfigComp.Text2dBubble.Dispose();
            this.BubbleConfigComp.Text2dBubble = null;
            if (IsEditStarted)
            {
                ComponentEditCanceledAnimation();
            }
            else 
            {
                ComponentAddTextCanceledAnimation();
            }
            this.IsEditStarted = false;
            this.IsAddTextDialogOnScreen = false;

            // ForceExit turns the dialog's cancel into a cancel of this whole component, which
            // starts the close animation.
            if (this.BubbleConfigComp.ForceExit)
            {
                this.CancelButton.FireButtonClicked(false);
            }
        }

		void TextConfigComp_OkButton_Clicked(object sender, EventArgs e)
		{
            // An empty text, or one whose three colors are all transparent, would produce nothing
            // visible, so OK is treated as cancel and the handlers are detached there instead.
            if (TextConfigComp.Text == "" || (TextConfigComp.TextBackgroundColor == Color.Transparent && TextConfigComp.TextStokeColor == Color.Transparent && TextConfigComp.TextForegroundColor == Color.Transparent))
            {
                TextConfigComp_CancelButton_Clicked(null, null);
                return;
            }
            TextConfigComp.OkButton.Clicked -= TextConfigComp_OkButton_Clicked;
            TextConfigComp.CancelButton.Clicked -= TextConfigComp_CancelButton_Clicked;
            // Seven values fit without a Rest tuple. BtnEdit_Clicked relies on this exact type to
            // recognise a text item.
            var txtValue = new Tuple<string, string, int, float, Color, Color, Color>(TextConfigComp.Text, TextConfigComp.FontName, TextConfigComp.SwitchViewAlignmentIndex, TextConfigComp.SliderHSizeValue, TextConfigComp.TextBackgroundColor, TextConfigComp.TextStokeColor, TextConfigComp.TextForegroundColor);
            if (!IsEditStarted)
                AddTexture(TextConfigComp.Text2dResult);
            else {
                UpdateSelectedTexture(TextConfigComp.Text2dResult);
            }

            SelectedText2d.Value = txtValue;
            this.OpacityValue = SelectedText2d.Opacity;
			this.SliderOpacity.SelectValue(this.OpacityValue, true);
            ComponentAddTextAddedAnimation();
            ComponentEditStartedAnimation();
            this.BtnBeforeAfter.Enabled = true;
            this.BtnBeforeAfter.Visible = true;
            IsUpdateLayoutInDraw = true;
            this.IsEditStarted = false;
            this.IsAddTextDialogOnScreen = false;
        }

		void TextConfigComp_CancelButton_Clicked(object sender, EventArgs e)
        {
            this.TextConfigComp.OkButton.Clicked -= TextConfigComp_OkButton_Clicked;
            this.TextConfigComp.CancelButton.Clicked -= TextConfigComp_CancelButton_Clicked;

            // The rendered text was never handed to an item, so it is disposed here.
            this.TextConfigComp.Text2dResult.Dispose();
            this.TextConfigComp.Text2dResult = null;

            if (IsEditStarted)
            {
                ComponentEditCanceledAnimation();
            }
            else
            {
                ComponentAddTextCanceledAnimation();
            }
            this.IsEditStarted = false;
            this.IsAddTextDialogOnScreen = false;

            if (this.TextConfigComp.ForceExit)
            {
                this.CancelButton.FireButtonClicked(false);
            }
        }

		/// <summary>
		/// Reopens the matching dialog with the settings stored in the selected item's Value. The
		/// two casts distinguish bubbles (an 8-value tuple with Rest) from text (a 7-value tuple).
		/// IsEditStarted makes the dialog's OK replace the texture instead of adding an item.
		/// </summary>
		void BtnEdit_Clicked(object sender, EventArgs e)
		{
            if (SelectedText2d != null)
			{
				this.IsEditStarted = true;
                var s3dvalue = SelectedText2d.Value as Tuple<string, string, int, int, SpriteEffects, Color, Color, Tuple<Color>>;
                var stxtvalue = SelectedText2d.Value as Tuple<string, string, int, float, Color, Color, Color>;
                if (s3dvalue != null)
					ShowBubbleDialog(s3dvalue.Item1, s3dvalue.Item2, s3dvalue.Item3, s3dvalue.Item4, s3dvalue.Item5, s3dvalue.Item6, s3dvalue.Item7, s3dvalue.Rest.Item1);
                if (stxtvalue != null)
					ShowAddTextDialog(stxtvalue.Item1, stxtvalue.Item2, stxtvalue.Item3, stxtvalue.Item4, stxtvalue.Item5, stxtvalue.Item6, stxtvalue.Item7);
                // Hides the item tools, Ok and Cancel while the dialog is open.
                ComponentEditTextClickedAnimation();
			}
		}

		/// <summary>
		/// Removes and unloads the selected item, then hides the item tools and brings the add
		/// switch back. With no items left there is nothing to compare, so before/after is hidden.
		/// </summary>
		void BtnDelete_Clicked(object sender, EventArgs e)
		{
            if (SelectedText2d != null)
            {
                text2dList.Remove(SelectedText2d);
                SelectedText2d.Unload();
                SelectedText2d = null;
                IsUpdateLayoutInDraw = true;
            }
            ComponentEditFinishedAnimation();
            if (text2dList.Count < 1)
            {
                this.BtnBeforeAfter.Enabled = false;
                this.BtnBeforeAfter.Visible = false;
            }
        }

		void SliderOpacity_TouchCaptureStarted(object sender, EventArgs e)
		{
            this.IsDrawValues = true;
		}

		void SliderOpacity_TouchCaptureFinished(object sender, EventArgs e)
		{
            this.IsDrawValues = false;
		}

		/// <summary>
		/// Copies the slider value to the selected item as an integer alpha and marks the layout
		/// dirty. It is polled from Update only while the slider is captured or animating and its
		/// value differs from OpacityValue.
		/// </summary>
		void SliderOpacityChanged()
		{
            OpacityValue = SliderOpacity.Value;
            if (SelectedText2d != null)
            {
                SelectedText2d.Opacity = (int)OpacityValue;
                IsUpdateLayoutInDraw = true;
            }
		}

        /// <summary>
        /// Removes every item and the selection and hides Delete and before/after. In demo mode it
        /// also sets IsDemoFinished.
        /// </summary>
        public void Clean()
        {
            if (this.IsDemo)
                IsDemoFinished = true;

            for (int i = text2dList.Count - 1; i >= 0; i--)
            {
                text2dList[i].Unload();
                text2dList[i] = null;
                text2dList.RemoveAt(i);
            }
            SelectedText2d = null;
            BtnDelete.Enabled = false;
            BtnDelete.Visible = false;
            BtnBeforeAfter.Enabled = false;
            BtnBeforeAfter.Visible = false;
            IsUpdateLayoutInDraw = true;
        }

        void CancelButton_Clicked(object sender, EventArgs e)
		{
            // Detached before closing, so repeated clicks cannot start the close twice.
            this.CancelButton.Clicked -= this.CancelButton_Clicked;
            ComponentCloseAnimation();
		}

        void OkButton_Clicked(object sender, EventArgs e)
		{
            // The result is flattened before the close, because the close ends in Unload, which
            // may dispose Text2DSource.
            SaveResult();
            this.OkButton.Clicked -= OkButton_Clicked;
            ComponentCloseAnimation();
		}

		/// <summary>
		/// Order matters: component and fade animations advance even while disposing, then resize
		/// and slider polling run, and touch handling comes last. Touches are skipped while a
		/// dialog is open or when the shared snapshot has not changed.
		/// </summary>
		public override void Update(GameTime gameTime)
		{
            if (IsComponentAnimation)
                ComponentAnimation(gameTime);

            if (FAnimationForFade.IsAnimation)
			{
                Fade = FAnimationForFade.Update(gameTime);
			}

            // Once a close has started, only the two animations above keep running.
            if (IsDisposing)
                return;

            if (V4AnimationForResize.IsAnimation)
            {
                var vf = V4AnimationForResize.Update(gameTime);
                // Feeds the interpolated unscaled rectangle back into ReSize without animation.
                this.ReSize(new Rectanglef(vf.X, vf.Y, vf.Z, vf.W));
            }

            // Slider changes are polled instead of handled by an event. The value check avoids
            // redrawing when nothing moved.
            if ((SliderOpacity.IsTouchCaptured || SliderOpacity.TAnimation.IsAnimation) && OpacityValue != SliderOpacity.Value)
			{                
                SliderOpacityChanged();
			}

            if (this.IsAddTextDialogOnScreen)
                return;

            // Each snapshot is handled once. If another component has not advanced the shared
            // index, this frame ignores touches.
            if (this.TCollectionIndex != LoaddedEffects.TCollectionIndex) {
                this.TCollectionIndex = LoaddedEffects.TCollectionIndex;
            } else return;
            TCollection = LoaddedEffects.TCollection;
            // No touches at all ends capture, multi-touch and any drag. Two or more touches mark
            // multi-touch until every finger lifts.
            if (TCollection.Count == 0) {
                IsTouchCaptured = false;
                IsMultiTouchStarted = false;
                DragMode = DragModes.Null;
            }
            else if (TCollection.Count > 1) { IsMultiTouchStarted = true; }
            // A touch that starts outside the image area is ignored unless a capture is already
            // running.
            if (TCollection.Count == 0 || IsDontTouch ||
                (!IsTouchCaptured && !ImageBgRectf.Contains(TCollection[0].Position)))
                return;
            
			TouchLoc = TCollection[0];
			PrevLoc = new TouchLocation();
            var getPrevLocation = TouchLoc.TryGetPreviousLocation(out PrevLoc);
            // A tap is a new contact, meaning it has no previous location, that is not held by the
            // before/after, Edit or Delete buttons, so pressing those buttons does not also start
            // a canvas gesture.
            var taped = !getPrevLocation && !this.BtnBeforeAfter.IsTouchCaptured && !this.BtnEdit.IsTouchCaptured && !this.BtnDelete.IsTouchCaptured;
            var tapedCancel = TouchLoc.State == TouchLocationState.Released && IsTouchCaptured;
            // A move needs an ongoing capture and a previous state of Moved or Pressed. Taps and
            // releases are never counted as moves.
            var moved = taped == false && tapedCancel == false && IsTouchCaptured && (PrevLoc.State == TouchLocationState.Moved || PrevLoc.State == TouchLocationState.Pressed);

            if (taped)
				this.IsTouchCaptured = true;
			
			if (tapedCancel) {
				DragMode = DragModes.Null;
                IsTouchCaptured = false;
            }
            
            if (!IsMultiTouchStarted) {
                if (this.PaintMode == PaintModes.MoveLayer) {
                    if (taped){
                        // Converts the touch to item coordinates before DragStarted hit-tests with
                        // the probe.
                        text2d_Mouse.Position = new Vector2(TouchLoc.Position.X - Rectf.X - this.SpritePos.X, TouchLoc.Position.Y - Rectf.Y - this.SpritePos.Y);
                        DragStarted();
                    }
                    else if (SelectedText2d != null && TCollection.Count < 2 && PaintMode == PaintModes.MoveLayer) {
                        // Keeps the probe under the finger while dragging. The drag itself uses
                        // the touch delta in HandleInput.
                        if (moved)
                            text2d_Mouse.Position = new Vector2(TouchLoc.Position.X - Rectf.X - SpritePos.X, TouchLoc.Position.Y - Rectf.Y - SpritePos.Y);
                    }
                }  
            
            }

            // Multi-touch always reaches HandleInput so that pinch zoom works, even when no
            // single-finger move was detected.
            if (moved || IsMultiTouchStarted) {
                if (this.PaintMode == PaintModes.Move || this.PaintMode == PaintModes.MoveLayer) {
                        HandleInput();
                    }
            }

			base.Update(gameTime);
		}

		/// <summary>
		/// Selects what is under the finger, then records the selected item's scale, its center in
		/// screen pixels, the grab angle and distance, and its aspect ratio, so FrameScaleRotate
		/// can compute absolute changes from drag start.
		/// </summary>
		void DragStarted()
		{
            if (CheckDragMode()) {
                this.StartScale = SelectedText2d.Scale;
                this.StartPos = this.SelectedText2d.Position + new Vector2(this.Rectf.X + this.SpritePos.X, this.Rectf.Y + this.SpritePos.Y);
                var touchLine = new PointToPoint(this.StartPos, this.TouchLoc.Position);
                var reverseLine = new PointToPoint(touchLine.GetPointReverse(touchLine.Distance), this.TouchLoc.Position);
                // Subtracting the current rotation makes later rotation relative to where the item
                // was grabbed. The item does not jump to the finger's angle.
                this.StartAngle = (float)(reverseLine.Degree - XnaHelper.ConvertToDegree(SelectedText2d.Rotation));
                this.StartDiagonal = SelectedText2d.Texture2D.Width / (float)Math.Sqrt(SelectedText2d.Texture2D.Width * SelectedText2d.Texture2D.Width + SelectedText2d.Texture2D.Height * SelectedText2d.Texture2D.Height);
                this.StartDistance = (float)reverseLine.Distance; 
                this.wAspectRatio = SelectedText2d.Rect.Height * SelectedText2d.Scale.Y / (SelectedText2d.Rect.Width * SelectedText2d.Scale.X);
                this.hAspectRatio = SelectedText2d.Rect.Width * SelectedText2d.Scale.X / (SelectedText2d.Rect.Height * SelectedText2d.Scale.Y);
                text2d_Mouse.Position = new Vector2(this.TouchLoc.Position.X - Rectf.X - this.SpritePos.X, this.TouchLoc.Position.Y - Rectf.Y - this.SpritePos.Y);
			}
		}

        /// <summary>
        /// Picks the drag target under the probe. With a selection, the selected item is tested
        /// first, then the handles in the order LB, LT, RB, RT. If no handle was hit, the topmost
        /// item under the probe becomes the selection. The item tools and add switch are then
        /// swapped to match. Returns whether anything is selected.
        /// </summary>
        bool CheckDragMode()
        {
            if (SelectedText2d != null)
            {
                var g = text2d_Mouse;

                if (PerPixelCollision.IntersectWithMouse(g, SelectedText2d))
                {
                    DragMode = DragModes.Texture;
                }
                else if (PerPixelCollision.IntersectWithMouse(g, Text2DLBArrow))
                {
                    DragMode = DragModes.LB;
                }
                else if (PerPixelCollision.IntersectWithMouse(g, Text2DLTArrow))
                {
                    DragMode = DragModes.LT;
                }
                else if (PerPixelCollision.IntersectWithMouse(g, Text2DRBArrow))
                {
                    DragMode = DragModes.RB;
                }
                else if (PerPixelCollision.IntersectWithMouse(g, Text2DRTArrow))
                {
                    DragMode = DragModes.RT;
                }
                else
                {
                    DragMode = DragModes.Null;
                }
            }
            // A handle hit keeps the current selection. Only a body hit or a miss re-runs
            // selection.
            if (DragMode == DragModes.Null || DragMode == DragModes.Texture)
            {
                var prevSelected = SelectedText2d;
                var old = SelectedText2d;
                SelectedText2d = null;
                

                Text2d item = null;
                var g = text2d_Mouse;
				// Scans from the end, so the item drawn last, which is on top, wins overlaps.
				for (int i = text2dList.Count - 1; i >= 0; i--)
				{
					item = text2dList[i];
					if (PerPixelCollision.IntersectWithMouse(g, item))
					{
						SelectedText2d = item;
                        // The slider is only re-set when the newly selected item's opacity differs
                        // from the current value.
                        if (OpacityValue == SelectedText2d.Opacity)
                            break;
                        
                        OpacityValue = SelectedText2d.Opacity;
                        SliderOpacity.SelectValue(OpacityValue, true);
						break;
					}
				}
                

                // Without IsClickForSelectToTexture, touching an item selects it and drags it at
                // once. With it, a touch that changed the selection does not drag.
                if (!this.IsClickForSelectToTexture && SelectedText2d != null)
                {
					DragMode = DragModes.Texture;
                }
                else if (this.IsClickForSelectToTexture && (prevSelected != SelectedText2d))
                {
					DragMode = DragModes.Null;
                }

                if (old != null || SelectedText2d != null || prevSelected != SelectedText2d)
                    IsUpdateLayoutInDraw = true;
            }

            // The visibility of the add switch tells which tool set is on screen, so the swap
            // animations run only on an actual change.
            if (SelectedText2d == null)
            {
                if (!this.SwitchViewAdd.Visible)
                    ComponentEditFinishedAnimation();
            }
            else
            {
                if (this.SwitchViewAdd.Visible)
                    ComponentEditStartedAnimation();
            }

            return SelectedText2d != null;
        }

		/// <summary>
		/// Reads the shared touch snapshot directly. Exactly two moving touches give a pinch and
		/// exactly one gives a drag; other counts do nothing. Drags act on the image or the
		/// selected item, and a pinch always zooms and pans the image.
		/// </summary>
		void HandleInput()
		{
			var touchCollection = LoaddedEffects.TCollection;
			TouchLocation prevPosLoc;
			TouchLocation prevPosLoc2;
            Vector2 posLoc = Vector2.Zero, posLoc2 = Vector2.Zero, v1 = Vector2.Zero, v2 = Vector2.Zero;

            bool isHandled = false;
            GestureType type = 0;
            int moved = 0;

            // Only touches in the Moved state count. Pressed or stationary fingers are left out.
            for (int i = 0; i < touchCollection.Count; i++)
            {
                if (touchCollection[i].State == TouchLocationState.Moved)
                    moved++;
            }

			// A pinch needs a previous location for both of the first two touches to compute their
			// movement vectors.
			if (moved == 2)
			{
				bool gotPrevLocation0 = touchCollection[0].TryGetPreviousLocation(out prevPosLoc);
				bool gotPrevLocation1 = touchCollection[1].TryGetPreviousLocation(out prevPosLoc2);

				if (gotPrevLocation0 && gotPrevLocation1)
				{
					posLoc = touchCollection[0].Position;
					posLoc2 = touchCollection[1].Position;
					v1 = touchCollection[0].Position - prevPosLoc.Position;
					v2 = touchCollection[1].Position - prevPosLoc2.Position;
                    isHandled = true;
                    type = GestureType.Pinch;
				}
			}
			else if (moved == 1) {
				// The single-finger path always reads the first touch in the snapshot.
				if (touchCollection[0].TryGetPreviousLocation(out prevPosLoc))
				{
					posLoc = touchCollection[0].Position;
					v1 = touchCollection[0].Position - prevPosLoc.Position;
                    isHandled = true;
                    type = GestureType.HorizontalDrag;
                }
			}

            if (isHandled)
			{
				switch (type)
				{
                    case GestureType.HorizontalDrag:
                        if (PaintMode == PaintModes.Move && !IsMultiTouchStarted)
                        {
                            SpritePos += v1;
                        }
                        else if (SelectedText2d != null && !IsMultiTouchStarted && PaintMode == PaintModes.MoveLayer)
						{
                            // Body drags add the finger delta to the item position. Handle drags
                            // recompute scale and rotation from the drag-start values.
                            switch (DragMode)
                            {
                                case DragModes.Texture:
                                    SelectedText2d.Position += v1;
                                    break;
                                case DragModes.LT:
                                case DragModes.LB:
                                case DragModes.RT:
                                case DragModes.RB:
                                    FrameScaleRotate();
                                    break;
                                case DragModes.Text:
                                    break;
                            }
                            IsUpdateLayoutInDraw = true;
							// Item edits return before CheckDrawableArea, because the image itself
							// did not move.
							return;
						}
						break;
					case GestureType.Pinch:
						var spriteScale = SpriteScale;
                        // Pinch math works in control-local coordinates, so Rectf's location is
                        // subtracted from both touch points.
                        var origin = new Vector2(-this.Rectf.X, -this.Rectf.Y);
						ScaleFactor = PinchZoom.GetScaleFactor(posLoc + origin, posLoc2 + origin, v1, v2);
						// Clamps zoom to the range MinScale..MinScale*MaxScale. For example, with
						// MinScale 0.5 and MaxScale 4 the range is 0.5..2. At scale 1.8 a factor
						// of 1.2 would give 2.16, so SpriteScale becomes 2 and the factor is reset
						// to 1, which keeps the multiply below from changing it again.
						if (SpriteScale * ScaleFactor < MinScale)
						{
							SpriteScale = MinScale;
							ScaleFactor = 1;
						}
						else if (SpriteScale * ScaleFactor > MinScale * MaxScale)
						{
							SpriteScale = MinScale * MaxScale;
							ScaleFactor = 1;
						}

						// The pan delta is computed with the possibly clamped factor, so a clamped
						// pinch only pans.
						var newPos = PinchZoom.GetTranslationDelta(posLoc + origin, posLoc2 + origin, v1, v2, SpritePos, ScaleFactor);

						SpriteScale *= ScaleFactor;
                        // spriteScale was captured before the clamp, so items are rescaled even
                        // when the clamp alone changed the scale.
                        if (SpriteScale != spriteScale)
                        {
                            ApplyZoom(spriteScale, SpriteScale);
                        }
						SpritePos += newPos;
						break;
				}

				CheckDrawableArea();
            }
		}

        /// <summary>
        /// Keeps the image covering the area. On an axis where the image is no larger than the
        /// area, it must stay inside the area. Where it is larger, neither edge may leave a gap.
        /// For example, with an area 400 wide and an image 600 wide at SpritePos.X -250, the right
        /// edge is at 350, so the image shifts by +50 to -200. Items follow because their positions
        /// are relative to SpritePos.
        /// </summary>
        void CheckDrawableArea()
        {
            float currentWidth = SpritePos.X + Text2DSource.Width * SpriteScale;
            if (SpritePos.X < 0 && this.SpriteScale <= FullScreenScaleWidth)
            {
                SpritePos.X = 0;
            }
            else if (currentWidth > this.ImageBgRectf.Width && this.SpriteScale <= FullScreenScaleWidth)
            {
                SpritePos.X += this.ImageBgRectf.Width - currentWidth;
            }
            else if (SpritePos.X > 0 && SpriteScale > FullScreenScaleWidth)
            {
                SpritePos.X = 0;
            }
            else if (currentWidth < this.ImageBgRectf.Width && this.SpriteScale > FullScreenScaleWidth)
            {
                SpritePos.X += this.ImageBgRectf.Width - currentWidth;
            }

            float currentHeight = SpritePos.Y + Text2DSource.Height * SpriteScale;
            if (SpritePos.Y < 0 && this.SpriteScale <= FullScreenScaleHeight)
            {
                SpritePos.Y = 0;
            }
            else if (currentHeight > this.ImageBgRectf.Height && SpriteScale <= FullScreenScaleHeight)
            {
                SpritePos.Y += this.ImageBgRectf.Height - currentHeight;
            }
            else if (SpritePos.Y > 0 && SpriteScale > FullScreenScaleHeight)
            {
                SpritePos.Y = 0;
            }
            else if (currentHeight < this.ImageBgRectf.Height && SpriteScale > FullScreenScaleHeight)
            {
                SpritePos.Y += this.ImageBgRectf.Height - currentHeight;
            }
            IsUpdateLayoutInDraw = true;
        }

		/// <summary>
		/// Renders only the items at renderSize, with positions and scales divided by SpriteScale
		/// to map them to source pixels, and hands the result to PlatformSpec.SaveBackup under a
		/// fixed name.
		/// </summary>
		void RenderItems(Sizef renderSize)
		{
			var rt2d = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)renderSize.Width, (int)renderSize.Height, RenderTargetUsage.DiscardContents);

			var scale = SpriteScale;
			var scaleOut = 1f;
            var posMultipler = new Vector2(1f / scale, 1f / scale) * scaleOut;

			GraphicsDevice.SetRenderTarget(rt2d);
			GraphicsDevice.Clear(Color.Transparent);

			foreach (var item in text2dList)
			{
				SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
				SBatch.Draw(item.Texture2D, item.Position * posMultipler, null, Color.White, item.Rotation, item.Origin, item.Scale * posMultipler, item.IsFlip ? SpriteEffects.FlipHorizontally : SpriteEffects.None, 1f);
				SBatch.End();
			}

			GraphicsDevice.SetRenderTarget(null);

            string imgName = "test.png";
			Texture2D rtImage = rt2d;
			PlatformSpec.SaveBackup(ref rtImage, imgName, 97);

			rt2d.Dispose();
			rt2d = null;
		}

        /// <summary>
        /// Scales and rotates the selected item from the current touch against the drag-start
        /// values. The change in handle distance times StartDiagonal becomes a change of width, and
        /// the height follows wAspectRatio. For example, a 300x400 item at scale 1 has
        /// StartDiagonal 0.6 and ratio 1.333, so a 50 pixel outward drag adds 30 to the width:
        /// 330x440, or scale 1.1 on both axes.
        /// </summary>
        void FrameScaleRotate()
        {
            var v1 = this.StartPos;
            var touchLine = new PointToPoint(v1, this.TouchLoc.Position);
            var reverseLine = new PointToPoint(touchLine.GetPointReverse(touchLine.Distance), this.TouchLoc.Position);
            var angle = reverseLine.Degree - this.StartAngle;
            var e = (reverseLine.Distance - this.StartDistance) * this.StartDiagonal;

            var scalex = 0f;
            // Size limits grow with zoom: at twice the fit scale, MinSize and MaxSize are doubled.
            var extScale = SpriteScale / MinScale;
            var width = SelectedText2d.Rect.Width * this.StartScale.X + e;
            scalex = (float)(width * this.wAspectRatio);

            var minSize = this.SelectedText2d.MinSize * extScale;
            var maxSize = this.SelectedText2d.MaxSize * extScale;

            var xscale = width / SelectedText2d.Rect.Width;
            var yscale = scalex / SelectedText2d.Rect.Height;
            var scale = Math.Max(width, scalex);

            // A new scale is accepted when the larger displayed side stays within the limits.
            // Outside the limits it is accepted only if it moves back toward them, so an item
            // already outside its range can always shrink or grow into it.
            if (scale >= minSize || xscale > SelectedText2d.Scale.X || yscale > SelectedText2d.Scale.Y)
            {
                if (scale <= maxSize || xscale < SelectedText2d.Scale.X || yscale < SelectedText2d.Scale.Y)
                {
                    SelectedText2d.Scale = new Vector2(xscale, yscale);
                }
            }
            // The angle comes from the same reference line as StartAngle, so the rotation follows
            // the finger's turn around the drag-start center.
            SelectedText2d.Rotation = (float)ConvertToRadian(angle);
            IsUpdateLayoutInDraw = true;
        }
        
        /// <summary>
        /// Rescales every item's scale and position, and the handle positions, by
        /// scaleNew/scaleOld, so items stay on the same image pixels. For example, going from 0.5
        /// to 0.75 gives a factor of 1.5, and an item at (100, 40) with scale 0.2 moves to (150,
        /// 60) with scale 0.3.
        /// </summary>
        public void ApplyZoom(float scaleOld, float scaleNew)
        {
            var v1 = new Vector2(1F, 1F) / scaleOld * scaleNew;
            for (int i = text2dList.Count - 1; i >= 0; i--)
            {
                text2dList[i].Scale *= v1;
                text2dList[i].Position *= v1;
            }
            Text2DLTArrow.Position *= v1;
            Text2DRTArrow.Position *= v1;
            Text2DLBArrow.Position *= v1;
            Text2DRBArrow.Position *= v1;
        }

        /// <summary>
        /// Computes the fit scale (the smaller of the two per-axis ratios), the per-axis ratios and
        /// the fitted size for the given area. It optionally sets SpriteScale to the fit scale, and
        /// it always recenters SpritePos for the fitted size.
        /// </summary>
        private void UpdateImageScale(Sizef imageSize, Rectanglef rectf, bool SetScale = true)
        {
            float sourceImageWidth = imageSize.Width;
            float sourceImageHeight = imageSize.Height;
            var windowWidth = rectf.Width;
            var windowHeight = rectf.Height;
            MinScale = 0.0f;
            MinScale = (float)Math.Min((float)windowWidth / sourceImageWidth, (float)(windowHeight / sourceImageHeight));
            FullScreenScaleWidth = (float)windowWidth / sourceImageWidth;
            FullScreenScaleHeight = (float)windowHeight / sourceImageHeight;
            FullScreenScaledWidth = MinScale * sourceImageWidth;
            FullScreenScaledHeight = MinScale * sourceImageHeight;
            if (SetScale)
                SpriteScale = MinScale;
            // Centers the fitted image and leaves equal margins on the shorter axis.
            SpritePos = new Vector2(((float)windowWidth - FullScreenScaledWidth) / 2f, ((float)windowHeight - FullScreenScaledHeight) / 2f);
        }
        
		public float ConvertToRadian(float degree)
		{
			return MathHelper.ToRadians(degree);
		}
		
		/// <summary>
		/// Draws nothing while disabled. It re-renders RT2dControl only when the layout is dirty,
		/// then blits it at the control location. The component matrix is applied during slide
		/// animations and the fade effect while a fade runs.
		/// </summary>
		public override void Draw(GameTime gameTime)
		{
            if (!Enabled)
                return;

            if (IsUpdateLayoutInDraw)
            {
                IsUpdateLayoutInDraw = false;
                UpdateLayout();
            }

            if (this.IsComponentAnimation)
                SBatch.Begin(SpriteSortMode.Immediate, blendState: PlatformSpec.BlendState, transformMatrix: MatrixComponentAnimation);
            else
                SBatch.Begin(SpriteSortMode.Immediate, blendState: PlatformSpec.BlendState);
            // The effect parameters are set and its passes applied before the Draw call, relying
            // on Immediate sort mode so the state is active for that draw.
            if (FAnimationForFade.IsAnimation)
            {
                EffFade.Parameters["Progress"].SetValue(Fade);
                EffFade.Parameters["TextureTransform"].SetValue(Text2DFade);
                foreach (var pass in EffFade.CurrentTechnique.Passes)
                    pass.Apply();
            }
            SBatch.Draw(RT2dControl, this.Rectf_Location, null, Color.White);
			SBatch.End();

			base.Draw(gameTime);
		}

        /// <summary>
        /// Draws one item at its position plus SpritePos, with its rotation, scale and flip. When
        /// border is set, the outline is drawn first: the single-pixel texture is stretched to the
        /// item's displayed size plus FrameDistance and shaded by the outline effect chosen by
        /// FrameType.
        /// </summary>
        void DrawText2d(Text2d text2d, Color color, bool border = true)
        {
			#region DrawAreaBorder
			if (border)
			{
				// Frame size is the displayed texture size plus FrameDistance on each axis.
				var v1 = (float)(text2d.Texture2D.Width * text2d.Scale.X) + FrameDistance;
				var v2 = (float)(text2d.Texture2D.Height * text2d.Scale.Y) + FrameDistance;
				var v3 = new Vector2(v1, v2);
				SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
                switch (FrameType)
                {
                    case FrameTypes.Rectangle:
                        // Parameters are normalised to the frame size. For a 350x175 frame, the
                        // rectangle aspect ratio is 2 and the feather is 1/350. For a circle the
                        // thickness is 7/350 = 0.02.
                        EffRectangleOutLine.Parameters["aspectRatio"].SetValue((float)(v1 / v2));
                        EffRectangleOutLine.Parameters["feather"].SetValue((float)(1f / Math.Max(v1, v2)));
                        foreach (var pass in EffRectangleOutLine.CurrentTechnique.Passes)
                            pass.Apply();
                        break;
                    case FrameTypes.Circle:
                        EffCircleOutline.Parameters["Thickness"].SetValue((float)(7 / Math.Max(v1, v2)));
                        foreach (var pass in this.EffCircleOutline.CurrentTechnique.Passes)
                            pass.Apply();
                        break; 
                }
                // An origin of (.5, .5) is the center of the single pixel, so the stretched frame
                // is centered on the item and turns with it.
                SBatch.Draw(Text2DPoint, text2d.Position + new Vector2(SpritePos.X, SpritePos.Y), null, Color.White, text2d.Rotation, new Vector2(.5f, .5f), v3, text2d.IsFlip ? SpriteEffects.FlipHorizontally : SpriteEffects.None, 1);
                SBatch.End();
			}
            #endregion

			//Draw Text2d
			SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            SBatch.Draw(text2d.Texture2D, text2d.Position + new Vector2(SpritePos.X, SpritePos.Y), null, color, text2d.Rotation, text2d.Origin, text2d.Scale, text2d.IsFlip ? SpriteEffects.FlipHorizontally : SpriteEffects.None, 1);
            SBatch.End();
        }

		/// <summary>
		/// Places the four handles at the corners of the selected item's frame. Every handle shares
		/// the item's position and rotation, and only the Origin differs, so the handles turn with
		/// the frame. Origins are in handle-texture pixels, which is why the half frame size is
		/// divided by the handle's Scale.
		/// </summary>
		void UpdateArrowPosition()
		{
			var t2d = SelectedText2d;
			var w = (float)(t2d.Texture2D.Width * t2d.Scale.X) + FrameDistance;
			var h = (float)(t2d.Texture2D.Height * t2d.Scale.Y) + FrameDistance;
			var ps = new Vector2(w, h);
            var adjust = new Vector2((float)(w / 2), (float)(h / 2));

			var d1 = new Vector2(Text2DLTArrow.Texture2D.Width / 2, Text2DLTArrow.Texture2D.Height / 2);

			// Example with handle Scale 1, a 40x40 handle texture and a 300x200 frame: b1 =
			// (150,100) + (20,20) = (170,120). This puts the handle's center at (-150,-100) from
			// the item center, the top-left corner. The derived origins (-130,120), (170,-80) and
			// (-130,-80) give the top-right, bottom-left and bottom-right corners.
			var b1 = adjust / Text2DLTArrow.Scale + d1;
			var tp1 = new Vector2(-(b1.X - Text2DRTArrow.Texture2D.Width), b1.Y);
			var tp2 = new Vector2(b1.X, -tp1.Y + Text2DLBArrow.Texture2D.Height);
			var tp3 = new Vector2(tp1.X, tp2.Y);

			var x = new Vector2(Text2DLTArrow.Texture2D.Width / 2, Text2DLTArrow.Texture2D.Height / 2);
            var xx = new Vector2(b1.X, x.Y);
            var xx2 = new Vector2(x.X, tp2.Y);

			Text2DLTArrow.Position = t2d.Position;
            Text2DLTArrow.Origin = b1;
			Text2DLTArrow.Rotation = t2d.Rotation;
			Text2DRTArrow.Position = t2d.Position;
			Text2DRTArrow.Origin = tp1;
			Text2DRTArrow.Rotation = t2d.Rotation;
			Text2DLBArrow.Position = t2d.Position;
			Text2DLBArrow.Origin = tp2;
			Text2DLBArrow.Rotation = t2d.Rotation;
			Text2DRBArrow.Position = t2d.Position;
			Text2DRBArrow.Origin = tp3;
			Text2DRBArrow.Rotation = t2d.Rotation;
		}

		/// <summary>
		/// Renders the image area into RT2dControl: background color, then the source at SpritePos
		/// and SpriteScale, then the items in list order with the selected one framed, and finally
		/// the handles. Anything outside ImageBgRectf is clipped by the render target size.
		/// </summary>
		void UpdateLayout()
        {
            GraphicsDevice.SetRenderTarget(RT2dControl);
			GraphicsDevice.Clear(ControlBgColor);
			SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
			SBatch.Draw(Text2DSource, SpritePos, null, Color.White, 0, Vector2.Zero, SpriteScale, SpriteEffects.None, 0);
			SBatch.End();

			// While before/after is held, only the source is drawn.
			if (!this.BtnBeforeAfter.IsTouchCaptured)
			{
				foreach (var item in text2dList)
				{
                    // Item tint comes from its Rgb values and Opacity as non-premultiplied color,
                    // which is how the slider's 0..255 value becomes alpha.
                    DrawText2d(item, Color.FromNonPremultiplied((int)item.Rgb[0], (int)item.Rgb[1], (int)item.Rgb[2], item.Opacity), item == SelectedText2d);
				}
				
                if (SelectedText2d != null)
                {
                    UpdateArrowPosition();
                    DrawText2d(Text2DLTArrow, this.ScaleArrowColor, false);
                    DrawText2d(Text2DRTArrow, this.ScaleArrowColor, false);
                    DrawText2d(Text2DLBArrow, this.ScaleArrowColor, false);
                    DrawText2d(Text2DRBArrow, this.ScaleArrowColor, false);
                }
			}

            GraphicsDevice.SetRenderTarget(null);
        }

        /// <summary>
        /// Flattens the items into the source at full resolution. The source fills an offscreen
        /// target of its own size, each item's position and scale are divided by SpriteScale to map
        /// screen pixels to source pixels, and the result is then copied into Text2DSource.
        /// </summary>
        public void SaveResult()
        {
            var actSize = new Sizef(Text2DSource.Width, Text2DSource.Height);
            var bitmapSize = new Sizef(Text2DSource.Width, Text2DSource.Height);

            var rt2d = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)bitmapSize.Width, (int)bitmapSize.Height, RenderTargetUsage.DiscardContents);
            var scale = SpriteScale;
            // The bitmap and the source share one size, so scaleOut is 1. For example, at
            // SpriteScale 0.5 an item at (100, 40) with scale 0.3 is drawn at (200, 80) with scale
            // 0.6.
            var scaleOut = bitmapSize.Width / actSize.Width;
            var posMultipler = new Vector2(1f / scale, 1f / scale) * scaleOut;

            GraphicsDevice.SetRenderTarget(rt2d);
            GraphicsDevice.Clear(Color.Transparent);

            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            SBatch.Draw(Text2DSource, new Rectangle(0, 0, (int)bitmapSize.Width, (int)bitmapSize.Height), Color.White);
            
            foreach (var item in text2dList)
            {
                SBatch.Draw(item.Texture2D, item.Position * posMultipler, null, Color.FromNonPremultiplied((int)item.Rgb[0], (int)item.Rgb[1], (int)item.Rgb[2], item.Opacity), item.Rotation, item.Origin, item.Scale * posMultipler, item.IsFlip ? SpriteEffects.FlipHorizontally : SpriteEffects.None, 1f);
            }
            SBatch.End();
			// The cast throws InvalidCastException unless Text2DSource is a RenderTarget2D. The
			// callers then see the edits in the texture they passed in.
			GraphicsDevice.SetRenderTarget((RenderTarget2D)Text2DSource);
			GraphicsDevice.Clear(Color.Transparent);
			SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
			SBatch.Draw(rt2d, Vector2.Zero, Color.White);
			SBatch.End();
			GraphicsDevice.SetRenderTarget(null);
			rt2d.Dispose();
            rt2d = null;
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
        /// Final teardown. It stops and removes the component from the game so Update and Draw no
        /// longer run, then unloads the animations and disposes the owned textures, handles and
        /// items. Fields are nulled, so no method that draws or handles input may be called
        /// afterwards.
        /// </summary>
        public void Unload()
        {
            base.Enabled = false;
            base.Visible = false;
            this.Game.Components.Remove(this);

            FAnimationForFade.Unload();
            V4AnimationForResize.Unload();
            if (this.TransformAnimation != null)
                this.TransformAnimation.Unload(); 
            if (this.ScaleAnimation != null)
                this.ScaleAnimation.Unload();

            RT2dControl.Dispose();
            RT2dControl = null;
			Text2DPoint.Dispose();
			Text2DPoint = null;
            // The source is only released when the caller asked for it through
            // IsDisposeSourceAfterUnload.
            if (IsDisposeSourceAfterUnload)
            {
                Text2DSource.Dispose();
                Text2DSource = null;
            }

            Text2DFade.Dispose();
            Text2DFade = null;

            Text2DLTArrow.Unload();
            Text2DLTArrow = null;
            Text2DRTArrow.Unload();
            Text2DRTArrow = null;
            Text2DLBArrow.Unload();
            Text2DLBArrow = null;
            Text2DRBArrow.Unload();
            Text2DRBArrow = null;
            text2d_Mouse.Unload();
            text2d_Mouse = null;
            // Walks backwards so that RemoveAt does not shift the entries still to be visited.
            for (int i = text2dList.Count - 1; i >= 0; i--)
            {
                text2dList[i].Unload();
                text2dList[i] = null;
                text2dList.RemoveAt(i);
            }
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
