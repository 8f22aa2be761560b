/*
 * Builds an HSB color picker from two child components: a saturation/brightness field
 * (UIColorPickerView) and a hue strip (UISliderView) placed below it, with an optional text
 * readout on the right. LoadContent creates and registers both children, and ReSize repeats the
 * same layout later. Each Update copies the slider's value into the field's Hue, and Draw reads
 * the field's SelectedColor to print RGB, hex and HSB text plus a color swatch. Touch-capture
 * events from either child are re-raised as this component's own events. SetMatrixAnimation drives
 * a scale/translate matrix, and Unload tears the whole group down.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using SharedClasses;
using XNAAnimation;

namespace XnaUI;

public class ColorPickerComp : DrawableGameComponent
{
    private SpriteBatch SBatch;
    private Texture2D Text2dPoint;
    private SpriteFont Font;
    /// <summary>
    /// Already multiplied by PlatformSpec.Scale, so it is in scaled units.
    /// </summary>
    private float TextMargin = 4 * PlatformSpec.Scale;
    private float TextHeight, TextWidth, TextScale;
    private Sizef ContentSize;
    private float TextXStart;
    private float TextYStart;
    /// <summary>
    /// Used as the text height when laying out the readout, not only as a lower bound.
    /// </summary>
    private float MinimumTextHeight = 10 * PlatformSpec.Scale * PlatformSpec.AddFitScale;
    private Vector2 FullTextSize;
    private string Rgb;
    private string Hsb;
    private Color TextColor = PlatformSpec.UITextColor;
    private TouchCollection TCollection;
    /// <summary>
    /// Stored and returned by IsDontTouch; this class does not read it anywhere else.
    /// </summary>
    private bool _IsDontTouch;
    /// <summary>
    /// Passed as the transform matrix to SpriteBatch.Begin in Draw while IsComponentAnimation is
    /// true.
    /// </summary>
    public Matrix MatrixComponentAnimation;
    public bool IsComponentAnimation;
    private Vector2Animation TransformAnimation;
    private FloatAnimation ScaleAnimation;
    private bool IsHide;
    private bool IsDispose;

    public UIColorPickerView ColorPickerView { get; private set; }
    public UISliderView SliderHue { get; private set; }
    /// <summary>
    /// Read in LoadContent, ReSize and Draw, so changing it after LoadContent affects drawing but
    /// not the existing child layout until ReSize.
    /// </summary>
    public bool IsShowValues = true;
    public bool IsDisposing { get; private set; }

    public bool IsDontTouch
    {
        get
        {
            return _IsDontTouch;
        }
        set
        {

            _IsDontTouch = value;
        }
    }

    public Color SelectedColor { get; private set; }
    /// <summary>
    /// Holds the rectangle in unscaled units until LoadContent or ReSize, which replace it with the
    /// rectangle scaled by PlatformSpec.Scale.
    /// </summary>
    public Rectanglef Rectf { get; private set; }

    public event EventHandler TouchCaptureStarted;
    public event EventHandler TouchCaptureFinished;

    public ColorPickerComp(Game game, Rectanglef rect) : base(game)
    {
        Rectf = rect;
    }

    public override void Initialize()
    {
        base.Initialize();
    }
    int TCollectionIndex = -1;

    /// <summary>
    /// Divides each edge of the scaled Rectf by PlatformSpec.Scale to give back the unscaled
    /// rectangle, the same units ReSize accepts.
    /// </summary>
    public Rectanglef GetRectf()
    {
        return new Rectanglef(Rectf.X / PlatformSpec.Scale, Rectf.Y / PlatformSpec.Scale, Rectf.Width / PlatformSpec.Scale, Rectf.Height / PlatformSpec.Scale);
    }

    protected override void LoadContent()
    {
        SBatch = (SpriteBatch)Game.Services.GetService(typeof(SpriteBatch));
        // A 1x1 texture drawn as the color swatch; SpriteBatch tints it with SelectedColor at draw
        // time.
        Text2dPoint = XnaHelper.CreateTexture2d(GraphicsDevice, 1, 1);
        Text2dPoint.SetData(new[] { (int)-1 });
        float w = 0;

        if (IsShowValues)
        {
            TextHeight = MinimumTextHeight;
            Font = LoaddedEffects.GetFont(TextHeight);

            // The template string is measured once, and the result is scaled so its height equals
            // TextHeight; TextWidth is then the readout column width in scaled pixels.
            FullTextSize = Font.MeasureString("#FFFFFFF/FFFFF/H : 100 ");
            TextScale = TextHeight / FullTextSize.Y;
            TextWidth = FullTextSize.X * TextScale;

            // Converted back to unscaled units because the child rectangles below are built from
            // the still-unscaled Rectf.
            w = TextWidth / PlatformSpec.Scale;
            // Four text lines tall: R, G, B and the hex code.
            ContentSize = new Sizef(TextWidth, TextHeight * 4);
        }

        // The hue strip takes a fifth of the height but never less than 12; for example, height
        // 100 gives 20, and height 40 gives 8, which is raised to 12.
        float sliderHeight = Rectf.Height / 5;
        if (sliderHeight < 12)
        {
            sliderHeight = 12;
        }

        // Both children lose w on the right so the readout has room, and the field gets the height
        // left over above the strip.
        Rectanglef cpRect = new Rectanglef(Rectf.X, Rectf.Y, Rectf.Width - w, Rectf.Height - sliderHeight);
        Rectanglef sliderRect = new Rectanglef(Rectf.X, Rectf.Y + cpRect.Height, Rectf.Width - w, Rectf.Height - cpRect.Height);

        SliderHue = new UISliderView(Game, sliderRect, 0, 1, 0.5f)
        {
            FloatingPoint = true,
            IsCalcValueInAnimation = true,
            CenterText = "",
            CornerRadius = 0,
            ThumbScaleB = 1,
            BorderThickness = 1 * PlatformSpec.Scale,
            ThumbPosMode = ThumbPosModes.R2dHeight,
            ThumbRenderMode = ThumbRenderModes.Shader,
            IsHuePaint = true,
            Padding = new Margin(0, 0, 1, 0, PlatformSpec.Scale),
            BgColor = Color.Transparent,
            BorderColor = Color.FromNonPremultiplied(PlatformSpec.UIBorderColor.R, PlatformSpec.UIBorderColor.G, PlatformSpec.UIBorderColor.B, 80),
            ItemsBgColor = Color.White,
            ThumbColor = Color.White,
            CenterTextColor = PlatformSpec.UISliderTextColor
        };
        SliderHue.Initialize();
        Game.Components.Add(SliderHue);
        SliderHue.TouchCaptureStarted += SliderHue_TouchCaptureStarted;
        SliderHue.TouchCaptureFinished += SliderHue_TouchCaptureFinished;

        // The starting value (0, 1) uses the field's y axis, which SelectColor treats as 1 minus
        // brightness.
        ColorPickerView = new UIColorPickerView(Game, cpRect, new Vector2(0, 1))
        {
            IsHideThumbOnTouch = false,
            ThumbWidth = PlatformSpec.ColorPickerViewThumbWidth,
            ThumbPreviewWidth = PlatformSpec.ColorPickerViewThumbPreviewWidth,
            Padding = new Margin(1, 1, 1, 1, PlatformSpec.Scale),
            ThumbPreviewTransformB = new Vector2(0, PlatformSpec.ColorPickerViewThumbPreviewTransformB),
            IsCalcValueInAnimation = true,
            ThumbColor = PlatformSpec.UISliderTextColor,
            BgColor = Color.FromNonPremultiplied(PlatformSpec.UIBorderColor.R, PlatformSpec.UIBorderColor.G, PlatformSpec.UIBorderColor.B, 80),
            ThumbFile = "Content/ComponentIcons/ThumbColorPicker.png",
            ThumbPreviewFile = "Content/ComponentIcons/ThumbPreviewColorPicker.png",
            MaxDuralation = 0.5f
        };
        // Draws the field after this component, so the field is drawn over anything drawn here.
        ColorPickerView.DrawOrder = DrawOrder + 1;
        ColorPickerView.Initialize();
        Game.Components.Add(ColorPickerView);
        ColorPickerView.TouchCaptureStarted += ColorPickerView_TouchCaptureStarted;
        ColorPickerView.TouchCaptureFinished += ColorPickerView_TouchCaptureFinished;

        // Scaling happens only after the child rectangles are built from the unscaled values.
        Rectf = Rectf.Scale(PlatformSpec.Scale);
        // Right-aligns the readout: its left edge is the right edge plus the margin, minus the
        // content width.
        TextXStart = Rectf.X + Rectf.Width + TextMargin * PlatformSpec.Scale - ContentSize.Width;
        // Aligns the bottom of the four text lines with the bottom of the component.
        TextYStart = Rectf.Y + Rectf.Height - ContentSize.Height;

        base.LoadContent();
    }

    /// <summary>
    /// Expects an unscaled rectangle, lays out the children exactly as LoadContent does, then
    /// stores the scaled rectangle and readout origin.
    /// </summary>
    public void ReSize(Rectanglef rectf)
    {
        float sliderHeight = rectf.Height / 5;
        if (sliderHeight < 12)
        {
            sliderHeight = 12;
        }
        float w = 0;

        if (IsShowValues)
        {
            float th = MinimumTextHeight;
            Font = LoaddedEffects.GetFont(th);

            var measure = Font.MeasureString("#FFFFFFF/FFFFF/H : 100 ");
            float sc = th / measure.Y;
            // Same as TextWidth divided by PlatformSpec.Scale, giving the readout width in the
            // unscaled units of the child rectangles.
            w = measure.X * sc / PlatformSpec.Scale;

            TextHeight = th;
            TextScale = TextHeight / measure.Y;
            TextWidth = measure.X * TextScale;

            ContentSize = new Sizef(TextWidth, TextHeight * 4);
        }
        Rectanglef cpRect = new Rectanglef(rectf.X, rectf.Y, rectf.Width - w, rectf.Height - sliderHeight);
        Rectanglef sliderRect = new Rectanglef(rectf.X, rectf.Y + cpRect.Height, rectf.Width - w, rectf.Height - cpRect.Height);

        ColorPickerView.ReSize(cpRect);
        SliderHue.ReSize(sliderRect, true);

        Rectf = rectf.Scale(PlatformSpec.Scale);
        TextXStart = Rectf.X + Rectf.Width + TextMargin * PlatformSpec.Scale - ContentSize.Width;
        TextYStart = Rectf.Y + Rectf.Height - ContentSize.Height;
    }
    ///<summary>
    /// <para>h = 0 - 1f (float)</para>
    /// <para>s = 0 - 1f (float)</para>
    /// <para>b = 0 - 1f (float)</para>
    /// </summary>
    public void SelectColor(float h, float s, float b)
    {
        // Hue goes to the slider, and the next Update copies it into the field; the field's y axis
        // is inverted, so b = 0.75 becomes y = 0.25.
        SliderHue.SelectValue(h, true);
        ColorPickerView.SetValueAnimated(new Vector2(s, 1f - b));
    }
    ///<summary>
    /// <para>h = 0 - 360f (int)</para>
    /// <para>s = 0 - 100f (int)</para>
    /// <para>b = 0 - 100f (int)</para>
    /// </summary>
    public void SelectColor(int h, int s, int b)
    {
        // Maps integer ranges to 0..1; for example, (180, 50, 75) becomes (0.5, 0.5, 0.75), and
        // the field then receives (0.5, 0.25).
        float hf = 1 / 360f, sf = 1 / 100f, bf = 1 / 100f;
        SelectColor(h * hf, s * sf, b * bf);
    }
    /// <summary>
    /// Ignored once a dispose animation has started. Children are always passed isDispose = false
    /// because Unload here unloads them. The component is enabled and shown so the animation can
    /// run even if it was hidden.
    /// </summary>
    public void SetMatrixAnimation(AnimationFunction sAnimFunc, AnimationFunction tAnimFunc, float sFrom, float sTo, Vector2 tFrom, Vector2 tTo, float duralation, float delay, bool isHide = false, bool isDispose = false)
    {
        if (IsDisposing)
        {
            return;
        }
        if (isDispose)
        {
            IsDisposing = true;
        }
        SliderHue.SetMatrixAnimation(sAnimFunc, tAnimFunc, sFrom, sTo, tFrom, tTo, duralation, delay, isHide, false);
        ColorPickerView.SetMatrixAnimation(sAnimFunc, tAnimFunc, sFrom, sTo, tFrom, tTo, duralation, delay, isHide, false);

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
    private void ComponentAnimation(GameTime gameTime)
    {
        // The run is timed by the transform animation; when it ends, the hide or dispose step
        // below happens.
        if (TransformAnimation.IsAnimation)
        {
            float v = 0f;
            if (ScaleAnimation.IsAnimation)
            {
                v = ScaleAnimation.Update(gameTime);
            }
            // A scale of 0, including when the scale animation has already finished, drops scaling
            // and applies only the translation.
            if (v != 0.0f)
            {
                Vector2 move = TransformAnimation.Update(gameTime);
                // Scales about the top-center of Rectf (move it to the origin, scale, move back),
                // then adds the animated offset.
                MatrixComponentAnimation = Matrix.CreateTranslation(new Vector3(-(Rectf.X + Rectf.Width / 2f), -Rectf.Y, 0)) * Matrix.CreateScale(new Vector3(v, v, 1)) * Matrix.CreateTranslation(new Vector3((Rectf.X + Rectf.Width / 2f), Rectf.Y, 0)) * Matrix.CreateTranslation(new Vector3(move.X, move.Y, 0));
            }
            else
            {
                MatrixComponentAnimation = Matrix.CreateTranslation(new Vector3(TransformAnimation.Update(gameTime), 1));
            }
            return;
        }
        IsComponentAnimation = false;
        if (IsHide)
        {
            Enabled = false;
            Visible = false;
        }
        if (IsDispose)
        {
            // Unload removes this component and its children from Game.Components, so no further
            // Update or Draw runs.
            Unload();
        }
    }

    private void ColorPickerView_TouchCaptureFinished(object sender, EventArgs e)
    {
        TouchCaptureFinished?.Invoke(this, null);
    }

    private void ColorPickerView_TouchCaptureStarted(object sender, EventArgs e)
    {
        TouchCaptureStarted?.Invoke(this, null);
    }

    private void SliderHue_TouchCaptureFinished(object sender, EventArgs e)
    {
        TouchCaptureFinished?.Invoke(this, null);
    }

    private void SliderHue_TouchCaptureStarted(object sender, EventArgs e)
    {
        TouchCaptureStarted?.Invoke(this, null);
    }

    /// <summary>
    /// Animation runs before the disposing check so a dispose animation can still finish and call
    /// Unload.
    /// </summary>
    public override void Update(GameTime gameTime)
    {
        base.Update(gameTime);
        if (IsComponentAnimation)
        {
            ComponentAnimation(gameTime);
        }
        if (IsDisposing)
        {
            return;
        }
        // Keeps the field's hue in step with the slider every frame; this is the only link from
        // slider to field.
        if (ColorPickerView.Hue != SliderHue.Value)
        {
            ColorPickerView.Hue = SliderHue.Value;
        }

        // TCollection is refreshed only when the shared index changes, which avoids copying it
        // every frame.
        if (TCollectionIndex != LoaddedEffects.TCollectionIndex)
        {
            TCollectionIndex = LoaddedEffects.TCollectionIndex;
        }
        else
        {
            return;
        }

        TCollection = LoaddedEffects.TCollection;
    }

    public override void Draw(GameTime gameTime)
    {
        // Checks Enabled, not Visible, so a disabled component draws nothing even when visible.
        if (!Enabled)
        {
            return;
        }
        if (IsComponentAnimation)
        {
            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, null, null, null, null, MatrixComponentAnimation);
        }
        else
        {
            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
        }
        if (IsShowValues)
        {
            DrawColorValues();
        }
        else
        {
            // With the readout hidden, SelectedColor is still kept current so callers can read it.
            if (SelectedColor != ColorPickerView.SelectedColor || Rgb == null || Hsb == null)
            {
                SelectedColor = ColorPickerView.SelectedColor;
            }
        }

        SBatch.End();

        base.Draw(gameTime);
    }
    private void DrawColorValues()
    {
        // Strings are rebuilt only when the color changes or on the first draw; for example, (255,
        // 128, 0) gives "#FF8000", and a slider value of 0.5 gives "H : 180".
        if (SelectedColor != ColorPickerView.SelectedColor || Rgb == null || Hsb == null)
        {
            SelectedColor = ColorPickerView.SelectedColor;
            Rgb = "R : " + SelectedColor.R + "\n" + "G : " + SelectedColor.G + "\n" + "B : " + SelectedColor.B + "\n" + $"#{SelectedColor.R:X2}{SelectedColor.G:X2}{SelectedColor.B:X2}";
            Hsb = "H : " + (int)(SliderHue.Value * 360) + "\n" + "S : " + (int)(ColorPickerView.Value.X * 100) + "\n" + "B : " + (int)(ColorPickerView.Value.Y * 100);
        }
        float x = TextXStart;
        float y = TextYStart;

        SBatch.DrawString(Font, Rgb, new Vector2(x, y), TextColor, 0, Vector2.Zero, TextScale, SpriteEffects.None, 1);
        // The HSB column starts halfway across the readout, to the right of the RGB column.
        x += TextWidth / 2;
        SBatch.DrawString(Font, Hsb, new Vector2(x, y), TextColor, 0, Vector2.Zero, TextScale, SpriteEffects.None, 1);
        y += ContentSize.Height;

        // The swatch sits under the HSB column, a quarter of the text width wide, with its top at
        // the component's bottom minus TextHeight/1.2.
        SBatch.Draw(Text2dPoint, new Rectangle((int)x, (int)(Rectf.Y + Rectf.Height - TextHeight / 1.2f), (int)(TextWidth / 4), (int)TextHeight), SelectedColor);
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
    /// Removes every handler from both events by walking each invocation list.
    /// </summary>
    private void ClearAllDelegatesOfTheEventHandler()
    {
        if (TouchCaptureStarted != null)
        {
            foreach (Delegate d in TouchCaptureStarted.GetInvocationList())
            {
                TouchCaptureStarted -= (EventHandler)d;
            }
        }

        if (TouchCaptureFinished != null)
        {
            foreach (Delegate d in TouchCaptureFinished.GetInvocationList())
            {
                TouchCaptureFinished -= (EventHandler)d;
            }
        }
    }
    /// <summary>
    /// Steps run in order: stop Update and Draw and leave Game.Components, drop event subscribers,
    /// release animations and the swatch texture, unload both children, then dispose.
    /// </summary>
    public void Unload()
    {
        Enabled = false;
        Visible = false;
        Game.Components.Remove(this);
        ClearAllDelegatesOfTheEventHandler();
        if (TransformAnimation != null)
        {
            TransformAnimation.Unload();
        }
        if (ScaleAnimation != null)
        {
            ScaleAnimation.Unload();
        }
        Text2dPoint.Dispose();
        Text2dPoint = null;
        ColorPickerView.Unload();
        SliderHue.Unload();
        base.Dispose();
    }
    /// <summary>
    /// Mirrors this component's visibility onto both children, since they are separate game
    /// components that would otherwise keep drawing.
    /// </summary>
    protected override void OnVisibleChanged(object sender, EventArgs args)
    {
        if (Visible)
        {
            ColorPickerView.Visible = true;
            SliderHue.Visible = true;
        }
        else
        {
            ColorPickerView.Visible = false;
            SliderHue.Visible = false;
        }
        base.OnVisibleChanged(sender, args);
    }
    /// <summary>
    /// Mirrors Enabled onto both children so they stop or resume updating and handling touches
    /// together.
    /// </summary>
    protected override void OnEnabledChanged(object sender, EventArgs args)
    {
        if (Enabled)
        {
            ColorPickerView.Enabled = true;
            SliderHue.Enabled = true;
        }
        else
        {
            ColorPickerView.Enabled = false;
            SliderHue.Enabled = false;
        }
        base.OnEnabledChanged(sender, args);
    }
}
