/*
 * Builds UIPaintBrush objects in two ways: fixed presets with hard-coded settings, or by parsing a
 * brush description text file. GetFromIniFile stores the texture size, the culture and the file's
 * lines in static fields, then calls ReadValues. ReadValues first picks a constructor from the
 * Mode value, which assigns the static PaintBrush, and only after that applies blend, color space,
 * adjustment, scatter, rotation, scale, alpha and color settings to that brush. Every lookup goes
 * through FindText with a start index that only moves forward, so keys must appear in the file in
 * the same order they are read here. Because all parse state is static, two loads running at once
 * would share and overwrite it.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SharedClasses;
using System.Globalization;
using System.Collections.Generic;

namespace XnaUI
{
	/// <summary>
	/// Static-only class. The four fields below carry data between GetFromIniFile and the private
	/// loaders for the duration of one parse.
	/// </summary>
	public class PaintBrushes
	{
		/// <summary>
		/// Brush being built. Only the Load*Brush methods picked by Mode assign it, and every later
		/// section of ReadValues writes into it, so one of them must run first. A call whose Mode
		/// matches no case keeps the brush from the previous call, or null on the first call.
		/// </summary>
		private static UIPaintBrush PaintBrush;
		/// <summary>
		/// Target texture size, set at the start of GetFromIniFile. The mode loaders divide its
		/// smaller side by the file's textureSize value to get the brush size.
		/// </summary>
		private static Sizef TextureSize;
		/// <summary>
		/// Invariant culture for the loaders' number parsing, so "0.5" reads the same whatever the
		/// device locale is. It is assigned in GetFromIniFile, which has to run before any loader.
		/// </summary>
		private static CultureInfo culture;
		/// <summary>
		/// Lines of the last file read. They are kept after the call returns and replaced on the
		/// next load.
		/// </summary>
		private static string[] lines;

		/// <summary>
		/// Eraser preset built with the scale-vector and zoom constructor, the same one Classic
		/// mode uses. The alpha, RGB and hue setters below are all called on the same brush one
		/// after another, so reordering them may change which settings the brush ends up with.
		/// </summary>
		public static UIPaintBrush GetEraserBrush(int brushSize, float zoom,float hardness,int brushAlpha)
		{	
			UIPaintBrush brush = new UIPaintBrush(new RGBColor(0, 0, 0),
				brushAlpha,
				hardness,new Vector2(1.0f, 1.0f),
				0.0f,
				0.05f,
				brushSize,zoom);


			// Same minimum-flow rule as every brush in this class: the platform minimum multiplied
			// by PlatformSpec.Scale. For example, a minimum of 2 at scale 1.5 gives 3.
			brush.MinimumBrushFlow = PlatformSpec.MinimumBrushFlow * PlatformSpec.Scale;
			brush.BlendState = BlendState.AlphaBlend;
			brush.SetStaticScale(0.3f);
																 
			brush.SetAnimatedAlpha(60.0f, 100.0f, 50.0f, false, false, true);
			brush.SetStaticAlpha(255);
			brush.SetRandomAlpha(125, 255);
			brush.SetIncreaseAlpha(50, 255, 50.0f);
			brush.SetDecreaseAlpha(40, 120, 50.0f);

			// The RGB animation goes from (255,0,0) to (0,255,255) with step 50. The hue animation
			// changes only the first component, from 0 to 360, and keeps the other two at 0.5.
			brush.SetAnimatedRGB(new Vector3(255, 0, 0), new Vector3(0, 255, 255), 50.0f, true, true, true);
			brush.SetAnimatedHue(new Vector3(0.0f, 0.5f, 0.5f), new Vector3(360.0f, 0.5f, 0.5f), 360.0f, true, true, true);

			// Random color range 0 to 255, then a static color of (255,255,100), applied in that
			// order.
			brush.SetRandomRGBColor(0, 255);
			brush.SetStaticColor(new RGBColor(255, 255, 100));

			// Increase and decrease hue both use the same triples, with the first component from 0
			// to 200 and a max step of 500.
			brush.SetIncreaseHue(new Vector3(0.0f, 0.5f, 0.5f), new Vector3(200.0f, 0.5f, 0.5f), 500.0f);
			brush.SetDecreaseHue(new Vector3(0.0f, 0.5f, 0.5f), new Vector3(200.0f, 0.5f, 0.5f), 500.0f);

			return brush;
		}

		/// <summary>
		/// Additive preset built with the texture-path constructor using GlowB.png. Additive
		/// blending adds the brush color onto what is already drawn. Rotation is set to
		/// point-to-point mode.
		/// </summary>
		public static UIPaintBrush GetGlowBrush(int brushSize)
		{
			UIPaintBrush brush = new UIPaintBrush(new RGBColor(0, 0, 0),
				150,
				1.0f,1.0f,
				0.0f,
				0.05f,
				brushSize,"Content/GlowB.png");


			brush.MinimumBrushFlow = PlatformSpec.MinimumBrushFlow * PlatformSpec.Scale;
			brush.BlendState = BlendState.Additive;

			brush.SetPointToPointRotation();
			brush.SetStaticAlpha(255);

			brush.SetStaticColor(new RGBColor(255, 255, 100));

			return brush;
		}

		/// <summary>
		/// Additive texture preset that uses the decrease setters twice: scale with min 2, max 3
		/// and max step 20, then alpha with min 180, max 255 and max step 200.
		/// </summary>
		public static UIPaintBrush GetSparkerBrush(int brushSize)
		{
			UIPaintBrush brush = new UIPaintBrush(new RGBColor(0, 0, 0),
				150,
				1.0f,1.0f,
				0.0f,
				0.05f,
				brushSize,"Content/Brushes/Sparker/Sparker_1.png");

			brush.MinimumBrushFlow = PlatformSpec.MinimumBrushFlow * PlatformSpec.Scale;
			brush.BlendState = BlendState.Additive;
			brush.SetDecreaseScale(2.0f,3.0f,20.0f);
			brush.SetDecreaseAlpha(180, 255, 200.0f);
			brush.SetStaticColor(new RGBColor(255, 255, 120));

			return brush;
		}

		/// <summary>
		/// Additive preset whose third constructor argument is 0. It has a random rotation between
		/// -180 and 180, a static alpha of 100 and a color of (255,252,210).
		/// </summary>
		public static UIPaintBrush GetGlitterBrush(int brushSize)
		{
			UIPaintBrush brush = new UIPaintBrush(new RGBColor(0, 0, 0),
				150,
				0.0f,0.5f,
				0.0f,
				0.1f,
				brushSize,"Content/Brushes/Glitter/1.png");

			brush.MinimumBrushFlow = PlatformSpec.MinimumBrushFlow * PlatformSpec.Scale;
			brush.BlendState = BlendState.Additive;
			brush.SetRandomRotation(-180, 180);
			brush.SetStaticAlpha(100);
			brush.SetStaticColor(new RGBColor(255, 252, 210));

			return brush;
		}

		/// <summary>
		/// Builds the frame list Content/Brushes/Animated/1/1.png through 4.png, because the loop
		/// stops before 5. It passes the list and the index array 0 to 3 to the multi-texture
		/// constructor, then sets a random RGB range of 50 to 255.
		/// </summary>
		public static UIPaintBrush GetFunnyMusicBrush(int brushSize)
		{
			int index;
			List<string> paths = new List<string>();

			for (index = 1; index < 5; index++)
			{
				paths.Add("Content/Brushes/Animated/1/" + index + ".png");
			}

			// Same flow value (1.2) goes to the constructor as the other presets' 0.05 and 0.1
			// slot; the arguments 0 and 3 precede the frame index array.
			UIPaintBrush brush = new UIPaintBrush(new RGBColor(0, 0, 0),
				150,
				1.0f,1.0f,
				0.0f,
				1.2f,
				brushSize,
				0, 3, new int[] {0,1,2,3}, paths.ToArray());

			brush.MinimumBrushFlow = PlatformSpec.MinimumBrushFlow * PlatformSpec.Scale;
			brush.BlendState = BlendState.AlphaBlend;
			brush.SetStaticAlpha(255);
			brush.SetRandomRGBColor(50, 255);

			return brush;
		}

		/// <summary>
		/// Entry point for file-defined brushes. The assignments must come before ReadValues
		/// because the mode loaders read both culture and TextureSize. The return value is the
		/// static PaintBrush, so the same object is handed back until a later load assigns a new
		/// one.
		/// </summary>
		public static UIPaintBrush GetFromIniFile(string path, Sizef textureSize)
		{
			culture = CultureInfo.InvariantCulture;

			TextureSize = textureSize;

			// PlatformSpec.ReadAllLines supplies the raw lines. Nothing is filtered here; comment
			// lines are skipped later by FindText.
			lines = PlatformSpec.ReadAllLines(path, true);

			// All parsing and brush creation happen here. A malformed number throws
			// FormatException from the Parse calls, and a value line with too few comma parts
			// fails on the array index.
			ReadValues(ref lines);

			return PaintBrush;
		}

		/// <summary>
		/// Reads the sections in a fixed order: Mode, BlendMode, ColorSpace, the adjustment flags
		/// and ranges, Scatter, RotationMode, ScaleMode, AlphaMode, ColorMode. Each value is taken
		/// from the line after its key's line, as the trimmed text after that line's first '='.
		/// Sub-loaders receive start by ref and leave it on the last value line they read.
		/// </summary>
		private static void ReadValues(ref string[] lines)
		{
			int start = 0;

			//read mode
			start = FindText(lines, start, "Mode") + 1;
			// For example, the value line "Mode = Texture " yields "Texture". A line without '='
			// makes IndexOf return -1, so Substring(0) keeps the whole line, which is then
			// trimmed.
			string mode = lines[start].Substring(lines[start].IndexOf("=") + 1).Trim();

			// This local variable hides the static field. Both hold the invariant culture, and the
			// range and Scatter parsing below use this local one.
			CultureInfo culture = CultureInfo.InvariantCulture;

			// The chosen loader constructs PaintBrush. An unrecognised mode skips construction,
			// and the settings below are then written to whatever PaintBrush already holds.
			switch (mode)
			{
				case "Classic":
					LoadClassicBrush(ref lines, ref start);
					break;

				case "Texture":
					LoadTextureBrush(ref lines, ref start);
					break;

				case "MapTexture":
					LoadMapTextureBrush(ref lines, ref start);
					break;

				case "MapTextureV2":
					LoadMapTextureV2Brush(ref lines, ref start);
					break;

				case "Textures":
					LoadTexturesBrush(ref lines, ref start);
					break;
			}

			//read blend state
			start = FindText(lines, start, "BlendMode") + 1;
			string blendMode = lines[start].Substring(lines[start].IndexOf("=") + 1).Trim();

			// Names that match no case leave BlendState unchanged. "Screen" is taken from
			// BlendStateFactory instead of the built-in XNA states.
			switch (blendMode)
			{
				case "AlphaBlend":
					PaintBrush.BlendState = BlendState.AlphaBlend;
					break;
				case "Additive":
					PaintBrush.BlendState = BlendState.Additive;
					break;
				case "NonPremultiplied":
					PaintBrush.BlendState = BlendState.NonPremultiplied;
					break;
				case "Opaque":
					PaintBrush.BlendState = BlendState.Opaque;
					break;
				case "Screen":
					PaintBrush.BlendState = BlendStateFactory.Screen;
					break;
			}

			start = FindText(lines, start, "ColorSpace") + 1;
			string colorLayer = lines[start].Substring(lines[start].IndexOf("=") + 1).Trim();

			// Only the exact strings "Rgb" and "Hsv" set IsColorSpaceHsv. Any other value leaves
			// it as it was.
			switch (colorLayer)
			{
				case "Rgb":
					PaintBrush.IsColorSpaceHsv = false;
					break;
				case "Hsv":
					PaintBrush.IsColorSpaceHsv = true;
					break;
			}

			//read user adjusting setting
			start = FindText(lines, start, "IsTouchToStart") + 1;
			// bool.Parse accepts "true" or "false" in any letter case, with surrounding
			// whitespace. Anything else throws FormatException.
			bool isTouchToStart = bool.Parse(lines[start].Substring(lines[start].IndexOf("=") + 1).Trim());
			PaintBrush.IsTouchToStart = isTouchToStart;

			start = FindText(lines, start, "IsSizeAdjustmentSupported") + 1;
			bool isSizeAdjustementSupported = bool.Parse(lines[start].Substring(lines[start].IndexOf("=") + 1).Trim());
			PaintBrush.IsSizeAdjustmentSupported = isSizeAdjustementSupported;

			start = FindText(lines, start, "SizeAdjustmentRange") + 1;
			// The range value has the form "start,end". For example, "0.5,2" gives
			// SizeAdjustmentStart 0.5 and SizeAdjustmentEnd 2. A value without a comma fails at
			// index 1.
			var sizeRage = lines[start].Substring(lines[start].IndexOf("=") + 1).Trim().Split(',');
			PaintBrush.SizeAdjustmentStart = float.Parse(sizeRage[0], culture);
			PaintBrush.SizeAdjustmentEnd = float.Parse(sizeRage[1], culture);

			start = FindText(lines, start, "IsHardnessAdjustmentSupported") + 1;
			bool isHardnessAdjustmentSupported = bool.Parse(lines[start].Substring(lines[start].IndexOf("=") + 1).Trim());
			PaintBrush.IsHardnessAdjustmentSupported = isHardnessAdjustmentSupported;

			// The key is matched exactly as spelled here, so the file must use
			// "HardnessAdjustmentRage". The same holds for "BrushAlphaAdjustmentRage" below.
			start = FindText(lines, start, "HardnessAdjustmentRage") + 1;
			var hardnessRage = lines[start].Substring(lines[start].IndexOf("=") + 1).Trim().Split(',');
			PaintBrush.HardnessAdjustmentStart = float.Parse(hardnessRage[0], culture);
			PaintBrush.HardnessAdjustmentEnd = float.Parse(hardnessRage[1], culture);

			start = FindText(lines, start, "IsBrushAlphaAdjustmentSupported") + 1;
			bool IsBrushAlphaAdjustmentSupported = bool.Parse(lines[start].Substring(lines[start].IndexOf("=") + 1).Trim());
			PaintBrush.IsBrushAlphaAdjustmentSupported = IsBrushAlphaAdjustmentSupported;

			start = FindText(lines, start, "BrushAlphaAdjustmentRage") + 1;
			var BrushAlphaRage = lines[start].Substring(lines[start].IndexOf("=") + 1).Trim().Split(',');
			PaintBrush.BrushAlphaAdjustmentStart = float.Parse(BrushAlphaRage[0], culture);
			PaintBrush.BrushAlphaAdjustmentEnd = float.Parse(BrushAlphaRage[1], culture);

			start = FindText(lines, start, "IsCalcSummingDistance") + 1;
			bool isCalcSummingDistance = bool.Parse(lines[start].Substring(lines[start].IndexOf("=") + 1).Trim());
			PaintBrush.IsCalcSummingDistance = isCalcSummingDistance;

			start = FindText(lines, start, "IsShowBrushCursor") + 1;
			bool isShowBrushCursor = bool.Parse(lines[start].Substring(lines[start].IndexOf("=") + 1).Trim());
			PaintBrush.IsShowBrushCursor = isShowBrushCursor;

			start = FindText(lines, start, "IsColorAdjustmentSupported") + 1;
			var isColorAdjustmentSupported = bool.Parse(lines[start].Substring(lines[start].IndexOf("=") + 1).Trim());
			PaintBrush.IsColorAdjustmentSupported = isColorAdjustmentSupported;

			start = FindText(lines, start, "ColorAdjustmentMode") + 1;
			string colorAdjustmentMode = lines[start].Substring(lines[start].IndexOf("=") + 1).Trim();

			// Only "Rgb", "Hue" and "GrayScale" set ColorAdjustmentMode. Other values leave it
			// unchanged.
			switch (colorAdjustmentMode)
			{
				case "Rgb":
					PaintBrush.ColorAdjustmentMode = ColorAdjustmentModes.Rgb;
					break;

				case "Hue":
					PaintBrush.ColorAdjustmentMode = ColorAdjustmentModes.Hue;
					break;

				case "GrayScale":
					PaintBrush.ColorAdjustmentMode = ColorAdjustmentModes.GrayScale;
					break;
			}

			//scatter
			start = FindText(lines, start, "Scatter") + 1;
			float scatter = float.Parse(lines[start].Substring(lines[start].IndexOf("=") + 1).Trim(), culture);

			// Scatter is switched on only for positive values. Zero or a negative value makes no
			// call at all.
			if (scatter > 0)
			{
				PaintBrush.SetScatterBrush(true, scatter);
			}

			//rotation mode
			start = FindText(lines, start, "RotationMode") + 1;
			string RotationMode = lines[start].Substring(lines[start].IndexOf("=") + 1).Trim();

			// Each rotation loader looks for its own keys after the RotationMode value line.
			// PointToPoint reads none, so ScaleMode is then searched from that same line.
			switch (RotationMode)
			{
				case "Animated":
					LoadAnimatedRotationMode(ref lines, ref start);
					break;

				case "Random":
					LoadRandomRotationMode(ref lines, ref start);
					break;

				case "PointToPoint":
					LoadPointToPointRotationMode(ref lines, ref start);
					break;

				case "Static":
					LoadStaticRotationMode(ref lines, ref start);
					break;

				case "Increase":
					LoadIncreaseRotationMode(ref lines, ref start);
					break;

				case "Decrease":
					LoadDecreaseRotationMode(ref lines, ref start);
					break;
			}

			//scale mode
			start = FindText(lines, start, "ScaleMode") + 1;
			string scaleMode = lines[start].Substring(lines[start].IndexOf("=") + 1).Trim();

			// The scale loaders follow the same pattern as the rotation ones. PointToPoint here
			// also turns fixed brush size off.
			switch (scaleMode)
			{
				case "Animated":
					LoadAnimatedScaleMode(ref lines, ref start);
					break;

				case "Random":
					LoadRandomScaleMode(ref lines, ref start);
					break;

				case "PointToPoint":
					LoadPointToPointScaleMode(ref lines, ref start);
					break;

				case "Static":
					LoadStaticScaleMode(ref lines, ref start);
					break;

				case "Increase":
					LoadIncreaseScaleMode(ref lines, ref start);
					break;

				case "Decrease":
					LoadDecreaseScaleMode(ref lines, ref start);
					break;
			}

			//alpha mode
			start = FindText(lines, start, "AlphaMode") + 1;
			string alphaModel = lines[start].Substring(lines[start].IndexOf("=") + 1).Trim();

			// Alpha has no PointToPoint case. A value of "PointToPoint" or any unknown name reads
			// no keys and leaves start where it is.
			switch (alphaModel)
			{
				case "Animated":
					LoadAnimatedAlphaMode(ref lines, ref start);
					break;

				case "Random":
					LoadRandomAlphaMode(ref lines, ref start);
					break;

				case "Static":
					LoadStaticAlphaMode(ref lines, ref start);
					break;

				case "Increase":
					LoadIncreaseAlphaMode(ref lines, ref start);
					break;

				case "Decrease":
					LoadDecreaseAlphaMode(ref lines, ref start);
					break;
			}

			//color mode
			start = FindText(lines, start, "ColorMode") + 1;
			string colorMode = lines[start].Substring(lines[start].IndexOf("=") + 1).Trim();

			// "Increase" and "Decrease" route to the hue ramp setters. "Random" and "Static" set
			// RGB values.
			switch (colorMode)
			{
				case "AnimatedHue":
					LoadAnimatedColorHueMode(ref lines, ref start);
					break;

				case "AnimatedRgb":
					LoadAnimatedColorRgbMode(ref lines, ref start);
					break;

				case "Random":
					LoadRandomColorMode(ref lines, ref start);
					break;

				case "Static":
					LoadStaticColorMode(ref lines, ref start);
					break;

				case "Increase":
					LoadIncreaseColorMode(ref lines, ref start);
					break;

				case "Decrease":
					LoadDecreaseColorMode(ref lines, ref start);
					break;
			}


		}

		/// <summary>
		/// Reads brushRGBColor, brushAlpha, hardness, scale, rotation, brushFlow, textureSize and
		/// zoom, in that order. Unlike the texture modes, scale here is two comma-separated floats
		/// forming a Vector2, and there is no path key.
		/// </summary>
		private static void LoadClassicBrush(ref string[] lines, ref int line)
		{
			line = FindText(lines, line, "brushRGBColor") + 1;
			// The value "r,g,b" is split on commas. "255, 128, 0" still parses, because int.Parse
			// allows leading and trailing whitespace.
			var tmp = lines[line].Substring(lines[line].IndexOf("=") + 1).Trim().Split(',');
			RGBColor brushColor = new RGBColor(int.Parse(tmp[0], culture), int.Parse(tmp[1], culture), int.Parse(tmp[2], culture));

			line = FindText(lines, line, "brushAlpha") + 1;
			var brushAlpha = int.Parse(lines[line].Substring(lines[line].IndexOf("=") + 1).Trim(), culture);

			line = FindText(lines, line, "hardness") + 1;
			var hardness = float.Parse(lines[line].Substring(lines[line].IndexOf("=") + 1).Trim(), culture);

			line = FindText(lines, line, "scale") + 1;
			var scaleStringArray = lines[line].Substring(lines[line].IndexOf("=") + 1).Trim().Split(',');
			var brushScale = new Vector2(float.Parse(scaleStringArray[0], culture), float.Parse(scaleStringArray[1], culture));

			line = FindText(lines, line, "rotation") + 1;
			var brushRotation = float.Parse(lines[line].Substring(lines[line].IndexOf("=") + 1).Trim(), culture);

			line = FindText(lines, line, "brushFlow") + 1;
			var brushBrushFlow = float.Parse(lines[line].Substring(lines[line].IndexOf("=") + 1).Trim(), culture);

			line = FindText(lines, line, "textureSize") + 1;
			var brushTextureSize = int.Parse(lines[line].Substring(lines[line].IndexOf("=") + 1).Trim(), culture);

			line = FindText(lines, line, "zoom") + 1;
			var zoom = float.Parse(lines[line].Substring(lines[line].IndexOf("=") + 1).Trim(), culture);

			// The brush size is the smaller texture side, cast to int, divided by textureSize
			// using integer division. For example, 1024x768 with textureSize 8 gives 768 / 8 = 96,
			// and 767.9 truncates to 767, giving 95. A textureSize of 0 throws
			// DivideByZeroException.
			PaintBrush = new UIPaintBrush(brushColor,
				brushAlpha,
				hardness,brushScale,
				brushRotation,
				brushBrushFlow,
				(int)Math.Min(TextureSize.Width, TextureSize.Height) / brushTextureSize,zoom);

			PaintBrush.MinimumBrushFlow = PlatformSpec.MinimumBrushFlow * PlatformSpec.Scale;
		}

		/// <summary>
		/// Same first seven keys as Classic, but scale is a single float. It then reads path and
		/// passes it to the texture-file constructor; there is no zoom key.
		/// </summary>
		private static void LoadTextureBrush(ref string[] lines, ref int line)
		{
			line = FindText(lines, line, "brushRGBColor") + 1;
			var tmp = lines[line].Substring(lines[line].IndexOf("=") + 1).Trim().Split(',');
			RGBColor brushColor = new RGBColor(int.Parse(tmp[0], culture), int.Parse(tmp[1], culture), int.Parse(tmp[2], culture));

			line = FindText(lines, line, "brushAlpha") + 1;
			var brushAlpha = int.Parse(lines[line].Substring(lines[line].IndexOf("=") + 1).Trim(), culture);

			line = FindText(lines, line, "hardness") + 1;
			var hardness = float.Parse(lines[line].Substring(lines[line].IndexOf("=") + 1).Trim(), culture);

			line = FindText(lines, line, "scale") + 1;
			var brushScale = float.Parse(lines[line].Substring(lines[line].IndexOf("=") + 1).Trim(), culture);

			line = FindText(lines, line, "rotation") + 1;
			var brushRotation = float.Parse(lines[line].Substring(lines[line].IndexOf("=") + 1).Trim(), culture);

			line = FindText(lines, line, "brushFlow") + 1;
			var brushBrushFlow = float.Parse(lines[line].Substring(lines[line].IndexOf("=") + 1).Trim(), culture);

			line = FindText(lines, line, "textureSize") + 1;
			var brushTextureSize = int.Parse(lines[line].Substring(lines[line].IndexOf("=") + 1).Trim(), culture);

			line = FindText(lines, line, "path") + 1;
			var path = lines[line].Substring(lines[line].IndexOf("=") + 1).Trim();

			PaintBrush = new UIPaintBrush(brushColor,
				brushAlpha,
				hardness,brushScale,
				brushRotation,
				brushBrushFlow,
				(int)Math.Min(TextureSize.Width, TextureSize.Height) / brushTextureSize, path);

			PaintBrush.MinimumBrushFlow = PlatformSpec.MinimumBrushFlow * PlatformSpec.Scale;
		}

		/// <summary>
		/// Grid sprite-map variant. After the common keys it reads col, row, count, handicap,
		/// minMoveForEnd, isResetIndexAfterTouchUp and path, and passes them to the grid
		/// constructor.
		/// </summary>
		private static void LoadMapTextureBrush(ref string[] lines, ref int line)
		{
			line = FindText(lines, line, "brushRGBColor") + 1;
			var tmp = lines[line].Substring(lines[line].IndexOf("=") + 1).Trim().Split(',');
			RGBColor brushColor = new RGBColor(int.Parse(tmp[0], culture), int.Parse(tmp[1], culture), int.Parse(tmp[2], culture));

			line = FindText(lines, line, "brushAlpha") + 1;
			var brushAlpha = int.Parse(lines[line].Substring(lines[line].IndexOf("=") + 1).Trim(), culture);

			line = FindText(lines, line, "hardness") + 1;
			var hardness = float.Parse(lines[line].Substring(lines[line].IndexOf("=") + 1).Trim(), culture);

			line = FindText(lines, line, "scale") + 1;
			var brushScale = float.Parse(lines[line].Substring(lines[line].IndexOf("=") + 1).Trim(), culture);

			line = FindText(lines, line, "rotation") + 1;
			var brushRotation = float.Parse(lines[line].Substring(lines[line].IndexOf("=") + 1).Trim(), culture);

			line = FindText(lines, line, "brushFlow") + 1;
			var brushBrushFlow = float.Parse(lines[line].Substring(lines[line].IndexOf("=") + 1).Trim(), culture);

			line = FindText(lines, line, "textureSize") + 1;
			var brushTextureSize = int.Parse(lines[line].Substring(lines[line].IndexOf("=") + 1).Trim(), culture);

			// The search starts after textureSize, and matching is case-sensitive, so "col" does
			// not pick up the earlier brushRGBColor line.
			line = FindText(lines, line, "col") + 1;
			var col = int.Parse(lines[line].Substring(lines[line].IndexOf("=") + 1).Trim(), culture);

			line = FindText(lines, line, "row") + 1;
			var row = int.Parse(lines[line].Substring(lines[line].IndexOf("=") + 1).Trim(), culture);

			line = FindText(lines, line, "count") + 1;
			var count = int.Parse(lines[line].Substring(lines[line].IndexOf("=") + 1).Trim(), culture);

			line = FindText(lines, line, "handicap") + 1;
			// The handicap value has the form "a/b, h1, h2, ...". For example, "1/3, 2, 5" gives
			// fractionF 1, fractionS 3 and handicaps [2, 5]. A value "1/3" alone gives an empty
			// handicaps array, and a first part without '/' fails at fraction[1].
			var tmparr = lines[line].Substring(lines[line].IndexOf("=") + 1).Trim().Split(',');
			var fraction = tmparr[0].Split(new char[] { '/' });
			var fractionF = int.Parse(fraction[0].Trim(), culture);
			var fractionS = int.Parse(fraction[1].Trim(), culture);
			var handicaps = new int[tmparr.Length - 1];
			
			for (int i = 1; i < tmparr.Length; i++)
			{
				handicaps[i - 1] = int.Parse(tmparr[i].Trim(), culture);
			}

			line = FindText(lines, line, "minMoveForEnd") + 1;
			var minMoveForEnd = int.Parse(lines[line].Substring(lines[line].IndexOf("=") + 1).Trim(), culture);

			line = FindText(lines, line, "isResetIndexAfterTouchUp") + 1;
			var IsResetTextureMapIndexAfterTouchUp = bool.Parse(lines[line].Substring(lines[line].IndexOf("=") + 1).Trim());

			line = FindText(lines, line, "path") + 1;
			var path = lines[line].Substring(lines[line].IndexOf("=") + 1).Trim();

			PaintBrush = new UIPaintBrush(brushColor,
				brushAlpha,
				hardness,brushScale,
				brushRotation,
				brushBrushFlow,
				(int)Math.Min(TextureSize.Width, TextureSize.Height) / brushTextureSize,col,row,count,fractionF,fractionS,handicaps, path);


			// These three values are assigned onto the brush just constructed, so they must follow
			// the constructor call.
			PaintBrush.MinimumBrushFlow = PlatformSpec.MinimumBrushFlow * PlatformSpec.Scale;
			PaintBrush.MinMoventmentForEnd = minMoveForEnd;
			PaintBrush.IsResetTextureMapIndexAfterTouchUp = IsResetTextureMapIndexAfterTouchUp;
		}

		/// <summary>
		/// Like MapTexture, but frames come from explicit rectangles instead of col and row. The
		/// raw locations and sizes strings go with path to GetTextureMapFromBrushIni, which returns
		/// the TexturesMap and fills paths.
		/// </summary>
		private static void LoadMapTextureV2Brush(ref string[] lines, ref int line)
		{
			line = FindText(lines, line, "brushRGBColor") + 1;
			var tmp = lines[line].Substring(lines[line].IndexOf("=") + 1).Trim().Split(',');
			RGBColor brushColor = new RGBColor(int.Parse(tmp[0], culture), int.Parse(tmp[1], culture), int.Parse(tmp[2], culture));

			line = FindText(lines, line, "brushAlpha") + 1;
			var brushAlpha = int.Parse(lines[line].Substring(lines[line].IndexOf("=") + 1).Trim(), culture);

			line = FindText(lines, line, "hardness") + 1;
			var hardness = float.Parse(lines[line].Substring(lines[line].IndexOf("=") + 1).Trim(), culture);

			line = FindText(lines, line, "scale") + 1;
			var brushScale = float.Parse(lines[line].Substring(lines[line].IndexOf("=") + 1).Trim(), culture);

			line = FindText(lines, line, "rotation") + 1;
			var brushRotation = float.Parse(lines[line].Substring(lines[line].IndexOf("=") + 1).Trim(), culture);

			line = FindText(lines, line, "brushFlow") + 1;
			var brushBrushFlow = float.Parse(lines[line].Substring(lines[line].IndexOf("=") + 1).Trim(), culture);

			line = FindText(lines, line, "textureSize") + 1;
			var brushTextureSize = int.Parse(lines[line].Substring(lines[line].IndexOf("=") + 1).Trim(), culture);

			line = FindText(lines, line, "locations") + 1;
			var locationsStr = lines[line].Substring(lines[line].IndexOf("=") + 1).Trim();

			line = FindText(lines, line, "sizes") + 1;
			var sizesStr = lines[line].Substring(lines[line].IndexOf("=") + 1).Trim();

			line = FindText(lines, line, "count") + 1;
			var count = int.Parse(lines[line].Substring(lines[line].IndexOf("=") + 1).Trim(), culture);

			line = FindText(lines, line, "handicap") + 1;
			var tmparr = lines[line].Substring(lines[line].IndexOf("=") + 1).Trim().Split(',');
			var fraction = tmparr[0].Split(new char[] { '/' });
			var fractionF = int.Parse(fraction[0].Trim(), culture);
			var fractionS = int.Parse(fraction[1].Trim(), culture);
			var handicaps = new int[tmparr.Length - 1];
			
			for (int i = 1; i < tmparr.Length; i++)
			{
				handicaps[i - 1] = int.Parse(tmparr[i].Trim(), culture);
			}

			line = FindText(lines, line, "minMoveForEnd") + 1;
			var minMoveForEnd = int.Parse(lines[line].Substring(lines[line].IndexOf("=") + 1).Trim(), culture);

			line = FindText(lines, line, "isResetIndexAfterTouchUp") + 1;
			var IsResetTextureMapIndexAfterTouchUp = bool.Parse(lines[line].Substring(lines[line].IndexOf("=") + 1).Trim());

			line = FindText(lines, line, "path") + 1;
			var path = lines[line].Substring(lines[line].IndexOf("=") + 1).Trim();
			// This array has count entries, but GetTextureMapFromBrushIni replaces it through ref.
			// The array handed to the constructor therefore has one entry per name in path,
			// whatever count says.
			var paths = new string[count];

			TexturesMap tMap = GetTextureMapFromBrushIni(ref paths,path,locationsStr,sizesStr);

			PaintBrush = new UIPaintBrush(brushColor,
				brushAlpha,
				hardness,brushScale,
				brushRotation,
				brushBrushFlow,
				(int)Math.Min(TextureSize.Width, TextureSize.Height) / brushTextureSize,tMap,fractionF,fractionS,handicaps, paths);


			PaintBrush.MinimumBrushFlow = PlatformSpec.MinimumBrushFlow * PlatformSpec.Scale;
			PaintBrush.MinMoventmentForEnd = minMoveForEnd;
			PaintBrush.IsResetTextureMapIndexAfterTouchUp = IsResetTextureMapIndexAfterTouchUp;
		}

		/// <summary>
		/// Turns the V2 strings into a TexturesMap. The path has the form "atlas, name1, name2,
		/// ...", and locations ("x,y/x,y") and sizes ("w,h/w,h") are matched to names by position.
		/// For example, path "map.png,a,b", locations "0,0/32,0" and sizes "32,32/32,32" give a →
		/// (0,0,32,32) and b → (32,0,32,32).
		/// </summary>
		private static TexturesMap GetTextureMapFromBrushIni(ref string[] paths,string path,string locations, string sizes)
		{
			//Texture path
			string tMapPath = path.Substring(0, path.IndexOf(",")).Trim();
			//Texture Paths
			paths = path.Substring(path.IndexOf(",") + 1).Trim().Split(',');

			#region take locations
			// All four arrays are sized by the number of names. A locations or sizes list with
			// more entries than names throws IndexOutOfRangeException, and one with fewer leaves
			// the trailing rectangles at zero.
			int count = paths.Length;
			int[] xPos = new int[count];
			int[] yPos = new int[count];
			int[] width = new int[count];
			int[] height = new int[count];
			string[] loc = locations.Split('/');

			for (int j = 0; j < loc.Length; j++)
			{
				var loc2 = loc[j].Split(',');
				xPos[j] = int.Parse(loc2[0].Trim(), culture);
				yPos[j] = int.Parse(loc2[1].Trim(), culture);
			}

			var sz = sizes.Split('/');

			for (int j = 0; j < sz.Length; j++)
			{
				var sz2 = sz[j].Split(',');
				width[j] = int.Parse(sz2[0].Trim(), culture);
				height[j] = int.Parse(sz2[1].Trim(), culture);
			}

			#endregion

			//Now fill dictaionary 
			Dictionary<string, Rectangle> pathRect = new Dictionary<string, Rectangle>();

			for (int j = 0; j < count; j++)
			{
				// Dictionary.Add throws ArgumentException if a frame name repeats.
				pathRect.Add(paths[j], new Rectangle(xPos[j], yPos[j], width[j], height[j]));
			}

			return new TexturesMap(tMapPath, pathRect);
		}

		/// <summary>
		/// Multi-file variant with no col, row, count or rectangles. The path value is a comma list
		/// of texture files, split into the array given to the constructor along with the handicap
		/// data. Entries are not trimmed one by one.
		/// </summary>
		private static void LoadTexturesBrush(ref string[] lines, ref int line)
		{
			line = FindText(lines, line, "brushRGBColor") + 1;
			var tmp = lines[line].Substring(lines[line].IndexOf("=") + 1).Trim().Split(',');
			RGBColor brushColor = new RGBColor(int.Parse(tmp[0], culture), int.Parse(tmp[1], culture), int.Parse(tmp[2], culture));

			line = FindText(lines, line, "brushAlpha") + 1;
			var brushAlpha = int.Parse(lines[line].Substring(lines[line].IndexOf("=") + 1).Trim(), culture);

			line = FindText(lines, line, "hardness") + 1;
			var hardness = float.Parse(lines[line].Substring(lines[line].IndexOf("=") + 1).Trim(), culture);

			line = FindText(lines, line, "scale") + 1;
			var brushScale = float.Parse(lines[line].Substring(lines[line].IndexOf("=") + 1).Trim(), culture);

			line = FindText(lines, line, "rotation") + 1;
			var brushRotation = float.Parse(lines[line].Substring(lines[line].IndexOf("=") + 1).Trim(), culture);

			line = FindText(lines, line, "brushFlow") + 1;
			var brushBrushFlow = float.Parse(lines[line].Substring(lines[line].IndexOf("=") + 1).Trim(), culture);

			line = FindText(lines, line, "textureSize") + 1;
			var brushTextureSize = int.Parse(lines[line].Substring(lines[line].IndexOf("=") + 1).Trim(), culture);

			line = FindText(lines, line, "handicap") + 1;
			var tmparr = lines[line].Substring(lines[line].IndexOf("=") + 1).Trim().Split(',');
			var fraction = tmparr[0].Split(new char[] { '/' });
			var fractionF = int.Parse(fraction[0].Trim(), culture);
			var fractionS = int.Parse(fraction[1].Trim(), culture);
			var handicaps = new int[tmparr.Length - 1];

			for (int i = 1; i < tmparr.Length; i++)
			{
				handicaps[i - 1] = int.Parse(tmparr[i].Trim(), culture);
			}

			line = FindText(lines, line, "minMoveForEnd") + 1;
			var minMoveForEnd = int.Parse(lines[line].Substring(lines[line].IndexOf("=") + 1).Trim(), culture);

			line = FindText(lines, line, "isResetIndexAfterTouchUp") + 1;
			var IsResetTextureMapIndexAfterTouchUp = bool.Parse(lines[line].Substring(lines[line].IndexOf("=") + 1).Trim());

			line = FindText(lines, line, "path") + 1;
			// Unlike the V2 loader, no atlas is split off here. Every comma-separated entry is a
			// texture path.
			var path = lines[line].Substring(lines[line].IndexOf("=") + 1).Trim().Split(',');

			PaintBrush = new UIPaintBrush(brushColor,
				brushAlpha,
				hardness,brushScale,
				brushRotation,
				brushBrushFlow,
				(int)Math.Min(TextureSize.Width, TextureSize.Height) / brushTextureSize,fractionF,fractionS,handicaps, path);


			PaintBrush.MinimumBrushFlow = PlatformSpec.MinimumBrushFlow * PlatformSpec.Scale;
			PaintBrush.MinMoventmentForEnd = minMoveForEnd;
			PaintBrush.IsResetTextureMapIndexAfterTouchUp = IsResetTextureMapIndexAfterTouchUp;
		}

		/// <summary>
		/// Reads start, end and step as floats, then the flags isForever, isInvert and
		/// isModeAnimated, in that order. It passes them unchanged to SetAnimatedRotation. The
		/// animated scale and alpha loaders use the same key layout.
		/// </summary>
		private static void LoadAnimatedRotationMode(ref string[] lines, ref int line)
		{
			line = FindText(lines, line, "start") + 1;
			var start = float.Parse(lines[line].Substring(lines[line].IndexOf("=") + 1).Trim(), culture);

			line = FindText(lines, line, "end") + 1;
			var end = float.Parse(lines[line].Substring(lines[line].IndexOf("=") + 1).Trim(), culture);

			line = FindText(lines, line, "step") + 1;
			var step = float.Parse(lines[line].Substring(lines[line].IndexOf("=") + 1).Trim(), culture);

			line = FindText(lines, line, "isForever") + 1;
			var isForever = bool.Parse(lines[line].Substring(lines[line].IndexOf("=") + 1).Trim());

			line = FindText(lines, line, "isInvert") + 1;
			var isInvert = bool.Parse(lines[line].Substring(lines[line].IndexOf("=") + 1).Trim());

			line = FindText(lines, line, "isModeAnimated") + 1;
			var isModeAnimated = bool.Parse(lines[line].Substring(lines[line].IndexOf("=") + 1).Trim());

			PaintBrush.SetAnimatedRotation(start, end, step,isForever, isInvert, isModeAnimated);

		}

		/// <summary>
		/// Random rotation bounds are parsed as integers, so a value such as "-45.5" throws
		/// FormatException. The random scale loader reads floats instead.
		/// </summary>
		private static void LoadRandomRotationMode(ref string[] lines, ref int line)
		{
			line = FindText(lines, line, "start") + 1;
			var start = int.Parse(lines[line].Substring(lines[line].IndexOf("=") + 1).Trim(), culture);
			line = FindText(lines, line, "end") + 1;
			var end = int.Parse(lines[line].Substring(lines[line].IndexOf("=") + 1).Trim(), culture);

			PaintBrush.SetRandomRotation(start, end);
		}

		/// <summary>
		/// Reads no keys and leaves line unchanged.
		/// </summary>
		private static void LoadPointToPointRotationMode(ref string[] lines, ref int line)
		{
			PaintBrush.SetPointToPointRotation();
		}

		/// <summary>
		/// The "rotation" search starts after RotationMode, so it does not find the brushRotation
		/// key read earlier by the mode loader.
		/// </summary>
		private static void LoadStaticRotationMode(ref string[] lines, ref int line)
		{
			line = FindText(lines, line, "rotation") + 1;
			var rotation = float.Parse(lines[line].Substring(lines[line].IndexOf("=") + 1).Trim(), culture);

			PaintBrush.SetStaticRotation(rotation);
		}

		/// <summary>
		/// min, max and maxStep go to SetIncreaseRotation. "max" is searched before "maxStep", so
		/// the max line must come first; otherwise the maxStep line would match "max" and the
		/// following search would look past it.
		/// </summary>
		private static void LoadIncreaseRotationMode(ref string[] lines, ref int line)
		{
			line = FindText(lines, line, "min") + 1;
			var min = float.Parse(lines[line].Substring(lines[line].IndexOf("=") + 1).Trim(), culture);

			line = FindText(lines, line, "max") + 1;
			var max = float.Parse(lines[line].Substring(lines[line].IndexOf("=") + 1).Trim(), culture);

			line = FindText(lines, line, "maxStep") + 1;
			var maxStep = float.Parse(lines[line].Substring(lines[line].IndexOf("=") + 1).Trim(), culture);

			PaintBrush.SetIncreaseRotation(min, max, maxStep);
		}

		/// <summary>
		/// Same keys and order as the increase loader, ending in SetDecreaseRotation.
		/// </summary>
		private static void LoadDecreaseRotationMode(ref string[] lines, ref int line)
		{
			line = FindText(lines, line, "min") + 1;
			var min = float.Parse(lines[line].Substring(lines[line].IndexOf("=") + 1).Trim(), culture);

			line = FindText(lines, line, "max") + 1;
			var max = float.Parse(lines[line].Substring(lines[line].IndexOf("=") + 1).Trim(), culture);

			line = FindText(lines, line, "maxStep") + 1;
			var maxStep = float.Parse(lines[line].Substring(lines[line].IndexOf("=") + 1).Trim(), culture);

			PaintBrush.SetDecreaseRotation(min, max, maxStep);
		}

		/// <summary>
		/// Same six keys as the animated rotation loader, forwarded to SetAnimatedScale.
		/// </summary>
		private static void LoadAnimatedScaleMode(ref string[] lines, ref int line)
		{
			line = FindText(lines, line, "start") + 1;
			var start = float.Parse(lines[line].Substring(lines[line].IndexOf("=") + 1).Trim(), culture);

			line = FindText(lines, line, "end") + 1;
			var end = float.Parse(lines[line].Substring(lines[line].IndexOf("=") + 1).Trim(), culture);

			line = FindText(lines, line, "step") + 1;
			var step = float.Parse(lines[line].Substring(lines[line].IndexOf("=") + 1).Trim(), culture);

			line = FindText(lines, line, "isForever") + 1;
			var isForever = bool.Parse(lines[line].Substring(lines[line].IndexOf("=") + 1).Trim());

			line = FindText(lines, line, "isInvert") + 1;
			var isInvert = bool.Parse(lines[line].Substring(lines[line].IndexOf("=") + 1).Trim());

			line = FindText(lines, line, "isModeAnimated") + 1;
			var isModeAnimated = bool.Parse(lines[line].Substring(lines[line].IndexOf("=") + 1).Trim());

			PaintBrush.SetAnimatedScale(start, end, step,isForever, isInvert, isModeAnimated);
		}

		/// <summary>
		/// Both bounds are floats, for example "0.5" and "1.5".
		/// </summary>
		private static void LoadRandomScaleMode(ref string[] lines, ref int line)
		{
			line = FindText(lines, line, "start") + 1;
			var start = float.Parse(lines[line].Substring(lines[line].IndexOf("=") + 1).Trim(), culture);
			line = FindText(lines, line, "end") + 1;
			var end = float.Parse(lines[line].Substring(lines[line].IndexOf("=") + 1).Trim(), culture);

			PaintBrush.SetRandomScale(start, end);
		}

		/// <summary>
		/// Reads no keys and leaves line unchanged. It also calls SetFixedBrushSize(false), which
		/// no other scale mode does.
		/// </summary>
		private static void LoadPointToPointScaleMode(ref string[] lines, ref int line)
		{
			PaintBrush.SetPointToPointScale();
			PaintBrush.SetFixedBrushSize(false);
		}

		/// <summary>
		/// The "scale" search begins after ScaleMode, past the mode section's own scale key.
		/// Matching is case-sensitive, so "ScaleMode" itself does not match.
		/// </summary>
		private static void LoadStaticScaleMode(ref string[] lines, ref int line)
		{
			line = FindText(lines, line, "scale") + 1;
			var scale = float.Parse(lines[line].Substring(lines[line].IndexOf("=") + 1).Trim(), culture);

			PaintBrush.SetStaticScale(scale);
		}

		/// <summary>
		/// min, max and maxStep are floats, read in that order; the "max"-before-"maxStep" rule
		/// applies here too.
		/// </summary>
		private static void LoadIncreaseScaleMode(ref string[] lines, ref int line)
		{
			line = FindText(lines, line, "min") + 1;
			var min = float.Parse(lines[line].Substring(lines[line].IndexOf("=") + 1).Trim(), culture);

			line = FindText(lines, line, "max") + 1;
			var max = float.Parse(lines[line].Substring(lines[line].IndexOf("=") + 1).Trim(), culture);

			line = FindText(lines, line, "maxStep") + 1;
			var maxStep = float.Parse(lines[line].Substring(lines[line].IndexOf("=") + 1).Trim(), culture);

			PaintBrush.SetIncreaseScale(min, max, maxStep);
		}

		/// <summary>
		/// Mirrors the increase scale loader, calling SetDecreaseScale.
		/// </summary>
		private static void LoadDecreaseScaleMode(ref string[] lines, ref int line)
		{
			line = FindText(lines, line, "min") + 1;
			var min = float.Parse(lines[line].Substring(lines[line].IndexOf("=") + 1).Trim(), culture);

			line = FindText(lines, line, "max") + 1;
			var max = float.Parse(lines[line].Substring(lines[line].IndexOf("=") + 1).Trim(), culture);

			line = FindText(lines, line, "maxStep") + 1;
			var maxStep = float.Parse(lines[line].Substring(lines[line].IndexOf("=") + 1).Trim(), culture);

			PaintBrush.SetDecreaseScale(min, max, maxStep);
		}

		/// <summary>
		/// Animated alpha reads floats, although the other alpha loaders read integers.
		/// </summary>
		private static void LoadAnimatedAlphaMode(ref string[] lines, ref int line)
		{
			line = FindText(lines, line, "start") + 1;
			var start = float.Parse(lines[line].Substring(lines[line].IndexOf("=") + 1).Trim(), culture);

			line = FindText(lines, line, "end") + 1;
			var end = float.Parse(lines[line].Substring(lines[line].IndexOf("=") + 1).Trim(), culture);

			line = FindText(lines, line, "step") + 1;
			var step = float.Parse(lines[line].Substring(lines[line].IndexOf("=") + 1).Trim(), culture);

			line = FindText(lines, line, "isForever") + 1;
			var isForever = bool.Parse(lines[line].Substring(lines[line].IndexOf("=") + 1).Trim());

			line = FindText(lines, line, "isInvert") + 1;
			var isInvert = bool.Parse(lines[line].Substring(lines[line].IndexOf("=") + 1).Trim());

			line = FindText(lines, line, "isModeAnimated") + 1;
			var isModeAnimated = bool.Parse(lines[line].Substring(lines[line].IndexOf("=") + 1).Trim());

			PaintBrush.SetAnimatedAlpha(start, end, step,isForever, isInvert, isModeAnimated);
		}

		/// <summary>
		/// Integer bounds are passed to SetRandomAlpha, for example 125 and 255 as in the eraser
		/// preset.
		/// </summary>
		private static void LoadRandomAlphaMode(ref string[] lines, ref int line)
		{
			line = FindText(lines, line, "start") + 1;
			var start = int.Parse(lines[line].Substring(lines[line].IndexOf("=") + 1).Trim(), culture);
			line = FindText(lines, line, "end") + 1;
			var end = int.Parse(lines[line].Substring(lines[line].IndexOf("=") + 1).Trim(), culture);

			PaintBrush.SetRandomAlpha(start, end);
		}

		/// <summary>
		/// Case-sensitive matching keeps "alpha" from matching "AlphaMode" or "brushAlpha", whose
		/// "Alpha" is capitalised.
		/// </summary>
		private static void LoadStaticAlphaMode(ref string[] lines, ref int line)
		{
			line = FindText(lines, line, "alpha") + 1;
			var alpha = int.Parse(lines[line].Substring(lines[line].IndexOf("=") + 1).Trim(), culture);

			PaintBrush.SetStaticAlpha(alpha);
		}

		/// <summary>
		/// min, max and maxStep are all integers here, so "50.0" as maxStep throws FormatException.
		/// </summary>
		private static void LoadIncreaseAlphaMode(ref string[] lines, ref int line)
		{
			line = FindText(lines, line, "min") + 1;
			var min = int.Parse(lines[line].Substring(lines[line].IndexOf("=") + 1).Trim(), culture);

			line = FindText(lines, line, "max") + 1;
			var max = int.Parse(lines[line].Substring(lines[line].IndexOf("=") + 1).Trim(), culture);

			line = FindText(lines, line, "maxStep") + 1;
			var maxStep = int.Parse(lines[line].Substring(lines[line].IndexOf("=") + 1).Trim(), culture);

			PaintBrush.SetIncreaseAlpha(min, max, maxStep);
		}

		/// <summary>
		/// Same integer keys as the increase loader, passed to SetDecreaseAlpha.
		/// </summary>
		private static void LoadDecreaseAlphaMode(ref string[] lines, ref int line)
		{
			line = FindText(lines, line, "min") + 1;
			var min = int.Parse(lines[line].Substring(lines[line].IndexOf("=") + 1).Trim(), culture);

			line = FindText(lines, line, "max") + 1;
			var max = int.Parse(lines[line].Substring(lines[line].IndexOf("=") + 1).Trim(), culture);

			line = FindText(lines, line, "maxStep") + 1;
			var maxStep = int.Parse(lines[line].Substring(lines[line].IndexOf("=") + 1).Trim(), culture);

			PaintBrush.SetDecreaseAlpha(min, max, maxStep);
		}

		/// <summary>
		/// start and end are three comma-separated floats each, for example "0,0.5,0.5" and
		/// "360,0.5,0.5" as in the eraser preset. step is a single float.
		/// </summary>
		private static void LoadAnimatedColorHueMode(ref string[] lines, ref int line)
		{
			line = FindText(lines, line, "start") + 1;
			var tmp = lines[line].Substring(lines[line].IndexOf("=") + 1).Trim().Split(',');
			var start = new Vector3(float.Parse(tmp[0], culture), float.Parse(tmp[1], culture), float.Parse(tmp[2], culture));

			line = FindText(lines, line, "end") + 1;
			var tmpEnd = lines[line].Substring(lines[line].IndexOf("=") + 1).Trim().Split(',');
			var end = new Vector3(float.Parse(tmpEnd[0], culture), float.Parse(tmpEnd[1], culture), float.Parse(tmpEnd[2], culture));

			line = FindText(lines, line, "step") + 1;
			var step = float.Parse(lines[line].Substring(lines[line].IndexOf("=") + 1).Trim(), culture);

			line = FindText(lines, line, "isForever") + 1;
			var isForever = bool.Parse(lines[line].Substring(lines[line].IndexOf("=") + 1).Trim());

			line = FindText(lines, line, "isInvert") + 1;
			var isInvert = bool.Parse(lines[line].Substring(lines[line].IndexOf("=") + 1).Trim());

			line = FindText(lines, line, "isModeAnimated") + 1;
			var isModeAnimated = bool.Parse(lines[line].Substring(lines[line].IndexOf("=") + 1).Trim());

			PaintBrush.SetAnimatedHue(start, end, step, isForever, isInvert, isModeAnimated);
		}

		/// <summary>
		/// Same layout as the hue loader, forwarded to SetAnimatedRGB. For example, start "255,0,0"
		/// and end "0,255,255".
		/// </summary>
		private static void LoadAnimatedColorRgbMode(ref string[] lines, ref int line)
		{
			line = FindText(lines, line, "start") + 1;
			var tmp = lines[line].Substring(lines[line].IndexOf("=") + 1).Trim().Split(',');
			var start = new Vector3(float.Parse(tmp[0], culture), float.Parse(tmp[1], culture), float.Parse(tmp[2], culture));

			line = FindText(lines, line, "end") + 1;
			var tmpEnd = lines[line].Substring(lines[line].IndexOf("=") + 1).Trim().Split(',');
			var end = new Vector3(float.Parse(tmpEnd[0], culture), float.Parse(tmpEnd[1], culture), float.Parse(tmpEnd[2], culture));

			line = FindText(lines, line, "step") + 1;
			var step = float.Parse(lines[line].Substring(lines[line].IndexOf("=") + 1).Trim(), culture);

			line = FindText(lines, line, "isForever") + 1;
			var isForever = bool.Parse(lines[line].Substring(lines[line].IndexOf("=") + 1).Trim());

			line = FindText(lines, line, "isInvert") + 1;
			var isInvert = bool.Parse(lines[line].Substring(lines[line].IndexOf("=") + 1).Trim());

			line = FindText(lines, line, "isModeAnimated") + 1;
			var isModeAnimated = bool.Parse(lines[line].Substring(lines[line].IndexOf("=") + 1).Trim());

			PaintBrush.SetAnimatedRGB(start, end, step,isForever, isInvert, isModeAnimated);
		}

		/// <summary>
		/// Integer bounds are passed to SetRandomRGBColor, for example 50 and 255 as in the music
		/// preset.
		/// </summary>
		private static void LoadRandomColorMode(ref string[] lines, ref int line)
		{
			line = FindText(lines, line, "start") + 1;
			var start = int.Parse(lines[line].Substring(lines[line].IndexOf("=") + 1).Trim(), culture);
			line = FindText(lines, line, "end") + 1;
			var end = int.Parse(lines[line].Substring(lines[line].IndexOf("=") + 1).Trim(), culture);

			PaintBrush.SetRandomRGBColor(start, end);
		}

		/// <summary>
		/// The "rgbColor" key is read as three integers. Case-sensitive matching keeps it apart
		/// from "brushRGBColor", which has "RGBColor" in capitals.
		/// </summary>
		private static void LoadStaticColorMode(ref string[] lines, ref int line)
		{
			line = FindText(lines, line, "rgbColor") + 1;
			var tmp = lines[line].Substring(lines[line].IndexOf("=") + 1).Trim().Split(',');
			RGBColor color = new RGBColor(int.Parse(tmp[0], culture), int.Parse(tmp[1], culture), int.Parse(tmp[2], culture));
			PaintBrush.SetStaticColor(color);
		}

		/// <summary>
		/// The increase color mode is a hue ramp: min and max triples plus a float maxStep go to
		/// SetIncreaseHue.
		/// </summary>
		private static void LoadIncreaseColorMode(ref string[] lines, ref int line)
		{
			line = FindText(lines, line, "min") + 1;
			var tmp = lines[line].Substring(lines[line].IndexOf("=") + 1).Trim().Split(',');
			var min = new Vector3(float.Parse(tmp[0], culture), float.Parse(tmp[1], culture), float.Parse(tmp[2], culture));

			line = FindText(lines, line, "max") + 1;
			var tmpMax = lines[line].Substring(lines[line].IndexOf("=") + 1).Trim().Split(',');
			var max = new Vector3(float.Parse(tmpMax[0], culture), float.Parse(tmpMax[1], culture), float.Parse(tmpMax[2], culture));

			line = FindText(lines, line, "maxStep") + 1;
			var maxStep = float.Parse(lines[line].Substring(lines[line].IndexOf("=") + 1).Trim(), culture);

			PaintBrush.SetIncreaseHue(min, max, maxStep);
		}

		/// <summary>
		/// Same keys as the increase color loader, passed to SetDecreaseHue.
		/// </summary>
		private static void LoadDecreaseColorMode(ref string[] lines, ref int line)
		{
			line = FindText(lines, line, "min") + 1;
			var tmp = lines[line].Substring(lines[line].IndexOf("=") + 1).Trim().Split(',');
			var min = new Vector3(float.Parse(tmp[0], culture), float.Parse(tmp[1], culture), float.Parse(tmp[2], culture));

			line = FindText(lines, line, "max") + 1;
			var tmpMax = lines[line].Substring(lines[line].IndexOf("=") + 1).Trim().Split(',');
			var max = new Vector3(float.Parse(tmpMax[0], culture), float.Parse(tmpMax[1], culture), float.Parse(tmpMax[2], culture));

			line = FindText(lines, line, "maxStep") + 1;
			var maxStep = float.Parse(lines[line].Substring(lines[line].IndexOf("=") + 1).Trim(), culture);

			PaintBrush.SetDecreaseHue(min, max, maxStep);
		}

		/// <summary>
		/// Scans forward from start for the first line that contains find as a case-sensitive
		/// substring, skipping comment lines. It returns that index, or -1 when no line remains.
		/// Callers add 1 to reach the value line, so -1 becomes index 0 and the first line of the
		/// file is read. A start at or past the end also returns -1.
		/// </summary>
		private static int FindText(string[] lines, int start, string find)
		{
			for (int i = start; i < lines.Length; i++)
			{
				if (lines[i].IndexOf(find) != -1)
				{
					// The check is on the trimmed line, so indented "; key" lines are skipped as
					// well. A ';' later in a line does not make it a comment.
					if (!lines[i].Trim().StartsWith(";"))
					{
						return i;
					}
				}
			}

			return -1;
		}
	}
}
