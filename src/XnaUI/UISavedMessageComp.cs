/*
 * A drawable XNA game component that shows a "saved" confirmation panel. LoadContent takes the
 * shared SpriteBatch and calls LoadComponents, which lays out the child components and registers
 * them in Game.Components: an optional result image, a check icon and two text lines. It then
 * paints the panel background and the item background once into two render targets, which Draw
 * copies to the screen every frame. Opening slides the panel and each child up from the bottom
 * screen edge. ComponentCloseAnimation slides them back down, and once the translation finishes
 * this component hides itself and calls Unload. Layout is computed in unscaled units and then
 * multiplied by PlatformSpec.Scale.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using SharedClasses;
using XNAAnimation;

namespace XnaUI;

public class UISavedMessageComp : DrawableGameComponent
{
    private SpriteBatch SBatch;
    /// <summary>
    /// Sized to Rectf in pixels and cleared to BgColor in LoadContent or ReSize; Draw places it at
    /// Rectf_Location.
    /// </summary>
    private RenderTarget2D RT2dControl;
    /// <summary>
    /// Holds the item background drawn by XnaHelper.DrawItemsBg; in LoadContent its height depends
    /// on IsFullFrame.
    /// </summary>
    private RenderTarget2D RT2dItemsBg;
    /// <summary>
    /// A 1x1 texture whose single pixel has every bit set; created in LoadContent and disposed in
    /// Unload.
    /// </summary>
    private Texture2D Text2dPoint;
    private Texture2D Text2dResult;
    private UIText TextViewSaveTitle;
    private UIText TextViewSave;
    private UIImageView ImgCheck;
    private UIImageView ImgResult;
    /// <summary>
    /// Cached draw positions, refreshed whenever the render targets are rebuilt.
    /// </summary>
    private Vector2 Rectf_Location;
    private Vector2 ItemsRectf_Location;
    private TouchCollection TCollection;
    private TouchLocation TouchLoc;
    private TouchLocation PrevLoc;

    /// <summary>
    /// LoadComponents reads this, so it must be set before the component loads content; setting it
    /// afterwards changes neither the layout nor the animations.
    /// </summary>
    public bool IsShowResult = false;

    private bool _IsDontTouch;
    public bool IsDisposing { get; private set; } = false;
    public bool IsDontTouch {
        get {
            return _IsDontTouch;
        }
        set {
            // Turning touch off also drops any capture in progress, so Update starts fresh when
            // touch is turned back on.
            _IsDontTouch = value;
            if (_IsDontTouch) {
                IsTouchCaptured = false;
            }
        }
    }
    /// <summary>
    /// Set when a new touch starts inside ItemsRectf and cleared when that touch is released; while
    /// set, the first touch is tracked even outside the rectangle.
    /// </summary>
    public bool IsTouchCaptured { get; private set; } = false;
    /// <summary>
    /// Read only in LoadContent; ReSize always sizes the item background to the full ItemsRectf.
    /// </summary>
    public bool IsFullFrame = true;

    /// <summary>
    /// Starts at -1 so Update processes touches whenever LoaddedEffects.TCollectionIndex differs
    /// from the last index seen.
    /// </summary>
    private int TCollectionIndex = -1;

    /// <summary>
    /// Holds the unscaled rectangle passed to the constructor until LoadComponents scales it; from
    /// then on it is in pixels.
    /// </summary>
    public Rectanglef Rectf { get; private set; }
    public Rectanglef ItemsRectf { get; private set; }

    /// <summary>
    /// Subtracted in unscaled units in LoadComponents but in scaled units in ReSize.
    /// </summary>
    public Margin Padding = new Margin(0, 0, 0, 0);

    public float BorderThickness = 0f;
    public float CornerRadius = 0f;
    /// <summary>
    /// Passed to SpriteBatch.Begin in Draw only while IsComponentAnimation is true.
    /// </summary>
    public Matrix MatrixComponentAnimation;
    public bool IsComponentAnimation = false;

    public Color BgColor = Color.White;
    public Color ItemsBgColor = Color.White;
    public Color BorderColor = Color.White;

    /// <summary>
    /// Duralation and Delay drive the open animation; closing uses a fixed 0.4 seconds but the same
    /// Delay.
    /// </summary>
    public float Duralation = 0f;
    public float Delay = 0f;

    private Vector2Animation TransformAnimation;
    private FloatAnimation ScaleAnimation;
    /// <summary>
    /// Both flags are acted on only when the translation animation ends.
    /// </summary>
    private bool IsHide = false;
    private bool IsDispose = false;

    /// <summary>
    /// Only stores the rectangle and the result texture; all layout waits for LoadContent, so
    /// public settings such as Padding, colors and Duralation take effect only if assigned before
    /// that.
    /// </summary>
    public UISavedMessageComp(Game game, Rectanglef rect, ref Texture2D text2dResult) :base(game)
    {
        Rectf = rect;
        Text2dResult = text2dResult;
    }

    public override void Initialize()
    {
        base.Initialize();
    }

    protected override void LoadContent()
    {
        // Needs a SpriteBatch registered as a game service before this component loads.
        SBatch = (SpriteBatch)Game.Services.GetService(typeof(SpriteBatch));

        Text2dPoint = XnaHelper.CreateTexture2d(GraphicsDevice, 1, 1);
        Text2dPoint.SetData(new[] { -1 });

        // Must run before the render targets are created, because it computes ItemsRectf and
        // converts Rectf to pixels.
        LoadComponents();
        RT2dControl = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)Rectf.Width, (int)Rectf.Height, RenderTargetUsage.DiscardContents);
        if (IsFullFrame) {
            RT2dItemsBg = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ItemsRectf.Width, (int)ItemsRectf.Height, RenderTargetUsage.DiscardContents);
            ItemsRectf_Location = ItemsRectf.Location;
        }
        else {
            // Compact mode: the background is only GetMinHeight rows tall, for example 100 units
            // at scale 2 gives 200 pixels, and it starts one scaled margin above the title.
            float minHeight = GetMinHeight() * PlatformSpec.Scale;
            RT2dItemsBg = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ItemsRectf.Width, (int)minHeight, RenderTargetUsage.DiscardContents);
            ItemsRectf_Location = new Vector2(ItemsRectf.X, TextViewSaveTitle.Rectf.Y - PlatformSpec.ItemsMargin * PlatformSpec.Scale);
        }
        Rectf_Location = Rectf.Location;

        // Each target is painted once here and afterwards only read as a texture; resetting the
        // target to null sends later drawing back to the back buffer.
        GraphicsDevice.SetRenderTarget(RT2dControl);
        DrawBg();
        GraphicsDevice.SetRenderTarget(RT2dItemsBg);
        DrawItemsBg();
        GraphicsDevice.SetRenderTarget(null);
        base.LoadContent();
    }

    /// <summary>
    /// Two slider rows plus two margins in unscaled units; for example SliderHeight 40 and
    /// ItemsMargin 10 give 100.
    /// </summary>
    public static float GetMinHeight()
    {
        float sliderHeight = PlatformSpec.SliderHeight;
        float itemsMargin = PlatformSpec.ItemsMargin;

        return sliderHeight * 2 + itemsMargin * 2;
    }

    private void LoadComponents()
    {
        // Insets Rectf by Padding: Rectf (0,0,400,300) with 10 on every side gives
        // (10,10,380,280).
        ItemsRectf = new Rectanglef(Padding.Left + Rectf.X, Padding.Top + Rectf.Y, Rectf.Width - (Padding.Left + Padding.Right), Rectf.Height - (Padding.Top + Padding.Bottom));

        var panelHeight = PlatformSpec.PanelHeight;
        var sliderHeight = PlatformSpec.SliderHeight;
        var itemsMargin = PlatformSpec.ItemsMargin;
        var lineHeight = PlatformSpec.LineHeight;
        // The text column is the middle 65 percent; with width 380 it is 247 wide and titleX
        // becomes 10 + 66.5 = 76.5.
        float titleWidth = ItemsRectf.Width * 0.65f;

        float minHeight = GetMinHeight();
        // Centers the two-row block vertically: height 280 and minHeight 100 give axisY 10 + 90 =
        // 100.
        float axisY = ItemsRectf.Y + (ItemsRectf.Height - minHeight) / 2f;
        // Height left for the result image after four margins and two slider rows, for example 280
        // - (40 + 80) = 160.
        float freeHeight = ItemsRectf.Height - (itemsMargin * 4 + sliderHeight * 2);

        if(IsShowResult) {
            // With a result image the stack starts one margin from the top instead, and after the
            // image axisY moves past it plus two margins: 10 + 160 + 20 = 190.
            axisY = ItemsRectf.Y + itemsMargin;
            var resultRect = new Rectanglef(ItemsRectf.X, axisY, ItemsRectf.Width, freeHeight);

            ImgResult = new UIImageView(Game, resultRect, ref Text2dResult, ref Text2dResult
            ) {
                IsInitWithFadeAnimation = true,
                BgColor = Color.Transparent,
                MinScaleMultiply = 1f,
                MaxScale = 1f,
                FadeAnimDuralation = 1f,
            };
            ImgResult.Initialize();
            // DrawOrders 101 to 104 draw the result image, the check icon, the title and the path
            // text in that order, each above the one before.
            ImgResult.DrawOrder = 101;
            Game.Components.Add(ImgResult);

            axisY += resultRect.Height + itemsMargin * 2f;
        }


        float titleX = ItemsRectf.X + (ItemsRectf.Width - titleWidth) / 2f;
        float iconWidth = sliderHeight * 2;
        Texture2D t2d = null;
        XnaHelper.LoadTexture(out t2d, "Content/ComponentIcons/Check.png", true, false, false, false, true, false);
        // A square two slider rows tall, sitting just left of the text column, so it lines up with
        // both the title row and the path row.
        Rectanglef imgCheckRect = new Rectanglef(titleX - iconWidth, axisY, iconWidth, iconWidth);
        ImgCheck = new UIImageView(Game, imgCheckRect, ref t2d, ref t2d
            ) {
            IsDisposeSourceAfterUnload = true,
            IsInitWithFadeAnimation = true,
            BgColor = Color.Transparent,
            MinScaleMultiply = 0.7f,
            MaxScale = 0.7f,
            FadeAnimDuralation = 1f,
        };
        ImgCheck.Initialize();
        ImgCheck.DrawOrder = 102;
        Game.Components.Add(ImgCheck);


        var titleRect = new Rectanglef(titleX, axisY, titleWidth, sliderHeight);
        TextViewSaveTitle = new UIText(Game, titleRect, 
            SwitchModes.Text, null,
            ButtonContentModes.Horizontal
            , Strings.GetString("Saved")
            ) {
            IsLeftAligned = false,
            CornerRadius = 0.5f,
            BorderThickness = 1f * PlatformSpec.Scale,
            TextScaleHeightRatio = 1f,
            MaxIconHeightRatio = 0.5f,
            BgColor = Color.Transparent,
            TextColor = PlatformSpec.UITextColor,
            ItemsBgColor = Color.Transparent,
            BorderColor = Color.Transparent,
        };
        TextViewSaveTitle.Initialize();
        TextViewSaveTitle.DrawOrder = 103;
        Game.Components.Add(TextViewSaveTitle);
        // The path line sits directly below the title with no margin between them.
        axisY += titleRect.Height;

        var textRect = new Rectanglef(titleX, axisY, titleWidth, sliderHeight);
        TextViewSave = new UIText(Game, textRect, 
            SwitchModes.Text, null, 
            ButtonContentModes.Horizontal
            , FormattableString.Invariant($"{Strings.GetString("SavedTo")} {PlatformSpec.SaveFolder}")
            ) {
            IsLeftAligned = false,
            CornerRadius = 0.5f,
            BorderThickness = 1f * PlatformSpec.Scale,
            TextScaleHeightRatio = 1f,
            MaxIconHeightRatio = 0.5f,
            BgColor = Color.Transparent,
            TextColor = PlatformSpec.UITextColor,
            ItemsBgColor = Color.Transparent,
            BorderColor = Color.Transparent,
        };
        TextViewSave.Initialize();
        TextViewSave.DrawOrder = 104;
        Game.Components.Add(TextViewSave);

        // The children were built with unscaled rectangles; only this component's own rectangles
        // are converted to pixels here.
        Rectf = Rectf.Scale(PlatformSpec.Scale);
        ItemsRectf = ItemsRectf.Scale(PlatformSpec.Scale);
        // Runs after scaling because the start offset uses the pixel Rectf.Y.
        ComponentOpenAnimation();
    }

    /// <summary>
    /// Takes an unscaled rectangle, rebuilds both render targets at the full new ItemsRectf size
    /// and repaints them; the children keep their layout.
    /// </summary>
    public void ReSize(Rectanglef rectf)
    {
        Rectf = rectf.Scale(PlatformSpec.Scale);
        ItemsRectf = new Rectanglef(Padding.Left + Rectf.X, Padding.Top + Rectf.Y, Rectf.Width - (Padding.Left + Padding.Right), Rectf.Height - (Padding.Top + Padding.Bottom));
        RT2dControl.Dispose();
        RT2dControl = null;
        RT2dControl = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)Rectf.Width, (int)Rectf.Height, RenderTargetUsage.DiscardContents);
        RT2dItemsBg.Dispose();
        RT2dItemsBg = null;
        RT2dItemsBg = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ItemsRectf.Width, (int)ItemsRectf.Height, RenderTargetUsage.DiscardContents);
        Rectf_Location = Rectf.Location;
        ItemsRectf_Location = ItemsRectf.Location;
        GraphicsDevice.SetRenderTarget(RT2dControl);
        DrawBg();
        GraphicsDevice.SetRenderTarget(RT2dItemsBg);
        DrawItemsBg();
        GraphicsDevice.SetRenderTarget(null);
    }

    public Rectanglef GetRectf()
    {
        // Undoes the scaling: at scale 2, (20,40,800,600) becomes (10,20,400,300).
        return new Rectanglef(Rectf.X / PlatformSpec.Scale, Rectf.Y / PlatformSpec.Scale, 
            Rectf.Width / PlatformSpec.Scale, Rectf.Height / PlatformSpec.Scale);
    }

    private void ComponentOpenAnimation()
    {
        // Each part starts offset down by RealResolution.Height minus its own Y, so its top sits
        // on the bottom screen edge, and it moves to zero offset while its scale grows from 0 to
        // 1.
        var sAnimFunc = Elastic.EaseOut;
        var tAnimFunc = Elastic.EaseOut;
        SetMatrixAnimation(sAnimFunc, tAnimFunc, 
            0f, 1f,
            new Vector2(0, PlatformSpec.RealResolution.Height - Rectf.Y),
            Vector2.Zero,
            Duralation, Delay);

        TextViewSaveTitle.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut,
            0f, 1f,
            new Vector2(0, PlatformSpec.RealResolution.Height - TextViewSaveTitle.Rectf.Y),
            Vector2.Zero,
            Duralation, Delay);        

        TextViewSave.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut,
            0f, 1f,
            new Vector2(0, PlatformSpec.RealResolution.Height - TextViewSave.Rectf.Y),
            Vector2.Zero,
            Duralation, Delay);   

        ImgCheck.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut,
            0f, 1f,
            new Vector2(0, PlatformSpec.RealResolution.Height - ImgCheck.Rectf.Y),
            Vector2.Zero,
            Duralation, Delay, 
            false, false, false);

        if(IsShowResult) {
            ImgResult.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut,
                0f, 1f,
                new Vector2(0, PlatformSpec.RealResolution.Height - ImgResult.Rectf.Y),
                Vector2.Zero,
                Duralation, Delay,
                false, false, false);
        }

    }

    public void ComponentCloseAnimation()
    {
        // Closing shrinks the panel to 0.9 and the children to 0.8 and eases them down to the
        // bottom edge; isHide and isDispose make each part hide and release itself once it ends.
        float dur = 0.4f;
        var sAnimFunc = Elastic.EaseOut;
        var tAnimFunc = Elastic.EaseIn;
        SetMatrixAnimation(sAnimFunc, tAnimFunc, 
            1f, 0.9f, 
            Vector2.Zero,
            new Vector2(0, PlatformSpec.RealResolution.Height - Rectf.Y),
            dur, Delay, true, true);

        TextViewSaveTitle.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn,
            1f, 0.8f,
            Vector2.Zero,
            new Vector2(0, PlatformSpec.RealResolution.Height - TextViewSaveTitle.Rectf.Y),
            dur, Delay, true, true);        

        TextViewSave.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn,
            1f, 0.8f,
            Vector2.Zero,
            new Vector2(0, PlatformSpec.RealResolution.Height - TextViewSave.Rectf.Y),
            dur, Delay, true, true);

        ImgCheck.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn,
            1f, 0.8f,
            Vector2.Zero,
            new Vector2(0, PlatformSpec.RealResolution.Height - ImgCheck.Rectf.Y),
            dur, Delay, 
            true, true, false);
        if(IsShowResult) {
            ImgResult.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn,
                1f, 0.8f,
                Vector2.Zero,
                new Vector2(0, PlatformSpec.RealResolution.Height - ImgResult.Rectf.Y),
                dur, Delay,
                true, true, false);
        }
    }

    public void SetMatrixAnimation(AnimationFunction sAnimFunc, AnimationFunction tAnimFunc, 
        float sFrom, float sTo, 
        Vector2 tFrom, Vector2 tTo, 
        float duralation, float delay, bool isHide=false, bool isDispose=false)
    {
        // Once a dispose animation has started, later calls are ignored, so the close animation
        // cannot be interrupted.
        if(IsDisposing) {
            return;
        }
        if(isDispose) {
            IsDisposing = true;
        }
        // Draw returns early while Enabled is false, so re-enabling is needed for an animation to
        // show on a hidden component.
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
    /// Called from Update each frame until the translation animation stops; the scale animation's
    /// end state does not matter.
    /// </summary>
    private void ComponentAnimation(GameTime gameTime)
    {
        if(TransformAnimation.IsAnimation) {
            float scale = 0;
            if(ScaleAnimation.IsAnimation) {
                scale = ScaleAnimation.Update(gameTime);
            }
            // Scale stays 0 when the scale animation is not running or returns exactly 0; the
            // matrix then holds only the translation and draws at full size.
            if(scale != 0) {
                Vector2 pos = TransformAnimation.Update(gameTime);
                // Scales about the top centre of Rectf, then offsets: with X 100, width 200 and Y
                // 50, it moves by (-200,-50), scales, moves back by (200,50) and adds pos.
                MatrixComponentAnimation = Matrix.CreateTranslation(new Vector3(-(Rectf.X + ((float)Rectf.Width) / 2), -Rectf.Y, 0))
                    * Matrix.CreateScale(new Vector3(scale, scale, 1))
                    * Matrix.CreateTranslation(new Vector3(((float)Rectf.X) + (float)Rectf.Width / 2, Rectf.Y, 0))
                    * Matrix.CreateTranslation(new Vector3(pos.X, pos.Y, 0));
            }
            else {
                MatrixComponentAnimation = Matrix.CreateTranslation(new Vector3(TransformAnimation.Update(gameTime), 1));

            }
        }
        else {
            // The end of the translation animation is the only place where a pending hide or
            // unload is applied.
            IsComponentAnimation = false;
            if(IsHide) {
                Enabled = false;
                Visible = false;
            }
            if(IsDispose) {
                Unload();
            }
        }
    }

    public override void Update(GameTime gameTime)
    {
        // The animation keeps running during disposal so the close animation can reach Unload; all
        // touch handling below is skipped after that.
        if(IsComponentAnimation) {
            ComponentAnimation(gameTime);
        }
        if(IsDisposing) {
            return;
        }

        // Touches are handled only once per new shared touch snapshot; repeated frames with the
        // same index return early.
        if(TCollectionIndex != LoaddedEffects.TCollectionIndex) {
            TCollectionIndex = LoaddedEffects.TCollectionIndex;
        }
        else {
            return;
        }

        TCollection = LoaddedEffects.TCollection;

        if(TCollection.Count != 0 && !IsDontTouch) {
            // Only the first touch counts, and only if it is already captured or lies inside
            // ItemsRectf.
            if(IsTouchCaptured || ItemsRectf.Contains(TCollection[0].Position)) {
                TouchLoc = TCollection[0];
                PrevLoc = new TouchLocation();
                // A touch with no previous location has just been pressed, which starts a capture;
                // a release while captured ends it.
                bool tst = !TouchLoc.TryGetPreviousLocation(out PrevLoc);
                bool tet = TouchLoc.State == TouchLocationState.Released && IsTouchCaptured;
                if(tst) {
                    IsTouchCaptured = true;
                }
                if(tet) {
                    IsTouchCaptured = false;
                }
            }
            else {
                return;
            }
        }
        else {
            return;
        }
        base.Update(gameTime);
    }

    public override void Draw(GameTime gameTime)
    {
        // Only Enabled is checked here; the game itself skips Draw while Visible is false.
        if(!Enabled) {
            return;
        }

        if(IsComponentAnimation) {
            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, samplerState: null,
                depthStencilState: null, rasterizerState: null, effect: null, MatrixComponentAnimation);
        }
        else {
            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, samplerState: null,
                depthStencilState: null, rasterizerState: null, effect: null);
        }
        SBatch.Draw(RT2dControl, Rectf_Location, Color.White);
        SBatch.Draw(RT2dItemsBg, ItemsRectf_Location, Color.White);
        SBatch.End();
        base.Draw(gameTime);
    }

    private void DrawBg()
    {
        // Clears the current render target to BgColor; the Begin and End pair draws nothing.
        GraphicsDevice.Clear(BgColor);
        SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, samplerState: null,
            depthStencilState: null, rasterizerState: null, effect: null);
        SBatch.End();
    }

    private void DrawItemsBg()
    {
        XnaHelper.DrawItemsBg(ref RT2dItemsBg, ItemsRectf.Width, ItemsRectf.Height, CornerRadius, 
            BorderThickness, ItemsBgColor, BorderColor);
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
    /// Removing the component from Game.Components stops the game from calling Update and Draw on
    /// it; it then releases its animations, render targets and point texture and disposes itself.
    /// </summary>
    public void Unload()
    {
        Enabled = false;
        Visible = false;
        Game.Components.Remove(this);
        TransformAnimation?.Unload();
        ScaleAnimation?.Unload();
        RT2dControl.Dispose();
        RT2dControl = null;
        RT2dItemsBg.Dispose();
        RT2dItemsBg = null;
        Text2dPoint.Dispose();
        Text2dPoint = null;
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
