/*
 * Lets the user add, edit, delete and drag full-width caption bands over a photo texture, and on
 * OK draws them into that texture. LoadContent creates the buttons, sizes the offscreen target
 * RT2dControl and fits the photo into it. UpdateLayout repaints the photo, the captions and the
 * selection frame into that target only when IsUpdateLayoutInDraw is set, and Draw just blits it,
 * through the fade shader while FAnimationForFade runs. Update reads the shared touch frame from
 * LoaddedEffects and maps the finger's screen Y into photo rows to select or drag a caption. The
 * closing fade ends in Unload, which frees the textures and removes the component.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using System.Collections.Generic;
using XNAAnimation;
using System;
using SharedClasses;

namespace XnaUI
{
    /// <summary>
    /// Captions tool: text bands as wide as the photo, made in the UICaptionConfigComp panel, moved up and down over
    /// the photo and drawn into it on OK.
    /// </summary>
    public class CaptionComp : DrawableGameComponent
    {
        /// <summary>
        /// one caption: its picture from UICaptionConfigComp, its top in the photo's rows and the panel's values
        /// </summary>
        class Caption
        {
            /// <summary>
            /// Owned by this caption once taken from the dialog's Text2dResult; it is disposed on
            /// delete, on re-edit, in Clean and in Unload.
            /// </summary>
            public RenderTarget2D Texture;
            /// <summary>
            /// Measured in source-photo rows, not screen pixels; dragging clamps it to 0 through
            /// photo height minus texture height.
            /// </summary>
            public float Y;
            public string Text, FontName;
            /// <summary>
            /// Copied to and from the dialog's SwitchViewAlignmentIndex; a new caption starts at 1.
            /// </summary>
            public int Alignment;
            public float FontSize;
            /// <summary>
            /// Kept so that editing reopens the dialog with the same values.
            /// </summary>
            public Color BackgroundColor, StokeColor, ForegroundColor;
        }

        public UIButtonView CancelButton { get; private set; }
        public UIButtonView OkButton { get; private set; }

        SpriteBatch SBatch;
        /// <summary>
        /// Drawn in list order, so later captions cover earlier ones; SelectCaption therefore scans
        /// from the end.
        /// </summary>
        List<Caption> Captions = new List<Caption>();
        /// <summary>
        /// Null when nothing is selected; this decides whether Edit and Delete show and whether the
        /// frame is drawn.
        /// </summary>
        Caption SelectedCaption;
        /// <summary>
        /// Cached picture of the photo area; it is rebuilt only when the layout flag is set, but
        /// blitted on every Draw.
        /// </summary>
        RenderTarget2D RT2dControl;
        /// <summary>
        /// Text2DPoint is an opaque white pixel that is tinted and stretched for the frame lines;
        /// Text2DFade is a transparent pixel passed to the fade shader.
        /// </summary>
        Texture2D Text2DSource, Text2DFade, Text2DPoint;
        UIButtonView BtnBeforeAfter, BtnAdd, BtnEdit, BtnDelete;
        UICaptionConfigComp CaptionConfigComp;
        Effect EffFade;
        /// <summary>
        /// Screen position for the blit, read after Rectf has been scaled.
        /// </summary>
        Vector2 Rectf_Location;
        TouchCollection TCollection;
        /// <summary>
        /// Last LoaddedEffects.TCollectionIndex handled; starting at -1 lets the first frame
        /// through, and an unchanged index means the same touch frame, which is skipped.
        /// </summary>
        int TCollectionIndex = -1;
        /// <summary>
        /// IsUpdateLayoutInDraw is a dirty flag: anything that changes the picture sets it, and the
        /// next Draw clears it and redraws.
        /// </summary>
        bool IsTouchCaptured, IsEditStarted, IsConfigOnScreen, IsUpdateLayoutInDraw;
        /// <summary>
        /// Fade starts at 1 and follows the fade animation; Duralation and Delay time the buttons'
        /// slide-in.
        /// </summary>
        float Fade = 1, Duralation = 1, Delay;
        /// <summary>
        /// Top of the bottom button row in unscaled units.
        /// </summary>
        float ComponentsStartY;
        Vector2 SpritePos;
        /// <summary>
        /// SpritePos and SpriteScale place the fitted photo inside RT2dControl; every screen-to-row
        /// conversion uses them.
        /// </summary>
        float SpriteScale;
        /// <summary>
        /// Photo area in screen pixels, from the top of the component down to one margin above the
        /// button row.
        /// </summary>
        Rectanglef ImageBgRectf;
        FloatAnimation FAnimationForFade;

        /// <summary>
        /// Set by the closing fade; from then on Update ignores touches.
        /// </summary>
        public bool IsDisposing { get; private set; }
        /// <summary>
        /// IsDemo skips the OK button's slide-in and unloads that button at once on close; Clean
        /// sets IsDemoFinished only when IsDemo is true.
        /// </summary>
        public bool IsDemoFinished, IsDemo;
        /// <summary>
        /// Given in unscaled units; LoadComponents replaces it with a copy scaled by
        /// PlatformSpec.Scale, so later reads are in screen pixels.
        /// </summary>
        public Rectanglef Rectf { get; private set; }
        public Rectanglef ItemsRectf { get; private set; }
        public bool IsInitWithFadeAnimation;
        /// <summary>
        /// When false, Unload leaves the source texture alive for its owner.
        /// </summary>
        public bool IsDisposeSourceAfterUnload;
        public Color ControlBgColor;
        public Color BgColor;
        /// <summary>
        /// Overwritten in LoadContent with the fit scale.
        /// </summary>
        public float MinScale;
        public float MaxScale;
        /// <summary>
        /// Duration handed to FloatAnimation for both the fade-in and the fade-out.
        /// </summary>
        public float FadeAnimDuralation;

        /// <summary>
        /// rect is in unscaled units; text2DSource must be a RenderTarget2D, because SaveResult
        /// casts it to draw into it, and the ref argument is only read.
        /// </summary>
        public CaptionComp(Game game, Rectanglef rect, ref Texture2D text2DSource) : base(game)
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
            // A SpriteBatch must already be registered as a game service.
            SBatch = (SpriteBatch)Game.Services.GetService(typeof(SpriteBatch));
            Text2DPoint = XnaHelper.CreateTexture2d(GraphicsDevice, 1, 1);
            // An int of -1 has every bit set, giving an opaque white pixel.
            Text2DPoint.SetData(new int[1] { -1 });
            Text2DFade = XnaHelper.CreateTexture2d(GraphicsDevice, 1, 1);
            // An int of 0 gives a fully transparent pixel.
            Text2DFade.SetData(new int[1] { 0 });

            // Must run before the lines below: it sets ItemsRectf and ComponentsStartY and scales
            // Rectf.
            LoadComponents();

            // ComponentsStartY is unscaled, so margin and scale are applied before subtracting the
            // scaled top; with Y 0, unscaled height 800, panel 60, margin 10 and scale 2,
            // ComponentsStartY is 730 and the height is (730 - 10) * 2 = 1440.
            ImageBgRectf = new Rectanglef(ItemsRectf.X, ItemsRectf.Y, Rectf.Width, ((ComponentsStartY - PlatformSpec.ItemsMargin) * PlatformSpec.Scale) - Rectf.Y);
            RT2dControl = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ImageBgRectf.Width, (int)ImageBgRectf.Height, RenderTargetUsage.DiscardContents);

            EffFade = LoaddedEffects.TransitionFadeCircle;
            EffFade.Parameters["FuzzyAmount"].SetValue(1f);
            Rectf_Location = Rectf.Location;

            // Takes the smaller ratio so that the whole photo fits; an area of 1000x1440 and a
            // photo of 2000x1000 give min(0.5, 1.44) = 0.5.
            MinScale = SpriteScale = Math.Min(ImageBgRectf.Width / Text2DSource.Width, ImageBgRectf.Height / Text2DSource.Height);
            // Centres the photo in the leftover space; in the same example this is ((1000 - 1000)
            // / 2, (1440 - 500) / 2) = (0, 470).
            SpritePos = new Vector2(ImageBgRectf.Width - Text2DSource.Width * SpriteScale, ImageBgRectf.Height - Text2DSource.Height * SpriteScale) / 2;

            FAnimationForFade = new FloatAnimation();
            FAnimationForFade.Finished += FAnimationForFade_Finished;

            // Makes the first Draw build RT2dControl.
            IsUpdateLayoutInDraw = true;
            if (IsInitWithFadeAnimation)
                FadeOpenAnimation();

            base.LoadContent();
        }

        /// <summary>
        /// Builds an icon-only button in the shared style, initializes it, sets its draw order and
        /// adds it to Game.Components so that it updates and draws itself; the caller wires
        /// Clicked.
        /// </summary>
        UIButtonView AddButton(Rectanglef rectf, string icon, int drawOrder)
        {
            var button = new UIButtonView(Game, rectf, SwitchModes.IconOnly, icon, null, ButtonContentModes.R2dMin, "")
            {
                BlockMultiTouchDuralation = .4f,
                CornerRadius = PlatformSpec.ItemsCornerRadius,
                BorderThickness = 1 * PlatformSpec.Scale,
                TextScaleHeightRatio = 0.25f,
                IconCenterIsCornerRadius = false,
                BgColor = Color.Transparent,
                TextColor = Color.White,
                ItemsBgColor = PlatformSpec.UIItemsBgColor,
                BorderColor = PlatformSpec.UIBorderColor,
                ThumbColor = PlatformSpec.UIThumbColor
            };
            button.Initialize();
            button.DrawOrder = drawOrder;
            Game.Components.Add(button);
            return button;
        }

        void LoadComponents()
        {
            // The buttons are laid out in unscaled units; Rectf and ItemsRectf are scaled only at
            // the end of this method.
            ItemsRectf = Rectf;

            var panelHeight = PlatformSpec.PanelHeight;
            var itemsMargin = PlatformSpec.ItemsMargin;
            // Bottom row top: one panel height plus one margin above the bottom edge.
            ComponentsStartY = ItemsRectf.Y + ItemsRectf.Height - (panelHeight + itemsMargin);

            CancelButton = AddButton(new Rectanglef(ItemsRectf.X + (-(panelHeight / 2f) * PlatformSpec.ItemsCornerRadius), ComponentsStartY, panelHeight, panelHeight), "Content/ComponentIcons/Cancel.png", 101);
            CancelButton.IsBackButton = true;
            CancelButton.IconCenterIsCornerRadius = true;
            CancelButton.TextColor = PlatformSpec.UITextColor;
            CancelButton.Clicked += CancelButton_Clicked;

            OkButton = AddButton(new Rectanglef(ItemsRectf.X + ItemsRectf.Width - panelHeight, ComponentsStartY, panelHeight, panelHeight), "Content/ComponentIcons/Ok.png", 102);
            OkButton.Enabled = false;
            OkButton.Visible = false;
            OkButton.Clicked += OkButton_Clicked;

            // Centred horizontally in the row.
            BtnAdd = AddButton(new Rectanglef(ItemsRectf.X + (ItemsRectf.Width - panelHeight) / 2, ComponentsStartY, panelHeight, panelHeight), "Content/ComponentIcons/AddText.png", 103);
            BtnAdd.Clicked += BtnAdd_Clicked;

            var size = panelHeight * .8f;
            // Edit and Delete are 80% size, right-aligned, and sit two margins above the bottom
            // row.
            var editY = ComponentsStartY - size - itemsMargin * 2;
            BtnEdit = AddButton(new Rectanglef(ItemsRectf.X + ItemsRectf.Width - ((size * 2) + itemsMargin * 2), editY, size, size), "Content/ComponentIcons/Edit2.png", 110);
            BtnEdit.Clicked += BtnEdit_Clicked;
            BtnDelete = AddButton(new Rectanglef(ItemsRectf.X + ItemsRectf.Width - (size + itemsMargin), editY, size, size), "Content/ComponentIcons/DeleteIcon.png", 111);
            BtnDelete.Clicked += BtnDelete_Clicked;

            // Placed in the top-right corner of the area, one margin in from each edge.
            BtnBeforeAfter = AddButton(new Rectanglef(Rectf.X + Rectf.Width - (PlatformSpec.BeforeAfterButtonSize + itemsMargin), Rectf.Y + itemsMargin, PlatformSpec.BeforeAfterButtonSize, PlatformSpec.BeforeAfterButtonSize), "Content/ComponentIcons/BeforeAfter.png", 300);
            BtnBeforeAfter.CornerRadius = 1f;
            // Both pressing and releasing redraw, so the photo shows without captions only while
            // the button is held.
            BtnBeforeAfter.TouchCaptureStarted += BtnBeforeAfter_TouchCapture;
            BtnBeforeAfter.TouchCaptureFinished += BtnBeforeAfter_TouchCapture;
            // With no selection and no captions yet, this hides Edit, Delete and BeforeAfter.
            ShowSelectionButtons();

            Rectf = Rectf.Scale(PlatformSpec.Scale);
            ItemsRectf = ItemsRectf.Scale(PlatformSpec.Scale);

            ComponentOpenAnimation();
        }

        void ComponentOpenAnimation()
        {
            // Each button slides up from below the screen: the start offset is screen height minus
            // the button's Y, and the end offset is zero.
            if (!IsDemo)
                OkButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - OkButton.Rectf.Y), Vector2.Zero, Duralation, Delay);
            CancelButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y), Vector2.Zero, Duralation, Delay);
            BtnAdd.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - BtnAdd.Rectf.Y), Vector2.Zero, Duralation, Delay);
        }

        public void ComponentCloseAnimation()
        {
            // Buttons drop back down over 0.4 s; in demo mode the OK button is unloaded at once
            // instead.
            var duralation = .4f;
            if (!IsDemo)
                OkButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, .8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - OkButton.Rectf.Y), duralation, Delay, true, true);
            else
                OkButton.Unload();
            CancelButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, .8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y), duralation, Delay, true, true);
            BtnAdd.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, .8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - BtnAdd.Rectf.Y), duralation, Delay, true, true);
            // The small buttons are unloaded at once rather than animated.
            BtnEdit.Unload();
            BtnDelete.Unload();
            BtnBeforeAfter.Unload();
            // When this fade finishes with Fade near 1, Unload runs.
            FadeCloseAnimation();
        }

        void BtnBeforeAfter_TouchCapture(object sender, EventArgs e)
        {
            IsUpdateLayoutInDraw = true;
        }

        void ShowSelectionButtons()
        {
            // Edit and Delete need a selection, and BeforeAfter needs at least one caption.
            BtnEdit.Enabled = BtnEdit.Visible = SelectedCaption != null;
            BtnDelete.Enabled = BtnDelete.Visible = SelectedCaption != null;
            BtnBeforeAfter.Enabled = BtnBeforeAfter.Visible = Captions.Count > 0;
            IsUpdateLayoutInDraw = true;
        }

        /// <summary>
        /// the caption panel; a caption is as wide as the photo and a fifth of that high
        /// </summary>
        void ShowCaptionDialog(Caption values)
        {
            // 220x436 dialog centred in the items area; the area is turned back into unscaled
            // units to match the dialog's size.
            var dialogSize = new Sizef(PlatformSpec.GetScaledSizeIfDemo(220), PlatformSpec.GetScaledSizeIfDemo(436));
            var itemsRectf = ItemsRectf.Scale(1 / PlatformSpec.Scale);
            var dialogRectf = new Rectanglef(itemsRectf.X + (itemsRectf.Width / 2 - dialogSize.Width / 2), itemsRectf.Y + (itemsRectf.Height / 2 - dialogSize.Height / 2), dialogSize.Width, dialogSize.Height);
            // The caption picture is the photo's width and one fifth of that in height, at least
            // 1: a 1000-wide photo gives 1000x200. SelectText is on only when adding.
            CaptionConfigComp = new UICaptionConfigComp(Game, dialogRectf)
            {
                SelectText = !IsEditStarted,
                CornerRadius = .1f,
                BorderThickness = 1 * PlatformSpec.Scale,
                BgColor = Color.Transparent,
                ItemsBgColor = PlatformSpec.UIItemsBgColor,
                BorderColor = PlatformSpec.UIBorderColor,
                CaptionBackgroundColor = values.BackgroundColor,
                CaptionForegroundColor = values.ForegroundColor,
                CaptionStokeColor = values.StokeColor,
                CaptionSize = new Sizef(Text2DSource.Width, Math.Max(1, Text2DSource.Width / 5)),
                SliderFontSizeValue = values.FontSize,
                Text = values.Text,
                SwitchViewAlignmentIndex = values.Alignment,
                SwitchViewColorIndex = 0,
                FontName = values.FontName,
                Duralation = 1f,
                Delay = 0f
            };
            CaptionConfigComp.Initialize();
            Game.Components.Add(CaptionConfigComp);
            // Both handlers are removed again on OK and on Cancel, so a later dialog starts clean.
            CaptionConfigComp.OkButton.Clicked += CaptionConfigComp_OkButton_Clicked;
            CaptionConfigComp.CancelButton.Clicked += CaptionConfigComp_CancelButton_Clicked;
            IsConfigOnScreen = true;
            // While the dialog is up, IsConfigOnScreen stops touch handling in Update and blocks a
            // second Add or Edit, and the tool's buttons ignore touches.
            SetButtonsDontTouch(true);
        }

        void SetButtonsDontTouch(bool isDontTouch)
        {
            OkButton.IsDontTouch = CancelButton.IsDontTouch = BtnAdd.IsDontTouch = BtnEdit.IsDontTouch = BtnDelete.IsDontTouch = BtnBeforeAfter.IsDontTouch = isDontTouch;
        }

        void BtnAdd_Clicked(object sender, EventArgs e)
        {
            // Ignored while a dialog is already open.
            if (IsConfigOnScreen)
                return;
            IsEditStarted = false;
            // Default values for a fresh caption.
            ShowCaptionDialog(new Caption
            {
                Text = Strings.GetString("EditBubbleText"),
                FontName = PlatformSpec.DefaultFontName,
                Alignment = 1,
                FontSize = 5,
                BackgroundColor = Color.Black,
                StokeColor = Color.Transparent,
                ForegroundColor = Color.White
            });
        }

        void BtnEdit_Clicked(object sender, EventArgs e)
        {
            if (IsConfigOnScreen || SelectedCaption == null)
                return;
            IsEditStarted = true;
            ShowCaptionDialog(SelectedCaption);
        }

        void BtnDelete_Clicked(object sender, EventArgs e)
        {
            if (SelectedCaption == null)
                return;
            // Removed from the list before its texture is disposed, so Draw never meets a disposed
            // texture.
            Captions.Remove(SelectedCaption);
            SelectedCaption.Texture.Dispose();
            SelectedCaption = null;
            ShowSelectionButtons();
        }

        void CaptionConfigComp_OkButton_Clicked(object sender, EventArgs e)
        {
            var config = CaptionConfigComp;
            // Empty text is handled as Cancel: the result is disposed and no caption is added or
            // changed.
            if (config.Text == "")
            {
                CaptionConfigComp_CancelButton_Clicked(null, null);
                return;
            }
            config.OkButton.Clicked -= CaptionConfigComp_OkButton_Clicked;
            config.CancelButton.Clicked -= CaptionConfigComp_CancelButton_Clicked;
            // A new caption is bottom-aligned: a 1500-row photo with a 200-row result gives Y =
            // 1300.
            if (!IsEditStarted)
            {
                // a new caption starts at the bottom of the photo
                SelectedCaption = new Caption { Y = Text2DSource.Height - config.Text2dResult.Height };
                Captions.Add(SelectedCaption);
            }
            else
                SelectedCaption.Texture.Dispose();
            SelectedCaption.Texture = config.Text2dResult;
            SelectedCaption.Text = config.Text;
            SelectedCaption.FontName = config.FontName;
            SelectedCaption.Alignment = config.SwitchViewAlignmentIndex;
            SelectedCaption.FontSize = config.SliderFontSizeValue;
            SelectedCaption.BackgroundColor = config.CaptionBackgroundColor;
            SelectedCaption.StokeColor = config.CaptionStokeColor;
            SelectedCaption.ForegroundColor = config.CaptionForegroundColor;
            CloseCaptionDialog();
        }

        void CaptionConfigComp_CancelButton_Clicked(object sender, EventArgs e)
        {
            var config = CaptionConfigComp;
            config.OkButton.Clicked -= CaptionConfigComp_OkButton_Clicked;
            config.CancelButton.Clicked -= CaptionConfigComp_CancelButton_Clicked;
            // Nothing took ownership of the result, so it is freed here.
            config.Text2dResult.Dispose();
            config.Text2dResult = null;
            CloseCaptionDialog();
            // A forced exit from the dialog also closes the whole tool through its Cancel button.
            if (config.ForceExit)
                CancelButton.FireButtonClicked(false);
        }

        void CloseCaptionDialog()
        {
            CaptionConfigComp = null;
            IsEditStarted = false;
            IsConfigOnScreen = false;
            SetButtonsDontTouch(false);
            ShowSelectionButtons();
        }

        /// <summary>
        /// Removes every caption and frees its texture; in demo mode it also marks the demo
        /// finished.
        /// </summary>
        public void Clean()
        {
            if (IsDemo)
                IsDemoFinished = true;
            foreach (var caption in Captions)
                caption.Texture.Dispose();
            Captions.Clear();
            SelectedCaption = null;
            ShowSelectionButtons();
        }

        void CancelButton_Clicked(object sender, EventArgs e)
        {
            // Unhooked first, so further taps during the closing animation do nothing.
            OkButton.Clicked -= OkButton_Clicked;
            CancelButton.Clicked -= CancelButton_Clicked;
            ComponentCloseAnimation();
        }

        void OkButton_Clicked(object sender, EventArgs e)
        {
            // Runs before the close, so the photo carries the captions when the tool goes away.
            SaveResult();
            OkButton.Clicked -= OkButton_Clicked;
            CancelButton.Clicked -= CancelButton_Clicked;
            ComponentCloseAnimation();
        }

        public void FadeOpenAnimation()
        {
            Visible = true;
            Enabled = true;
            // Progress runs from 1 to 0 to reveal the tool.
            FAnimationForFade.Init(1, 0, Linear.EaseNone, FadeAnimDuralation);
        }

        public void FadeCloseAnimation()
        {
            // Kept enabled so that Draw keeps showing the fade; IsDisposing blocks touches.
            Enabled = true;
            IsDisposing = true;
            FAnimationForFade.Init(0, 1, Linear.EaseNone, FadeAnimDuralation);
        }

        void FAnimationForFade_Finished(object sender, EventArgs e)
        {
            // Only the closing fade ends near 1; the opening fade ends at 0 and does nothing here.
            if (Fade > 0.5f)
                Unload();
        }

        public override void Update(GameTime gameTime)
        {
            // The fade advances even while closing or while the dialog is open.
            if (FAnimationForFade.IsAnimation)
                Fade = FAnimationForFade.Update(gameTime);
            if (IsDisposing || IsConfigOnScreen)
                return;

            // Works only on a new touch frame; an unchanged index means the frame was already
            // handled.
            if (TCollectionIndex != LoaddedEffects.TCollectionIndex)
                TCollectionIndex = LoaddedEffects.TCollectionIndex;
            else
                return;
            TCollection = LoaddedEffects.TCollection;
            // With no fingers down, the capture ends.
            if (TCollection.Count == 0)
                IsTouchCaptured = false;
            // A touch is skipped when none is present, when a small button is held, or when a new
            // touch starts outside the photo; a captured drag may leave the area.
            if (TCollection.Count == 0 || BtnBeforeAfter.IsTouchCaptured || BtnEdit.IsTouchCaptured || BtnDelete.IsTouchCaptured
                || (!IsTouchCaptured && !ImageBgRectf.Contains(TCollection[0].Position)))
                return;

            var touchLoc = TCollection[0];
            TouchLocation prevLoc;
            // No previous location means this is the first frame of the touch.
            var taped = !touchLoc.TryGetPreviousLocation(out prevLoc);
            // A release counts only if this component captured the touch.
            var released = touchLoc.State == TouchLocationState.Released && IsTouchCaptured;
            var moved = !taped && !released && IsTouchCaptured && (prevLoc.State == TouchLocationState.Moved || prevLoc.State == TouchLocationState.Pressed);

            if (taped)
            {
                IsTouchCaptured = true;
                // Screen Y to photo row: subtract the target's top and the photo's offset, then
                // divide by the scale; with top 0, offset 470 and scale 0.5, a touch at 1020 gives
                // row 1100.
                SelectCaption((touchLoc.Position.Y - Rectf.Y - SpritePos.Y) / SpriteScale);
            }
            if (released)
                IsTouchCaptured = false;
            if (moved && SelectedCaption != null)
            {
                // The screen delta divided by the scale gives rows, so 30 px at scale 0.5 moves
                // the caption 60 rows; the clamp keeps it inside the photo.
                SelectedCaption.Y = MathHelper.Clamp(SelectedCaption.Y + (touchLoc.Position.Y - prevLoc.Position.Y) / SpriteScale, 0, Text2DSource.Height - SelectedCaption.Texture.Height);
                IsUpdateLayoutInDraw = true;
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// the uppermost caption over the photo's row y
        /// </summary>
        void SelectCaption(float y)
        {
            // Scanning from the end picks the caption drawn on top; a tap outside every caption
            // clears the selection. Both edges count as inside.
            SelectedCaption = null;
            for (int i = Captions.Count - 1; i >= 0; i--)
            {
                if (y >= Captions[i].Y && y <= Captions[i].Y + Captions[i].Texture.Height)
                {
                    SelectedCaption = Captions[i];
                    break;
                }
            }
            ShowSelectionButtons();
        }

        public override void Draw(GameTime gameTime)
        {
            // Unload turns Enabled off, so nothing is drawn after it.
            if (!Enabled)
                return;

            if (IsUpdateLayoutInDraw)
            {
                IsUpdateLayoutInDraw = false;
                UpdateLayout();
            }

            // Immediate mode lets the effect pass applied after Begin act on the Draw that
            // follows.
            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            if (FAnimationForFade.IsAnimation)
            {
                EffFade.Parameters["Progress"].SetValue(Fade);
                EffFade.Parameters["TextureTransform"].SetValue(Text2DFade);
                EffFade.CurrentTechnique.Passes[0].Apply();
            }
            SBatch.Draw(RT2dControl, Rectf_Location, Color.White);
            SBatch.End();

            base.Draw(gameTime);
        }

        /// <summary>
        /// the photo and its captions at pos and scale
        /// </summary>
        void DrawPhoto(Vector2 pos, float scale, bool isCaptions)
        {
            SBatch.Begin(SpriteSortMode.Deferred, PlatformSpec.BlendState);
            SBatch.Draw(Text2DSource, pos, null, Color.White, 0, Vector2.Zero, scale, SpriteEffects.None, 0);
            if (isCaptions)
            {
                foreach (var caption in Captions)
                    SBatch.Draw(caption.Texture, pos + new Vector2(0, caption.Y * scale), null, Color.White, 0, Vector2.Zero, scale * Text2DSource.Width / caption.Texture.Width, SpriteEffects.None, 0);
            }
            SBatch.End();
        }

        void UpdateLayout()
        {
            GraphicsDevice.SetRenderTarget(RT2dControl);
            GraphicsDevice.Clear(ControlBgColor);
            // While BeforeAfter is held, the photo is drawn alone and no frame is added.
            DrawPhoto(SpritePos, SpriteScale, !BtnBeforeAfter.IsTouchCaptured);
            if (SelectedCaption != null && !BtnBeforeAfter.IsTouchCaptured)
            {
                // the frame of the selected caption
                var pos = SpritePos + new Vector2(0, SelectedCaption.Y * SpriteScale);
                // Width is the photo's width; height is the caption's height scaled as in
                // DrawPhoto, then both are converted to screen pixels.
                var size = new Vector2(Text2DSource.Width, SelectedCaption.Texture.Height * (float)Text2DSource.Width / SelectedCaption.Texture.Width) * SpriteScale;
                var thickness = 2 * PlatformSpec.Scale;
                var color = PlatformSpec.UIThumbColor;
                SBatch.Begin(SpriteSortMode.Deferred, PlatformSpec.BlendState);
                // Four stretched pixels form the frame: top, bottom, left and right strips, each
                // of the given thickness.
                SBatch.Draw(Text2DPoint, pos, null, color, 0, Vector2.Zero, new Vector2(size.X, thickness), SpriteEffects.None, 0);
                SBatch.Draw(Text2DPoint, pos + new Vector2(0, size.Y - thickness), null, color, 0, Vector2.Zero, new Vector2(size.X, thickness), SpriteEffects.None, 0);
                SBatch.Draw(Text2DPoint, pos, null, color, 0, Vector2.Zero, new Vector2(thickness, size.Y), SpriteEffects.None, 0);
                SBatch.Draw(Text2DPoint, pos + new Vector2(size.X - thickness, 0), null, color, 0, Vector2.Zero, new Vector2(thickness, size.Y), SpriteEffects.None, 0);
                SBatch.End();
            }
            // Restores the back buffer before the blit in Draw.
            GraphicsDevice.SetRenderTarget(null);
        }

        /// <summary>
        /// the captions into the photo (MainComp's render target)
        /// </summary>
        public void SaveResult()
        {
            // Without captions the photo is left untouched.
            if (Captions.Count == 0)
                return;
            // The composite goes to a temporary target first, because the source cannot be sampled
            // while it is being rendered into.
            var rt2d = XnaHelper.CreateRenderTarget(GraphicsDevice, Text2DSource.Width, Text2DSource.Height, RenderTargetUsage.DiscardContents);
            GraphicsDevice.SetRenderTarget(rt2d);
            GraphicsDevice.Clear(Color.Transparent);
            DrawPhoto(Vector2.Zero, 1, true);
            // The cast requires the source to be a RenderTarget2D; its old contents are cleared
            // and replaced by the composite.
            GraphicsDevice.SetRenderTarget((RenderTarget2D)Text2DSource);
            GraphicsDevice.Clear(Color.Transparent);
            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            SBatch.Draw(rt2d, Vector2.Zero, Color.White);
            SBatch.End();
            GraphicsDevice.SetRenderTarget(null);
            rt2d.Dispose();
        }

        public void Unload()
        {
            // Removes itself from the game, then frees its own textures, the source only when
            // asked to, and every caption texture.
            Enabled = false;
            Visible = false;
            Game.Components.Remove(this);
            FAnimationForFade.Unload();

            RT2dControl.Dispose();
            RT2dControl = null;
            Text2DPoint.Dispose();
            Text2DPoint = null;
            Text2DFade.Dispose();
            Text2DFade = null;
            if (IsDisposeSourceAfterUnload)
            {
                Text2DSource.Dispose();
                Text2DSource = null;
            }
            foreach (var caption in Captions)
                caption.Texture.Dispose();
            Captions.Clear();
            Dispose();
        }
    }
}
