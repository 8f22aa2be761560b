/*
 * Holds the state of a drawable menu component: textures, render targets, buttons, animations and
 * references to many editing components. The constructor only stores the bounds rectangle, the two
 * source textures and the platform fit scale. GetRectf gives the bounds divided by the platform
 * scale. WordWrap breaks text into lines that fit a given width, measuring with FontDesc, so that
 * font must be loaded before it is called.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using XNAAnimation;
using System.Runtime.CompilerServices;
using SharedClasses;
using XnaUI;

namespace XnaUI
{
    public partial class FunctionsMenuComp : DrawableGameComponent
    {
        #region Fields

        /// <summary>
        /// Static, so all instances of the component share these eight flags rather than each
        /// having its own.
        /// </summary>
        private static bool[] ClickAnimation = new bool[8];

        private SpriteBatch SBatch;
        private RenderTarget2D Rt2DTitleAndDes;
        private RenderTarget2D Rt2DTitleAndDesEff;

        private SharedClasses.TexturesMap TextureMapQuickMenu;
        private Texture2D Text2DSource;
        private Texture2D Text2DOrj;

        private Texture2D Text2dHelpImageFrame;
        private Texture2D Text2dHelpImage;
        private Texture2D Text2dHelpImageEff;
        private List<KeyValuePair<string, string[]>> LstFuncs;
        private List<KeyValuePair<string, bool[]>> LstPro;
        private List<string> TexturesPath;
        private float HelpImageScale;
        private SharedClasses.Sizef HelpImageScaledSize;

        private Texture2D Text2dPoint;
        private UITextModBigIcon TextViewForMenu;

        // bottom icons
        private UIButtonView BtnClose;
        private UIButtonView BtnPlay;
        private UIButtonView BtnPlayDemo_1;
        private UIButtonView BtnPlayDemo_2;

        private UIButtonView BtnQuickMenu;
        private UIListView_TextureList_ModMenu SliderMenu;
        private UISwitchView SwitchFuncButtons;

        private Effect EffTranslation;

        private SpriteFont FontTitle;
        private SpriteFont FontDesc;

        private Vector2Animation TransformAnimationText2dHelpImage;
        private Vector2Animation TransformAnimationRt2DTitleAndDes;
        private float contentTrasformAnimationProgress = 0;
        private float textTrasformAnimationProgress = 0;
        private FloatAnimation StartFromHereAnimationForMenu;
        private FloatAnimation FAnimationForUnload;
        private FloatAnimation FAnimationForContent;
        private FloatAnimation FAnimationForText;
        private float Delay = 0;

        private bool IsEnabled = false;

        private Vector2 Rt2DTitleAndDesPos;
        private Vector2 Rt2DTitleAndDesPosBackup;
        private Vector2 HelpImagePos;
        private Vector2 HelpImagePosBackup;
        private Vector2 HelpImageOrigin;
        private Vector2 HelpImageFrameOrigin;

        private bool IsPlayButtonEnabled;
        private bool IsInAppDialogInScreen;

        public bool IsDisposing { get; private set; }
        private bool IsQuickMenuActive;
        private bool Is2Demo;

        private bool _IsDontTouch;
        /// <summary>
        /// A plain wrapper over _IsDontTouch; setting it has no side effects here.
        /// </summary>
        public bool IsDontTouch { get => _IsDontTouch; set => _IsDontTouch = value; }
        /// <summary>
        /// Set only by the constructor in this code; GetRectf returns a scaled copy and leaves it
        /// unchanged.
        /// </summary>
        public SharedClasses.Rectanglef Rectf { get; private set; }
        public SharedClasses.Rectanglef ItemsRectf { get; private set; }

        public event EventHandler<SharedClasses.ImageEventArgs> GotoMainMenu;
        public event EventHandler GotoFunctionMenu;

        private float MaxCompIconWidth = 30;
        private float TitleFontHeight = 20f;
        private float DescFontHeight = 13f;
        private float LeftMargin = 10;
        private float TopMargin = 10;
        private float SliderMenuItemWidth;
        private float AddFitScale = 1;
        public float Duralation = 15.5f;
        public float CornerRadius = SharedClasses.PlatformSpec.ItemsCornerRadius;
        /// <summary>
        /// Read once when the instance is created, so a later change to Strings.IsSplitSpace does
        /// not change how an existing instance wraps text.
        /// </summary>
        private bool IsSplitSpace = SharedClasses.Strings.IsSplitSpace;
        public Microsoft.Xna.Framework.Matrix MatrixComponentAnimation;
        public bool IsComponentAnimation;
        public string FullText;
        public SharedClasses.Margin Padding;
        private int StartFromHereAnimationForMenu_ShowIndex;
        private int StartFromHereAnimationForMenu_ShowMax = 2;
        public Color TitleColor;
        public Color TextColor;

        private int TCollectionIndex = -1;
        IInAppDialog InAppDialog;
        bool IsDemo;

        private TouchMacroComp macro;
        private TextPaintBrushComp textPaintBrushComp;
        private TextComp textComp;
        private CaptionComp captionComp;
        private StretchComp stretchComp;
        private FluidComp fluidComp;
        private CropComp cropComp;
        private PerspectiveComp perspectiveComp;
        private RotateComp rotateComp;
        private PolarCoordComp polarCoordComp;
        private KaleidoscopeComp kaleidoscopeComp;
        private StraightenComp straightenComp;
        private SquareFitComp squareFitComp;
        private PixellateComp pixellateComp;
        private SmoothComp smoothComp;
        private WhitenComp whitenComp;
        private DetailComp detailComp;
        private MakeUpComp makeUpComp;
        private CloneComp cloneComp;
        private BodyComp bodyComp;
        private BodyCurvesComp bodyCurvesComp;
        private TattooComp tattooComp;
        private DodgeBurnComp dodgeBurnComp;
        private DefocusComp defocusComp;
        private ReShapeComp reShapeComp;
        private ColorSplashComp colorSplashComp;
        private RedEyeComp redEyeComp;
        private ChannelMixerComp channelMixerComp;
        private SharpenCompModMix sharpenComp;
        private HdrComp hdrComp;
        private HighlightsShadowsComp highlightsShadowsComp;
        private VibranceComp vibranceComp;
        private LightingComp lightingComp;
        private LookUpsComp lookUpsComp;
        private LevelsComp levelsComp;
        private ReColorComp reColorComp;
        private BrightnessContrastComp brightnessContrastComp;
        private SignatureComp signatureComp;
        private PaintBrushComp paintBrushComp;
        private ParticleComp particleComp;
        private BlenderComp blendComp;
        private TextureBlendComp textureBlendComp;
        private VignetteComp vignetteComp;
        private MaskComp maskComp;
        private FramesComp framesComp;
        private BordersComp bordersComp;
        private DoddleComicComp doddleComicComp;

        private List<UIButtonListModMenu> LstQuickMenu;
        private bool SelectedGroupChanged;
        private bool SelectedFuncChanged;

        #endregion Fields

        #region Methods

        /// <summary>
        /// The ref parameters are read once, so the fields keep the textures the caller's variables
        /// held at this moment; a later reassignment of those variables is not seen here.
        /// </summary>
        public FunctionsMenuComp(Microsoft.Xna.Framework.Game game, SharedClasses.Rectanglef rect, ref Texture2D text2DSource, ref Texture2D text2DOrj)
            : base(game)
        {
            Rectf = rect;
            Text2DSource = text2DSource;
            Text2DOrj = text2DOrj;
            // Replaces the default of 1 with the platform's value.
            AddFitScale = SharedClasses.PlatformSpec.AddFitScale;
        }

        public override void Initialize()
        {
            base.Initialize();
        }
        public SharedClasses.Rectanglef GetRectf()
        {
            // Divides each component separately by PlatformSpec.Scale; for example, a scale of 2
            // turns (100, 50, 400, 300) into (50, 25, 200, 150).
            return new SharedClasses.Rectanglef(Rectf.X / SharedClasses.PlatformSpec.Scale, Rectf.Y / SharedClasses.PlatformSpec.Scale,
                Rectf.Width / SharedClasses.PlatformSpec.Scale, Rectf.Height / SharedClasses.PlatformSpec.Scale);
        }

        private string WordWrap(string text, float maxWidth, float textScale)
        {
            string currentLine = string.Empty;
            string wrappedText = string.Empty;
            // Space mode wraps whole words. The other mode wraps at any character, for text whose
            // words are not separated by spaces.
            if (IsSplitSpace)
            { 
                // Consecutive spaces yield empty words, and each of these still adds one space to
                // the line.
                foreach (string word in text.Split(' '))
                { 
                    // Length() is the Euclidean length of the measured width and height, not the
                    // width alone. A measured size of (30, 40) at scale 1 counts as 50 against
                    // maxWidth.
                    if (FontDesc.MeasureString(currentLine + word).Length() * textScale > maxWidth)
                    {
                        // If the very first word already overflows, currentLine is still empty, so
                        // an empty line is emitted before it. A word wider than maxWidth is never
                        // split and overflows its own line.
                        wrappedText += currentLine + "\n";
                        currentLine = string.Empty; // Reset the current line
                    }
                    // Every line keeps a trailing space, and that space is included when the next
                    // word is measured.
                    currentLine += word + " ";
                }
            }
            else
            {
                string word = "";
                // Each character is treated as a word, so lines break between any two characters.
                for (int h = 0; h < text.Length; h++)
                {
                    word = text[h].ToString();
                    if (FontDesc.MeasureString(currentLine + word).Length() * textScale > maxWidth)
                    {
                        wrappedText += currentLine + "\n";
                        currentLine = string.Empty; // Reset the current line
                    }
                    // No separator is added in this mode, so the characters are joined exactly as
                    // they appear in the input.
                    currentLine += word;
                }
            }

            // Add the last line if it's not empty
            wrappedText += currentLine;

            // ToString on a string returns that same string, so this returns the built text as is.
            return wrappedText.ToString();
        }

        #endregion Methods
    }
}
