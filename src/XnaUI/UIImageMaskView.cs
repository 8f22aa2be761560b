/*
 * Shows an image with a mask painted by touch. The mask, held by a companion UIPaintView, decides
 * where an effect texture is drawn over the image. LoadContent builds the render targets, the
 * paint view and a before/after button. Update reads the touch collection shared through
 * LoaddedEffects, and only when its index has changed. It sends single-finger strokes to the paint
 * view's DragStarted/Drag/DragCompleted and turns drags and pinches into pan and zoom (SpritePos,
 * SpriteScale). Draw composes the layout either into RT2dControl or straight to the screen, driven
 * by a set of dirty flags, and then draws previews and brush overlays. UpdateResult bakes the
 * masked effect into Text2DResult, and Unload removes the component and releases its textures.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using XNAAnimation;
using static Microsoft.Xna.Framework.Input.Touch.TouchLocationState;
using GT = Microsoft.Xna.Framework.Input.Touch.GestureType;
using SharedClasses;
using System.Text;
using System.Linq;
using T2D = Microsoft.Xna.Framework.Graphics.Texture2D;
using Vector3 = Microsoft.Xna.Framework.Vector3;

namespace XnaUI
{
		public class UIImageMaskView : DrawableGameComponent
		{
				/// <summary>
				/// When true, LoadContent turns on the brush size overlay and starts a 1.5 second
				/// animation; its Finished handler hides the overlay again.
				/// </summary>
				public bool IsShowBrushSizeAfterLoaded = true;
				/// <summary>
				/// Copied into PaintView once in LoadContent, so changing it afterwards has no
				/// effect on the existing paint view.
				/// </summary>
				public float MaxBrushSizeRatio = 5f;
				public float SmoothEraserDivider = 2f;
				/// <summary>
				/// Only matters when IsStaticTexture is false. When true, every PaintMode change
				/// bakes the current result and clears the mask. When false, only a switch between
				/// Paint and Eraser does. It also decides whether UpdateLayout and UpdateResult
				/// apply the mask outside paint modes.
				/// </summary>
				public bool IsUpdateResultAfterEveryPaintModeChanged = true;
				SpriteBatch SBatch;
				/// <summary>
				/// Progress of the fade animation, read by EffFade in Draw. FadeOpenAnimation runs
				/// it from 1 to 0 and FadeCloseAnimation from 0 to 1. The finish handler unloads
				/// only when the value is above 0.5, which is the close case.
				/// </summary>
				float Fade = 1f;
				/// <summary>
				/// Off-screen copy of the whole control, sized to Rectf in integer pixels and drawn
				/// at Rectf_Location. GetColorFromCanvas also samples it.
				/// </summary>
				public RenderTarget2D RT2dControl;
				/// <summary>
				/// Same size as RT2dControl. Holds the unmasked backup image at the current pan and
				/// zoom, and is drawn over the control while the before/after button is held.
				/// </summary>
				private RenderTarget2D RT2dControlResultBackup;
				/// <summary>
				/// Scratch target at the source image size, created on the first UpdateResult call.
				/// It lets the result be composed without binding Text2DResult while also drawing
				/// from it.
				/// </summary>
				private RenderTarget2D RT2dResult;
				/// <summary>
				/// Strip of the blurred background between the bottom of ItemsRectf and the bottom
				/// of the screen. It is drawn only when the layout is rendered straight to the
				/// screen.
				/// </summary>
				private RenderTarget2D Rt2dBgClip;
				/// <summary>
				/// The image being edited. SaveResult, UpdateResult and ClearResult cast it to
				/// RenderTarget2D to write into it, so those calls need it to be a render target.
				/// </summary>
				private T2D Text2DResult;
				/// <summary>
				/// Text2DResultBackup is cloned from the source in the constructor and serves as
				/// both the "before" image and the eraser source. Text2DEff is the texture revealed
				/// wherever the mask is painted in Paint mode.
				/// </summary>
				public T2D Text2DResultBackup, Text2DEff;
				/// <summary>
				/// Text2DPoint is a 1x1 texture stretched to draw filled rectangles and the brush
				/// circle. Text2DFade is a 1x1 transparent texture handed to the fade shader.
				/// </summary>
				private T2D Text2DEffMore, Text2DFade, Text2DPoint;
				private UIButtonView BtnBeforeAfter;
				public UIPaintView PaintView;

				private Effect EffFade, EffMask, EffCircleOutline;
				public Effect PreviewShader;
				private SpriteFont FontS, FontB;
				/// <summary>
				/// LastPaintMode remembers Paint or Eraser as the last paint mode left.
				/// UpdateLayout and UpdateResult use it to pick a texture while the current mode is
				/// not a paint mode.
				/// </summary>
				PaintModes _PaintMode = PaintModes.Paint;
				PaintModes LastPaintMode = PaintModes.Paint;
				public Vector2 Rectf_Location; // For in RT2dControl drawings for especially touch caculations
				string StringLczBrushSize, StringLczHardness, StringLczAlpha;

				Vector2 ItemsRectf_Location;

				/// <summary>
				/// The overlay text is measured only when this string changes; the measured sizes
				/// below are cached between frames.
				/// </summary>
				private string DrawValues;
				private Vector2 FullTextSize;
				private float TextScale;
				private Vector2 TextSize;
				private Vector2 TextSizeOrigin;
				/// <summary>
				/// Last touches read from LoaddedEffects. GetColorFromCanvas indexes element 0, so
				/// it needs at least one touch to have been stored.
				/// </summary>
				private TouchCollection TCollection;
				private TouchLocation TouchLoc;
				private TouchLocation PrevLoc;
				private Vector2 LastMin;
				private Vector2 ScreenCenter;
				/// <summary>
				/// Display rectangle of the paint view divided by the image size, computed per
				/// axis. It is passed with every drag call to the paint view.
				/// </summary>
				private Vector2 PaintViewRectScale;
				/// <summary>
				/// Image offset inside the control, in pixels relative to Rectf's top-left corner.
				/// Together with SpriteScale it fixes where the image, the mask and the touch
				/// mapping line up.
				/// </summary>
				public Vector2 SpritePos;
				private Sizef WindowSize;
				private Sizef PaintSize;
				/// <summary>
				/// Source width divided by paint surface width. For example, a 4000 px wide image
				/// on a 2048 px surface gives about 1.95.
				/// </summary>
				private float PaintViewScale;
				private Color PaintViewBgColor;
				private float PaintViewHardness;
				private float PaintViewBrushSize;
				/// <summary>
				/// Interpolates the control rectangle in unscaled units, with X, Y, width and
				/// height stored in X, Y, Z and W.
				/// </summary>
				private Vector4Animation V4AnimationForResize;
				private FloatAnimation FAnimationForFade;
				public FloatAnimation FAnimationForShowBrushSize;
				public Margin Padding;
				public bool IsShowBrushCursor;
				public SpriteEffects SpriteEffect;
				private Vector2 BgPos;
				private bool IsHide;
				private bool IsDispose;
				private int whell;
				private bool IsRenderRequired;
				private bool IsDrawLayout;
				public bool IsResultUpdated;
				private Sizef BrushCursorSize;

				private string WinGL_DebugMacroDelta = " STart";
				/// <summary>
				/// Last value of LoaddedEffects.TCollectionIndex that was handled. Update processes
				/// touches only when the shared index differs, so the same touch frame is never
				/// handled twice.
				/// </summary>
				int TCollectionIndex = -1;
				public Vector2 Center { get; private set; }

				/// <summary>
				/// Width of the border drawn around both preview boxes, scaled to the platform.
				/// </summary>
				float PreviewStroke = 2f * PlatformSpec.Scale;
				/// <summary>
				/// The rect argument is in unscaled units and is scaled by PlatformSpec.Scale here.
				/// The source is cloned into Text2DResultBackup right away, so the backup keeps the
				/// state the image had at construction.
				/// </summary>
				public UIImageMaskView(Game game, Rectanglef rect,
								ref T2D text2DResult, ref RenderTarget2D text2DEff, ref RenderTarget2D text2DEffMore,
								Color paintViewBgColor,
								float paintViewHardness, float paintViewBrushSize) : base(game)
				{
						Rectf = rect.Scale(PlatformSpec.Scale);
						Text2DResult = text2DResult;
						XnaHelper.FastClone(text2DResult, ref Text2DResultBackup, true);
						Text2DEff = text2DEff;
						Text2DEffMore = text2DEffMore;
						PaintViewBgColor = paintViewBgColor;
						PaintViewHardness = paintViewHardness;
						PaintViewBrushSize = paintViewBrushSize;
				}

				/// <summary>
				/// Move and MoveLayer pan the image; Paint, PaintMore and Eraser paint the mask.
				/// Any other mode, such as Settings, does neither.
				/// </summary>
				private bool IsPaintModeMove => PaintMode == PaintModes.Move || PaintMode == PaintModes.MoveLayer;
				private bool IsPaintModePaint => PaintMode == PaintModes.Paint || PaintMode == PaintModes.PaintMore || PaintMode == PaintModes.Eraser;

				public bool IsShowBrushSize, IsShowBrushSizeValue;
				public bool IsShowPreview;
				public bool IsShowPreviewOnTouch;
				public bool IsPaintViewVisible;
				public bool IsBeforeAfterVisible, IsComponentAnimation, IsInitWithFadeAnimation;
				public bool IsStaticTexture;
				public bool IsDisposeSourceAfterUnload;
				/// <summary>
				/// UpdateImageScale sets MinScale to the fit scale. MaxScale is a multiplier, so
				/// pinch zoom stays within MinScale to MinScale * MaxScale.
				/// </summary>
				public float MinScale, MaxScale;

				public float PaintViewMaxSize, FadeAnimDuralation;
				public int BrushAlpha;
				public Color ControlBgColor, BgColor, BrushColor;
				public Matrix MatrixComponentAnimation;
				/// <summary>
				/// BtnBeforeAfter is created in LoadContent, so this must not be called before
				/// then. The flag set here makes the button come back after touches end and after
				/// mode changes.
				/// </summary>
				public void ShowBeforeAfterButton()
				{
						IsBeforeAfterVisible = true;
						BtnBeforeAfter.Visible = true;
						BtnBeforeAfter.Enabled = true;
				}

				public bool IsDisposing { get; private set; }
				private bool _IsDontTouch;
				/// <summary>
				/// Setting this to true also releases any touch capture. Update then ignores single
				/// touches, but two or more touches still reach pinch handling.
				/// </summary>
				public bool IsDontTouch
				{
						get { return _IsDontTouch; }
						set
						{
								if (value != _IsDontTouch)
								{
										_IsDontTouch = value;
								}
								if (_IsDontTouch) IsTouchCaptured = false;
						}
				}
				public bool IsTouchCaptured { get; private set; }
				public bool IsMultiTouchStarted { get; private set; }

				public Rectanglef Rectf { get; private set; }               // scaled to current platform
				/// <summary>
				/// Rectf inset by Padding. A new touch has to start inside it to be captured.
				/// </summary>
				public Rectanglef ItemsRectf { get; private set; }
				/// <summary>
				/// Control size divided by image size, per axis. CheckDrawableArea compares
				/// SpriteScale against these to tell whether the image is narrower or wider than
				/// the control on each axis.
				/// </summary>
				public float FullScreenScaleWidth { get; private set; }
				public float FullScreenScaleHeight { get; private set; }

				/// <summary>
				/// Image size at the fit scale. The non-touch preview uses half of these values.
				/// </summary>
				public float FullScreenScaledWidth { get; private set; }
				public float FullScreenScaledHeight { get; private set; }
				public float ScaleFactor { get; private set; }

				public float SpriteScale { get; private set; }
				/// <summary>
				/// IsUpdateLayoutInDraw asks the next Draw to render the layout straight to the
				/// screen. IsUpdateLayout asks Draw to refresh RT2dControl.
				/// </summary>
				public bool IsUpdateLayoutInDraw { get; set; }
				public bool IsUpdateLayout { get; set; }

				/// <summary>
				/// The old mode is recorded in LastPaintMode, and UpdateResult runs, before
				/// _PaintMode is assigned, so the bake uses the texture of the mode being left.
				/// With a static texture the mask itself holds erasure: Paint sets a white Add
				/// brush and Eraser a black Remove brush. Without one, take the flag false. Paint
				/// to Eraser bakes and clears. Paint to Move does not, but LastPaintMode stays
				/// Paint, so a later Move to Eraser bakes.
				/// </summary>
				public PaintModes PaintMode
				{
						get { return _PaintMode; }
						set
						{
								if (value != _PaintMode)
								{
										if (value == PaintModes.Settings)
										{
												if (IsBeforeAfterVisible)
												{
														BtnBeforeAfter.Visible = false;
														BtnBeforeAfter.Enabled = false;
												}
										}
										else if (IsBeforeAfterVisible)
										{
												BtnBeforeAfter.Visible = true;
												BtnBeforeAfter.Enabled = true;
										}
										// Only Paint and Eraser are recorded; PaintMore, Move and
										// Settings leave LastPaintMode unchanged.
										if (_PaintMode == PaintModes.Paint || _PaintMode == PaintModes.Eraser) LastPaintMode = _PaintMode;
										if(IsStaticTexture && value == PaintModes.Paint)
										{
												BrushColor = Color.White;
												PaintView.SetBrushColor( BrushColor.R, BrushColor.G, BrushColor.B, BrushAlpha, BrushModes.Add );
										}
										else if(IsStaticTexture && value == PaintModes.Eraser)
										{
												BrushColor = Color.Black;
												PaintView.SetBrushColor( BrushColor.R, BrushColor.G, BrushColor.B, BrushAlpha, BrushModes.Remove );
										}
										else if(!IsStaticTexture)
										{
												if(IsUpdateResultAfterEveryPaintModeChanged ||
												( value == PaintModes.Paint && LastPaintMode == PaintModes.Eraser || 
												value == PaintModes.Eraser && LastPaintMode == PaintModes.Paint ))
												{
														UpdateResult();
														// The baked strokes now live in Text2DResult, so
														// clearing the mask keeps them from being applied a
														// second time with the new mode's texture.
														PaintView.Clear( Color.Black );
												}
										}
										_PaintMode = value;
								}
						}
				}

				public void UpdateBrush(float hardness, float brushSize)
				{
						PaintView.UpdateBrush(hardness, brushSize);
				}

				/// <summary>
				/// The float is truncated toward zero, so 127.9 becomes 127. The current BrushColor
				/// is then re-sent with the new alpha.
				/// </summary>
				public void SetBrushAlpha(float value)
				{
						BrushAlpha = (int)value;
						PaintView.SetBrushColor(BrushColor.R, BrushColor.G, BrushColor.B, BrushAlpha, BrushModes.Null);
				}

				#region DevicesInputs
				public override void Initialize()
				{
						base.Initialize();
				}

				/// <summary>
				/// SBatch, ItemsRectf and the render targets have to exist before LoadBgClip and
				/// UpdateLayout at the end run. PaintView and BtnBeforeAfter are built here, so the
				/// members that use them work only after this.
				/// </summary>
				protected override void LoadContent()
				{
						SBatch = (SpriteBatch)Game.Services.GetService(typeof(SpriteBatch));
						StringLczBrushSize = Strings.GetString("Brush Size");
						StringLczHardness = Strings.GetString( "Hardness" );
						StringLczAlpha = Strings.GetString( "Opacity" );
						FontS = LoaddedEffects.GetFont(PlatformSpec.OnScreenTextHeight);
						FontB = LoaddedEffects.GetFont(PlatformSpec.OnScreenTextHeight * 2f);
						ItemsRectf = new Rectanglef(0 + Padding.Left + Rectf.X, 0 + Padding.Top + Rectf.Y, Rectf.Width - (Padding.Left + Padding.Right), Rectf.Height - (Padding.Top + Padding.Bottom));
						Center = new Vector2( Rectf.X + Rectf.Width / 2, Rectf.Y + Rectf.Height / 2 );


						// Both control targets are sized from Rectf truncated to integers; ReSize
						// recreates them when that integer size changes.
						RT2dControl = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)Rectf.Width, (int)Rectf.Height);
						RT2dControlResultBackup = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)Rectf.Width, (int)Rectf.Height);

						Text2DPoint = XnaHelper.CreateTexture2d(GraphicsDevice, 1, 1);
						Text2DPoint.SetData(new int[] { -1 }); // now, this is white
						Text2DFade = XnaHelper.CreateTexture2d(GraphicsDevice, 1, 1);
						Text2DFade.SetData(new int[] { 0 });


						EffFade = LoaddedEffects.TransitionFadeCircle;
						EffFade.Parameters["FuzzyAmount"].SetValue(1f);
						EffMask = LoaddedEffects.Mask;
						EffCircleOutline = LoaddedEffects.CircleOutline;
						EffCircleOutline.Parameters["Zoom"].SetValue(1f);
						EffCircleOutline.Parameters["Alpha"].SetValue(1f);
						EffCircleOutline.Parameters["Color"].SetValue(new Vector3(1f, 1f, 1f));


						Rectf_Location = Rectf.Location;
						ItemsRectf_Location = ItemsRectf.Location;
						this.WindowSize = new Sizef( PlatformSpec.RealResolution.Width, PlatformSpec.RealResolution.Height );
						Sizef WindowSize = this.WindowSize;
						ScreenCenter = new Vector2(Rectf.Width / 2f + Rectf.X, Rectf.Height / 2f + Rectf.Y);
						LastMin = new Vector2((WindowSize.Width - Text2DResult.Width * SpriteScale) / 2f,
								(WindowSize.Height - Text2DResult.Height * SpriteScale) / 2f);

						// Fits the image inside Rectf and centres it, which sets SpriteScale,
						// SpritePos and the zoom limits.
						UpdateImageScale(new Sizef(Text2DResult.Width, Text2DResult.Height), Rectf);


						FAnimationForShowBrushSize = new FloatAnimation();
						FAnimationForShowBrushSize.Finished += FAnimationForShowBrushSize_Finished;

						if (IsShowBrushSizeAfterLoaded)
						{
								IsShowBrushSize = true;
								IsShowBrushSizeValue = true;
								FAnimationForShowBrushSize.Init(0, 1, Linear.EaseNone, 1.5f, false, false, 0);
						}


						FAnimationForFade = new FloatAnimation();
						FAnimationForFade.Finished += FAnimationForFade_Finished;
						V4AnimationForResize = new Vector4Animation();


						T2D text2DPaint = Text2DResult;
						float width = text2DPaint.Width;
						float height = text2DPaint.Height;
						float ratio = 0f;
						// When both sides are below PaintViewMaxSize, the limit shrinks to the
						// larger side, so the paint surface is never bigger than the image. An
						// 800x600 image with a limit of 2048 gets an 800x600 surface.
						if(width < PaintViewMaxSize && height < PaintViewMaxSize)
						{
								PaintViewMaxSize = (float)Math.Max(width, height);
						}
						// The longer side takes the limit and the other keeps the aspect ratio.
						// For a 4000x3000 image and a limit of 2048 the ratio is 1.333, giving a
						// 2048x1536 surface. Square images go to the else branch with a ratio of
						// 1.
						if (height > width)
						{
								ratio = height / width;
								PaintSize = new Sizef(PaintViewMaxSize / ratio, PaintViewMaxSize);
						}
						else
						{
								ratio = width / height;
								PaintSize = new Sizef(PaintViewMaxSize, PaintViewMaxSize / ratio);
						}
						PaintViewScale = (float)width / PaintSize.Width;


						Rectanglef Rect = new Rectanglef(250, 3, 70, 70 * (height / width));
						// Paint view rectangle in unscaled units, 300 wide with a height that
						// keeps the image aspect. A 4000x3000 image gives 300x225.
						Rect = new Rectanglef(250, 3, 300, 300 * (height / width));

						PaintViewRectScale = new Vector2((float)Rect.Width * PlatformSpec.Scale / width, (float)Rect.Height * PlatformSpec.Scale / height);
						// BrushScale maps brush sizes from image pixels onto the smaller paint
						// surface. IsManuallyUpdate pairs with the
						// IsTex2dPaintChangedForManuallyUpdate check in Draw, which triggers a
						// re-render after strokes.
						PaintView = new UIPaintView(Game, Rect, PaintSize)
						{
								BrushScale = PaintSize.Width / width,
								BrushFlow = PlatformSpec.BrushFlow,
								IsManuallyUpdate = true,
								IsInitWithFadeAnimation = false,
								Text2DPaint = null,
								BgColor = PaintViewBgColor, ControlBgColor = BgColor, MinScale = 1, MaxScale = PlatformSpec.MaxScale,
								Hardness = PaintViewHardness, BrushSize = PaintViewBrushSize,
								FadeAnimDuralation = 1,
								MaxBrushSizeRatio = MaxBrushSizeRatio
						};
						PaintView.IsVisible = IsPaintViewVisible;
						Game.Components.Add(PaintView);
						PaintView.Initialize();
						PaintView.SetBrushColor(BrushColor.R, BrushColor.G, BrushColor.B, BrushAlpha, BrushModes.Add);


						// The button sits in the top-right corner of the control, inset by
						// ItemsMargin, in unscaled units.
						Rectanglef bar1Rect = GetRectf();
						Rectanglef rect = new Rectanglef( bar1Rect.X + bar1Rect.Width - (PlatformSpec.BeforeAfterButtonSize + PlatformSpec.ItemsMargin),
								bar1Rect.Y + PlatformSpec.ItemsMargin,
								PlatformSpec.BeforeAfterButtonSize, PlatformSpec.BeforeAfterButtonSize );
						BtnBeforeAfter = new UIButtonView( Game, rect, SwitchModes.Touch, "Content/ComponentIcons/BeforeAfter.png", null,
								ButtonContentModes.IconOnly, "")
						{
								CornerRadius = 1f,
								BorderThickness = 1f * PlatformSpec.Scale,
								TextScaleHeightRatio = 1f / 4f,
								IconCenterIsCornerRadius = false,
								BgColor = Color.Transparent,
								TextColor = Color.White,
								ItemsBgColor = PlatformSpec.UIItemsBgColor,
								BorderColor = PlatformSpec.UIBorderColor,
								ThumbColor = PlatformSpec.UIThumbColor
						};
						BtnBeforeAfter.Initialize();
						Game.Components.Add(BtnBeforeAfter);
						// The button stays hidden until a paint stroke finishes or
						// ShowBeforeAfterButton is called.
						BtnBeforeAfter.Enabled = false;
						BtnBeforeAfter.Visible = false;
						// Pressing the button renders the backup at the current pan and zoom. Draw
						// shows that render while the button stays captured.
						BtnBeforeAfter.TouchCaptureStarted += BtnBeforeAfter_TouchCaptureStarted;


						BtnBeforeAfter.DrawOrder = 200;
						// Both calls draw with SBatch and switch render targets, so they run last,
						// once every rectangle and texture they use exists.
						LoadBgClip();
						UpdateLayout();


						if(IsInitWithFadeAnimation)
						{
								FadeOpenAnimation();
						}

						base.LoadContent();
				}

				/// <summary>
				/// Hides the rounded brush overlay once the show animation ends;
				/// IsShowBrushSizeValue is left as it was.
				/// </summary>
				private void FAnimationForShowBrushSize_Finished( object sender, EventArgs e )
				{
						IsShowBrushSize = false;
				}

				/// <summary>
				/// The blurred background is stretched to the full screen and drawn shifted up by
				/// BgPos, so the strip holds only the part below ItemsRectf. When the items area
				/// reaches the bottom of the screen, height drops below 1 and Rt2dBgClip stays
				/// null; later users check for that.
				/// </summary>
				private void LoadBgClip()
				{
						float y = ItemsRectf.Y + ItemsRectf.Height;
						float width = PlatformSpec.RealResolution.Width;
						float height = PlatformSpec.RealResolution.Height - y;
						if (width >= 1 && height >= 1)
						{
								Vector2 SpriteScale = new Vector2(PlatformSpec.RealResolution.Width / BGComp.Text2dBlur.Width,
										(PlatformSpec.RealResolution.Height / BGComp.Text2dBlur.Height));
								BgPos = new Vector2(0, y);
								Rt2dBgClip = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)width, (int)height);
								GraphicsDevice.SetRenderTarget(Rt2dBgClip);
								GraphicsDevice.Clear( Color.Transparent );

								SBatch.Begin( SpriteSortMode.Immediate, PlatformSpec.BlendState );
								SBatch.Draw(BGComp.Text2dBlur, -BgPos, null, Color.White, 0, Vector2.Zero, SpriteScale, SpriteEffects.None, 0);
								SBatch.End();
								GraphicsDevice.SetRenderTarget(null);
						}
				}

				void BtnBeforeAfter_TouchCaptureStarted( object sender, EventArgs e )
				{
						UpdateResultBackupLayout();
				}

				/// <summary>
				/// The rectangle is in unscaled units. Without animation it rebuilds every derived
				/// rectangle and centre, resets pan and zoom to fit, and asks for a direct redraw.
				/// With animation it starts a 0.25 second interpolation, and Update calls back here
				/// without animation on each frame.
				/// </summary>
				public void ReSize(Rectanglef rectf, bool animated = false)
				{
						if (!animated)
						{
								Rectf = rectf.Scale(PlatformSpec.Scale);
								ItemsRectf = new Rectanglef(0 + Padding.Left + Rectf.X, 0 + Padding.Top + Rectf.Y, 
										Rectf.Width - (Padding.Left + Padding.Right), Rectf.Height - (Padding.Top + Padding.Bottom));
								Rectf_Location = Rectf.Location;
								ItemsRectf_Location = ItemsRectf.Location;
								Center = new Vector2( Rectf.X + Rectf.Width / 2, Rectf.Y + Rectf.Height / 2 );
								ScreenCenter = new Vector2(Rectf.Width / 2f + Rectf.X, Rectf.Height / 2f + Rectf.Y);
								// RT2dControl is null after Unload. The two targets are recreated
								// together so the backup always matches the control size.
								if (RT2dControl != null && (RT2dControl.Width != (int)Rectf.Width || RT2dControl.Height != (int)Rectf.Height))
								{
										RT2dControl.Dispose();
										RT2dControl = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)Rectf.Width, (int)Rectf.Height);
										RT2dControlResultBackup.Dispose();
										RT2dControlResultBackup = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)Rectf.Width, (int)Rectf.Height);
								}
								UpdateImageScale(new Sizef(Text2DResult.Width, Text2DResult.Height), Rectf);
								IsUpdateLayoutInDraw = true;
								return;
						}

						// The animation starts from the current rectangle converted back to
						// unscaled units, the same units as rectf.
						Rectanglef rect = GetRectf();
						V4AnimationForResize.Init(new Vector4(rect.X, rect.Y, rect.Width, rect.Height),
								new Vector4(rectf.X, rectf.Y, rectf.Width, rectf.Height),
								Linear.EaseNone, 0.25f, false, false, 0f);
				}

				/// <summary>
				/// While Fade goes from 1 to 0, Draw applies EffFade to the control. The finish
				/// handler does nothing because Fade ends below 0.5.
				/// </summary>
				public void FadeOpenAnimation()
				{
						Visible = true;
						Enabled = true;
						FAnimationForFade.Init(1, 0, Linear.EaseNone, FadeAnimDuralation, false, false, 0);
				}

				/// <summary>
				/// IsDisposing stops touch and resize handling in Update and makes
				/// SetMatrixAnimation ignore later calls. When the animation finishes, Fade is near
				/// 1, so the component unloads.
				/// </summary>
				public void FadeCloseAnimation()
				{
						Enabled = true;
						IsDisposing = true;
						FAnimationForFade.Init(0, 1, Linear.EaseNone, FadeAnimDuralation, false, false, 0);
				}
				private void FAnimationForFade_Finished(object sender, EventArgs e)
				{
						if (Fade > 0.5f)
						{
								Visible = false;
								Enabled = false;
								Unload();
						}
				}

				/// <summary>
				/// Inverse of the scaling in ReSize. With Scale 2, Rectf (0, 0, 800, 600) comes
				/// back as (0, 0, 400, 300), the form that ReSize and V4AnimationForResize expect.
				/// </summary>
				public Rectanglef GetRectf()
				{
						// scaled to original req. screen size
						return new Rectanglef(Rectf.X / PlatformSpec.Scale, Rectf.Y / PlatformSpec.Scale,
								Rectf.Width / PlatformSpec.Scale, Rectf.Height / PlatformSpec.Scale);
				}

    private FloatAnimation ScaleAnimationComp;
    private Vector2Animation TransformAnimationComp;

    /// <summary>
    /// Fresh animation objects are created on each call. Update drives them through
    /// ComponentAnimation until the translation finishes, and then the component is hidden and/or
    /// unloaded as isHide and isDispose ask. Once disposing, every later call returns at once.
    /// </summary>
    public void SetMatrixAnimation( AnimationFunction sAnimFunc, AnimationFunction tAnimFunc,
        float sFrom, float sTo, Vector2 tFrom, Vector2 tTo, float duralation, float delay,
        bool isHide = false, bool isDispose = false)
        {
            if ( IsDisposing )
            {
                return;
            }

            if ( isDispose )
                IsDisposing = true;
            Enabled = true;
            Visible = true;

            TransformAnimationComp = new Vector2Animation();
            ScaleAnimationComp = new FloatAnimation();
            IsHide = isHide;
            IsDispose = isDispose;
            IsComponentAnimation = true;
            ScaleAnimationComp.Init( sFrom, sTo, sAnimFunc,
                duralation, false, false, delay );
            TransformAnimationComp.Init( tFrom, tTo,
                tAnimFunc, duralation, false, false, delay );
        }

        /// <summary>
        /// The matrix scales about the top-centre of Rectf and then adds the animated offset. With
        /// Rectf.X 100 and width 400, the pivot is (300, Rectf.Y). A scale of 0, which is also what
        /// results once the scale animation has stopped, means translation only. Only the end of
        /// the translation ends the whole animation.
        /// </summary>
        private void ComponentAnimation( GameTime gameTime )
        {
            if ( TransformAnimationComp.IsAnimation )
            {
                float scaleM = 0;
                if ( ScaleAnimationComp.IsAnimation )
                    scaleM = ScaleAnimationComp.Update( gameTime );
                if ( scaleM != 0 )
                {
                    var m = TransformAnimationComp.Update( gameTime );
                    MatrixComponentAnimation =
                        Matrix.CreateTranslation( new Vector3( -(Rectf.X + Rectf.Width / 2), -Rectf.Y, 0 ) )
                        *Matrix.CreateScale( new Vector3( scaleM, scaleM, 1f ) ) *
                        Matrix.CreateTranslation( new Vector3( Rectf.X + Rectf.Width / 2, Rectf.Y, 0 ) )
                        *Matrix.CreateTranslation( new Vector3( m.X, m.Y, 0 ) );
            
                }
                else
                    MatrixComponentAnimation =
                        Matrix.CreateTranslation( new Vector3( TransformAnimationComp.Update( gameTime ), 1f ) );
                return;
            }

            // Clearing the flag makes BeginSBatch stop applying MatrixComponentAnimation.
            IsComponentAnimation = false;
            if ( IsHide )
            {
                Enabled = false;
                Visible = false;
            }
            if ( IsDispose )
            {
                Unload();
            }
        }

        /// <summary>
        /// The animations advance even while the component is disposing, so a close fade can
        /// finish; touch and resize handling stop after that. Touch input is handled only when the
        /// shared touch index has moved on since the last frame.
        /// </summary>
        public override void Update(GameTime gameTime)
				{
            if ( IsComponentAnimation ) ComponentAnimation( gameTime );

            if ( FAnimationForFade.IsAnimation )
						{
								Fade = FAnimationForFade.Update(gameTime);
						}

						if (FAnimationForShowBrushSize.IsAnimation)
						{
								FAnimationForShowBrushSize.Update(gameTime);
						}
						if (IsDisposing) return;
						if (V4AnimationForResize.IsAnimation)
						{
								var fv = V4AnimationForResize.Update(gameTime);
								ReSize(new Rectanglef(fv.X, fv.Y, fv.Z, fv.W));
						}
						if (IsShowBrushCursor && PaintView.IsBrushSizeChanged)
						{
								CreateBrushCursor();
						}
						if (TCollectionIndex != LoaddedEffects.TCollectionIndex)
								TCollectionIndex = LoaddedEffects.TCollectionIndex;
						else
						{
								base.Update( gameTime );
								return;
						}
						TCollection = LoaddedEffects.TCollection;
						// The multi-touch flag is set once two fingers are down and cleared only
						// when none remain. Lifting one finger of a pinch therefore does not start
						// painting with the other.
						if(TCollection.Count == 0)
						{
								IsMultiTouchStarted = false;
						}
						else if (TCollection.Count > 1)
						{
								IsMultiTouchStarted = true;
						}
						// Touches are ignored in Settings mode, with no touches, under IsDontTouch
						// with a single finger, while the before/after button holds the touch, or
						// when an uncaptured touch lies outside ItemsRectf.
						if(PaintMode == PaintModes.Settings || TCollection.Count == 0 || (IsDontTouch && TCollection.Count < 2) ||
								BtnBeforeAfter.IsTouchCaptured || (!IsTouchCaptured && !ItemsRectf.Contains(TCollection[0].Position)))
						{
								return;
						}
						TouchLoc = TCollection[0];

						PrevLoc = new TouchLocation();
						bool isTouchStarted;
						// A touch with no previous location began this frame. If it lands on the
						// enabled before/after button, it does not start a capture here.
						if (!TouchLoc.TryGetPreviousLocation(out PrevLoc))
						{
								if (BtnBeforeAfter.Enabled)
										isTouchStarted = !BtnBeforeAfter.Rectf.Contains( TouchLoc.Position );
								else
										isTouchStarted = true;
						}
						else
								isTouchStarted = false;

						// A release counts only for a touch this component captured. isDrag below
						// needs a captured touch that moved on from Pressed or Moved.
						bool isTouchFinished = TouchLoc.State == Released && IsTouchCaptured;
						bool isDrag = !isTouchStarted && !isTouchFinished && IsTouchCaptured &&
												 (PrevLoc.State == TouchLocationState.Pressed || PrevLoc.State == Moved);
						if (isTouchStarted)
						{
								BtnBeforeAfter.Visible = false;
								BtnBeforeAfter.Enabled = false;
								IsTouchCaptured = true;
								IsUpdateLayoutInDraw = true;
						}

						if (isTouchFinished)
						{
								if (IsBeforeAfterVisible)
								{
										BtnBeforeAfter.Visible = true;
										BtnBeforeAfter.Enabled = true;
								}
								IsTouchCaptured = false;
								IsUpdateLayoutInDraw = true;
						}
						bool isMoveStarted = false;
						// Paint strokes happen only with a single finger in a paint mode.
						// Finishing one makes the before/after button permanently available.
						if (!IsMultiTouchStarted && IsPaintModePaint)
						{
								if (isTouchFinished)
								{
										PaintView.DragCompleted(GetSpriteTouchPos(), PaintViewRectScale);
										IsBeforeAfterVisible = true;
										BtnBeforeAfter.Enabled = true;
										BtnBeforeAfter.Visible = true;
								}

								if (isTouchStarted)
								if (ItemsRectf.Contains(TouchLoc.Position))
								{
										isMoveStarted = true;
										PaintView.DragStarted(GetSpriteTouchPos(), PaintViewRectScale);
								}
						}
						// Drags go to HandleInput. So does a touch that started a move this frame,
						// but only while the multi-touch flag is still set.
						if (isDrag || IsMultiTouchStarted && isMoveStarted)
								HandleInput();

						base.Update(gameTime);
				}

				/// <summary>
				/// Counts the touches in the Moved state. Exactly two moved touches with previous
				/// locations make a pinch using touches 0 and 1. Exactly one makes a drag using
				/// touch 0. Any other count changes nothing.
				/// </summary>
				private void HandleInput()
				{

						TouchCollection TCollection = LoaddedEffects.TCollection;
						Vector2 currentPosition1 = Vector2.Zero, currentPosition2 = Vector2.Zero,
								positionDelta1 = Vector2.Zero, positionDelta2 = Vector2.Zero;
						bool isDrag = false;
						#region From Dev Tree Base
						GT gt3 = GT.None;
						int num2 = 0;
						for (int index = 0; index < TCollection.Count; ++index)
						{
								if (TCollection[index].State == Moved)
										++num2;
						}
						if (num2 == 2)
						{
								bool flag1 = TCollection[0].TryGetPreviousLocation(out TouchLocation touchLocation1);
								bool flag2 = TCollection[1].TryGetPreviousLocation(out TouchLocation touchLocation2);
								if (flag1 & flag2)
								{
										currentPosition1 = TCollection[0].Position;
										currentPosition2 = TCollection[1].Position;
										positionDelta1 = currentPosition1 - touchLocation1.Position;
										positionDelta2 = currentPosition2 - touchLocation2.Position;
										isDrag = true;
										gt3 = GT.Pinch;
								}
						}
						else if (num2 == 1)
						{
								if (TCollection[0].TryGetPreviousLocation(out TouchLocation touchLocation1))
								{
										currentPosition1 = TCollection[0].Position;
										positionDelta1 = currentPosition1 - touchLocation1.Position;
										isDrag = true;
										gt3 = GT.HorizontalDrag;
								}
						}
						if (isDrag)
						{
								switch (gt3)
								{
										case GT.HorizontalDrag:
												// Move mode pans by the finger's delta. Paint modes
												// forward the stroke and return early, skipping
												// CheckDrawableArea because pan has not changed.
												if (PaintMode == PaintModes.Move && !IsMultiTouchStarted)
												{
														SpritePos += positionDelta1;
												}
												else if (IsPaintModePaint )
												{
														if(!IsMultiTouchStarted)
														{
																if (ItemsRectf.Contains(TouchLoc.Position))
																{
																		PaintView.Drag(GetSpriteTouchPos(), PaintViewRectScale);
																		return;
																}
																// Outside ItemsRectf the stroke restarts at the
																// current point through DragStarted instead of
																// continuing through Drag.
																PaintView.DragStarted(GetSpriteTouchPos(), PaintViewRectScale);
																return;
														}
												}
												break;
										case GT.Pinch:
												// Converts both finger positions to coordinates
												// relative to the control before computing zoom and
												// pan.
												Vector2 addit = new Vector2(-Rectf.X, -Rectf.Y);
												ScaleFactor = PinchZoom.GetScaleFactor(
														(currentPosition1 + addit ),
														(currentPosition2 + addit ),
														positionDelta1, positionDelta2);
												#region Reset Scale
												// Keeps zoom within MinScale to MinScale * MaxScale.
												// With MinScale 0.5 and MaxScale 4 the range is 0.5
												// to 2.0. At SpriteScale 1.8, a factor of 1.2 would
												// give 2.16, so the scale snaps to 2.0 and the
												// factor resets to 1, making the translation below
												// treat this step as having no zoom.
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
												#endregion
												Vector2 translationDelta =
														  PinchZoom.GetTranslationDelta((currentPosition1 + addit ),
																	(currentPosition2 + addit),
																	positionDelta1, positionDelta2, SpritePos,
																	ScaleFactor);
												SpriteScale *= ScaleFactor;
											SpritePos += translationDelta;

										break;
								}
								CheckDrawableArea();
						}
						#endregion
				}

				/// <summary>
				/// Works per axis, one branch per axis. When the image fits the control, it is kept
				/// inside the range 0 to the control width. When it is larger, it has to cover the
				/// control: left edge at or before 0 and right edge at or after the width. Example:
				/// width 800, image spanning 1200, X -500. The right edge is at 700, so X moves by
				/// 100 to -400.
				/// </summary>
				private void CheckDrawableArea()
				{
						float effWidth = SpritePos.X + (Text2DResult.Width) * SpriteScale;
						if (SpritePos.X < 0 && SpriteScale <= FullScreenScaleWidth)
						{
						    SpritePos.X = 0;
						}
						else if (effWidth > ItemsRectf.Width && SpriteScale <= FullScreenScaleWidth)
						{
								SpritePos.X += ItemsRectf.Width - effWidth;
						}
						else if(SpritePos.X > 0 && SpriteScale > FullScreenScaleWidth)
						{
						    SpritePos.X = 0;
						}
						else if ( effWidth < ItemsRectf.Width && SpriteScale > FullScreenScaleWidth )
						{
						    SpritePos.X += ItemsRectf.Width - effWidth;
						}
						float effheight = SpritePos.Y + (Text2DResult.Height) * SpriteScale;
						if(SpritePos.Y < 0 && SpriteScale <= FullScreenScaleHeight)
						{
						    SpritePos.Y = 0;
						}
						else if ( effheight > ItemsRectf.Height && SpriteScale <= FullScreenScaleHeight)
						{
						    SpritePos.Y += ItemsRectf.Height - effheight;
						}
						else if ( SpritePos.Y > 0 && SpriteScale > FullScreenScaleHeight )
						{
						    SpritePos.Y = 0;
						}
						else if ( effheight < ItemsRectf.Height && SpriteScale > FullScreenScaleHeight )
						{
						    SpritePos.Y += ItemsRectf.Height - effheight;
						}
						IsUpdateLayoutInDraw = true;

				}

				/// <summary>
				/// Maps the first touch into image pixels by removing the control origin and the
				/// pan offset and dividing by the zoom. Touch X 350, Rectf.X 100, SpritePos.X 50
				/// and scale 0.5 give (350 - 100 - 50) / 0.5 = 400.
				/// </summary>
				private Vector2 GetSpriteTouchPos()
				{
						float scl = SpriteScale;
						float PScale = 1f;
						Vector2 v2 = new Vector2(1 / 1, 1 / 1) / scl * PScale;
						Vector2 vll = new Vector2((TouchLoc.Position.X - Rectf.X - SpritePos.X) * v2.X,
								(TouchLoc.Position.Y - Rectf.Y - SpritePos.Y) * v2.Y);
						return vll;
				}
				/// <summary>
				/// MinScale is the smaller of the two axis ratios, so the whole image fits. A
				/// 2000x1000 image in an 800x600 rect gives ratios 0.4 and 0.6, a MinScale of 0.4,
				/// a fitted size of 800x400 and SpritePos (0, 100). Passing update false keeps the
				/// current zoom but still re-centres using the fitted size.
				/// </summary>
				private void UpdateImageScale(Sizef imageSize, Rectanglef rectf, bool update = true)
				{
						float width = imageSize.Width;
						float height = imageSize.Height;
						float width2 = rectf.Width;
						float height2 = rectf.Height;
						MinScale = 0f;

						MinScale = Math.Min(width2 / width, height2 / height);

						FullScreenScaleWidth = width2 / width;
						FullScreenScaleHeight = height2 / height;
						FullScreenScaledWidth = MinScale * width;
						FullScreenScaledHeight = MinScale * height;
						if(update)
						SpriteScale = MinScale;
						SpritePos = new Vector2((width2 - FullScreenScaledWidth) / 2,
								(height2 - FullScreenScaledHeight) / 2);
				}

				/// <summary>
				/// Reads one pixel of RT2dControl under the first stored touch, converted to
				/// control-local coordinates. The result is null when the rounded point lies
				/// outside the target. Convert.ToInt32 rounds halves to the nearest even number.
				/// </summary>
				public Microsoft.Xna.Framework.Color? GetColorFromCanvas()
				{
						Vector2 touchPos = new Vector2(TCollection[0].Position.X - Rectf_Location.X,
								TCollection[0].Position.Y - Rectf_Location.Y);
						int x = Convert.ToInt32(touchPos.X);
						int y = Convert.ToInt32(touchPos.Y);
						if (x >= 0 && x <= RT2dControl.Width - 1 && y >= 0 && y <= RT2dControl.Height - 1)
						{
								Microsoft.Xna.Framework.Rectangle rect = new Microsoft.Xna.Framework.Rectangle(x, y, 1, 1);


								Microsoft.Xna.Framework.Color[] color = new Microsoft.Xna.Framework.Color[1];
								RT2dControl.GetData(0, rect, color, 0, 1);
								return color[0];
						}
						return null;
				}

				/// <summary>
				/// Both calls redraw RT2dControl at once, so the changed mask shows without waiting
				/// for a touch.
				/// </summary>
				public void InvertMask()
				{
						PaintView.Invert();
						UpdateLayout();
				}

				public void ClearMask(Color color)
				{
						PaintView.Clear(color);
						UpdateLayout();
				}

				public void FlipMask(SpriteEffects spriteEffect)
				{
						PaintView.FlipVH(spriteEffect);
				}

				/// <summary>
				/// The component animation matrix is applied only while that animation runs;
				/// otherwise drawing uses identity.
				/// </summary>
				private void BeginSBatch()
				{
						if (IsComponentAnimation)
								SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, null, null, null, null, MatrixComponentAnimation);
						else
								SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
				}
				/// <summary>
				/// Layout changes are drawn over two frames. In the first, a pending change sets
				/// IsRenderRequired and IsDrawLayout and draws the layout straight to the screen.
				/// In the next, with nothing new pending, the else branch clears both flags and
				/// re-renders RT2dControl, which is then drawn. During a continuous drag, each
				/// frame draws direct. Nothing is drawn while Enabled is false, even if Visible is
				/// true.
				/// </summary>
				public override void Draw(GameTime gameTime)
				{
						if (!Enabled)
						{
								return;
						}

						if (IsUpdateLayoutInDraw || PaintView.IsTex2dPaintChangedForManuallyUpdate)
						{
								IsRenderRequired = true;
								IsDrawLayout = true;
								IsUpdateLayoutInDraw = false;
						}
						else if (IsRenderRequired || IsUpdateLayout)
						{
								IsDrawLayout = false;
								IsRenderRequired = false;
								IsUpdateLayout = false;
								UpdateLayout();
						}
						if (IsDrawLayout)
						{
								// Platforms that draw only through render targets refresh
								// RT2dControl at once. IsRenderRequired stays set, so the next
								// frame refreshes it again.
								if (PlatformSpec.IsDrawOnlyRenderTarget)
								{
										IsDrawLayout = false;
										UpdateLayout();
								}
								else UpdateLayout(false);
						}

						BeginSBatch();


						// Immediate sort mode makes the applied fade pass affect the draws that
						// follow in this batch.
						if (FAnimationForFade.IsAnimation)
						{
								EffFade.Parameters["Progress"].SetValue(Fade);
								EffFade.Parameters["TextureTransform"].SetValue(Text2DFade);
								foreach (EffectPass pass in EffFade.CurrentTechnique.Passes)
										pass.Apply();
						}


						// After a direct draw this frame, the stale RT2dControl is not drawn over
						// it.
						if (!IsDrawLayout)
								SBatch.Draw(RT2dControl, Rectf_Location, null, Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0);

						if (BtnBeforeAfter.IsTouchCaptured)
								SBatch.Draw(RT2dControlResultBackup, Rectf_Location,
										null, Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0);

						SBatch.End();

						#region On Screen Texts / Values
						// Magnifier shown while painting. It is a square one third of the
						// control's short side and shows Text2DEff around the touched image pixel,
						// zoomed so that two brush sizes fill it. Short side 600 gives a 200 px
						// square. With a 50 px brush the zoom is 2, so the source rectangle is
						// 100x100 image pixels.
						if(!IsMultiTouchStarted && IsShowPreviewOnTouch && IsTouchCaptured && PaintMode == PaintModes.Paint)
						{
								float shortSide = Math.Min(Rectf.Width, Rectf.Height);
								Vector2 pSize = new Vector2(shortSide / 3, shortSide / 3);
								Vector2 imageSize = new Vector2( pSize.X / (BrushCursorSize.Width * 2), pSize.Y / ( BrushCursorSize.Height * 2 ) );
								// The magnifier normally sits top-left. It moves top-right when
								// the finger is in the left half and within the square's height
								// plus one brush size of the top, so the finger does not cover it.
								var pPos = TouchLoc.Position.X <= (Rectf.X + Rectf.Width / 2 ) &&
                    TouchLoc.Position.Y <= Rectf.Y + pSize.Y + BrushCursorSize.Height
                        ? new Vector2( Rectf.X + Rectf.Width - (PreviewStroke + pSize.X), Rectf.Y + PreviewStroke)
                        : new Vector2( Rectf.X + PreviewStroke, Rectf.Y + PreviewStroke);

								BeginSBatch();
                // The border colour is drawn as a rectangle one stroke larger on each side, behind
                // the magnified image.
                SBatch.Draw( Text2DPoint, pPos - new Vector2(PreviewStroke, PreviewStroke), null, PlatformSpec.UIBorderColor, 0, Vector2.Zero,
                                new Vector2(pSize.X + PreviewStroke * 2, pSize.Y + PreviewStroke * 2), SpriteEffects.None, 0);
                PreviewShader.CurrentTechnique.Passes[0].Apply();
                SBatch.Draw( Text2DEff, pPos, 
										new Rectangle((int)(GetSpriteTouchPos().X - pSize.X / imageSize.X / 2), (int)(GetSpriteTouchPos().Y - pSize.Y / imageSize.Y / 2),
                     (int)(pSize.X / imageSize.X), (int)(pSize.Y / imageSize.Y)) , Color.White, 0, Vector2.Zero,
                         imageSize, SpriteEffects.None, 0 );
                SBatch.End();

								// Second Put Cursor:
                BeginSBatch();
                // Thickness is 5 divided by the circle's drawn width, so it is given relative to
                // that width.
                EffCircleOutline.Parameters["Thickness"].SetValue( 5f / BrushCursorSize.Width / imageSize.X );
                EffCircleOutline.CurrentTechnique.Passes[0].Apply();
								SBatch.Draw( Text2DPoint, pPos + pSize/2, null, Color.White, 0, new Vector2( .5f, .5f ),
										new Vector2(BrushCursorSize.Width * imageSize.X, BrushCursorSize.Height * imageSize.Y),
										SpriteEffects.None, 0.0f );
								SBatch.End();
						}
						else if(IsShowPreview)
						{
                // Static preview of the backup at half the fit scale in the top-left, with a
                // border sized to half the fitted image plus the stroke.
                Vector2 pPos = new Vector2( Rectf.X + PreviewStroke, Rectf.Y + PreviewStroke );
                BeginSBatch();
                SBatch.Draw( Text2DPoint, new Vector2( Rectf.X,Rectf.Y), null, PlatformSpec.UIBorderColor, 0, Vector2.Zero,
                                new Vector2(FullScreenScaledWidth / 2 + PreviewStroke * 2, FullScreenScaledHeight / 2 + PreviewStroke * 2), SpriteEffects.None, 0);
                PreviewShader.CurrentTechnique.Passes[0].Apply();
                SBatch.Draw( Text2DResultBackup, pPos, null, Color.White, 0, Vector2.Zero,
                         MinScale/2, SpriteEffects.None, 0 );
                SBatch.End();


                var s = Strings.GetString( "Preview" );
								string Value = string.Concat ( s );
								Vector2 fullTextSize = FontB.MeasureString( Value );
								// Scales the label to twice the on-screen text height. Its origin
								// is the full measured size, but DrawText uses only the X part, so
								// the label ends at the preview's horizontal centre.
								float textScale = PlatformSpec.OnScreenTextHeight * 2f / fullTextSize.Y;
								Vector2 textSize = fullTextSize * textScale;
								Vector2 textOrigin = fullTextSize;
							DrawText(FontB, Value,
										new Vector2( ItemsRectf.X + FullScreenScaledWidth / 2,
                          ItemsRectf.Y + FullScreenScaledHeight / 2-textSize.Y),
										PlatformSpec.OnScreenTextHeight * 2, textScale, textOrigin);

						}

						// The rounded background is the brush texture at the current zoom plus 10
						// scaled pixels, and DrawRoundedRectOnCenter adds another 10. The brush
						// itself is drawn centred on the control.
						if (IsShowBrushSize)
						{
								float width = ( PaintView.Text2DBrush).Width * SpriteScale;
								float height = ( PaintView.Text2DBrush).Height * SpriteScale;
								Vector2 Size = new Vector2(width + 10 * PlatformSpec.Scale, height + 10 * PlatformSpec.Scale);
								DrawRoundedRectOnCenter(Size, 0.3f);
								if (IsShowBrushSizeValue)
								{

                var s = new []
                    {
                        StringLczBrushSize, PaintView.BrushSize.ToString( " 0. px" ), "\n",
                        StringLczHardness, (PaintView.Hardness * 100f).ToString( " 0" ), "\n",
                        StringLczAlpha, BrushAlpha.ToString( " 0" )
                    };
                                string Value = string.Concat( s );
                                if ( Value != DrawValues )
								{
										DrawValues = Value;
										// The value text has three lines, so its scale makes the
										// block three on-screen text heights tall. Its origin is
										// half the size, which centres it on Center.X.
										float h = 3;
										FullTextSize = FontS.MeasureString(DrawValues);
										TextScale = PlatformSpec.OnScreenTextHeight * h / FullTextSize.Y;
										TextSize = FullTextSize * TextScale;
										TextSizeOrigin = FullTextSize / 2;
								}

								// The value bar runs from the left of the items area across the
								// full screen width.
								DrawRect(new Vector2(ItemsRectf.X, ItemsRectf.Y), new Vector2(PlatformSpec.RealResolution.Width, TextSize.Y));
								DrawText(FontS, DrawValues,
										new Vector2(Center.X, ItemsRectf.Y + 5 * PlatformSpec.Scale),
										PlatformSpec.OnScreenTextHeight * 2, TextScale, TextSizeOrigin);
								}
								var origin = new Vector2((PaintView.Text2DBrush).Width / 2, (PaintView.Text2DBrush).Height / 2);
								BeginSBatch();
								// The alpha expression reduces to BrushAlpha, so the preview brush
								// is tinted white at the current brush opacity.
								SBatch.Draw(PaintView.Text2DBrush, Center, null, Color.FromNonPremultiplied(255, 255, 255, (255) - (255 - BrushAlpha)),
										0, origin,
										SpriteScale, SpriteEffects.None, 0);
								SBatch.End();
						}

						#endregion
						base.Draw(gameTime);

				}

				/// <summary>
				/// Centres a rounded-rect texture on Center and grows it by 10 scaled pixels in
				/// each dimension.
				/// </summary>
				private void DrawRoundedRectOnCenter(Vector2 size, float cornerRadius)
				{
						float inputSize = size.X;
						float inputSizeH = size.Y;
						Vector2 size2 = new Vector2((inputSize + 10 * PlatformSpec.Scale), (inputSizeH + 10 * PlatformSpec.Scale));
						SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
						SBatch.Draw(LoaddedEffects.Text2dRoundedRect,
								new Rectangle((int)(Center.X - size2.X / 2), (int)(Center.Y - size2.Y / 2), (int)size2.X, (int)size2.Y),
								PlatformSpec.OnScreenTextBgColor);
						SBatch.End();
				}

				/// <summary>
				/// Draws a solid bar using the stretched 1x1 texture, 10 scaled pixels taller than
				/// requested.
				/// </summary>
				private void DrawRect(Vector2 pos, Vector2 size)
				{
						float inputWidth = size.X;
						float inputHeight = size.Y + 10 * PlatformSpec.Scale;

						SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
						SBatch.Draw(Text2DPoint, pos, null, PlatformSpec.OnScreenTextBgColor, 0, Vector2.Zero, new Vector2(inputWidth, inputHeight),
								SpriteEffects.None, 0);
						SBatch.End();
				}

				#region Text Section
				/// <summary>
				/// Additive blending lightens the text onto the bar below it. Only the X of
				/// textOrigin is used, so pos.Y is always the top edge of the text.
				/// </summary>
				private void DrawText(SpriteFont Font, string value,
						Vector2 pos, float onScreenTextHeight, float textScale, Vector2 textOrigin)
				{
						SBatch.Begin(SpriteSortMode.Immediate, BlendState.Additive);
						SBatch.DrawString(Font, value, pos,
								PlatformSpec.UIThumbColor, 0, new Vector2(textOrigin.X, 0),
								textScale, SpriteEffects.None, 1);
						SBatch.End();
				}
				#endregion

				/// <summary>
				/// Draws the image at SpritePos and SpriteScale, then the texture chosen for the
				/// mode through EffMask using the paint view's mask, then the brush circle. In a
				/// render target it draws into RT2dControl in control-local coordinates. Otherwise
				/// it draws to the current target offset by Rectf_Location and adds the background
				/// strip below.
				/// </summary>
				private void UpdateLayout(bool inRenderTarget = true)
				{
						// Clearing the paint view's change flag here stops Draw from seeing the
						// same strokes as a new change.
						PaintView.IsTex2dPaintChangedForManuallyUpdate = false;
						Vector2 pos = SpritePos;
						if (inRenderTarget)
						{
								GraphicsDevice.SetRenderTarget(RT2dControl);
								GraphicsDevice.Clear(ControlBgColor);
						}
						else
								pos += Rectf_Location;
						SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
						SBatch.Draw(Text2DResult, pos, null, Color.White, 0, Vector2.Zero, SpriteScale, SpriteEffects.None, 0);
						SBatch.End();
            // The mask is drawn in paint modes and always for static textures. Without a static
            // texture, it is also drawn in other modes when bakes happen only on Paint/Eraser
            // switches. When every mode change bakes, the mask was cleared, so drawing it is
            // skipped.
            if (IsPaintModePaint || IsStaticTexture ||
								!IsStaticTexture && !IsUpdateResultAfterEveryPaintModeChanged)
            {
								SBatch.Begin( SpriteSortMode.Immediate, PlatformSpec.BlendState );
                Effect effect = EffMask;
                effect.Parameters["inputTexture"].SetValue( PaintView.RT2dPaintBackup  );

                // Paint shows Text2DEff, PaintMore shows Text2DEffMore, and Eraser shows the
                // backup, so erased areas return to the original image. Other modes fall back to
                // the texture of the last Paint or Eraser mode.
                Texture2D texture = null;
                if(IsStaticTexture)
                    texture = Text2DEff;
                else
                {
                    switch ( PaintMode )
                    {
                        case PaintModes.Paint:
                            texture = Text2DEff;
                            break;
                        case PaintModes.PaintMore:
                            texture = Text2DEffMore;
                            break;
                        case PaintModes.Eraser:
                            texture = Text2DResultBackup;
                            break;
                        default:
                            if ( LastPaintMode == PaintModes.Paint )
                                texture = Text2DEff;
                            else
                                texture = Text2DResultBackup;
                            break;
                    }
                }
                effect.CurrentTechnique.Passes[0].Apply();

                SBatch.Draw( texture, pos, null, Color.White, 0, Vector2.Zero, SpriteScale, SpriteEffects.None, 0 );
                SBatch.End();
            }

            if(IsShowBrushCursor && !IsMultiTouchStarted && !IsDontTouch && IsTouchCaptured && IsPaintModePaint )
						{
                SBatch.Begin( SpriteSortMode.Immediate, PlatformSpec.BlendState );
								// Thickness is 5 divided by the on-screen circle width, which is
								// the brush size times the current zoom.
								EffCircleOutline.Parameters["Thickness"].SetValue( 5/( BrushCursorSize.Width * SpriteScale) );
								EffCircleOutline.CurrentTechnique.Passes[0].Apply();
								// The touch is converted to control-local coordinates when drawing
								// into RT2dControl.
								Vector2 pPos = inRenderTarget ? TouchLoc.Position - Rectf_Location : TouchLoc.Position;
								SBatch.Draw( Text2DPoint, pPos, null, Color.White, 0, new Vector2( .5f, .5f ),
										new Vector2(BrushCursorSize.Width * SpriteScale, BrushCursorSize.Height * SpriteScale),
										SpriteEffects.None, 0.0f );
								SBatch.End();
						}
            if ( inRenderTarget )
						{
								GraphicsDevice.SetRenderTarget(null);
								// Keeps the before image in step with pan and zoom while the
								// before/after button is held.
								if (BtnBeforeAfter.IsTouchCaptured)
										UpdateResultBackupLayout();
						}
						else if((object)Rt2dBgClip != null)
						{
								SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
                SBatch.Draw ( Rt2dBgClip, BgPos, null, Color.White, 0, Vector2.Zero, Vector2.One, SpriteEffects.None, 0 );
                SBatch.End();
            }
				}

				/// <summary>
				/// Renders the backup with the same SpritePos and SpriteScale as the live layout,
				/// so before and after line up pixel for pixel.
				/// </summary>
				private void UpdateResultBackupLayout()
				{
						GraphicsDevice.SetRenderTarget(RT2dControlResultBackup);
						GraphicsDevice.Clear(ControlBgColor);
						SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);

						SBatch.Draw(Text2DResultBackup, SpritePos, null, Color.White, 0, Vector2.Zero, SpriteScale, SpriteEffects.None, 0);
						SBatch.End();
						GraphicsDevice.SetRenderTarget(null);
				}

				/// <summary>
				/// Clears the mask to the given colour, hides the button, and restores Text2DResult
				/// by stretching the backup over it. The cast throws if Text2DResult is not a
				/// render target.
				/// </summary>
				public void ClearResult(Color color)
				{
						ClearMask(color);
						BtnBeforeAfter.Visible = false;
						BtnBeforeAfter.Enabled = false;
						GraphicsDevice.SetRenderTarget((RenderTarget2D)Text2DResult);
						GraphicsDevice.Clear(Color.Transparent);
						SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
						SBatch.Draw(Text2DResultBackup, new Rectangle(0, 0, Text2DResult.Width, Text2DResult.Height), Color.White);
						SBatch.End();
						GraphicsDevice.SetRenderTarget(null);
				}

				/// <summary>
				/// With a static texture, the result is rebuilt from the backup and Text2DEff is
				/// drawn through the mask at source resolution with point sampling. Otherwise
				/// UpdateResult bakes according to the current mode.
				/// </summary>
				public void SaveResult()
				{
						if(IsStaticTexture)
						{
								GraphicsDevice.SetRenderTarget((RenderTarget2D)Text2DResult);
								GraphicsDevice.Clear(Color.Transparent);
								SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, SamplerState.PointClamp);
								SBatch.Draw(Text2DResultBackup, Vector2.Zero, Color.White);
								SBatch.End();

								SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, SamplerState.PointClamp);
								Texture2D texture = Text2DEff;
								Vector2 spriteScale = Vector2.Zero;
								if(SpriteEffect == SpriteEffects.FlipVertically)
								{
										spriteScale.Y = 1f;
								}
								else if(SpriteEffect == SpriteEffects.FlipHorizontally)
								{
										spriteScale.X = 1f;
								}
								else if(SpriteEffect == (SpriteEffects.FlipHorizontally | SpriteEffects.FlipVertically))
								{
										spriteScale = Vector2.One;
								}

								EffMask.Parameters["inputTexture"].SetValue( PaintView.RT2dPaintBackup  );
								EffMask.CurrentTechnique.Passes[0].Apply();
								SBatch.Draw(texture, Vector2.Zero, Color.White);
								SBatch.End();

								GraphicsDevice.SetRenderTarget(null);
						}
						else
								UpdateResult();
				}

				/// <summary>
				/// Copies the current result into RT2dResult and draws the masked texture for the
				/// current mode over it. It then copies everything back into Text2DResult, so the
				/// target is never drawn from while bound. IsResultUpdated tells callers that the
				/// result changed.
				/// </summary>
				public void UpdateResult()
				{
						IsResultUpdated = true;
						if ((object)RT2dResult == null)
								RT2dResult = XnaHelper.CreateRenderTarget(GraphicsDevice,
										Text2DResult.Width, Text2DResult.Height);
						GraphicsDevice.SetRenderTarget(RT2dResult);
						GraphicsDevice.Clear(Color.Transparent);
						SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, SamplerState.PointClamp);
						SBatch.Draw(Text2DResult, Vector2.Zero, Color.White);
						SBatch.End();

						// Same texture choice as UpdateLayout, but at image size and position
						// zero, so the mask is applied one to one to the full image.
						if (IsPaintModePaint || !IsStaticTexture && !IsUpdateResultAfterEveryPaintModeChanged)
						{
								SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, SamplerState.PointClamp);
								Texture2D texture = null;
								switch (PaintMode)
								{
										case PaintModes.Paint:
												texture = Text2DEff;
												break;
										case PaintModes.PaintMore:
												texture = Text2DEffMore;
												break;
										case PaintModes.Eraser:
												texture = Text2DResultBackup;
												break;
										default:
												if (LastPaintMode == PaintModes.Paint) texture = Text2DEff;
												else
														texture = Text2DResultBackup;
												break;
								}


								EffMask.Parameters["inputTexture"].SetValue(PaintView.RT2dPaintBackup);
								EffMask.CurrentTechnique.Passes[0].Apply();

								SBatch.Draw(texture, Vector2.Zero, Color.White);
								SBatch.End();
						}

						// Clearing to transparent first makes the copy replace Text2DResult
						// instead of blending over its old contents.
						GraphicsDevice.SetRenderTarget((RenderTarget2D)Text2DResult);
						GraphicsDevice.Clear(Color.Transparent);
						SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, SamplerState.PointClamp);
						SBatch.Draw(RT2dResult, Vector2.Zero, Color.White);
						SBatch.End();
						GraphicsDevice.SetRenderTarget(null);
				}

				/// <summary>
				/// Cursor size is the brush texture size times BrushSize; a 64 px texture at 0.5
				/// gives 32. Clearing the flag limits Update to one rebuild per brush change.
				/// </summary>
				private void CreateBrushCursor()
				{
						BrushCursorSize = new Sizef((float)( PaintView.Text2DBrush).Width * PaintView.BrushSize,
								  (float)(  PaintView.Text2DBrush).Height * PaintView.BrushSize);
						
						PaintView.IsBrushSizeChanged = false;
				}

				protected override void Dispose(bool disposing)
				{
						base.Dispose(disposing);
				}
				#endregion

				protected override void UnloadContent()
				{
						base.UnloadContent();
				}

				/// <summary>
				/// Reached from the fade finish handler, from ComponentAnimation when isDispose was
				/// passed, or directly. It first disables the component and removes it from
				/// Game.Components so Update and Draw stop touching the fields it then sets to
				/// null. It disposes Text2DEff and Text2DEffMore, which the constructor received,
				/// and disposes the source image only when IsDisposeSourceAfterUnload is set.
				/// </summary>
				public void Unload()
				{
						Enabled = false;
						Visible = false;
						Game.Components.Remove(this);
						#region Not Realy Disposes
						// The animations, the button and the paint view are each unloaded through
						// their own Unload.
						FAnimationForShowBrushSize.Unload();
						FAnimationForFade.Unload();
						V4AnimationForResize.Unload();
						if (TransformAnimationComp != null)
								TransformAnimationComp.Unload();
						if (ScaleAnimationComp != null)
								ScaleAnimationComp.Unload();
						BtnBeforeAfter.Unload();
						PaintView.Unload();
						#endregion
						RT2dControlResultBackup.Dispose();
						RT2dControlResultBackup = null;
						Text2DEff.Dispose();
						Text2DEff = null;
						Text2DEffMore.Dispose();
						Text2DEffMore = null;
						RT2dControl.Dispose();
						RT2dControl = null;
						if ((object)Rt2dBgClip != null)
						{
								Rt2dBgClip.Dispose();
								Rt2dBgClip = null;
						}
						Text2DPoint.Dispose();
						Text2DPoint = null;
						Text2DResultBackup.Dispose();
						Text2DResultBackup = null;
						if ((object)RT2dResult != null)
						{
								RT2dResult.Dispose();
								RT2dResult = null;
						}
						if (IsDisposeSourceAfterUnload)
						{
								Text2DResult.Dispose();
								Text2DResult = null;
						}
						Text2DFade.Dispose();
						Text2DFade = null;
						base.Dispose();
				}

				protected override void OnVisibleChanged( object sender, EventArgs args )
				{
						base.OnVisibleChanged( sender, args );
				}

				protected override void OnEnabledChanged( object sender, EventArgs args )
				{
            base.OnEnabledChanged( sender, args );
				}

		}
}
