/*
 * Launches each image-editing component (recolor, brightness and contrast, signature, paint brush,
 * particles, blender and four texture blends) on top of this menu, and returns to a menu when one
 * of them closes. Every Start method follows the same order: it starts this menu's close
 * animation, and it sets IsDemo from whether a help image was passed. It then picks that image or
 * Text2DSource, swaps in the demo rectangle and macro scale when in demo mode, builds the
 * component, registers it, wires its OK and Cancel buttons and initializes it. In demo mode it
 * also attaches a touch macro. The button handlers share IsDemo, the per-component fields and
 * macro with the Start methods. Each handler unhooks both buttons, drops the component reference,
 * and then raises GotoFunctionMenu in demo mode or GotoMainMenu otherwise before clearing the
 * subscribers.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ProjectMercury.Emitters;
using SharedClasses;

namespace XnaUI;

public partial class FunctionsMenuComp : DrawableGameComponent {
	#region component event handler

	/// <summary>
	/// Handles Cancel on the levels component the same way as the other Cancel handlers here: it
	/// detaches both button handlers and drops the reference. In demo mode it fades the macro and
	/// raises GotoFunctionMenu; otherwise it raises GotoMainMenu with IsImageModified false.
	/// </summary>
	void LevelsCompCancelButton_Clicked(object sender, EventArgs e)
	{
		// Both handlers are removed while the field still refers to the component, because the
		// next step drops the only reference this class uses to reach those buttons.
		levelsComp.OkButton.Clicked -= LevelsCompOkButton_Clicked;
		levelsComp.CancelButton.Clicked -= LevelsCompCancelButton_Clicked;
		levelsComp = null;

		// IsDemo still holds the value set by the Start method that opened the component, so it
		// decides which menu to return to.
		if (IsDemo)
		{
			// In demo mode the touch macro added by AddTouchMacroComp is faded out before leaving,
			// so macro must have been set whenever IsDemo is true.
			macro.FadeCloseAnimation();
			// When nobody subscribes to GotoFunctionMenu, nothing is raised and the subscriber
			// lists are left untouched, because the clear call sits inside this check.
			if (GotoFunctionMenu != null)
			{
				GotoFunctionMenu(this, null);
				// Subscribers are cleared only after the event has run, so the current receivers
				// are notified before they are removed.
				ClearAllDelegatesOfTheEventHandler();
			}
		}
		else
		{
			if (GotoMainMenu != null)
			{
				// Cancel reports IsImageModified false and the matching OK handlers pass true;
				// that flag is the only difference between each OK and Cancel pair in this class.
				GotoMainMenu(this, new() { IsImageModified = false });
				ClearAllDelegatesOfTheEventHandler();
			}
		}
	}

	#region  eclect function components
	/// <summary>
	/// Opens the recolor component over the working image, or over a demo copy when a help image is
	/// given. Passing any non-null helpImage switches the whole flow into demo mode, which changes
	/// the rectangle, adds the macro and changes the menu returned to.
	/// </summary>
	public void StartHueComp(Texture2D helpImage = null, string macroName = "")
	{
		// This menu starts closing with its animation before the new component is added on top of
		// it.
		StartCloseAnimation(true);

		var compRect = PlatformSpec.CompRect;
		// IsDemo is a shared field that the OK and Cancel handlers read again later, so it must be
		// set here before the component's buttons can fire.
		IsDemo = helpImage != null;

		Texture2D texture = null;
		if (IsDemo)
		{
			texture = helpImage;
		}
		else
		{
			texture = Text2DSource;
		}

		var macroScale = 1.0f;
		if (IsDemo)
		{
			// GetDemoRect supplies both the demo rectangle and the scale for the touch macro.
			// Outside demo mode the full PlatformSpec.CompRect and a macroScale of 1.0 are kept.
			var result = GetDemoRect();
			compRect = result.Item1;
			macroScale = result.Item2;
		}

		// IsDisposeSourceAfterUnload follows IsDemo, so only a demo help image is flagged for
		// disposal along with the component, while Text2DSource is not flagged.
		reColorComp = new ReColorComp(Game, compRect, ref texture)
		{
			IsDemo = IsDemo,
			IsDisposeSourceAfterUnload = IsDemo,
			CornerRadius = 0.6f,
		};
		// The component joins Game.Components before Initialize is called, and both button
		// handlers are attached before Initialize as well.
		Game.Components.Add(reColorComp);
		reColorComp.OkButton.Clicked += ReColorCompCompOkButton_Clicked;
		reColorComp.CancelButton.Clicked += ReColorCompCancelButton_Clicked;
		reColorComp.Initialize();

		if (IsDemo)
		{
			// Clean is handed to the macro as its action, together with the component's rectangle,
			// the macro scale and its Cancel button, so the macro is laid out over the same area
			// as the component.
			var targetMethod = new Action(reColorComp.Clean);
			AddTouchMacroComp(targetMethod, macroName, compRect, macroScale, reColorComp.CancelButton);
		}
	}


/// <summary>
/// OK path for the recolor component: the teardown matches Cancel, but the main menu is told the
/// image was modified.
/// </summary>
void ReColorCompCompOkButton_Clicked(object sender, EventArgs e)
{
    reColorComp.OkButton.Clicked -= ReColorCompCompOkButton_Clicked;
    reColorComp.CancelButton.Clicked -= ReColorCompCancelButton_Clicked;
    reColorComp = null;

    if (IsDemo)
    {
        macro.FadeCloseAnimation();
        if (GotoFunctionMenu != null)
        {
            GotoFunctionMenu(this, null);
            ClearAllDelegatesOfTheEventHandler();
        }
    }
    else
    {
        if (GotoMainMenu != null)
        {
            GotoMainMenu(this, new() { IsImageModified = true });
            ClearAllDelegatesOfTheEventHandler();
        }
    }
}

void ReColorCompCancelButton_Clicked(object sender, EventArgs e)
{
    reColorComp.OkButton.Clicked -= ReColorCompCompOkButton_Clicked;
    reColorComp.CancelButton.Clicked -= ReColorCompCancelButton_Clicked;
    reColorComp = null;

    if (IsDemo)
    {
        macro.FadeCloseAnimation();
        if (GotoFunctionMenu != null)
        {
            GotoFunctionMenu(this, null);
            ClearAllDelegatesOfTheEventHandler();
        }
    }
    else
    {
        if (GotoMainMenu != null)
        {
            GotoMainMenu(this, new() { IsImageModified = false });
            ClearAllDelegatesOfTheEventHandler();
        }
    }
}

/// <summary>
/// Same flow as StartHueComp, but it builds a brightness and contrast component; only the component
/// type, its field and its handlers differ.
/// </summary>
public void StartBrightnessContrastComp(Texture2D? helpImage = null, string macroName = "")
{
    StartCloseAnimation(true);

    var compRect = PlatformSpec.CompRect;
    IsDemo = helpImage != null;

    Texture2D texture = null;
    if (IsDemo)
    {
        texture = helpImage;
    }
    else
    {
        texture = Text2DSource;
    }

    var macroScale = 1.0f;
    if (IsDemo)
    {
        var result = GetDemoRect();
        compRect = result.Item1;
        macroScale = result.Item2;
    }

    brightnessContrastComp = new BrightnessContrastComp(Game, compRect, ref texture)
    {
        IsDemo = IsDemo,
        IsDisposeSourceAfterUnload = IsDemo,
        CornerRadius = 0.6f,
    };

    Game.Components.Add(brightnessContrastComp);
    brightnessContrastComp.OkButton.Clicked += BrightnessContrastCompOkButton_Clicked;
    brightnessContrastComp.CancelButton.Clicked += BrightnessContrastCompCancelButton_Clicked;
    brightnessContrastComp.Initialize();

    if (IsDemo)
    {
        var targetMethod = new Action(brightnessContrastComp.Clean);
        AddTouchMacroComp(targetMethod, macroName, compRect, macroScale, brightnessContrastComp.CancelButton);
    }
}
/// <summary>
/// OK reports IsImageModified true to the main menu; the demo path ignores the flag and returns to
/// the function menu.
/// </summary>
void BrightnessContrastCompOkButton_Clicked(object sender, EventArgs e)
{
    brightnessContrastComp.OkButton.Clicked -= BrightnessContrastCompOkButton_Clicked;
    brightnessContrastComp.CancelButton.Clicked -= BrightnessContrastCompCancelButton_Clicked;
    brightnessContrastComp = null;

    if (IsDemo)
    {
        macro.FadeCloseAnimation();
        if (GotoFunctionMenu != null)
        {
            GotoFunctionMenu(this, null);
            ClearAllDelegatesOfTheEventHandler();
        }
    }
    else
    {
        if (GotoMainMenu != null)
        {
            GotoMainMenu(this, new() { IsImageModified = true });
            ClearAllDelegatesOfTheEventHandler();
        }
    }
}
/// <summary>
/// Cancel mirrors the OK handler above but reports IsImageModified false.
/// </summary>
void BrightnessContrastCompCancelButton_Clicked(object sender, EventArgs e)
{
    brightnessContrastComp.OkButton.Clicked -= BrightnessContrastCompOkButton_Clicked;
    brightnessContrastComp.CancelButton.Clicked -= BrightnessContrastCompCancelButton_Clicked;
    brightnessContrastComp = null;

    if (IsDemo)
    {
        macro.FadeCloseAnimation();
        if (GotoFunctionMenu != null)
        {
            GotoFunctionMenu(this, null);
            ClearAllDelegatesOfTheEventHandler();
        }
    }
    else
    {
        if (GotoMainMenu != null)
        {
            GotoMainMenu(this, new() { IsImageModified = false });
            ClearAllDelegatesOfTheEventHandler();
        }
    }
}

/// <summary>
/// Signature variant: besides the common setup, it configures a rectangular frame, transparent
/// backgrounds, the platform's scale arrow and frame colors, scaling limits from 1 to
/// PlatformSpec.MaxScale, and a fade duration of 1.0.
/// </summary>
public void StartSignatureComp(Texture2D? helpImage = null, string macroName = "")
{
    StartCloseAnimation(true);

    var compRect = PlatformSpec.CompRect;
    IsDemo = helpImage != null;

    Texture2D? texture = null;
    if (IsDemo)
    {
        texture = helpImage;
    }
    else
    {
        texture = Text2DSource;
    }

    var macroScale = 1.0f;
    if (IsDemo)
    {
        var result = GetDemoRect();
        compRect = result.Item1;
        macroScale = result.Item2;
    }

    // The frame distance scales with the platform; for example, a PlatformSpec.Scale of 2 gives
    // 15.0 × 2 = 30 for FrameDistance. IsClickForSelectToTexture is turned off for this component.
    signatureComp = new SignatureComp(Game, compRect, ref texture)
    {
        IsDemo = IsDemo,
        IsDisposeSourceAfterUnload = IsDemo,
        IsClickForSelectToTexture = false,

        IsInitWithFadeAnimation = true,
        FrameType = FrameTypes.Rectangle,
        BgColor = Color.Transparent,
        ControlBgColor = Color.Transparent,
        ScaleArrowColor = PlatformSpec.ScaleArrowColor,
        ScaleFrameColor = PlatformSpec.ScaleFrameColor,
        FrameDistance = 15.0f * PlatformSpec.Scale,
        MinScale = 1,
        MaxScale = PlatformSpec.MaxScale,

        FadeAnimDuralation = 1.0f,
    };
    Game.Components.Add(signatureComp);
    signatureComp.OkButton.Clicked += SignatureCompOkButton_Clicked;
    signatureComp.CancelButton.Clicked += SignatureCompCancelButton_Clicked;
    signatureComp.Initialize();

    if (IsDemo)
    {
        var targetMethod = new Action(signatureComp.Clean);
        AddTouchMacroComp(targetMethod, macroName, compRect, macroScale, signatureComp.CancelButton);
    }
}

/// <summary>
/// Teardown order matters here as in every handler: unhook, null the field, then navigate.
/// </summary>
void SignatureCompOkButton_Clicked(object sender, EventArgs e)
{
    signatureComp.OkButton.Clicked -= SignatureCompOkButton_Clicked;
    signatureComp.CancelButton.Clicked -= SignatureCompCancelButton_Clicked;
    signatureComp = null;

    if (IsDemo)
    {
        macro.FadeCloseAnimation();
        if (GotoFunctionMenu != null)
        {
            GotoFunctionMenu(this, null);
            ClearAllDelegatesOfTheEventHandler();
        }
    }
    else
    {
        if (GotoMainMenu != null)
        {
            GotoMainMenu(this, new() { IsImageModified = true });
            ClearAllDelegatesOfTheEventHandler();
        }
    }
}

/// <summary>
/// Cancel for the signature component sends IsImageModified false outside demo mode.
/// </summary>
void SignatureCompCancelButton_Clicked(object sender, EventArgs e)
{
    signatureComp.OkButton.Clicked -= SignatureCompOkButton_Clicked;
    signatureComp.CancelButton.Clicked -= SignatureCompCancelButton_Clicked;
    signatureComp = null;

    if (IsDemo)
    {
        macro.FadeCloseAnimation();
        if (GotoFunctionMenu != null)
        {
            GotoFunctionMenu(this, null);
            ClearAllDelegatesOfTheEventHandler();
        }
    }
    else
    {
        if (GotoMainMenu != null)
        {
            GotoMainMenu(this, new() { IsImageModified = false });
            ClearAllDelegatesOfTheEventHandler();
        }
    }
}


/// <summary>
/// Paint brush variant: the caller supplies the brush set and every adjustment and shared-setting
/// switch, and these are passed straight through to the component with no checks here.
/// </summary>
public void StartPaintBrushComp(Dictionary<string, string[]> brushes,
								bool isAlphaAdjustmentSupported, bool isHardnessAdjustmentSupported,
								bool isColorAdjustmentSupported,
								bool isSameSizeForAll, bool isSameAlphaForAll, bool isSameColorForAll,
								bool isShowHowToUseAnim, Texture2D? helpImage = null, string macroName = "")
{
    StartCloseAnimation(true);

    var compRect = PlatformSpec.CompRect;
    IsDemo = helpImage != null;

    Texture2D? texture = null;
    if (IsDemo)
    {
        texture = helpImage;
    }
    else
    {
        texture = Text2DSource;
    }

    var macroScale = 1.0f;
    if (IsDemo)
    {
        var result = GetDemoRect();
        compRect = result.Item1;
        macroScale = result.Item2;
    }

    // Unlike the other constructors here, this one also receives brushes. Each caller flag lands
    // on the property of the same meaning, and the three IsSame switches are set independently of
    // one another.
    paintBrushComp = new PaintBrushComp(Game, compRect, brushes, ref texture)
    {
        IsDemo = IsDemo,
        IsDisposeSourceAfterUnload = IsDemo,

        IsInitWithFadeAnimation = true,
        BgColor = Color.Transparent,
        ControlBgColor = Color.Transparent,

        IsAlphaAdjustmentSupported = isAlphaAdjustmentSupported,
        IsHardnessAdjustmentSupported = isHardnessAdjustmentSupported,
        IsColorAdjustmentSupported = isColorAdjustmentSupported,

        IsShowHowToUseAnimation = isShowHowToUseAnim,

        IsSameColorForAll = isSameColorForAll,
        IsSameAlphaForAll = isSameAlphaForAll,
        IsSameSizeForAll = isSameSizeForAll,

        MinScale = 1,
        MaxScale = PlatformSpec.MaxScale,

        FadeAnimDuralation = 1.0f,
    };
    Game.Components.Add(paintBrushComp);
    paintBrushComp.OkButton.Clicked += PaintBrushCompOkButton_Clicked;
    paintBrushComp.CancelButton.Clicked += PaintBrushCompCancelButton_Clicked;
    paintBrushComp.Initialize();

    if (IsDemo)
    {
        var targetMethod = new Action(paintBrushComp.Clean);
        AddTouchMacroComp(targetMethod, macroName, compRect, macroScale, paintBrushComp.CancelButton);
    }
}

/// <summary>
/// OK for the paint brush component reports a modified image outside demo mode.
/// </summary>
void PaintBrushCompOkButton_Clicked(object sender, EventArgs e)
{
    paintBrushComp.OkButton.Clicked -= PaintBrushCompOkButton_Clicked;
    paintBrushComp.CancelButton.Clicked -= PaintBrushCompCancelButton_Clicked;
    paintBrushComp = null;

    if (IsDemo)
    {
        macro.FadeCloseAnimation();
        if (GotoFunctionMenu != null)
        {
            GotoFunctionMenu(this, null);
            ClearAllDelegatesOfTheEventHandler();
        }
    }
    else
    {
        if (GotoMainMenu != null)
        {
            GotoMainMenu(this, new() { IsImageModified = true });
            ClearAllDelegatesOfTheEventHandler();
        }
    }
}

/// <summary>
/// Cancel for the paint brush component reports an unmodified image outside demo mode.
/// </summary>
void PaintBrushCompCancelButton_Clicked(object sender, EventArgs e)
{
    paintBrushComp.OkButton.Clicked -= PaintBrushCompOkButton_Clicked;
    paintBrushComp.CancelButton.Clicked -= PaintBrushCompCancelButton_Clicked;
    paintBrushComp = null;

    if (IsDemo)
    {
        macro.FadeCloseAnimation();
        if (GotoFunctionMenu != null)
        {
            GotoFunctionMenu(this, null);
            ClearAllDelegatesOfTheEventHandler();
        }
    }
    else
    {
        if (GotoMainMenu != null)
        {
            GotoMainMenu(this, new() { IsImageModified = false });
            ClearAllDelegatesOfTheEventHandler();
        }
    }
}

/// <summary>
/// Particle variant: the four ratio arguments are divisors rather than scales, so the particle
/// sizes and speed follow the dimensions of whichever texture is chosen.
/// </summary>
public void StartParticleComp(float minScaleRatio, float maxScaleRatio, float scaleRatio, float velocityRatio,
                              string[] particles, Texture2D? helpImage = null, string macroName = "")
{
    StartCloseAnimation(true);

    // The texture is chosen before compRect is read here, because its size is needed to derive the
    // particle values.
    IsDemo = helpImage != null;

    Texture2D? texture = null;
    if (IsDemo)
    {
        texture = helpImage;
    }
    else
    {
        texture = Text2DSource;
    }

    // Convert scale and velocity ratios to the texture size
    var minSide = Math.Min(texture.Width, texture.Height);
    // Each value divides the texture's shorter side, so a larger ratio gives a smaller particle.
    // For a 1024x768 texture, minSide is 768; a maxScaleRatio of 4 gives maxScale 192 and a
    // minScaleRatio of 16 gives minScale 48. minScaleRatio therefore has to exceed maxScaleRatio
    // for the minimum to stay below the maximum. The division is floating point, so a zero ratio
    // yields infinity rather than an exception.
    var maxScale = minSide / maxScaleRatio;
    var minScale = minSide / minScaleRatio;
    var scale = minSide / scaleRatio;
    // Velocity uses the full width instead of the shorter side: with the same 1024-wide texture
    // and a velocityRatio of 8, it becomes 128. It is assigned on Emitter rather than on the
    // component, and before the component is built.
    Emitter.VelocityRatio = texture.Width / velocityRatio;

    var compRect = PlatformSpec.CompRect;
    var macroScale = 1.0f;
    if (IsDemo)
    {
        var result = GetDemoRect();
        compRect = result.Item1;
        macroScale = result.Item2;
    }

    // The three derived scales and the particle names go straight into the component;
    // IsSaveResultAfterBack is on and IsSaveParticleTouchUp is off.
    particleComp = new ParticleComp(Game, compRect, ref texture)
    {
        IsDemo = IsDemo,
        IsDisposeSourceAfterUnload = IsDemo,
        CornerRadius = 0.6f,
        IsSaveResultAfterBack = true,
        IsSaveParticleTouchUp = false,

        Particles = particles,
        ParticleMaxScale = maxScale,
        ParticleMinScale = minScale,
        ParticleScaleValue = scale,
    };
    Game.Components.Add(particleComp);
    particleComp.OkButton.Clicked += ParticleCompOkButton_Clicked;
    particleComp.CancelButton.Clicked += ParticleCompCancelButton_Clicked;
    particleComp.Initialize();

    if (IsDemo)
    {
        var targetMethod = new Action(particleComp.Clean);
        AddTouchMacroComp(targetMethod, macroName, compRect, macroScale, particleComp.CancelButton);
    }
}

/// <summary>
/// OK for the particle component reports a modified image outside demo mode.
/// </summary>
void ParticleCompOkButton_Clicked(object sender, EventArgs e)
{
    particleComp.OkButton.Clicked -= ParticleCompOkButton_Clicked;
    particleComp.CancelButton.Clicked -= ParticleCompCancelButton_Clicked;
    particleComp = null;

    if (IsDemo)
    {
        macro.FadeCloseAnimation();
        if (GotoFunctionMenu != null)
        {
            GotoFunctionMenu(this, null);
            ClearAllDelegatesOfTheEventHandler();
        }
    }
    else
    {
        if (GotoMainMenu != null)
        {
            GotoMainMenu(this, new() { IsImageModified = true });
            ClearAllDelegatesOfTheEventHandler();
        }
    }
}

/// <summary>
/// Cancel for the particle component reports an unmodified image outside demo mode.
/// </summary>
void ParticleCompCancelButton_Clicked(object sender, EventArgs e)
{
    particleComp.OkButton.Clicked -= ParticleCompOkButton_Clicked;
    particleComp.CancelButton.Clicked -= ParticleCompCancelButton_Clicked;
    particleComp = null;

    if (IsDemo)
    {
        macro.FadeCloseAnimation();
        if (GotoFunctionMenu != null)
        {
            GotoFunctionMenu(this, null);
            ClearAllDelegatesOfTheEventHandler();
        }
    }
    else
    {
        if (GotoMainMenu != null)
        {
            GotoMainMenu(this, new() { IsImageModified = false });
            ClearAllDelegatesOfTheEventHandler();
        }
    }
}

/// <summary>
/// Blender variant: it uses the same frame, color and scaling setup as the signature component, and
/// adds a white brush color.
/// </summary>
void StartBlenderComp(Texture2D? helpImage = null, string macroName = "")
{
    StartCloseAnimation(true);

    var compRect = PlatformSpec.CompRect;
    IsDemo = helpImage != null;

    Texture2D texture;
    if (IsDemo)
    {
        texture = helpImage;
    }
    else
    {
        texture = Text2DSource;
    }

    var macroScale = 1.0f;
    if (IsDemo)
    {
        var result = GetDemoRect();
        compRect = result.Item1;
        macroScale = result.Item2;
    }

    blendComp = new BlenderComp(Game, compRect, ref texture)
    {
        IsDemo = IsDemo,
        IsDisposeSourceAfterUnload = IsDemo,

        IsInitWithFadeAnimation = true,
        FrameType = FrameTypes.Rectangle,
        BgColor = Color.Transparent,
        ControlBgColor = Color.Transparent,
        BrushColor = Color.White,
        ScaleArrowColor = PlatformSpec.ScaleArrowColor,
        ScaleFrameColor = PlatformSpec.ScaleFrameColor,
        FrameDistance = 15.0f * PlatformSpec.Scale,
        MinScale = 1,
        MaxScale = PlatformSpec.MaxScale,

        FadeAnimDuralation = 1.0f,
    };
    // Here Initialize runs before the handlers are attached and before the component joins
    // Game.Components, which is the reverse of the order used by the other Start methods.
    blendComp.Initialize();
    blendComp.OkButton.Clicked += BlenderCompOkButton_Clicked;
    blendComp.CancelButton.Clicked += BlenderCompCancelButton_Clicked;
    Game.Components.Add(blendComp);

    if (IsDemo)
    {
        var targetMethod = new Action(blendComp.Clean);
        AddTouchMacroComp(targetMethod, macroName, compRect, macroScale, blendComp.CancelButton);
    }
}

/// <summary>
/// OK for the blender component reports a modified image outside demo mode.
/// </summary>
void BlenderCompOkButton_Clicked(object sender, EventArgs e)
{
    blendComp.OkButton.Clicked -= BlenderCompOkButton_Clicked;
    blendComp.CancelButton.Clicked -= BlenderCompCancelButton_Clicked;
    blendComp = null;

    if (IsDemo)
    {
        macro.FadeCloseAnimation();
        if (GotoFunctionMenu != null)
        {
            GotoFunctionMenu(this, null);
            ClearAllDelegatesOfTheEventHandler();
        }
    }
    else
    {
        if (GotoMainMenu != null)
        {
            GotoMainMenu(this, new() { IsImageModified = true });
            ClearAllDelegatesOfTheEventHandler();
        }
    }
}

/// <summary>
/// Cancel for the blender component reports an unmodified image outside demo mode.
/// </summary>
void BlenderCompCancelButton_Clicked(object sender, EventArgs e)
{
    blendComp.OkButton.Clicked -= BlenderCompOkButton_Clicked;
    blendComp.CancelButton.Clicked -= BlenderCompCancelButton_Clicked;
    blendComp = null;

    if (IsDemo)
    {
        macro.FadeCloseAnimation();
        if (GotoFunctionMenu != null)
        {
            GotoFunctionMenu(this, null);
            ClearAllDelegatesOfTheEventHandler();
        }
    }
    else
    {
        if (GotoMainMenu != null)
        {
            GotoMainMenu(this, new() { IsImageModified = false });
            ClearAllDelegatesOfTheEventHandler();
        }
    }
}


/// <summary>
/// The lens flare, gradient, grunge and light leaks methods all build a TextureBlendComp into the
/// single textureBlendComp field and share one OK and one Cancel handler. They differ only in the
/// menu icon, list item name, texture folder and thumbnail grid.
/// </summary>
void StartLensFlareComp(Texture2D? helpImage = null, string macroName = "")
{
    StartCloseAnimation(true);

    var compRect = PlatformSpec.CompRect;
    IsDemo = helpImage != null;

    Texture2D texture;
    if (IsDemo)
    {
        texture = helpImage;
    }
    else
    {
        texture = Text2DSource;
    }

    var macroScale = 1.0f;
    if (IsDemo)
    {
        var result = GetDemoRect();
        compRect = result.Item1;
        macroScale = result.Item2;
    }

    // The thumbnail grid is 5 columns by 5 rows, and its ThumbsCount of 25 equals the product of
    // those two values.
    textureBlendComp = new TextureBlendComp(
            Game,
            compRect,
            ref texture)
    {
        IsDemo = IsDemo,
        IsDisposeSourceAfterUnload = IsDemo,

        SelectMenuIcon = "Content/ComponentIcons/LensFlareMenu.png",
        CornerRadius = 0.6f,
        ListItemName = "LF",
        TexturesPath = "Content/Textures/LensFlare",
        ThumbsCol = 5,
        ThumbsRow = 5,
        ThumbsCount = 25,
    };
    Game.Components.Add(textureBlendComp);
    textureBlendComp.OkButton.Clicked += TextureBlendCompOkButton_Clicked;
    textureBlendComp.CancelButton.Clicked += TextureBlendCompCancelButton_Clicked;
    textureBlendComp.Initialize();

    if (IsDemo)
    {
        var targetMethod = new Action(textureBlendComp.Clean);
        AddTouchMacroComp(targetMethod, macroName, compRect, macroScale, textureBlendComp.CancelButton);
    }
}

/// <summary>
/// The gradient grid is 8 columns by 7 rows, which matches its ThumbsCount of 56.
/// </summary>
void StartGradientComp(Texture2D? helpImage = null, string macroName = "")
{
    StartCloseAnimation(true);

    var compRect = PlatformSpec.CompRect;
    IsDemo = helpImage != null;

    Texture2D texture;
    if (IsDemo)
    {
        texture = helpImage;
    }
    else
    {
        texture = Text2DSource;
    }

    var macroScale = 1.0f;
    if (IsDemo)
    {
        var result = GetDemoRect();
        compRect = result.Item1;
        macroScale = result.Item2;
    }

    textureBlendComp = new TextureBlendComp(
            Game,
            compRect,
            ref texture)
    {
        IsDemo = IsDemo,
        IsDisposeSourceAfterUnload = IsDemo,

        SelectMenuIcon = "Content/ComponentIcons/GradientMenu.png",
        CornerRadius = 0.6f,
        ListItemName = "GR",
        TexturesPath = "Content/Textures/Gradient",
        ThumbsCol = 8,
        ThumbsRow = 7,
        ThumbsCount = 56,
    };
    Game.Components.Add(textureBlendComp);
    textureBlendComp.OkButton.Clicked += TextureBlendCompOkButton_Clicked;
    textureBlendComp.CancelButton.Clicked += TextureBlendCompCancelButton_Clicked;
    textureBlendComp.Initialize();

    if (IsDemo)
    {
        var targetMethod = new Action(textureBlendComp.Clean);
        AddTouchMacroComp(targetMethod, macroName, compRect, macroScale, textureBlendComp.CancelButton);
    }
}


/// <summary>
/// The grunge grid is 4 columns by 7 rows, which matches its ThumbsCount of 28.
/// </summary>
void StartGrungeComp(Texture2D? helpImage = null, string macroName = "")
{
    StartCloseAnimation(true);

    var compRect = PlatformSpec.CompRect;
    IsDemo = helpImage != null;

    Texture2D texture;
    if (IsDemo)
    {
        texture = helpImage;
    }
    else
    {
        texture = Text2DSource;
    }

    var macroScale = 1.0f;
    if (IsDemo)
    {
        var result = GetDemoRect();
        compRect = result.Item1;
        macroScale = result.Item2;
    }

    textureBlendComp = new TextureBlendComp(
            Game,
            compRect,
            ref texture)
    {
        IsDemo = IsDemo,
        IsDisposeSourceAfterUnload = IsDemo,

        SelectMenuIcon = "Content/ComponentIcons/GrungeMenu.png",
        CornerRadius = 0.6f,
        ListItemName = "GG",
        TexturesPath = "Content/Textures/Grunge",
        ThumbsCol = 4,
        ThumbsRow = 7,
        ThumbsCount = 28,
    };
    Game.Components.Add(textureBlendComp);
    textureBlendComp.OkButton.Clicked += TextureBlendCompOkButton_Clicked;
    textureBlendComp.CancelButton.Clicked += TextureBlendCompCancelButton_Clicked;
    textureBlendComp.Initialize();

    if (IsDemo)
    {
        var targetMethod = new Action(textureBlendComp.Clean);
        AddTouchMacroComp(targetMethod, macroName, compRect, macroScale, textureBlendComp.CancelButton);
    }
}

/// <summary>
/// The light leaks grid is 4 columns by 8 rows, which matches its ThumbsCount of 32.
/// </summary>
void StartLightLeaksComp(Texture2D? helpImage = null, string macroName = "")
{
    StartCloseAnimation(true);

    var compRect = PlatformSpec.CompRect;
    IsDemo = helpImage != null;

    Texture2D texture;
    if (IsDemo)
    {
        texture = helpImage;
    }
    else
    {
        texture = Text2DSource;
    }

    var macroScale = 1.0f;
    if (IsDemo)
    {
        var result = GetDemoRect();
        compRect = result.Item1;
        macroScale = result.Item2;
    }

    textureBlendComp = new TextureBlendComp(
            Game,
            compRect,
            ref texture)
    {
        IsDemo = IsDemo,
        IsDisposeSourceAfterUnload = IsDemo,

        SelectMenuIcon = "Content/ComponentIcons/LightLeaksMenu.png",
        CornerRadius = 0.6f,
        ListItemName = "LL",
        TexturesPath = "Content/Textures/LightLeaks",
        ThumbsCol = 4,
        ThumbsRow = 8,
        ThumbsCount = 32,
    };
    Game.Components.Add(textureBlendComp);
    textureBlendComp.OkButton.Clicked += TextureBlendCompOkButton_Clicked;
    textureBlendComp.CancelButton.Clicked += TextureBlendCompCancelButton_Clicked;
    textureBlendComp.Initialize();

    if (IsDemo)
    {
        var targetMethod = new Action(textureBlendComp.Clean);
        AddTouchMacroComp(targetMethod, macroName, compRect, macroScale, textureBlendComp.CancelButton);
    }
}

/// <summary>
/// Shared by all four texture blend Start methods. Because they all write the same field, this
/// handler always acts on the most recently opened one.
/// </summary>
void TextureBlendCompOkButton_Clicked(object sender, EventArgs e)
{
    textureBlendComp.OkButton.Clicked -= TextureBlendCompOkButton_Clicked;
    textureBlendComp.CancelButton.Clicked -= TextureBlendCompCancelButton_Clicked;
    textureBlendComp = null;

    if (IsDemo)
    {
        macro.FadeCloseAnimation();
        if (GotoFunctionMenu != null)
        {
            GotoFunctionMenu(this, null);
            ClearAllDelegatesOfTheEventHandler();
        }
    }
    else
    {
        if (GotoMainMenu != null)
        {
            GotoMainMenu(this, new() { IsImageModified = true });
            ClearAllDelegatesOfTheEventHandler();
        }
    }
}

/// <summary>
/// Cancel for any texture blend component reports an unmodified image outside demo mode.
/// </summary>
void TextureBlendCompCancelButton_Clicked(object sender, EventArgs e)
{
    textureBlendComp.OkButton.Clicked -= TextureBlendCompOkButton_Clicked;
    textureBlendComp.CancelButton.Clicked -= TextureBlendCompCancelButton_Clicked;
    textureBlendComp = null;

    if (IsDemo)
    {
        macro.FadeCloseAnimation();
        if (GotoFunctionMenu != null)
        {
            GotoFunctionMenu(this, null);
            ClearAllDelegatesOfTheEventHandler();
        }
    }
    else
    {
        if (GotoMainMenu != null)
        {
            GotoMainMenu(this, new() { IsImageModified = false });
            ClearAllDelegatesOfTheEventHandler();
        }
    }
}

	
#endregion

#endregion
}
