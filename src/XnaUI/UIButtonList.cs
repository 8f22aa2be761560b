/*
 * A row of touch buttons, one per title, each drawing a texture icon with its title below and an
 * optional small badge. LoadContent builds a separate title text and underline as their own game
 * components, lays out the item frames and prerenders the background, panel, item, highlight and
 * item-content layers into render targets, so Draw only composites them. Update reads a shared
 * touch snapshot once per change, tracks a press–move–release gesture and raises ItemSelected when
 * the touched frame changes and ItemClicked on release over the frame where the touch began. Open
 * and close animations set a matrix used while drawing, and a close with dispose ends in Unload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using SharedClasses;
using XNAAnimation;

namespace XnaUI
{
	/// <summary>
	/// Coordinates are in the unscaled layout space until LoadContent, which multiplies Rectf and
	/// ItemsRectf by PlatformSpec.Scale; Update, Draw and hit testing all work in the scaled space
	/// afterwards.
	/// </summary>
	public class UIButtonList : DrawableGameComponent
	{
		private SpriteBatch SBatch;
		/// <summary>
		/// RT2dControl holds the plain component background, RT2dItemsBg the bordered panel,
		/// RT2dItemBg one unselected item background, RT2dSelectedItemBg the highlight drawn under
		/// the selected item, and RT2dItems every icon and title.
		/// </summary>
		private RenderTarget2D RT2dControl, RT2dItems, RT2dItemsBg, RT2dItemBg, RT2dSelectedItemBg;
		private TexturesMap TextureMap;
		private Texture2D Text2dPoint;
		private SpriteFont Font;
		private UILine LineBottomTitle;
		private UIText TextViewTitle;
		private Vector2 ItemsRectf_Location, Rectf_Location, RT2dItemsLocation;
		private float TextScale;
		private Vector2 ItemSizeV, ItemSizeOrigin;
		private Sizef ItemSize;
		/// <summary>
		/// Item rectangles relative to the top-left of the items area, so both hit testing and
		/// drawing add the items-area location to them.
		/// </summary>
		private Rectanglef[] Frames;
		private List<string> LstTexturesPath;
		/// <summary>
		/// Vertical offsets, in screen pixels, by which the icon and the text are raised above the
		/// centre of their frame; both are set only in LoadContent from IconCenter and TextCenter.
		/// </summary>
		private float YOriginTexture;
		private Texture2D Text2dProIcon;
		private Vector2 Text2dProIconOrigin;
		private float Text2dProIconScale;
		private float YOriginText;

		public List<Texture2D> LstTextures { get; private set; }

		public bool IsDisposing { get; private set; }

		/// <summary>
		/// It disables TouchCaptured, so when the Touch is over the ItemViewer
		/// you can't drag avatars thru the screen. Usefull to disable ItemViewer Component Scrolling.
		/// </summary>
		private bool _IsDontTouch;
		public bool IsDontTouch
		{
			get
			{
				return _IsDontTouch;
			}
			// Turning this on also drops any current capture, so a gesture in progress stops being
			// tracked at once.
			set
			{
				_IsDontTouch = value;
				if (_IsDontTouch)
					IsTouchCaptured = false;
			}
		}
		/// <summary>
		/// Have to be, then you will scale the entire component, the (Rectf) will be at the current resolution.
		/// </summary>
		public bool ScaleVHMargin;
		/// <summary>
		/// Relative to the (Rectf.X, Rectf.Y) and has to be at the current resolution
		/// </summary>
		public Margin Padding;

		/// <summary>
		/// When set, a touch that lands on no frame clears the selection, and a release outside
		/// every frame raises ItemSelected with Index -1.
		/// </summary>
		public bool IsUnselectItemIsPointOutSide;
		public float CornerRadius;
		public float ItemsCornerRadius;
		public ItemBorderModes ItemBorderMode;
		public List<string> LstTitles { get; private set; }
		/// <summary>
		/// For the SwitchModes before Setting the SwitchModes-Values
		/// </summary>
		public bool[] IsShowProIcon;
		public FloatAnimation LoadingAnimation { get; private set; }
		public float TextCenter, IconCenter, IconScale;

		public float BorderThickness, ItemsBorderThickness;
		public float Delay, Duralation;
		public Color BgColor, ItemsBgColor, BorderColor,
			ItemBgColor, ItemBorderColor, SelectedItemBgColor, SelectedItemBorderColor,
			TextColor;

		/// <summary>
		/// Rectf to Draw the overall ComponentSpace
		/// </summary>
		public Rectanglef Rectf { get; private set; }
		/// <summary>
		/// Items Rectf Matrix (Read Only) to Check IsContains (Scaled) - Sets in LoadContent
		/// </summary>
		public Rectanglef ItemsRectf { get; private set; }

		public int SelectedIndex { get; private set; }

		public Matrix MatrixComponentAnimation;
		public bool IsComponentAnimation;
		private TouchCollection TCollection;
		private TouchLocation TouchLoc, PrevLoc;

		/// <summary>
		///  Can be TouchCaptured with holded Down/Scrolled layout Problems
		/// </summary>
		public bool IsTouchCaptured { get; private set; }

		private FloatAnimation BlockDoubleClickTimer;
		/// <summary>
		/// Length of the timer started after each click; while it runs, further clicks are ignored.
		/// </summary>
		public float BlockMultiTouchDuralation = 2.0f;
		Vector2Animation TransformAnimation;
		FloatAnimation ScaleAnimation;
		bool IsHide, IsDispose;
		/// <summary>
		/// Gesture flags recomputed on every new touch snapshot; CheckButtonPressed reads them to
		/// decide whether to remember the start item or to raise a click.
		/// </summary>
		private bool isDragStarted, isDrag, isDragComplated;
		private int DragStartedIndex;
		/// <summary>
		/// Starts at -1 so the first touch snapshot published by LoaddedEffects is always
		/// processed.
		/// </summary>
		private int TCollectionIndex = -1;
		public event EventHandler<ItemSelectedEventArgs> ItemSelected;
		public event EventHandler<ItemSelectedEventArgs> ItemClicked;

		/// <summary>
		/// Sample string whose measured width is fitted to one item width to derive the font size
		/// and TextScale.
		/// </summary>
		public string FullText = "-111110-";

		public UIButtonList(Game game, Rectanglef rect, List<string> lstTitles, List<string> lstTexturesPath, int selectedIndex) : base(game)
		{
			Rectf = rect;
			// Frames is sized from the texture paths while CalcFrames and DrawItems walk the
			// titles, so both lists are expected to have the same count.
			Frames = new Rectanglef[lstTexturesPath.Count];
			LstTitles = lstTitles;
			LstTexturesPath = lstTexturesPath;
			SelectedIndex = selectedIndex;
		}
		public UIButtonList(Game game, Rectanglef rect, TexturesMap textureMap, List<string> lstTitles,
							 List<string> lstTexturesPath, int selectedIndex) : base(game)
		{
			Rectf = rect;
			TextureMap = textureMap;
			Frames = new Rectanglef[lstTexturesPath.Count];
			LstTitles = lstTitles;
			LstTexturesPath = lstTexturesPath;
			SelectedIndex = selectedIndex;
		}
		public override void Initialize()
		{
			base.Initialize();
		}
		/// <summary>
		/// Remember the correct unscaled Rect
		/// </summary>
		/// <returns></returns>
		public Rectanglef GetRectf()
		{
			// Valid after LoadContent or ReSize, which store Rectf already multiplied by
			// PlatformSpec.Scale; dividing undoes that.
			return new Rectanglef(Rectf.X / PlatformSpec.Scale, Rectf.Y / PlatformSpec.Scale,
				Rectf.Width / PlatformSpec.Scale, Rectf.Height / PlatformSpec.Scale);
		}
		protected override void LoadContent()
		{
			SBatch = (SpriteBatch)Game.Services.GetService(typeof(SpriteBatch));
			// Built from the unscaled Rectf so the title and line below can be placed in the same
			// unscaled space; it is scaled together with Rectf further down.
			ItemsRectf = new Rectanglef(Padding.Left + Rectf.X, Padding.Top + Rectf.Y,
				Rectf.Width - (Padding.Left + Padding.Right), Rectf.Height - (Padding.Top + Padding.Bottom));

			var margin = PlatformSpec.ItemsMargin;
			var sliderHeight = PlatformSpec.SliderHeight;
			var lineHeight = PlatformSpec.LineHeight;
			var realTitleHeight = sliderHeight * 0.75f;
			var transparentBgColors = PlatformSpec.TestColor;

			// The title sits one margin below the top of the items area and takes three quarters
			// of the slider height.
			var UseAsRectf = new Rectanglef(ItemsRectf.X, ItemsRectf.Y + margin, ItemsRectf.Width, realTitleHeight);
			TextViewTitle = new UIText(Game, UseAsRectf, SwitchModes.Text, null, ButtonContentModes.Horizontal,
				Strings.GetString("UseAs"))
			{
				CornerRadius = 0.5f,
				BorderThickness = 1 * PlatformSpec.Scale,
				TextScaleHeightRatio = 0.85f,
				MaxIconHeightRatio = 0.5f,
				BgColor = Color.Transparent,
				TextColor = PlatformSpec.UITextColor,
				ItemsBgColor = Color.Transparent,
				BorderColor = Color.Transparent
			};
			TextViewTitle.Initialize();
			TextViewTitle.DrawOrder = 121;
			Game.Components.Add(TextViewTitle);

			// The underline starts one margin below the title and is inset on both sides by the
			// border thickness so it does not overlap the border.
			var linePosY = ItemsRectf.Y + margin + realTitleHeight + margin;
			var bThick = BorderThickness / PlatformSpec.Scale;
			var lineRectf = new Rectanglef(ItemsRectf.X + bThick, linePosY, ItemsRectf.Width - (bThick * 2), lineHeight);
			LineBottomTitle = new UILine(Game, lineRectf)
			{
				CornerRadius = 0f,
				BorderColor = Color.Transparent,
				LineColor = PlatformSpec.UITextColor,
				BgColor = Color.Transparent
			};
			LineBottomTitle.Initialize();
			LineBottomTitle.DrawOrder = 102;
			Game.Components.Add(LineBottomTitle);

			// Frames begin after margin, title, margin, a second title-height band and another
			// margin.
			var frameBegPosY = ItemsRectf.Y + margin + realTitleHeight + margin + realTitleHeight + margin;

			BlockDoubleClickTimer = new FloatAnimation();

			// From here on Rectf and ItemsRectf are in screen pixels; the title and line
			// components already hold their own unscaled rectangles.
			Rectf = Rectf.Scale(PlatformSpec.Scale);
			ItemsRectf = ItemsRectf.Scale(PlatformSpec.Scale);
			// Converts the frame start into an offset from the top of the items area, which equals
			// (3 × ItemsMargin + 1.5 × SliderHeight) × Scale, the same value ReSize passes;
			// CalcFrames must run before the render targets below because it sets ItemSize.
			CalcFrames(frameBegPosY * PlatformSpec.Scale - ItemsRectf.Y);
			LstTextures = new List<Texture2D>();
			for (int i = 0; i < LstTexturesPath.Count; i++)
			{
				Texture2D t = null;
				if (TextureMap != null)
					TextureMap.GetTexture(out t, LstTexturesPath[i], 1);
				else
					XnaHelper.LoadTexture(out t, LstTexturesPath[i], true, false, false, false, true);
				LstTextures.Add(t);
			}
			// The texture map is only needed for the lookups above and is released once all
			// textures are fetched.
			if (TextureMap != null)
			{
				TextureMap.Unload();
				TextureMap = null;
			}
			RT2dControl = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)Rectf.Width, (int)Rectf.Height);
			RT2dItems = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)(Rectf.Width - (Padding.Left + Padding.Right)), (int)(Rectf.Height - (Padding.Top + Padding.Bottom)));
			RT2dItemsBg = XnaHelper.CreateRenderTarget(GraphicsDevice, RT2dItems.Width, RT2dItems.Height);
			RT2dSelectedItemBg = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ItemSize.Width, (int)ItemSize.Height);
			RT2dItemBg = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ItemSize.Width, (int)ItemSize.Height);
			Text2dPoint = XnaHelper.CreateTexture2d(GraphicsDevice, 1, 1);
			// A packed value of -1 sets every channel to full, giving an opaque white pixel that
			// DrawItems stretches to fill an item in Full border mode.
			Text2dPoint.SetData<int>(new int[] { -1 });
			XnaHelper.LoadTexture(out Text2dProIcon, "Content/ComponentIcons/proIcon.png", true, false, false, false, true);
			Text2dProIconOrigin = new Vector2(Text2dProIcon.Width / 2f, Text2dProIcon.Height / 2f);
			// Scales the badge to a quarter of the item width, e.g. item width 200 and badge width
			// 100 give 0.5, so it is drawn 50 pixels wide.
			Text2dProIconScale = ItemSize.Width / 4 / Text2dProIcon.Width;

			ItemSizeV = new Vector2(ItemSize.Width, ItemSize.Height);
			ItemSizeOrigin = new Vector2(ItemSize.Width / 2f, ItemSize.Height / 2f);
			Rectf_Location = Rectf.Location;
			RT2dItemsLocation = Rectf.Location + new Vector2(Padding.Left, Padding.Top);
			ItemsRectf_Location = ItemsRectf.Location;
			//Calculate TextScale
			var size = LoaddedEffects.Font9.MeasureString(FullText);
			TextScale = ItemSize.Width / size.X;
			Font = LoaddedEffects.GetFont(size.Y * TextScale);
			size = Font.MeasureString(FullText);
			TextScale = ItemSize.Width / size.X;
			// For example item height 200 and IconCenter 4 give 100 − 50 = 50, so the icon centre
			// is drawn 50 pixels above the frame centre.
			YOriginTexture = ItemSizeOrigin.Y - ItemSize.Height / IconCenter;
			YOriginText = ItemSizeOrigin.Y - ItemSize.Height / TextCenter;
			LoadingAnimation = new FloatAnimation();
			//Bg
			GraphicsDevice.SetRenderTarget(RT2dControl);
			DrawBg();
			GraphicsDevice.SetRenderTarget(null);
			//ItemsBg RT2d
			DrawItemsBg();
			GraphicsDevice.SetRenderTarget(null);
			//ItemBg RT2d
			DrawItemBg();
			//Items RT2d
			GraphicsDevice.SetRenderTarget(RT2dItems);
			DrawItems();
			GraphicsDevice.SetRenderTarget(null);
			DrawSelectedItemBg();
			GraphicsDevice.SetRenderTarget(null);
			base.LoadContent();
		}
		/// <summary>
		/// Overrides the current Rectf
		/// </summary>
		/// <param name="rectf"></param>
		public void ReSize(Rectanglef rectf)
		{
			// Expects an unscaled rectangle and a component that has already loaded, since the
			// existing render targets are disposed and rebuilt at the new size.
			Rectf = rectf.Scale(PlatformSpec.Scale);
			ItemsRectf = new Rectanglef(Padding.Left + Rectf.X, Padding.Top + Rectf.Y,
				Rectf.Width - (Padding.Left + Padding.Right), Rectf.Height - (Padding.Top + Padding.Bottom));
			// The same frame offset LoadContent derives from the title layout, written out
			// directly.
			CalcFrames((PlatformSpec.ItemsMargin * 3 + PlatformSpec.SliderHeight * 0.75f * 2) * PlatformSpec.Scale);
			RT2dControl.Dispose(); RT2dControl = null;
			RT2dControl = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)Rectf.Width, (int)Rectf.Height);
			RT2dItems.Dispose(); RT2dItems = null;
			RT2dItems = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ItemsRectf.Width, (int)ItemsRectf.Height);
			RT2dItemsBg.Dispose(); RT2dItemsBg = null;
			RT2dItemsBg = XnaHelper.CreateRenderTarget(GraphicsDevice, RT2dItems.Width, RT2dItems.Height);
			RT2dSelectedItemBg.Dispose(); RT2dSelectedItemBg = null;
			RT2dSelectedItemBg = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ItemSize.Width, (int)ItemSize.Height);
			RT2dItemBg.Dispose(); RT2dItemBg = null;
			RT2dItemBg = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ItemSize.Width, (int)ItemSize.Height);
			ItemSizeV = new Vector2(ItemSize.Width, ItemSize.Height);
			ItemSizeOrigin = new Vector2(ItemSize.Width / 2f, ItemSize.Height / 2f);
			Rectf_Location = Rectf.Location;
			RT2dItemsLocation = Rectf.Location + new Vector2(Padding.Left, Padding.Top);
			ItemsRectf_Location = ItemsRectf.Location;
			//Calculate TextScale
			var size = LoaddedEffects.Font9.MeasureString(FullText);
			TextScale = ItemSize.Width / size.X;
			Font = LoaddedEffects.GetFont(size.Y * TextScale);
			size = Font.MeasureString(FullText);
			TextScale = ItemSize.Width / size.X;
			//update RT2ds
			GraphicsDevice.SetRenderTarget(RT2dControl);
			DrawBg();
			GraphicsDevice.SetRenderTarget(null);
			DrawItemsBg();
			GraphicsDevice.SetRenderTarget(null);
			DrawItemBg();
			// Update only the Items RT2d
			RenderButtons();
			DrawSelectedItemBg();
			GraphicsDevice.SetRenderTarget(null);
		}
		/// <summary>
		/// Update the buttons RenderTarget2D
		/// </summary>
		public void RenderButtons()
		{
			// Redraws every icon, badge and title into RT2dItems using the current frames, font
			// and ItemBorderMode.
			GraphicsDevice.SetRenderTarget(RT2dItems);
			DrawItems();
			GraphicsDevice.SetRenderTarget(null);
		}
		/// <summary>
		/// Shared by the open and close animations. Once a dispose animation has begun, later calls
		/// are ignored so the teardown cannot be replaced; the component is forced enabled and
		/// visible so Update and Draw keep running during the animation.
		/// </summary>
		void SetMatrixAnimation(AnimationFunction sAnimFunc, AnimationFunction tAnimFunc,
			float sFrom, float sTo, Vector2 tFrom, Vector2 tTo, float duralation, float delay, bool isHide = false, bool isDispose = false)
		{
			if (IsDisposing)
				return;
			if (isDispose)
				IsDisposing = true;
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
			// While the slide runs, the scale is applied about the middle of the top edge: shift
			// that point to the origin, scale, shift back, then add the slide offset.
			if (TransformAnimation.IsAnimation)
			{
				var sc = 0f;
				if (ScaleAnimation.IsAnimation)
					sc = ScaleAnimation.Update(gameTime);
				// A scale of 0, which is also what results once the scale animation has stopped,
				// falls back to the slide alone, so the component is never drawn collapsed to
				// nothing.
				if (sc != 0)
				{
					var tr = TransformAnimation.Update(gameTime);
					MatrixComponentAnimation =
						Matrix.CreateTranslation(new Vector3(-(Rectf.X + Rectf.Width / 2), -Rectf.Y, 0)) *
						Matrix.CreateScale(new Vector3(sc, sc, 1)) *
						Matrix.CreateTranslation(new Vector3((Rectf.X + Rectf.Width / 2), Rectf.Y, 0)) *
						Matrix.CreateTranslation(new Vector3(tr.X, tr.Y, 0));
				}
				else
					MatrixComponentAnimation = Matrix.CreateTranslation(new Vector3(TransformAnimation.Update(gameTime), 1));
			}
			else
			{
				// The slide finishing ends the animation; a hide then disables the component and a
				// dispose tears it down through Unload.
				IsComponentAnimation = false;
				if (IsHide)
				{
					Enabled = false;
					Visible = false;
				}
				if (IsDispose)
					Unload();
			}
		}
		public void ComponentOpenAnimation()
		{
			// Stopping the click blocker lets the first tap after opening register at once.
			BlockDoubleClickTimer.Stop();
			// Each part starts offset so its top edge lies at the bottom of the screen; for
			// example screen height 1280 and Rectf.Y 800 start it 480 pixels lower, then it
			// springs to its place.
			SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1,
				new Vector2(0, PlatformSpec.RealResolution.Height - Rectf.Y), Vector2.Zero, Duralation, Delay);
			LineBottomTitle.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1,
				new Vector2(0, PlatformSpec.RealResolution.Height - LineBottomTitle.Rectf.Y), Vector2.Zero, Duralation, Delay);
			TextViewTitle.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1,
				new Vector2(0, PlatformSpec.RealResolution.Height - TextViewTitle.Rectf.Y), Vector2.Zero, Duralation, Delay);
		}
		public void ComponentCloseAnimation(bool isDispose = true)
		{
			// Closing uses a fixed short time instead of Duralation; the list shrinks to 0.9 and
			// the title parts to 0.8 while sliding down.
			float animTime = 0.4f;
			SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.9f,
				Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - Rectf.Y), animTime, Delay, isHide: true, isDispose: isDispose);
			TextViewTitle.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 
				1, 0.8f , Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - TextViewTitle.Rectf.Y), animTime, Delay, isHide: true, isDispose: isDispose);
			LineBottomTitle.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 
				1, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - LineBottomTitle.Rectf.Y), animTime, Delay, isHide: true, isDispose: isDispose);
		}
		public override void Update(GameTime gameTime)
		{
			// The animation advances even while disposing, so the close can finish and call
			// Unload.
			if (IsComponentAnimation)
				ComponentAnimation(gameTime);

			if (IsDisposing)
				return;
			if (BlockDoubleClickTimer.IsAnimation)
				BlockDoubleClickTimer.Update(gameTime);
			// The shared touch collection is handled once per new snapshot; an unchanged index
			// means this snapshot was already processed.
			if (TCollectionIndex != LoaddedEffects.TCollectionIndex)
				TCollectionIndex = LoaddedEffects.TCollectionIndex;
			else
				return;
			TCollection = LoaddedEffects.TCollection;
			// A touch is tracked if it starts inside the items area or the gesture is already
			// captured, so a finger dragged outside keeps being followed until release.
			if (TCollection.Count > 0 && !IsDontTouch && (IsTouchCaptured || ItemsRectf.Contains(TCollection[0].Position)))
			{
				TouchLoc = TCollection[0];
				PrevLoc = new TouchLocation();
				// No previous location means this is the first contact of the touch, which begins
				// a gesture.
				isDragStarted = !TouchLoc.TryGetPreviousLocation(out PrevLoc);

				// A press and release reported together in one snapshot counts as a tap: it begins
				// the gesture here and, because capture is now set, also completes it below, so
				// CheckButtonPressed runs twice, first to remember the start item and then to
				// raise the click.
				if (!isDragStarted && IsTouchCaptured == false &&
					PrevLoc.State == TouchLocationState.Pressed && TouchLoc.State == TouchLocationState.Released)
				{
					isDragStarted = true;
					IsTouchCaptured = true;
				}

				isDrag = !isDragStarted && IsTouchCaptured &&
					(PrevLoc.State == TouchLocationState.Moved || PrevLoc.State == TouchLocationState.Pressed);
				isDragComplated = TouchLoc.State == TouchLocationState.Released && IsTouchCaptured == true;

				if (isDragStarted)
				{
					IsTouchCaptured = true;
					CheckButtonPressed();
				}
				if (isDrag)
				{
					// A drag only re-tests the frames when the finger actually moved.
					if (TouchLoc.Position != PrevLoc.Position)
						CheckButtonPressed();
				}
				if (isDragComplated)
				{
					IsTouchCaptured = false;
					CheckButtonPressed();
				}
				base.Update(gameTime);
			}
		}

		private void CheckButtonPressed()
		{
			// Converts the touch point into items-area coordinates, the space the Frames
			// rectangles use.
			var pZero = new Vector2(TouchLoc.Position.X - Rectf.X - Padding.Left, TouchLoc.Position.Y - Rectf.Y - Padding.Top);
			var lastIndex = SelectedIndex;
			// Clearing first means a touch over no frame leaves nothing selected.
			if (IsUnselectItemIsPointOutSide)
				SelectedIndex = -1;
			bool itemSelected = false;
			for (var i=0;i<Frames.Length;i++)
			{
				if (Frames[i].Contains(pZero))
				{
					// Remembers the item the gesture started on, so a click is raised only if the
					// release happens over that same item.
					if (isDragStarted)
						DragStartedIndex = i;
					itemSelected = true;
					// ItemSelected fires only when the touched frame differs from the selection
					// before this call.
					if (lastIndex != i)
					{
						if (ItemSelected != null)
							ItemSelected(this, new ItemSelectedEventArgs() { Index = i, LastIndex = lastIndex });
					}
					SelectedIndex = i;
					break;
				}
			}
			if (isDragComplated && DragStartedIndex == SelectedIndex)
			{
				// A click within BlockMultiTouchDuralation of the previous one is dropped, and the
				// method returns here without running the unselect step below.
				if (BlockDoubleClickTimer.IsAnimation)
					return;
				BlockDoubleClickTimer.Init(0, 100, Linear.EaseNone, BlockMultiTouchDuralation);
				if (ItemClicked != null)
					ItemClicked(this, new ItemSelectedEventArgs() { Index = SelectedIndex });
			}
			if (IsUnselectItemIsPointOutSide && isDragComplated && itemSelected == false)
			{
				if (ItemSelected != null)
					ItemSelected(this, new ItemSelectedEventArgs() { Index = -1, LastIndex = SelectedIndex });
				SelectedIndex = -1;
			}
		}
		/// <summary>
		/// Only -1 or a valid frame index may be passed, because Draw reads Frames[SelectedIndex]
		/// for any other value; no event is raised.
		/// </summary>
		public void SetSelectedIndex(int index)
		{
			SelectedIndex = index;
		}

		private void CalcFrames(float addY)
		{
			// Vertical space taken by the borders and item margins, split evenly above and below
			// the frames.
			var margin = (BorderThickness * 2 + PlatformSpec.ItemsMargin * 2) * PlatformSpec.Scale;
			var width = ItemsRectf.Width;
			var height = ItemsRectf.Height - margin - (addY / 2);
			var bucketsCount = LstTitles.Count;
			// Buttons take 1/1.125 of the width and the rest is shared by n + 1 equal gaps. For
			// width 900 and four titles: button width 200, gap (900 − 800) / 5 = 20, so frames
			// start at 20, 240, 460 and 680 plus BorderThickness.
			var bWidth = width / (bucketsCount * 1.125f);
			var bMargin = ((width - (bWidth * bucketsCount)) / (bucketsCount + 1));
			// Half of the vertical margin plus the offset below the title moves the row down under
			// the title and line.
			var posY = (margin + addY) / 2;
			ItemSize = new Sizef(bWidth, height);
			for (int i = 0; i < bucketsCount; i++)
			{
				var rectf = new Rectanglef(BorderThickness + (i + 1) * bMargin + i * bWidth, posY, bWidth, height);
				Frames[i] = rectf;
			}
		}
		public override void Draw(GameTime gameTime)
		{
			// Only Enabled is checked, so a component that is disabled but visible draws nothing.
			if (!Enabled)
				return;
			if (IsComponentAnimation)
				SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, null, null, null, null, MatrixComponentAnimation);
			else
				SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
			SBatch.Draw(RT2dControl, Rectf_Location, Color.White);
			SBatch.Draw(RT2dItemsBg, ItemsRectf_Location, Color.White);
			// Layer order: control background, panel, selected highlight at its frame, then the
			// icons and text on top.
			if (SelectedIndex != -1)
				SBatch.Draw(RT2dSelectedItemBg, ItemsRectf_Location + Frames[SelectedIndex].Location, Color.White);
			SBatch.Draw(RT2dItems, ItemsRectf_Location, Color.White);
			SBatch.End();
			base.Draw(gameTime);
		}
		private void DrawBg()
		{
			GraphicsDevice.Clear(BgColor);
		}
		private void DrawItemsBg()
		{
			GraphicsDevice.Clear(Color.Transparent);
			XnaHelper.DrawItemsBg(ref RT2dItemsBg,
				ItemsRectf.Width, ItemsRectf.Height, CornerRadius,
				 BorderThickness, ItemsBgColor, BorderColor, null);
		}
		private void DrawItemBg()
		{
			GraphicsDevice.Clear(Color.Transparent);
			XnaHelper.DrawItemsBg(ref RT2dItemBg,
				ItemSize.Width, ItemSize.Height, ItemsCornerRadius,
				ItemsBorderThickness, ItemBgColor, ItemBorderColor, null);
		}
		private void DrawSelectedItemBg()
		{
			GraphicsDevice.Clear(Color.Transparent);
			XnaHelper.DrawItemsBg(ref RT2dSelectedItemBg,
				ItemSize.Width, ItemSize.Height, ItemsCornerRadius,
				 ItemsBorderThickness, SelectedItemBgColor, SelectedItemBorderColor, null);
		}
		private void DrawItems()
		{
			GraphicsDevice.Clear(Color.Transparent);
			var itemRot = 0f;
			var itemScale = Vector2.One;
			var itemColor = Color.White;
			for (int i = 0; i < Frames.Length; i++)
			{
				var text = LstTitles[i];
				Rectanglef frame = Frames[i];
				var framePos = Frames[i].Location + new Vector2(frame.Width / 2, frame.Height / 2);
				SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
				// Fits the icon inside the item keeping its aspect ratio, then applies IconScale;
				// for a 200×300 item and a 100×50 texture the fit is min(2, 6) = 2, and IconScale
				// 0.5 makes it 1.
				var contentImageRatio = Math.Min(ItemSize.Width / LstTextures[i].Width, ItemSize.Height / LstTextures[i].Height);
				contentImageRatio *= IconScale;
				// Converts YOriginTexture from screen pixels into texture pixels, so moving the
				// origin down by that amount raises the drawn icon by exactly YOriginTexture on
				// screen.
				float originHCenterAddetionRatio = this.YOriginTexture / contentImageRatio / LstTextures[i].Height;
				var originPos = new Vector2(LstTextures[i].Width / 2f, (LstTextures[i].Height / 2f) + LstTextures[i].Height * originHCenterAddetionRatio);
				if (this.ItemBorderMode == ItemBorderModes.Full)
					SBatch.Draw(Text2dPoint, framePos, null, itemColor, itemRot,
					new Vector2(0.5f, 0.5f), new Vector2(ItemSize.Width * itemScale.X, ItemSize.Height * itemScale.Y),
					SpriteEffects.None, 0);
				else
				{
					// The batch is restarted around the item background drawn from a render
					// target.
					SBatch.End();
					SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
					SBatch.Draw(RT2dItemBg, framePos, null, itemColor, itemRot, this.ItemSizeOrigin, itemScale,
						SpriteEffects.None, 0);
					SBatch.End();
					SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
				}
				SBatch.Draw(LstTextures[i], framePos, null, 
					Color.White, itemRot, originPos, contentImageRatio * itemScale,
					 SpriteEffects.None, 0);
				// When IsShowProIcon is set it must have an entry for every item. The origin is
				// given in badge pixels so its scaled value equals 0.84 of the item half-size,
				// placing the badge's top-left 84% of the way from the frame centre to the frame's
				// top-left corner.
				if (IsShowProIcon != null && IsShowProIcon[i] == true)
					SBatch.Draw(Text2dProIcon, framePos, null, Color.White, itemRot, (ItemSizeOrigin * 0.84f) / Text2dProIconScale,
						Text2dProIconScale * itemScale, SpriteEffects.None, 0);
				SBatch.End();
				SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
				var scale = this.TextScale;
				var realTextSize = Font.MeasureString(text) * scale;
				string[] txtRows = new[] { text };
				string[] strings = null;
				float[] realLengths = null;
				// Titles wider than 95% of the item are wrapped by words; each word is measured
				// with two trailing spaces to leave room between words.
				if (realTextSize.X > ItemSize.Width * 0.95f)
				{
					strings = text.Split(' ');
					realLengths = new float[strings.Length];
					for (int j = 0; j < strings.Length; j++)
						realLengths[j] = Font.MeasureString(strings[j] + "  ").X * scale;
					var lstBuf = new List<string>();
					var lstRowsLen = new List<int>();
					int currLen = 0;
					int currRowIndex = 1;
					var width = ItemSize.Width * 0.95f;
					for (int j = 0; j < strings.Length; j++)
					{
						if (realLengths[j] > width)
						{
							lstRowsLen.Add(0);
							currRowIndex += 1;
							currLen = 0;
							width = ItemSize.Width * 0.95f;
						}
						else
						{
							// Each lstRowsLen entry is the number of words in a row minus one. A
							// word that does not fit in the remaining width opens a new row and
							// resets the width to the full item width. For example, with a width
							// of 100 and three 40-wide words, the rows become [1, 0], giving "aa
							// bb " and "cc ".
							if (lstRowsLen.Count < currRowIndex)
								lstRowsLen.Add(0);
							else
								lstRowsLen[lstRowsLen.Count - 1] += 1;
							width -= realLengths[j];
							currLen += 1;
						}
					}
					txtRows = new string[lstRowsLen.Count];
					var adder = 0;
					var iter = 0;
					foreach (var rowCount in lstRowsLen)
					{
						// Rebuilds the rows by consuming rowCount + 1 words from the split list,
						// in order.
						for (int j = 0; j < rowCount + 1; j++)
						{
							txtRows[iter] += strings[adder] + " ";
							adder += 1;
						}
						iter += 1;
					}
				}
				// At most two rows are kept; when more exist, the second row gets an ellipsis.
				if (txtRows.Length > 2)
					txtRows = new[] { txtRows[0], txtRows[1] + "..." };
				var txtThade = 0.5f;
				if (txtRows.Length != 0)
					txtThade = 0.4f;
				// The start position is lowered in proportion to the number of extra rows, using
				// the height of the whole title measured at TextScale.
				Vector2 txtPos = new Vector2(framePos.X, framePos.Y + (realTextSize.Y * txtThade) * (txtRows.Length - 1));
				for (int j = 0; j < txtRows.Length; j++)
				{
					// Rows are drawn from last to first; row j is raised by its growing origin
					// below, so each earlier row lands above the later one.
					var txt = txtRows[txtRows.Length - 1 - j].Trim();
					realTextSize = Font.MeasureString(txt);
					var widthScale = 1f;
					var isMoreRows = txtRows.Length > 1;
					if (realTextSize.X > ItemSize.Width * 0.95f)
					{
						// With several rows, an overlong row is squeezed horizontally; a single
						// row is cut down instead.
						if (isMoreRows)
							widthScale = (ItemSize.Width * 0.95f) / realTextSize.X;
						else
						{
							float maxW = ItemSize.Width * 0.95f;
							if (realTextSize.X > maxW)
								for (int k = txt.Length - 1; k > 0; k--)
								{
									// Drops two characters at a time until the text fits, then
									// drops two more and appends an ellipsis.
									if (Font.MeasureString(txt).X > maxW)
										txt = txt.Substring(0, Math.Max(0, txt.Length - 2));
									else
									{
										txt = txt.Substring(0, Math.Max(0, txt.Length - 2)) + "...";
										realTextSize = Font.MeasureString(txt);
										break;
									}
								}
						}
					}
					// Growing the measured height by 1.8 line heights per step spaces the rows 0.9
					// line heights apart once the origin takes half of it.
					realTextSize.Y += realTextSize.Y * 1.8f * j;
					// Dividing by the draw scale keeps the YOriginText offset at the same number
					// of screen pixels whatever the font scale.
					originHCenterAddetionRatio = YOriginText / scale / realTextSize.Y;
					originHCenterAddetionRatio /= widthScale;
					var originCurPos = new Vector2(realTextSize.X / 2, realTextSize.Y / 2 + realTextSize.Y * originHCenterAddetionRatio);
					SBatch.DrawString(Font, txt, txtPos, TextColor, itemRot, originCurPos, scale * itemScale * widthScale, SpriteEffects.None, 0);
				}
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
		private void ClearAllDelegatesOfTheEventHandler()
		{
			// GetInvocationList returns a separate array, so removing handlers while looping over
			// it is allowed.
			if (ItemSelected != null)
				foreach (var d in ItemSelected.GetInvocationList())
				{ ItemSelected -= (EventHandler<ItemSelectedEventArgs>)d; }
			if (ItemClicked != null)
				foreach (var d in ItemClicked.GetInvocationList())
				{ ItemClicked -= (EventHandler<ItemSelectedEventArgs>)d; }
		}
		/// <summary>
		/// Final teardown: takes the component out of the game, stops the timers, drops all event
		/// handlers and disposes every render target and loaded item texture; after this the
		/// component cannot be drawn or resized.
		/// </summary>
		public void Unload()
		{
			Enabled = false;
			Visible = false;
			Game.Components.Remove(this);
			BlockDoubleClickTimer.Unload();
			ClearAllDelegatesOfTheEventHandler();

			LoadingAnimation.Unload();


			if (TransformAnimation != null)
				TransformAnimation.Unload();
			if (ScaleAnimation != null)
				ScaleAnimation.Unload();

			RT2dControl.Dispose(); RT2dControl = null;
			RT2dItems.Dispose(); RT2dItems = null;
			RT2dItemsBg.Dispose(); RT2dItemsBg = null;
			RT2dItemBg.Dispose(); RT2dItemBg = null;
			RT2dSelectedItemBg.Dispose(); RT2dSelectedItemBg = null;
			Text2dPoint.Dispose(); Text2dPoint = null;
			// Walks backwards so RemoveAt does not shift the items still to be visited.
			for (int i = LstTextures.Count - 1; i >= 0; i--)
			{ LstTextures[i].Dispose(); LstTextures[i] = null; LstTextures.RemoveAt(i); }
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
