/*
 * Holds shared rendering state and loads shader effects and sprite fonts lazily. Each effect
 * property loads its file from Content/Shaders through XnaHelper.LoadEffect the first time it is
 * read, then caches it. It loads the file again whenever CheckEffectIsNotValid finds the cached
 * effect null, without a current technique, or with no passes. The font properties pick a language
 * group once, load from the ContentManager in Content, and share Font12 for the Asian group.
 * LanguageChangedAdjustFonts drops the cached fonts so the next read loads the new group's assets.
 * Content must be assigned before any font is read, because until then it holds null.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using System.Collections.Generic;


namespace SharedClasses;

/// <summary>
/// Every member is static, so each cache below is one instance per process, shared by every caller.
/// A value loaded here stays until the class itself replaces or clears it.
/// </summary>
public static class LoaddedEffects
{
    /// <summary>
    /// Each backing field starts null and is filled by its property on first read. Other members
    /// reach an effect only through the matching property, so a field that has gone invalid gets
    /// reloaded before use instead of being handed out.
    /// </summary>
    private static Effect? _poissonBlendEffect;
    private static Effect? _perspectiveEffect;
    private static Effect? _tattooEffect;
    /// <summary>
    /// The indicator variant and the plain body-curves effect come from two different files and
    /// have separate caches, so loading one never fills the other.
    /// </summary>
    private static Effect? _bodyCurvesEffectIndicator;
    private static Effect? _bodyCurvesEffect;
    private static Effect? _polarEffect;
    private static Effect? _kaleidoscopeEffect;
    private static Effect? _lookupEffect;
    private static Effect? _highLightAndShadowsEffect;
    private static Effect? _cornerRadiusImage;
    private static Effect? _cornerRadius;
    private static Effect? _fastBlurLookup;
    private static Effect? _fastBlur;
    private static Effect? _mBlur;
    private static Effect? _colorPickerGradient;
    private static Effect? _hsbToRgb;
    private static Effect? _gradient;
    private static Effect? _transitionPixelate;
    private static Effect? _imageFromAlpha;
    private static Effect? _transitionFadeCircle;
    private static Effect? _transitionRipple;
    private static Effect? _transitionRadialBlur;
    private static Effect? _circleOutline;
    private static Effect? _rectangleOutLine;
    private static Effect? _hueColors;
    private static Effect? _lerpAlpha;
    private static Effect? _lerpUnion;
    private static Effect? _roundedRect;
    private static Effect? _roundedRectSmooth;
    private static Effect? _roundedRectSmoothColor;
    private static Effect? _box;
    private static Effect? _brush;
    private static Effect? _mask;
    private static Effect? _maskOutsideEffect;
    private static Effect? _paintMask;
    private static Effect? _blendingModes;
    private static Effect? _triangleBlur;
    private static Effect? _hue;
    private static Effect? _brightnessContrast;
    private static Effect? _burn;
    private static Effect? _whiten;
    private static Effect? _smooth;
    private static Effect? _invert;
    private static Effect? _lerp;
    private static Effect? _hardnessBrush;
    private static Effect? _textureBlend;
    private static Effect? _fastBlurTextureBlend;
    private static Effect? _tiltShift;
    private static Effect? _fillPixels;
    private static Effect? _pyramid;
    private static Effect? _pinch_Bloat;
    private static Effect? _reShape;
    private static Effect? _swirl;
    private static Effect? _maskOutline;
    private static Effect? _flip;
    private static Effect? _fluid;
    private static Effect? _levels;
    private static Effect? _sun;
    private static Effect? _makeUp;
    private static Effect? _dodgeBurn;
    private static Effect? _vibrance;
    private static Effect? _unSharpen;
    private static Effect? _sharpen;
    private static Effect? _testShader;
    private static Effect? _testShader2;
    private static Effect? _paintBrush;
    private static Effect? _channelMixer;
    private static Effect? _hdr;
    private static Effect? _pixellate;
    private static Effect? _spray;
    private static Effect? _bgra;

    /// <summary>
    /// These four are plain shared flags and text with defaults. No member of this class reads or
    /// changes them after initialization.
    /// </summary>
    public static bool IsPlatformLoadImageStarted = false;
    public static bool IsCaptureTouch { get; set; } = false;
    /// <summary>
    /// Starts as an empty string rather than null, so callers can compare it or read its length
    /// before anything is assigned.
    /// </summary>
    public static string ActiveComp { get; set; } = "";
    public static bool IsMacroPlaying { get; set; } = false;
    /// <summary>
    /// All effect properties follow this pattern. On the first read the field is null, the check
    /// returns true, the file is loaded, and the field is set. Later reads find a valid effect and
    /// return the same instance without touching the file again.
    /// </summary>
    public static Effect PoissonBlendEffect
    {
        get
        {
            // The validity check runs in place of a bare null test. An effect that exists but has
            // no current technique, or a technique with zero passes, is also treated as missing
            // and loaded again.
            if (CheckEffectIsNotValid(_poissonBlendEffect))
            {
                // The path is relative and names a .glx file, not a content-pipeline asset name,
                // so this goes through XnaHelper rather than Content.Load. The out parameter
                // receives the loaded instance.
                XnaHelper.LoadEffect(out Effect poissonBlend, "Content/Shaders/PoissonBlend.glx");
                _poissonBlendEffect = poissonBlend;
            }
            // The field is declared nullable but returned as non-nullable Effect. The getter
            // relies on the load above having filled it whenever the check failed.
            return _poissonBlendEffect;
        }
    }
    /// <summary>
    /// Same lazy pattern. The perspective effect is cached in its own field and loaded from
    /// Perspective.glx only when missing or invalid.
    /// </summary>
    public static Effect PerspectiveEffect
    {
        get
        {
            if (CheckEffectIsNotValid(_perspectiveEffect))
            {
                XnaHelper.LoadEffect(out Effect perspective, "Content/Shaders/Perspective.glx");
                _perspectiveEffect = perspective;
            }
            return _perspectiveEffect;
        }
    }
    public static Effect TattooEffect
    {
        get
        {
            if (CheckEffectIsNotValid(_tattooEffect))
            {
                XnaHelper.LoadEffect(out Effect tattoo, "Content/Shaders/Tattoo.glx");
                _tattooEffect = tattoo;
            }
            return _tattooEffect;
        }
    }
    public static Effect BodyCurvesEffectIndicator
    {
        get
        {
            if (CheckEffectIsNotValid(_bodyCurvesEffectIndicator))
            {
                XnaHelper.LoadEffect(out Effect bodyCurves, "Content/Shaders/BodyCurvesIndicator.glx");
                _bodyCurvesEffectIndicator = bodyCurves;
            }
            return _bodyCurvesEffectIndicator;
        }
    }
    public static Effect BodyCurvesEffect
    {
        get
        {
            if (CheckEffectIsNotValid(_bodyCurvesEffect))
            {
                XnaHelper.LoadEffect(out Effect bodyCurves, "Content/Shaders/BodyCurves.glx");
                _bodyCurvesEffect = bodyCurves;
            }
            return _bodyCurvesEffect;
        }
    }
    /// <summary>
    /// Polar and Kaleidoscope are independent caches. Reading one never loads or reloads the other.
    /// </summary>
    public static Effect PolarEffect
    {
        get
        {
            if (CheckEffectIsNotValid(_polarEffect))
            {
                XnaHelper.LoadEffect(out Effect polar, "Content/Shaders/Polar.glx");
                _polarEffect = polar;
            }
            return _polarEffect;
        }
    }
    public static Effect KaleidoscopeEffect
    {
        get
        {
            if (CheckEffectIsNotValid(_kaleidoscopeEffect))
            {
                XnaHelper.LoadEffect(out Effect Kaleidoscope, "Content/Shaders/Kaleidoscope.glx");
                _kaleidoscopeEffect = Kaleidoscope;
            }
            return _kaleidoscopeEffect;
        }
    }
    /// <summary>
    /// The local variable's name does not matter. This getter loads Lookup.glx and stores the
    /// result only in _lookupEffect.
    /// </summary>
    public static Effect LookupEffect
    {
        get
        {
            if (CheckEffectIsNotValid(_lookupEffect))
            {
                XnaHelper.LoadEffect(out Effect Kaleidoscope, "Content/Shaders/Lookup.glx");
                _lookupEffect = Kaleidoscope;
            }
            return _lookupEffect;
        }
    }
    public static Effect HighLightAndShadowsEffect
    {
        get
        {
            if (CheckEffectIsNotValid(_highLightAndShadowsEffect))
            {
                XnaHelper.LoadEffect(out Effect HighLightAndShadowsEffect, "Content/Shaders/HighLightAndShadows.glx");
                _highLightAndShadowsEffect = HighLightAndShadowsEffect;
            }
            return _highLightAndShadowsEffect;
        }
    }
    /// <summary>
    /// CornerRadiusImage and CornerRadius load two separate files into two separate fields. A
    /// caller that sets parameters on one does not affect the other.
    /// </summary>
    public static Effect CornerRadiusImage
    {
        get
        {
            if (CheckEffectIsNotValid(_cornerRadiusImage))
            {
                XnaHelper.LoadEffect(out Effect CornerRadiusEffect, "Content/Shaders/CornerRadiusImage.glx");
                _cornerRadiusImage = CornerRadiusEffect;
            }
            return _cornerRadiusImage;
        }
    }
    public static Effect CornerRadius
    {
        get
        {
            if (CheckEffectIsNotValid(_cornerRadius))
            {
                XnaHelper.LoadEffect(out Effect CornerRadiusEffect, "Content/Shaders/CornerRadius.glx");
                _cornerRadius = CornerRadiusEffect;
            }
            return _cornerRadius;
        }
    }
    /// <summary>
    /// FastBlurLookup, FastBlur and FastBlurTextureBlend are three distinct effects, each with its
    /// own file and cache.
    /// </summary>
    public static Effect FastBlurLookup
    {
        get
        {
            if (CheckEffectIsNotValid(_fastBlurLookup))
            {
                XnaHelper.LoadEffect(out Effect FastBlurLookup, "Content/Shaders/FastBlurLookup.glx");
                _fastBlurLookup = FastBlurLookup;
            }
            return _fastBlurLookup;
        }
    }
    public static Effect FastBlur
    {
        get
        {
            if (CheckEffectIsNotValid(_fastBlur))
            {
                XnaHelper.LoadEffect(out Effect FastBlur, "Content/Shaders/FastBlur.glx");
                _fastBlur = FastBlur;
            }
            return _fastBlur;
        }
    }
    /// <summary>
    /// Same pattern for MBlur. Because the instance is cached, any parameter a caller sets stays on
    /// it until the effect is reloaded.
    /// </summary>
    public static Effect MBlur
    {
        get
        {
            if (CheckEffectIsNotValid(_mBlur))
            {
                XnaHelper.LoadEffect(out Effect MBlur, "Content/Shaders/MBlur.glx");
                _mBlur = MBlur;
            }
            return _mBlur;
        }
    }
    public static Effect ColorPickerGradient
    {
        get
        {
            if (CheckEffectIsNotValid(_colorPickerGradient))
            {
                XnaHelper.LoadEffect(out Effect ColorPickerGradient, "Content/Shaders/ColorPickerGradient.glx");
                _colorPickerGradient = ColorPickerGradient;
            }
            return _colorPickerGradient;
        }
    }
    public static Effect HsbToRgb
    {
        get
        {
            if (CheckEffectIsNotValid(_hsbToRgb))
            {
                XnaHelper.LoadEffect(out Effect HsbToRgb, "Content/Shaders/HsbToRgb.glx");
                _hsbToRgb = HsbToRgb;
            }
            return _hsbToRgb;
        }
    }
    public static Effect Gradient
    {
        get
        {
            if (CheckEffectIsNotValid(_gradient))
            {
                XnaHelper.LoadEffect(out Effect Gradient, "Content/Shaders/Gradient.glx");
                _gradient = Gradient;
            }
            return _gradient;
        }
    }
    /// <summary>
    /// The transition effects (pixelate, fade circle, ripple, radial blur) each load once from
    /// their own file and are returned as shared instances afterward.
    /// </summary>
    public static Effect TransitionPixelate
    {
        get
        {
            if (CheckEffectIsNotValid(_transitionPixelate))
            {
                XnaHelper.LoadEffect(out Effect TransitionPixelate, "Content/Shaders/TransitionPixelate.glx");
                _transitionPixelate = TransitionPixelate;
            }
            return _transitionPixelate;
        }
    }
    public static Effect ImageFromAlpha
    {
        get
        {
            if (CheckEffectIsNotValid(_imageFromAlpha))
            {
                XnaHelper.LoadEffect(out Effect ImageFromAlpha, "Content/Shaders/ImageFromAlpha.glx");
                _imageFromAlpha = ImageFromAlpha;
            }
            return _imageFromAlpha;
        }
    }
    public static Effect TransitionFadeCircle
    {
        get
        {
            if (CheckEffectIsNotValid(_transitionFadeCircle))
            {
                XnaHelper.LoadEffect(out Effect TransitionFadeCircle, "Content/Shaders/TransitionFadeCircle.glx");
                _transitionFadeCircle = TransitionFadeCircle;
            }
            return _transitionFadeCircle;
        }
    }
    public static Effect TransitionRipple
    {
        get
        {
            if (CheckEffectIsNotValid(_transitionRipple))
            {
                XnaHelper.LoadEffect(out Effect TransitionRipple, "Content/Shaders/TransitionRipple.glx");
                _transitionRipple = TransitionRipple;
            }
            return _transitionRipple;
        }
    }
    public static Effect TransitionRadialBlur
    {
        get
        {
            if (CheckEffectIsNotValid(_transitionRadialBlur))
            {
                XnaHelper.LoadEffect(out Effect TransitionRadialBlur, "Content/Shaders/TransitionRadialBlur.glx");
                _transitionRadialBlur = TransitionRadialBlur;
            }
            return _transitionRadialBlur;
        }
    }
    public static Effect CircleOutline
    {
        get
        {
            if (CheckEffectIsNotValid(_circleOutline))
            {
                XnaHelper.LoadEffect(out Effect CircleOutline, "Content/Shaders/CircleOutline.glx");
                _circleOutline = CircleOutline;
            }
            return _circleOutline;
        }
    }
    /// <summary>
    /// The property and field spell "OutLine", but the file on disk is RectangleOutline.glx. On a
    /// case-sensitive file system the path string must match the file's exact case.
    /// </summary>
    public static Effect RectangleOutLine
    {
        get
        {
            if (CheckEffectIsNotValid(_rectangleOutLine))
            {
                XnaHelper.LoadEffect(out Effect RectangleOutLine, "Content/Shaders/RectangleOutline.glx");
                _rectangleOutLine = RectangleOutLine;
            }
            return _rectangleOutLine;
        }
    }
    public static Effect HueColors
    {
        get
        {
            if (CheckEffectIsNotValid(_hueColors))
            {
                XnaHelper.LoadEffect(out Effect HueColors, "Content/Shaders/HueColors.glx");
                _hueColors = HueColors;
            }
            return _hueColors;
        }
    }
    /// <summary>
    /// LerpAlpha and LerpUnion are separate effects from Lerp below. Each has its own cache and
    /// file.
    /// </summary>
    public static Effect LerpAlpha
    {
        get
        {
            if (CheckEffectIsNotValid(_lerpAlpha))
            {
                XnaHelper.LoadEffect(out Effect oLerpAlpha, "Content/Shaders/LerpAlpha.glx");
                _lerpAlpha = oLerpAlpha;
            }
            return _lerpAlpha;
        }
    }
    public static Effect LerpUnion
    {
        get
        {
            if (CheckEffectIsNotValid(_lerpUnion))
            {
                XnaHelper.LoadEffect(out Effect oLerpUnion, "Content/Shaders/LerpUnion.glx");
                _lerpUnion = oLerpUnion;
            }
            return _lerpUnion;
        }
    }
    /// <summary>
    /// The three rounded-rectangle variants load RoundedRect, RoundedRectSmooth and
    /// RoundedRectSmoothColor respectively. None of them falls back to another.
    /// </summary>
    public static Effect RoundedRect
    {
        get
        {
            if (CheckEffectIsNotValid(_roundedRect))
            {
                XnaHelper.LoadEffect(out Effect oRoundedRect, "Content/Shaders/RoundedRect.glx");
                _roundedRect = oRoundedRect;
            }
            return _roundedRect;
        }
    }
    public static Effect RoundedRectSmooth
    {
        get
        {
            if (CheckEffectIsNotValid(_roundedRectSmooth))
            {
                XnaHelper.LoadEffect(out Effect oRoundedRectSmooth, "Content/Shaders/RoundedRectSmooth.glx");
                _roundedRectSmooth = oRoundedRectSmooth;
            }
            return _roundedRectSmooth;
        }
    }
    public static Effect RoundedRectSmoothColor
    {
        get
        {
            if (CheckEffectIsNotValid(_roundedRectSmoothColor))
            {
                XnaHelper.LoadEffect(out Effect oRoundedRectSmoothColor, "Content/Shaders/RoundedRectSmoothColor.glx");
                _roundedRectSmoothColor = oRoundedRectSmoothColor;
            }
            return _roundedRectSmoothColor;
        }
    }
    /// <summary>
    /// Box is the only effect that gets a parameter set when it loads. The value 0.001f goes into
    /// feather once, right after loading. A caller's later change to feather persists until a
    /// reload resets it to 0.001f.
    /// </summary>
    public static Effect Box
    {
        get
        {
            if (CheckEffectIsNotValid(_box))
            {
            XnaHelper.LoadEffect(out Effect oBox, "Content/Shaders/Box.glx");
            // This depends on Box.glx declaring a parameter named feather. The indexer is used
            // without a check, so a shader without that parameter would make this line fail
            // instead of returning the effect.
            oBox.Parameters["feather"].SetValue(0.001f);
            // The field is assigned only after feather is set, so no reader ever receives a Box
            // instance that lacks the initial feather value.
            _box = oBox;
            }
            return _box;
        }
    }
    public static Effect Brush
    {
        get
        {
            if (CheckEffectIsNotValid(_brush))
            {
                XnaHelper.LoadEffect(out Effect oBrush, "Content/Shaders/Brush.glx");
                _brush = oBrush;
            }
            return _brush;
        }
    }
    /// <summary>
    /// Mask, MaskOutsideEffect, PaintMask and MaskOutline are four separate effects with four
    /// separate caches. The shared local name oMask in three of them is only local.
    /// </summary>
    public static Effect Mask
    {
        get
        {
            if (CheckEffectIsNotValid(_mask))
            {
                XnaHelper.LoadEffect(out Effect oMask, "Content/Shaders/Mask.glx");
                _mask = oMask;
            }
            return _mask;
        }
    }
    public static Effect MaskOutsideEffect
    {
        get
        {
            if (CheckEffectIsNotValid(_maskOutsideEffect))
            {
                XnaHelper.LoadEffect(out Effect oMask, "Content/Shaders/MaskOutside.glx");
                _maskOutsideEffect = oMask;
            }
            return _maskOutsideEffect;
        }
    }
    public static Effect PaintMask
    {
        get
        {
            if (CheckEffectIsNotValid(_paintMask))
            {
                XnaHelper.LoadEffect(out Effect oMask, "Content/Shaders/PaintMask.glx");
                _paintMask = oMask;
            }
            return _paintMask;
        }
    }
    /// <summary>
    /// A single BlendingModes instance is shared by all callers. Parameters set by one caller
    /// remain for the next until changed.
    /// </summary>
    public static Effect BlendingModes
    {
        get
        {
            if (CheckEffectIsNotValid(_blendingModes))
            {
                XnaHelper.LoadEffect(out Effect oBlend, "Content/Shaders/BlendingModes.glx");
                _blendingModes = oBlend;
            }
            return _blendingModes;
        }
    }
    public static Effect TriangleBlur
    {
        get
        {
            if (CheckEffectIsNotValid(_triangleBlur))
            {
                XnaHelper.LoadEffect(out Effect oBlur, "Content/Shaders/TriangleBlur.glx");
                _triangleBlur = oBlur;
            }
            return _triangleBlur;
        }
    }
    public static Effect Hue
    {
        get
        {
            if (CheckEffectIsNotValid(_hue))
            {
                XnaHelper.LoadEffect(out Effect oHue, "Content/Shaders/Hue.glx");
                _hue = oHue;
            }
            return _hue;
        }
    }
    /// <summary>
    /// Same lazy load for BrightnessContrast. A cached instance that passes the validity check is
    /// never reloaded, even if its parameters differ from a fresh load.
    /// </summary>
    public static Effect BrightnessContrast
    {
        get
        {
            if (CheckEffectIsNotValid(_brightnessContrast))
            {
                XnaHelper.LoadEffect(out Effect oBrightnessContrast, "Content/Shaders/BrightnessContrast.glx");
                _brightnessContrast = oBrightnessContrast;
            }
            return _brightnessContrast;
        }
    }
    public static Effect Burn
    {
        get
        {
            if (CheckEffectIsNotValid(_burn))
            {
                XnaHelper.LoadEffect(out Effect Burn, "Content/Shaders/Burn.glx");
                _burn = Burn;
            }
            return _burn;
        }
    }
    public static Effect Whiten
    {
        get
        {
            if (CheckEffectIsNotValid(_whiten))
            {
                XnaHelper.LoadEffect(out Effect oWhiten, "Content/Shaders/Whiten.glx");
                _whiten = oWhiten;
            }
            return _whiten;
        }
    }
    public static Effect Smooth
    {
        get
        {
            if (CheckEffectIsNotValid(_smooth))
            {
                XnaHelper.LoadEffect(out Effect oSmooth, "Content/Shaders/Smooth.glx");
                _smooth = oSmooth;
            }
            return _smooth;
        }
    }
    public static Effect Invert
    {
        get
        {
            if (CheckEffectIsNotValid(_invert))
            {
                XnaHelper.LoadEffect(out Effect oInvert, "Content/Shaders/Invert.glx");
                _invert = oInvert;
            }
            return _invert;
        }
    }
    public static Effect Lerp
    {
        get
        {
            if (CheckEffectIsNotValid(_lerp))
            {
                XnaHelper.LoadEffect(out Effect olerp, "Content/Shaders/Lerp.glx");
                _lerp = olerp;
            }
            return _lerp;
        }
    }
    /// <summary>
    /// HardnessBrush, Brush and PaintBrush are three independent effects, each loaded from its own
    /// file.
    /// </summary>
    public static Effect HardnessBrush
    {
        get
        {
            if (CheckEffectIsNotValid(_hardnessBrush))
            {
                XnaHelper.LoadEffect(out Effect oHardnessBrush, "Content/Shaders/HardnessBrush.glx");
                _hardnessBrush = oHardnessBrush;
            }
            return _hardnessBrush;
        }
    }
    public static Effect TextureBlend
    {
        get
        {
            if (CheckEffectIsNotValid(_textureBlend))
            {
                XnaHelper.LoadEffect(out Effect oTextureBlend, "Content/Shaders/TextureBlend.glx");
                _textureBlend = oTextureBlend;
            }
            return _textureBlend;
        }
    }
    public static Effect FastBlurTextureBlend
    {
        get
        {
            if (CheckEffectIsNotValid(_fastBlurTextureBlend))
            {
                XnaHelper.LoadEffect(out Effect oFastBlurTextureBlend, "Content/Shaders/FastBlurTextureBlend.glx");
                _fastBlurTextureBlend = oFastBlurTextureBlend;
            }
            return _fastBlurTextureBlend;
        }
    }
    /// <summary>
    /// Same pattern for TiltShift. Loading happens on the first read, so the first frame that uses
    /// an effect pays the file load cost.
    /// </summary>
    public static Effect TiltShift
    {
        get
        {
            if (CheckEffectIsNotValid(_tiltShift))
            {
                XnaHelper.LoadEffect(out Effect oTiltShift, "Content/Shaders/TiltShift.glx");
                _tiltShift = oTiltShift;
            }
            return _tiltShift;
        }
    }
    public static Effect FillPixels
    {
        get
        {
            if (CheckEffectIsNotValid(_fillPixels))
            {
                XnaHelper.LoadEffect(out Effect oFillPixels, "Content/Shaders/FillPixels.glx");
                _fillPixels = oFillPixels;
            }
            return _fillPixels;
        }
    }
    public static Effect Pyramid
    {
        get
        {
            if (CheckEffectIsNotValid(_pyramid))
            {
                XnaHelper.LoadEffect(out Effect oPyramid, "Content/Shaders/Pyramid.glx");
                _pyramid = oPyramid;
            }
            return _pyramid;
        }
    }
    /// <summary>
    /// The underscore in the name carries through to the file name Pinch_Bloat.glx, which must
    /// exist with that exact spelling.
    /// </summary>
    public static Effect Pinch_Bloat
    {
        get
        {
            if (CheckEffectIsNotValid(_pinch_Bloat))
            {
                XnaHelper.LoadEffect(out Effect Pinch_Bloat, "Content/Shaders/Pinch_Bloat.glx");
                _pinch_Bloat = Pinch_Bloat;
            }
            return _pinch_Bloat;
        }
    }
    public static Effect ReShape
    {
        get
        {
            if (CheckEffectIsNotValid(_reShape))
            {
                XnaHelper.LoadEffect(out Effect oReShape, "Content/Shaders/ReShape.glx");
                _reShape = oReShape;
            }
            return _reShape;
        }
    }
    public static Effect Swirl
    {
        get
        {
            if (CheckEffectIsNotValid(_swirl))
            {
                XnaHelper.LoadEffect(out Effect oSwirl, "Content/Shaders/Swirl.glx");
                _swirl = oSwirl;
            }
            return _swirl;
        }
    }
    public static Effect MaskOutline
    {
        get
        {
            if (CheckEffectIsNotValid(_maskOutline))
            {
                XnaHelper.LoadEffect(out Effect oMaskOutline, "Content/Shaders/MaskOutline.glx");
                _maskOutline = oMaskOutline;
            }
            return _maskOutline;
        }
    }
    public static Effect Flip
    {
        get
        {
            if (CheckEffectIsNotValid(_flip))
            {
                XnaHelper.LoadEffect(out Effect oFlip, "Content/Shaders/Flip.glx");
                _flip = oFlip;
            }
            return _flip;
        }
    }
    public static Effect Fluid
    {
        get
        {
            if (CheckEffectIsNotValid(_fluid))
            {
                XnaHelper.LoadEffect(out Effect oFluid, "Content/Shaders/Fluid.glx");
                _fluid = oFluid;
            }
            return _fluid;
        }
    }
    /// <summary>
    /// Levels and the effects after it follow the identical load, check and cache sequence, with no
    /// parameters set when they load.
    /// </summary>
    public static Effect Levels
    {
        get
        {
            if (CheckEffectIsNotValid(_levels))
            {
                XnaHelper.LoadEffect(out Effect oLevels, "Content/Shaders/Levels.glx");
                _levels = oLevels;
            }
            return _levels;
        }
    }
    public static Effect Sun
    {
        get
        {
            if (CheckEffectIsNotValid(_sun))
            {
                XnaHelper.LoadEffect(out Effect oSun, "Content/Shaders/Sun.glx");
                _sun = oSun;
            }
            return _sun;
        }
    }
    public static Effect MakeUp
    {
        get
        {
            if (CheckEffectIsNotValid(_makeUp))
            {
                XnaHelper.LoadEffect(out Effect oMakeUp, "Content/Shaders/MakeUp.glx");
                _makeUp = oMakeUp;
            }
            return _makeUp;
        }
    }
    public static Effect DodgeBurn
    {
        get
        {
            if (CheckEffectIsNotValid(_dodgeBurn))
            {
                XnaHelper.LoadEffect(out Effect oDodgeBurn, "Content/Shaders/DodgeBurn.glx");
                _dodgeBurn = oDodgeBurn;
            }
            return _dodgeBurn;
        }
    }
    public static Effect Vibrance
    {
        get
        {
            if (CheckEffectIsNotValid(_vibrance))
            {
                XnaHelper.LoadEffect(out Effect oVibrance, "Content/Shaders/Vibrance.glx");
                _vibrance = oVibrance;
            }
            return _vibrance;
        }
    }
    /// <summary>
    /// The local is named oUnSmooth, but this loads UnSharpen.glx into _unSharpen. Sharpen below is
    /// a separate effect.
    /// </summary>
    public static Effect UnSharpen
    {
        get
        {
            if (CheckEffectIsNotValid(_unSharpen))
            {
                XnaHelper.LoadEffect(out Effect oUnSmooth, "Content/Shaders/UnSharpen.glx");
                _unSharpen = oUnSmooth;
            }
            return _unSharpen;
        }
    }
    public static Effect Sharpen
    {
        get
        {
            if (CheckEffectIsNotValid(_sharpen))
            {
                XnaHelper.LoadEffect(out Effect oSharpen, "Content/Shaders/Sharpen.glx");
                _sharpen = oSharpen;
            }
            return _sharpen;
        }
    }
    /// <summary>
    /// TestShader and TestShader2 are loaded and cached like every other effect, so reading either
    /// requires its .glx file to be present.
    /// </summary>
    public static Effect TestShader
    {
        get
        {
            if (CheckEffectIsNotValid(_testShader))
            {
                XnaHelper.LoadEffect(out Effect oTest, "Content/Shaders/TestShader.glx");
                _testShader = oTest;
            }
            return _testShader;
        }
    }
    public static Effect TestShader2
    {
        get
        {
            if (CheckEffectIsNotValid(_testShader2))
            {
                XnaHelper.LoadEffect(out Effect oTest2, "Content/Shaders/TestShader2.glx");
                _testShader2 = oTest2;
            }
            return _testShader2;
        }
    }
    public static Effect PaintBrush
    {
        get
        {
            if (CheckEffectIsNotValid(_paintBrush))
            {
                XnaHelper.LoadEffect(out Effect oPaintBrush, "Content/Shaders/PaintBrush.glx");
                _paintBrush = oPaintBrush;
            }
            return _paintBrush;
        }
    }
    public static Effect ChannelMixer
    {
        get
        {
            if (CheckEffectIsNotValid(_channelMixer))
            {
                XnaHelper.LoadEffect(out Effect oChannelMixer, "Content/Shaders/ChannelMixer.glx");
                _channelMixer = oChannelMixer;
            }
            return _channelMixer;
        }
    }
    public static Effect Hdr
    {
        get
        {
            if (CheckEffectIsNotValid(_hdr))
            {
                XnaHelper.LoadEffect(out Effect oHdr, "Content/Shaders/Hdr.glx");
                _hdr = oHdr;
            }
            return _hdr;
        }
    }
    public static Effect Pixellate
    {
        get
        {
            if (CheckEffectIsNotValid(_pixellate))
            {
                XnaHelper.LoadEffect(out Effect oPixellate, "Content/Shaders/Pixellate.glx");
                _pixellate = oPixellate;
            }
            return _pixellate;
        }
    }

    public static Effect Spray
    {
        get
        {
            if (CheckEffectIsNotValid(_spray))
            {
                XnaHelper.LoadEffect(out Effect oSpray, "Content/Shaders/Spray.glx");
                _spray = oSpray;
            }
            return _spray;
        }
    }
    /// <summary>
    /// Same lazy pattern for the Bgra effect, the last of the cached shader properties.
    /// </summary>
    public static Effect Bgra
    {
        get
        {
            if (CheckEffectIsNotValid(_bgra))
            {
                XnaHelper.LoadEffect(out Effect oBgra, "Content/Shaders/Bgra.glx");
                _bgra = oBgra;
            }
            return _bgra;
        }
    }


    /// <summary>
    /// Returns true when the effect must be loaded: a null reference, a null current technique, or
    /// a current technique with zero passes. The || operators evaluate left to right and stop at
    /// the first true, so the later members are never read on a null effect or null technique.
    /// </summary>
    private static bool CheckEffectIsNotValid(Effect? eff)
    {
        if (eff == null || eff.CurrentTechnique == null || eff.CurrentTechnique.Passes.Count == 0)
            return true;

        return false;
    }

    /// <summary>
    /// Maps a height to one of five font sizes using half-open ranges. Heights of 12 or less,
    /// including zero and negatives, give Font6. Above 12 up to 18 gives Font9, above 18 up to 24
    /// gives Font12, above 24 up to 30 gives Font16, and anything larger gives Font20. For example,
    /// 12.5 gives Font9 and 20 gives Font12. A NaN height fails every comparison and falls through
    /// to Font20. Under the Asian language group Font6, Font9, Font16 and Font20 all resolve to
    /// Font12, so every height gets the same font.
    /// </summary>
    public static SpriteFont GetFont(float height)
    {
        if (height <= 12) return Font6;
        else if (height > 12 && height <= 18) return Font9;
        else if (height > 18 && height <= 24) return Font12;
        else if (height > 24 && height <= 30) return Font16;
        else return Font20;
    }

    /// <summary>
    /// These textures are declared non-null with null! and start unset. Code that reads them before
    /// they are assigned receives null despite the declared type.
    /// </summary>
    public static Texture2D Text2dPoint { get; set; } = null!;
    public static Texture2D Text2dRoundedRect { get; set; } = null!;
    public static Texture2D Text2DResult { get; set; } = null!;
    public static Texture2D Text2DOrj { get; set; } = null!;
    /// <summary>
    /// A public Vector2 field, so it starts at (0, 0). Callers get a copy on read and must assign
    /// the field itself to change it.
    /// </summary>
    public static Vector2 Text2dRoundedRectOrigin = new();
    /// <summary>
    /// An empty string means the language group has not been chosen yet. Every font getter tests
    /// for that and calls CheckFontLocalization before building an asset name.
    /// </summary>
    private static string FontLocalization { get; set; } = "";

    /// <summary>
    /// Sets the group from the current two-letter language code. zh, ko and ja map to Asia, el to
    /// Greek, ru to Russian and vi to Vietnamese. Every other code, including an empty one, maps to
    /// En. The comparisons are exact and case-sensitive, so "ZH" would map to En.
    /// </summary>
    private static void CheckFontLocalization()
    {
        string lang = Strings.GetLngTwoLetter();

        if (lang == "zh" || lang == "ko" || lang == "ja")
            FontLocalization = "Asia";
        else if (lang == "el")
            FontLocalization = "Greek";
        else if (lang == "ru")
            FontLocalization = "Russian";
        else if (lang == "vi")
            FontLocalization = "Vietnamese";
        else
            FontLocalization = "En";
    }
    
    /// <summary>
    /// Applies the same mapping as CheckFontLocalization, but to the code passed in rather than the
    /// current one. Cached fonts are dropped only when the group actually changes. Switching from
    /// "de" to "fr" keeps everything, since both map to En. Switching from "en" to "ja" moves to
    /// Asia and clears all five fonts.
    /// </summary>
    public static void LanguageChangedAdjustFonts(string language)
    {
        string changedLanguage = "";

        if (language == "zh" || language == "ko" || language == "ja")
            changedLanguage = "Asia";
        else if (language == "el")
            changedLanguage = "Greek";
        else if (language == "ru")
            changedLanguage = "Russian";
        else if (language == "vi")
            changedLanguage = "Vietnamese";
        else
            changedLanguage = "En";

        // If no font has been read yet, FontLocalization is still empty, so any language counts as
        // a change. The passed group is then stored, and CheckFontLocalization will not run later
        // to replace it.
        if (changedLanguage != FontLocalization)
        {
            FontLocalization = changedLanguage;

            // Clearing only drops the references held here; the ContentManager is not asked to
            // unload anything. Each font getter sees null on its next read and loads the asset for
            // the new group.
            if (_Font6 != null) _Font6= null!;
            if (_Font9 != null) _Font9 = null!;
            if (_Font12 != null) _Font12 = null!;
            if (_Font16 != null) _Font16 = null!;
            if (_Font20 != null) _Font20 = null!;
        }
    }
    /// <summary>
    /// null! silences the nullable warning. At run time the field really is null until Font6 is
    /// first read, and the getter uses null to mean not loaded.
    /// </summary>
    private static SpriteFont _Font6 = null!;
    /// <summary>
    /// Builds the asset name from the group and size. With the Russian group, for example, it loads
    /// "Fonts/RussianFont6". Under Asia no Font6 asset is requested, and the field is set to the
    /// same SpriteFont instance that Font12 returns.
    /// </summary>
    public static SpriteFont Font6
    {
        get 
        {
            // This check runs on every read, not just the first. It is a single string comparison
            // once the group has been chosen.
            if (FontLocalization == "")
                CheckFontLocalization();

            if (_Font6 == null)
            {
                // Under Asia this reads Font12, which may itself trigger the load of
                // "Fonts/AsiaFont12". That single asset then backs both Font6 and Font12.
                if (FontLocalization != "Asia")
                    _Font6 = Content.Load<SpriteFont>("Fonts/" + FontLocalization + "Font6");
                else
                    _Font6 = Font12;
            }
            return _Font6; 
        }
    }
    private static SpriteFont _Font9 = null!;
    /// <summary>
    /// Same scheme as Font6 at size 9. A Greek group loads "Fonts/GreekFont9", while Asia reuses
    /// the Font12 instance.
    /// </summary>
    public static SpriteFont Font9
    {
        get 
        {
            if (FontLocalization == "")
                CheckFontLocalization();

            if (_Font9 == null)
            {
                if (FontLocalization != "Asia")
                    _Font9 = Content.Load<SpriteFont>("Fonts/" + FontLocalization + "Font9");
                else
                    _Font9 = Font12;
            }
            return _Font9; 
        }
    }
    private static SpriteFont _Font12 = null!;
    /// <summary>
    /// Font12 has no Asia branch, so every group loads its own size-12 asset, such as
    /// "Fonts/AsiaFont12" or "Fonts/EnFont12". The other font getters fall back to this one, so it
    /// must load an asset directly rather than defer to another font.
    /// </summary>
    public static SpriteFont Font12
    {
        get 
        {
            if (FontLocalization == "")
                CheckFontLocalization();

            if (_Font12 == null)
                _Font12 = Content.Load<SpriteFont>("Fonts/" + FontLocalization + "Font12");
            return _Font12; 
        }
    }
    private static SpriteFont _Font16 = null!;
    /// <summary>
    /// Same scheme at size 16. A Vietnamese group loads "Fonts/VietnameseFont16", and Asia shares
    /// the Font12 instance.
    /// </summary>
    public static SpriteFont Font16
    {
        get 
        {
            if (FontLocalization == "")
                CheckFontLocalization();

            if (_Font16 == null)
            {
                if (FontLocalization != "Asia")
                    _Font16 = Content.Load<SpriteFont>("Fonts/" + FontLocalization + "Font16");
                else
                    _Font16 = Font12;
            }
            return _Font16; 
        }
    }
    private static SpriteFont _Font20 = null!;
    /// <summary>
    /// Same scheme at size 20, the largest size. GetFont returns it for heights above 30 and for
    /// NaN.
    /// </summary>
    public static SpriteFont Font20
    {
        get 
        {
            if (FontLocalization == "")
                CheckFontLocalization();

            if (_Font20 == null)
            {
                if (FontLocalization != "Asia")
                    _Font20 = Content.Load<SpriteFont>("Fonts/" + FontLocalization + "Font20");
                else
                    _Font20 = Font12;
            }
            return _Font20; 
        }
    }
    /// <summary>
    /// The graphics device, content manager, service container and sprite batch start as null
    /// behind null! and must be assigned before use. The font getters call Content.Load and would
    /// fail while Content is still null.
    /// </summary>
    public static GraphicsDevice GraphicsDevice { get; set; } = null!;
    public static ContentManager Content { get; set; } = null!;
    public static GameServiceContainer Services { get; set; } = null!;
    public static SpriteBatch SBatch { get; set; } = null!;
    /// <summary>
    /// TouchCollection is a struct, so this public field holds a value copy. Assigning it replaces
    /// the whole collection. TCollectionIndex is a separate int that starts at zero and is not tied
    /// to the collection by any code here.
    /// </summary>
    public static TouchCollection TCollection;
    public static int TCollectionIndex;
    /// <summary>
    /// Anyone can read this property, but only code in the same assembly can set it. It starts as
    /// null despite its non-nullable type.
    /// </summary>
    public static string FileName { get; internal set; } = null!;
    /// <summary>
    /// A plain int counter starting at zero. Nothing in this class advances or resets it.
    /// </summary>
    public static int LastTouchReleasedTimer = 0;
    /// <summary>
    /// The collection expression creates an empty list, so callers can add to it at once without a
    /// null check. LastSesionIndex starts at zero alongside it.
    /// </summary>
    public static List<string> LastSesionBackupFiles = [];
    public static int LastSesionIndex = 0;
}
