/*
 * Implements a horizontally scrolling list control for an XNA game, in which each item shows a
 * shared icon texture blended through a shader with its own texture, intensity and pass, plus a
 * title underneath. LoadContent or ReInit loads the textures and derives the layout: item stride,
 * scroll bounds, slider thumb and font scale. It then pre-renders the frame and the item
 * background into render targets. Update advances the horizontal scroll (Transform.X) and the
 * vertical slide (Transform.Y) and turns the first touch into drag, fling, snap and tap selection.
 * Draw re-renders the items target only when a change flagged it, then composites the targets.
 */
namespace XnaUI {

using System;
using System.Collections.Generic;
using XNAAnimation;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using SharedClasses;

/// <summary>
/// A drawable component whose items lie on one horizontal strip at a stride of ItemSize.Width +
/// ItemLeftMargin. Transform.X shifts that strip inside the padded items area. All public layout
/// fields (ItemSize, ItemLeftMargin, Padding, IconScale, IconCenter, TextCenter, modes, colors,
/// per-item lists) must be set before LoadContent runs, because LoadContent derives cached values
/// from them once.
/// </summary>
public class UIListView_TextureBlend : DrawableGameComponent {
	/// <summary>
	/// When true, a completed tap in Zero transform mode that lands outside every item sets
	/// SelectedIndex to -1; when false such a tap leaves the selection unchanged.
	/// </summary>
	public bool IsUnselectItemIsPointOutSide = false;

	/// <summary>
	/// When true, items are drawn through the fast-blur blend effect while the scroll animation
	/// runs, instead of the plain blend effect.
	/// </summary>
	public  bool AnimationBlurEffect = false;
	/// <summary>
	/// Minimum last-frame horizontal drag delta, in pixels, that turns a release into a fling in
	/// every select mode except OnlyAnimationNear.
	/// </summary>
	private readonly float AnimationMinDistance = PlatformSpec.GetScaledSizeIfDemo(PlatformSpec.AnimationMinDistance * PlatformSpec.Scale);
	/// <summary>
	/// Fling threshold used only in OnlyAnimationNear mode; there a delta equal to the threshold
	/// also counts.
	/// </summary>
	private readonly float AnimationNearMinDistance = PlatformSpec.GetScaledSizeIfDemo(PlatformSpec.AnimationNearMinDistance * PlatformSpec.Scale);
	/// <summary>
	/// Touch travel below this value counts as a tap. In Zero mode a tap selects an item, and
	/// travel beyond it cancels the press highlight.
	/// </summary>
	private readonly float SliderMoventmentClickTolerance = PlatformSpec.ClickTolerance;

	//		Private Fields
	private SpriteBatch SBatch;
	/// <summary>
	/// Whole control: background fill and border, drawn once by DrawBg and redrawn only on resize
	/// or ReInit.
	/// </summary>
	private RenderTarget2D RT2dControl;
	/// <summary>
	/// Padded items area that DrawListItems repaints whenever IsRenderListItems is set.
	/// </summary>
	private RenderTarget2D RT2dItems;
	/// <summary>
	/// One item background of ItemSize, drawn once by DrawItemBg and reused for every item when
	/// ItemBorderMode is not Full.
	/// </summary>
	private RenderTarget2D RT2dItemBg;
	/// <summary>
	/// 1x1 texture that is stretched and tinted to paint solid rectangles: the border, the
	/// Full-mode item background and the slider thumb.
	/// </summary>
	private Texture2D Text2dPoint;
	private Texture2D Text2dItem;
	private Effect EffTextureBlend;
	private Effect EffCornerRadiusImage;
	private Effect EffFastBlurTextureBlend;
	private SpriteFont Font;

	/// <summary>
	/// Set when the thumb would be narrower than the control, meaning the titles do not all fit in
	/// view.
	/// </summary>
	private bool IsSliderNeeded;
	/// <summary>
	/// Thumb width = control width × visible strides ÷ title count. For example, width 400 with 4
	/// strides visible and 8 titles gives 200.
	/// </summary>
	private float ThumbSize;

	/// <summary>
	/// X is the strip's horizontal offset inside RT2dItems, kept within [MaxTransformX,
	/// MinTransformX] while dragging. Y is the vertical slide offset driven by LoadingAnimation.
	/// </summary>
	Vector2 Transform = Vector2.Zero;

	private List<string> LstLookUpsPath;
	private string Text2dItemPath;
	
	/// <summary>
	/// Index highlighted while a finger is down on an item in Zero mode; -1 when nothing is
	/// pressed.
	/// </summary>
	private int SelectingIndex = -1;

	/// <summary>
	/// Set after a fling so that, when the fling animation finishes, TAnimation_Finished starts a
	/// snap to the nearest item; cleared when that snap starts.
	/// </summary>
	private bool IsSelectNearValue = false;

	// Dragging
	private float LastDragDistance = 0.0f;
	/// <summary>
	/// Largest allowed Transform.X: the strip's left-most position.
	/// </summary>
	private float MinTransformX;
	/// <summary>
	/// Smallest allowed Transform.X: the strip scrolled fully left. Zero mode raises it to
	/// MinTransformX when everything fits.
	/// </summary>
	private float MaxTransformX;

	/// <summary>
	/// Backing field for IsDontTouch.
	/// </summary>
	private bool _IsDontTouch = false;

	private Vector2 DragStartPos;
	private Vector2 DragEndPos;
	/// <summary>
	/// Accumulated touch travel since the press, compared with SliderMoventmentClickTolerance to
	/// tell a tap from a drag.
	/// </summary>
	private float ClickDistance;
	/// <summary>
	/// Dirty flag. Draw repaints RT2dItems only while it is set and clears it afterwards, so every
	/// change to Transform or selection must set it.
	/// </summary>
	private bool IsRenderListItems = true;

	//		Touch Input
	private TouchCollection TCollection;
	/// <summary>
	/// The first touch of the current snapshot; only this one is handled.
	/// </summary>
	private TouchLocation TouchLoc;
	/// <summary>
	/// The previous state of TouchLoc, used to classify the touch as a start, a move or a release.
	/// </summary>
	private TouchLocation PrevLoc;

	private Vector2 RT2dControlLocation;
	private Vector2 RT2dItemsLocation;
	private Vector2 ItemSizeOrigin;
	private Vector2 ItemSizeV;

	private float ScaleText2dItem;
	private float ScaleText2dBorder;
	private Vector2 Text2DItemOrigin;
	private Vector2 Text2DItemBgPos;
	private Vector2 Text2DItemPos;

	/// <summary>
	/// Item stride: one item's width plus the gap that follows it.
	/// </summary>
	private float ItemSizeWidth_ItemLeftMargin;
	/// <summary>
	/// Fraction of a stride covered by the item itself. For example, 90 / 100 = 0.9; a touch whose
	/// fractional index exceeds this falls in the gap.
	/// </summary>
	private float ItemRatio;
	/// <summary>
	/// Half of ItemRatio, subtracted so that the center value measures item centers rather than
	/// left edges.
	/// </summary>
	private float ItemRatioOrigin;

	private Vector2 ItemsRectfSizeOrigin;
	
	/// <summary>
	/// (count - 1) / 2. For example, 8 titles give 3.5; it is used to express the center value
	/// relative to the middle item.
	/// </summary>
	private float LstTitlesCountCenter;

	/// <summary>
	/// Negated left padding. Subtracting it in the hit tests converts control-local X into
	/// items-target X.
	/// </summary>
	private Vector2 _Padding;

	/// <summary>
	/// Number of strides that fit across the items area. For example, 400 / 100 = 4; DrawListItems
	/// uses it to bound the visible range.
	/// </summary>
	private float Endf;
	/// <summary>
	/// Scale applied to Font so that FullText spans exactly the item width.
	/// </summary>
	private float TextScale;
	//		Needed Properties
	public bool IsTouchCaptured { get; private set; }
	public bool IsDisposing { get; private set; }
	/// <summary>
	/// Setting this to true also drops any capture, so a drag in progress receives no further moves
	/// or release.
	/// </summary>
	public bool IsDontTouch {
		get { return this._IsDontTouch; }
		set {
			this._IsDontTouch = value;
			if (this._IsDontTouch) {
				this.IsTouchCaptured = false;
			}

		}
	}

	/// <summary>
	/// Per-item blend textures, index-aligned with LstTitles. Either they are supplied to the
	/// constructor or LoadContent and ReInit load them from LstLookUpsPath; Unload disposes them in
	/// both cases.
	/// </summary>
	public List<Texture2D> LstTextures { get; private set; }
	public List<string> LstTitles { get; private set; }
	//		Public Properties
	public FloatAnimation TAnimation { get; private set; }
	/// <summary>
	/// Vertical slide-in/slide-out animation. Update copies its value into Transform.Y, and its
	/// Finished event hides or unloads the control.
	/// </summary>
	public FloatAnimation LoadingAnimation { get; private set; }
	public Rectanglef Rectf { get; private set; }
	public Rectanglef ItemsRectf { get; private set; }
	/// <summary>
	/// Selected item index; -1 means no selection.
	/// </summary>
	public int SelectedIndex { get; private set; }
	/// <summary>
	/// Last value computed by CalcCenterSliderValue: the fractional index at the view center, or
	/// that index relative to the middle item.
	/// </summary>
	public float Value { get; private set; }

	//		Public Fields
	public float 
		TextCenter, IconCenter, IconScale, BorderThickness;

	
	/// <summary>
	/// Duration passed to every scroll and slide animation.
	/// </summary>
	public float MaxDuralation;


	public Color 
		ItemBgColor, 
		BorderColor, 
		ItemSelectedBgColor, 
		ControlBgColor,
		TextColor;

	public float ItemLeftMargin;
	public Margin Padding;
	public Sizef ItemSize;
	public float ItemsCornerRadius;
	/// <summary>
	/// When set before LoadContent or ReInit, the icon texture is cropped to a centered square and
	/// rounded by the corner-radius effect.
	/// </summary>
	public bool IsRenderPreviewAsCircle; //1.01.2015
	public ItemBorderModes ItemBorderMode;
	public SliderSelectModes SliderSelectMode;

	public SliderTransformModes SliderTransformMode;
	/// <summary>
	/// Transform applied to the whole control in Draw while IsComponentAnimation is set, rebuilt
	/// each frame by ComponentAnimation.
	/// </summary>
	public Matrix MatrixComponentAnimation;
	public bool IsComponentAnimation = false;

	/// <summary>
	/// Per-item effect intensity, indexed like LstTitles; it must have an entry for every item that
	/// is drawn.
	/// </summary>
	public List<float> LstIntensities;
	/// <summary>
	/// Per-item effect pass index, indexed like LstTitles. Each entry must be a valid pass of both
	/// blend effects.
	/// </summary>
	public List<int> LstBlendingModes;

	private FloatAnimation ScaleAnimationComp;
	private Vector2Animation TransformAnimationComp;

	/// <summary>
	/// IsHide and IsDispose record what ComponentAnimation should do once the transform animation
	/// ends.
	/// </summary>
	private bool IsHide = false, IsDispose = false;
	
	//		Constructor
	public UIListView_TextureBlend(Game game, Rectanglef rect, List<string> lstTitles, List<string> lstLookUpsPath, string text2dItemPath, int  selectedIndex) :
		base(game) {

		// Keeps the asset paths; LoadContent loads the icon and the per-item textures from them.
		this.Rectf = rect.Scale(PlatformSpec.Scale);
		this.LstTitles = lstTitles;

		this.LstLookUpsPath = lstLookUpsPath;
		this.Text2dItemPath = text2dItemPath;

		this.SelectedIndex = selectedIndex;
	}

	/// <summary>
	/// Takes already-loaded textures instead of paths. LstLookUpsPath stays null, so ReInit, which
	/// loads from paths, expects to be given them.
	/// </summary>
	public UIListView_TextureBlend(Game game, Rectanglef rect, List<string> lstTitles, List<Texture2D> lstTextures, Texture2D text2dItem, int selectedIndex) :
		base(game) {

		this.Rectf = rect.Scale(PlatformSpec.Scale);
		this.LstTitles = lstTitles;
		this.LstTextures = lstTextures;

		this.Text2dItem = text2dItem;

		this.SelectedIndex = selectedIndex;
	}

	//		INIT
	public override void Initialize () {
		base.Initialize();
	}

	/// <summary>
	/// Layout derivation order matters. SBatch and the effects must exist before
	/// RenderPreviewAsCircle. The icon texture must exist before its scale is computed. TAnimation
	/// must exist before SelectValue, which stops it.
	/// </summary>
	protected override void LoadContent() {
		this.SBatch = (SpriteBatch)this.Game.Services.GetService(typeof(SpriteBatch));

		ItemSizeWidth_ItemLeftMargin = this.ItemSize.Width + this.ItemLeftMargin;

		// Visible strides = padded width ÷ stride. For example, (400 - 0) / 100 = 4.
		this.Endf = (this.Rectf.Width - (this.Padding.Left + this.Padding.Right)) / ItemSizeWidth_ItemLeftMargin;

		// Example: width 400 with Endf 4 and 8 titles gives 400 / (8 / 4) = 200, so the slider is
		// needed. With 3 titles it gives 533, which is at least the width, so there is no slider.
		ThumbSize = (float )this.Rectf.Width / ((float)this.LstTitles.Count / this.Endf);//это режем ширину слайдера
		if (ThumbSize >= this.Rectf.Width) {
			this.IsSliderNeeded = false;
		} else {
			this.IsSliderNeeded = true;
		}
		
		ItemSizeWidth_ItemLeftMargin = this.ItemSize.Width + this.ItemLeftMargin;
		this.Endf = (this.Rectf.Width - (this.Padding.Left + this.Padding.Right)) / ItemSizeWidth_ItemLeftMargin;

		this.RT2dControl = XnaHelper.CreateRenderTarget(this.GraphicsDevice, (int)this.Rectf.Width, (int)this.Rectf.Height);
		this.RT2dItems = XnaHelper.CreateRenderTarget(this.GraphicsDevice, (int)(this.Rectf.Width - (this.Padding.Left + this.Padding.Right)), (int)(this.Rectf.Height - (this.Padding.Top + this.Padding.Bottom)));

		this.RT2dItemBg = XnaHelper.CreateRenderTarget(this.GraphicsDevice, (int)this.ItemSize.Width, (int)this.ItemSize.Height);

		this.Text2dPoint = XnaHelper.CreateTexture2d(this.GraphicsDevice, 1, 1);
		// Fills the single pixel so that tinting it with any Color gives that color.
		this.Text2dPoint.SetData(new[]{-1});

		// A path is present only when the path-based constructor was used; otherwise Text2dItem
		// already holds the supplied texture.
		if (Text2dItemPath != null) {
			XnaHelper.LoadTexture(out this.Text2dItem, this.Text2dItemPath, true, false, false, false, true, false);
		}

		this.EffTextureBlend			= LoaddedEffects.TextureBlend;
		this.EffCornerRadiusImage		= LoaddedEffects.CornerRadiusImage;
		this.EffFastBlurTextureBlend = LoaddedEffects.FastBlurTextureBlend;


		if(IsRenderPreviewAsCircle){
			RenderPreviewAsCircle();
		}

		// Loads one texture per path, in path order, so texture i matches title i.
		if (LstTextures == null) {
			this.LstTextures = new List<Texture2D>();
			
			for (int i = 0; i < this.LstLookUpsPath.Count; i++) {
				Texture2D text2d = null; 
				XnaHelper.LoadTexture(out text2d, this.LstLookUpsPath[i], true, false, false, false, true, false);
				this.LstTextures.Add(text2d);
			}
		}		
		
		// Font fitting: measure FullText in the 9-point font, scale it to the item width, ask for
		// a font of that scaled height, then re-measure with the chosen font to get the final
		// scale. For example, 60×12 with an item width of 90 gives scale 1.5 and a request of 18.
		Vector2 size =  LoaddedEffects.Font9.MeasureString(FullText);
		TextScale = this.ItemSize.Width / size.X;
		Font = LoaddedEffects.GetFont(size.Y * TextScale);
		size = Font.MeasureString(FullText);
		TextScale = this.ItemSize.Width / size.X;

		this.ItemsRectf =  new Rectanglef(this.Padding.Left + this.Rectf.X, this.Padding.Top + this.Rectf.Y, this.Rectf.Width  - (Padding.Left + Padding.Right), this.Rectf.Height - (Padding.Top + Padding.Bottom));

		this.ItemSizeV = new Vector2(this.ItemSize.Width, this.ItemSize.Height);
		this.ItemSizeOrigin = new Vector2(this.ItemSize.Width / 2.0f, this.ItemSize.Height / 2.0f);

		// Fits the icon inside the item while keeping its aspect ratio. For example, a 90×120 item
		// and a 180×180 texture give min(0.5, 0.667) = 0.5.
		this.ScaleText2dItem = Math.Min(this.ItemSize.Width / this.Text2dItem.Width, this.ItemSize.Height / this.Text2dItem.Height);
		this.Text2DItemOrigin = new Vector2(this.Text2dItem.Width / 2.0f, this.Text2dItem.Height / 2.0f);

		this.ScaleText2dBorder = this.ScaleText2dItem;
		ScaleText2dItem *= this.IconScale;

		Text2DItemBgPos = Vector2.Zero;

		// Centers the icon horizontally and puts its center at ItemSize.Height / IconCenter, so
		// IconCenter 2 centers it vertically.
		this.Text2DItemPos = new Vector2(ItemSizeOrigin.X - Text2DItemOrigin.X * ScaleText2dItem, this.ItemSize.Height / this.IconCenter  - Text2DItemOrigin.Y * ScaleText2dItem);

		this.ItemRatio = this.ItemSize.Width / ItemSizeWidth_ItemLeftMargin;
		this.ItemRatioOrigin = this.ItemRatio / 2.0f;

		this.ItemsRectfSizeOrigin = new Vector2(this.ItemsRectf.Width / 2.0f, this.ItemsRectf.Height / 2.0f);

		this.LstTitlesCountCenter = (float)(LstTitles.Count - 1) / 2;
		this._Padding = new Vector2(-this.Padding.Left, 0);

		// Zero mode scrolls from the first item's left edge. With 8 items, stride 100, width 400
		// and margin 10: Min = 10, Max = -800 + 400 = -400. When the strip is narrower than the
		// view, Max is raised to Min and the list cannot scroll.
		if (this.SliderTransformMode == SliderTransformModes.Zero) {
			this.MinTransformX = this.ItemLeftMargin;
			this.MaxTransformX = -(this.LstTitles.Count * this.ItemSize.Width + this.LstTitles.Count * this.ItemLeftMargin) + this.ItemsRectf.Width;
			if (this.MaxTransformX > this.MinTransformX) {
				this.MaxTransformX = this.MinTransformX;
			}

			// Starts the strip two view-widths beyond the selected item's spot, on the side of the
			// shorter run, so the animated SelectValue below slides it in. For example, index 2 of
			// 8 gives 10 - 200 - 800 = -990.
			float tmpTransfromX = this.ItemSizeWidth_ItemLeftMargin * (float)this.SelectedIndex;
			float distance = this.MinTransformX - tmpTransfromX;

			if (((float)this.LstTitles.Count / 2.0f) > this.SelectedIndex) {
				distance -= this.ItemsRectf.Width * 2.0f;
			} else {
				distance += this.ItemsRectf.Width * 2.0f;
			}

			Transform.X = distance;
		} else {
			// Center mode bounds put the first item (Min) and the last item (Max) at the view
			// center. With width 400, item 90, margin 10 and 8 items: Min = 155 and Max = -790 +
			// 245 = -545, so item 7 sits at -545 + 700 = 155.
			MinTransformX = ItemsRectf.Width/2f - ItemSizeOrigin.X;
			float width = LstTitles.Count * ItemSize.Width + LstTitles.Count * ItemLeftMargin;
			width -= ItemLeftMargin;

			MaxTransformX = -width + ItemsRectf.Width/2f + ItemSizeOrigin.X;

			float tmpTransfromX = this.ItemSizeWidth_ItemLeftMargin * (float)this.SelectedIndex;
			float distance = this.MinTransformX - tmpTransfromX;

			if (((float)this.LstTitles.Count / 2.0f) > this.SelectedIndex) {
				distance -= this.ItemsRectf.Width * 2.0f;
			} else {
				distance += this.ItemsRectf.Width * 2.0f;
			}

			Transform.X = distance;
		}

		// Created before SelectValue is called below, which stops and restarts TAnimation.
		TAnimation = new FloatAnimation();
		TAnimation.Finished += new EventHandler(TAnimation_Finished);

		LoadingAnimation = new FloatAnimation();
		LoadingAnimation.Finished += new EventHandler(LoadingAnimation_Finished);

		// Bakes the static frame and the item background once. RT2dItems is not drawn here;
		// IsRenderListItems starts true, so the first Draw paints it.
		this.GraphicsDevice.SetRenderTarget(this.RT2dControl);
		this.DrawBg();
		this.GraphicsDevice.SetRenderTarget(null);

		this.GraphicsDevice.SetRenderTarget(this.RT2dItemBg);
		this.DrawItemBg();
		this.GraphicsDevice.SetRenderTarget(null);

		this.RT2dControlLocation = this.Rectf.Location;
		this.RT2dItemsLocation = this.Rectf.Location + new Vector2(this.Padding.Left, this.Padding.Top);

		// Animates from the off-screen offset set above to the selected item.
		this.SelectValue(this.SelectedIndex, true, true);


		base.LoadContent();
	}
	/// <summary>
	/// Replaces titles, textures and geometry on a loaded control. It disposes and reloads the
	/// per-item textures, recreates render targets only when the size changed, resets the scroll
	/// position, and then animates to selectedIndex when it is at least 0. When animated is true,
	/// it also starts the slide-in.
	/// </summary>
	public void ReInit(Rectanglef rect, Sizef itemSize, List<string> lstTitles, List<string> lstLookUpsPath, string text2dItemPath, int selectedIndex, bool animated) {
		this.LstTitles = lstTitles;

		this.LstLookUpsPath = lstLookUpsPath;

		// Compared before assignment so the icon is disposed and reloaded only when its path
		// actually changed.
		bool bText2dItemPath = this.Text2dItemPath != text2dItemPath;
		this.Text2dItemPath = text2dItemPath;
		
		this.SelectedIndex = selectedIndex;

		if (bText2dItemPath) {
			this.Text2dItem.Dispose();
			this.Text2dItem = null;

			XnaHelper.LoadTexture(out this.Text2dItem, this.Text2dItemPath, true, false, false, false, true, false);
		}

		rect = rect.Scale(PlatformSpec.Scale);
		// A move alone updates Rectf. Only a width or height change (bSize) recreates the render
		// targets.
		bool bRectf = rect.X != this.Rectf.X || rect.Y != this.Rectf.Y || rect.Width != this.Rectf.Width || rect.Height != this.Rectf.Height;
		bool bSize = rect.Width != this.Rectf.Width || rect.Height != this.Rectf.Height;

		if (bRectf) {
			this.Rectf = rect;
		}

		if (bSize) {
			this.RT2dControl.Dispose();
			this.RT2dControl = null;
			this.RT2dControl = XnaHelper.CreateRenderTarget(this.GraphicsDevice, (int)this.Rectf.Width, (int)this.Rectf.Height);

			this.RT2dItems.Dispose();
			this.RT2dItems = null;
			this.RT2dItems = XnaHelper.CreateRenderTarget(this.GraphicsDevice, (int)(this.Rectf.Width - (this.Padding.Left + this.Padding.Right)), (int)(this.Rectf.Height - (this.Padding.Top + this.Padding.Bottom)));
		}

		if(IsRenderPreviewAsCircle){
			RenderPreviewAsCircle();
		}
		// Walks backwards so that RemoveAt never shifts an index still to be visited.
		for (int i = this.LstTextures.Count - 1; i >= 0; i--) {
			this.LstTextures[i].Dispose();
			this.LstTextures[i] = null;

			this.LstTextures.RemoveAt(i);
		}

		System.GC.Collect();
		for (int i = 0; i < this.LstLookUpsPath.Count; i++) {
			Texture2D text2d = null; 
			XnaHelper.LoadTexture(out text2d, this.LstLookUpsPath[i], true, false, false, false, true, false);
			this.LstTextures.Add(text2d);
		}

		if (bRectf) {
			this.ItemsRectf =  new Rectanglef(this.Padding.Left + this.Rectf.X, this.Padding.Top + this.Rectf.Y, this.Rectf.Width  - (Padding.Left + Padding.Right), this.Rectf.Height - (Padding.Top + Padding.Bottom));
		}

		// Item geometry and icon scale are recomputed only when the item size or the icon changed.
		bool bSize2d = itemSize.Width != (this.ItemSize.Width) || itemSize.Height != (this.ItemSize.Height);
		ThumbSize = (float )this.Rectf.Width / ((float)this.LstTitles.Count / this.Endf);//это режем ширину слайдера
		if (ThumbSize >= this.Rectf.Width) {
			this.IsSliderNeeded = false;
		} else {
			this.IsSliderNeeded = true;
		}

		if (bSize2d || bText2dItemPath) {
			this.ItemSize = itemSize;
			this.ItemSizeV = new Vector2(this.ItemSize.Width, this.ItemSize.Height);
			this.ItemSizeOrigin = new Vector2(this.ItemSize.Width / 2.0f, this.ItemSize.Height / 2.0f);

			this.ItemSizeWidth_ItemLeftMargin = this.ItemSize.Width + this.ItemLeftMargin;
			this.ItemRatio = ItemSize.Width / ItemSizeWidth_ItemLeftMargin;
			this.ItemRatioOrigin = this.ItemRatio / 2.0f;

			this.ItemSizeV = new Vector2(this.ItemSize.Width, this.ItemSize.Height);
			this.ItemSizeOrigin = new Vector2(this.ItemSize.Width / 2.0f, this.ItemSize.Height / 2.0f);

			this.RT2dItemBg.Dispose();
			this.RT2dItemBg = null;
			this.RT2dItemBg = XnaHelper.CreateRenderTarget(this.GraphicsDevice, (int)this.ItemSize.Width, (int)this.ItemSize.Height);

			if (this.Text2dItem != null) {
				this.ScaleText2dItem = Math.Min(this.ItemSize.Width / this.Text2dItem.Width, this.ItemSize.Height / this.Text2dItem.Height);
				this.Text2DItemOrigin = new Vector2(this.Text2dItem.Width / 2.0f, this.Text2dItem.Height / 2.0f);
			} else {
				// Without an icon the unscaled size is used and Text2DItemOrigin keeps its
				// previous value.
				this.ScaleText2dItem = 1.0f;
			}

			this.ScaleText2dBorder = this.ScaleText2dItem;
			ScaleText2dItem *= this.IconScale;

			Text2DItemBgPos = Vector2.Zero;

			this.Text2DItemPos = new Vector2(ItemSizeOrigin.X - Text2DItemOrigin.X * ScaleText2dItem, this.ItemSize.Height / this.IconCenter  - Text2DItemOrigin.Y * ScaleText2dItem);
		}

		ItemsRectfSizeOrigin = new Vector2(ItemsRectf.Width/2f, ItemsRectf.Height/2f);
		Endf = ItemsRectf.Width / ItemSizeWidth_ItemLeftMargin;//маленькие блоки
		LstTitlesCountCenter = ((float)LstTitles.Count - 1) / 2;
		_Padding = new Vector2(-Padding.Left, 0); 
		
		Vector2 size =  LoaddedEffects.Font9.MeasureString(FullText);
		TextScale = this.ItemSize.Width / size.X;
		Font = LoaddedEffects.GetFont(size.Y * TextScale);
		size = Font.MeasureString(FullText);
		TextScale = this.ItemSize.Width / size.X;

		// Zero mode restarts at the left end. Center mode centers the whole strip, and in Near
		// select mode it picks the middle title (count / 2 with integer division, so 8 titles give
		// 4).
		if (this.SliderTransformMode == SliderTransformModes.Zero) {
			this.MinTransformX = this.ItemLeftMargin;
			this.MaxTransformX = -(this.LstTitles.Count * this.ItemSize.Width + this.LstTitles.Count * this.ItemLeftMargin) + this.ItemsRectf.Width;
			if (this.MaxTransformX > this.MinTransformX) {
				this.MaxTransformX = this.MinTransformX;
			}

			this.Transform = new Vector2(this.ItemLeftMargin, 0);

		} else {
			MinTransformX = ItemsRectf.Width/2f - ItemSizeOrigin.X;
			float width = LstTitles.Count * ItemSize.Width + LstTitles.Count * ItemLeftMargin;
			width -= ItemLeftMargin;

			MaxTransformX = -width + ItemsRectf.Width/2f + ItemSizeOrigin.X;

			this.Transform = new Vector2(ItemsRectf.Width/2f - width/2f, 0);

			if (this.SliderSelectMode == SliderSelectModes.Near) {
				SelectedIndex = LstTitles.Count / 2; 
			} 
		}

		this.GraphicsDevice.SetRenderTarget(this.RT2dControl);
		this.DrawBg();
		this.GraphicsDevice.SetRenderTarget(null);

		this.GraphicsDevice.SetRenderTarget(this.RT2dItemBg);
		this.DrawItemBg();
		this.GraphicsDevice.SetRenderTarget(null);

		this.RT2dControlLocation = this.Rectf.Location;
		this.RT2dItemsLocation = this.Rectf.Location + new Vector2(this.Padding.Left, this.Padding.Top);

		// Same off-screen start as in LoadContent, then an animated SelectValue, but only when an
		// item is selected.
		if (SelectedIndex > -1) { 
			float tmpTransfromX = this.ItemSizeWidth_ItemLeftMargin * (float)this.SelectedIndex;
			float distance = this.MinTransformX - tmpTransfromX;

			if (((float)lstTitles.Count / 2.0f) > this.SelectedIndex) {
				distance -= this.ItemsRectf.Width * 2.0f;
			} else {
				distance += this.ItemsRectf.Width * 2.0f;
			}

			Transform.X = distance;

			this.SelectValue(this.SelectedIndex, true, true);
		}

		if (animated) {
			StartLoadAnimation();
		}

		base.LoadContent();
	}
	/// <summary>
	/// Crops the icon to a centered square of its shorter side, then redraws it through the
	/// corner-radius effect with RoundAmount = ItemsCornerRadius. The result render target becomes
	/// Text2dItem and the old texture is disposed. For example, 200×120 gives a 120×120 target with
	/// 40 pixels trimmed on each side.
	/// </summary>
	private void RenderPreviewAsCircle(){
		int tmpWidth = Text2dItem.Width;
		int tmpHeight = Text2dItem.Height;
		int tmp = 0;
		if (tmpWidth > tmpHeight) {
			tmp = Text2dItem.Height;

		} else {
			tmp = Text2dItem.Width;
		}

		RenderTarget2D circleRT = XnaHelper.CreateRenderTarget(this.GraphicsDevice, tmp, tmp);

		this.GraphicsDevice.SetRenderTarget(circleRT);
		this.GraphicsDevice.Clear(Color.Transparent);
		SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
		// Drawing at the square's center with the texture's own center as origin lets the longer
		// side spill outside the target, which trims it.
		SBatch.Draw(Text2dItem, new Vector2(tmp / 2f,tmp / 2f), null, Color.White, 0f, new Vector2(tmpWidth / 2f,tmpHeight / 2f), Vector2.One, SpriteEffects.None, 0f);
		SBatch.End();

		RenderTarget2D circleRT2 = XnaHelper.CreateRenderTarget(this.GraphicsDevice, tmp, tmp);

		this.GraphicsDevice.SetRenderTarget(circleRT2);
		this.GraphicsDevice.Clear(Color.Transparent);
		SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
		EffCornerRadiusImage.Parameters["RoundAmount"].SetValue(this.ItemsCornerRadius);			
		// In Immediate mode, applying the pass after Begin makes the following Draw go through the
		// effect.
		EffCornerRadiusImage.CurrentTechnique.Passes[0].Apply();
		SBatch.Draw(circleRT, new Rectangle(0,0,tmp, tmp), Color.White);

		SBatch.End();
		this.GraphicsDevice.SetRenderTarget(null);

		circleRT.Dispose();
		circleRT = null;

		Text2dItem.Dispose();
		Text2dItem = null;

		Text2dItem = circleRT2;
	}
	/// <summary>
	/// The center value is captured before the rectangle changes, because ItemsRectfSizeOrigin
	/// changes with it. A pure move only shifts draw locations. A size change rebuilds the targets
	/// and bounds and, in Center mode, re-centers either on the nearest item (Near mode) or on the
	/// captured value without animation.
	/// </summary>
	public void ReSize(Rectanglef rect) {
		float sliderValue = this.CalcCenterSliderValue(true);

		rect = rect.Scale(PlatformSpec.Scale);

		bool bRectf = rect.X != this.Rectf.X || rect.Y != this.Rectf.Y || rect.Width != this.Rectf.Width || rect.Height != this.Rectf.Height;
		bool bSize = rect.Width != this.Rectf.Width || rect.Height != this.Rectf.Height;

		if (bRectf) {
			this.Rectf = rect;
			this.ItemsRectf =  new Rectanglef(this.Padding.Left + this.Rectf.X, this.Padding.Top + this.Rectf.Y, this.Rectf.Width  - (Padding.Left + Padding.Right), this.Rectf.Height - (Padding.Top + Padding.Bottom));

			this._Padding = new Vector2(-this.Padding.Left, 0);

			this.RT2dControlLocation = this.Rectf.Location;
			this.RT2dItemsLocation = this.Rectf.Location + new Vector2(this.Padding.Left, this.Padding.Top);
		}

		if (bSize) {
			this.RT2dControl.Dispose();
			this.RT2dControl = null;
			this.RT2dControl = XnaHelper.CreateRenderTarget(this.GraphicsDevice, (int)this.Rectf.Width, (int)this.Rectf.Height);

			this.RT2dItems.Dispose();
			this.RT2dItems = null;
			this.RT2dItems = XnaHelper.CreateRenderTarget(this.GraphicsDevice, (int)(this.Rectf.Width - (this.Padding.Left + this.Padding.Right)), (int)(this.Rectf.Height - (this.Padding.Top + this.Padding.Bottom)));

			this.ItemsRectfSizeOrigin = new Vector2(this.ItemsRectf.Width / 2.0f, this.ItemsRectf.Height / 2.0f);

			this.Endf = ItemsRectf.Width / ItemSizeWidth_ItemLeftMargin;//маленькие блоки

			if (this.SliderTransformMode == SliderTransformModes.Zero) {
				this.MinTransformX = this.ItemLeftMargin;
				this.MaxTransformX = -(this.LstTitles.Count * this.ItemSize.Width + this.LstTitles.Count * this.ItemLeftMargin) + this.ItemsRectf.Width;
				if (this.MaxTransformX > this.MinTransformX) {
					this.MaxTransformX = this.MinTransformX;
				}
			} else {
				MinTransformX = ItemsRectf.Width/2f - ItemSizeOrigin.X;
				float width = LstTitles.Count * ItemSize.Width + LstTitles.Count * ItemLeftMargin;
				width -= ItemLeftMargin;

				MaxTransformX = -width + ItemsRectf.Width/2f + ItemSizeOrigin.X;

				// Near mode snaps with an animation; other modes jump straight back to the item
				// that was centered before the resize.
				if (this.SliderSelectMode == SliderSelectModes.Near) {
					SelectNearValue();
				} else {
					SelectValue(sliderValue, false);
				}
			}

			this.GraphicsDevice.SetRenderTarget(this.RT2dControl);
			this.DrawBg();
			this.GraphicsDevice.SetRenderTarget(null);

			this.GraphicsDevice.SetRenderTarget(this.RT2dItemBg);
			this.DrawItemBg();
			this.GraphicsDevice.SetRenderTarget(null);

			// Repainted here because IsRenderListItems may be clear and the new target starts
			// empty.
			this.GraphicsDevice.SetRenderTarget(this.RT2dItems);
			this.DrawListItems();
			this.GraphicsDevice.SetRenderTarget(null);
		}

	}
	/// <summary>
	/// Divides each component by PlatformSpec.Scale before returning it.
	/// </summary>
	public Rectanglef GetRectf () {
		return new Rectanglef(this.Rectf.X/PlatformSpec.Scale, this.Rectf.Y/PlatformSpec.Scale, this.Rectf.Width/PlatformSpec.Scale,  this.Rectf.Height/PlatformSpec.Scale);
	}

	//		Animation Methods
	void TAnimation_Finished (object sender, EventArgs e) {
		// Two-phase finish for Center mode. After a fling, IsSelectNearValue is set and a snap
		// animation starts. SelectNearValue clears the flag, so when the snap ends, Near mode
		// selects the item nearest the center by rounding.
		if (this.SliderSelectMode == SliderSelectModes.Near || this.SliderSelectMode == SliderSelectModes.OnlyAnimationNear) {
			if (this.SliderTransformMode == SliderTransformModes.Center) {
				if (IsSelectNearValue) {
					SelectNearValue();
				} else {
					if (SliderSelectMode == SliderSelectModes.Near) {
						SelectedIndex = (int)Math.Round(CalcCenterSliderValue(true), MidpointRounding.AwayFromZero);
					}
				}
			}
		}
	}
	/// <summary>
	/// Ignored once a dispose animation has begun. Each call creates fresh scale and translation
	/// animations and enables the control. isHide and isDispose are acted on in ComponentAnimation
	/// after the translation finishes.
	/// </summary>
	public void SetMatrixAnimation (AnimationFunction sAnimFunc, AnimationFunction tAnimFunc, float sFrom, float sTo, Vector2 tFrom, Vector2 tTo, float duralation, float delay, bool isHide = false, bool isDispose = false) {
		if (IsDisposing) {
			return;
		}

		if (isDispose) {
			IsDisposing = true;
		}

		this.Enabled = true;
		this.Visible = true;

		TransformAnimationComp = new Vector2Animation();
		ScaleAnimationComp = new FloatAnimation();

		IsHide = isHide;
		IsDispose = isDispose;
		
		IsComponentAnimation = true;
		ScaleAnimationComp.Init(sFrom, sTo, sAnimFunc, duralation, false, false, delay);
		TransformAnimationComp.Init(tFrom, tTo, tAnimFunc, duralation, false, false, delay);

	}
	/// <summary>
	/// While the translation runs, it builds a matrix that scales about the control's top-center
	/// and then translates. Once the scale animation has ended its value reads as 0, and only the
	/// translation is applied. When the translation ends, it performs the pending hide or unload.
	/// </summary>
	private void ComponentAnimation (GameTime gameTime) {
		if (TransformAnimationComp.IsAnimation) {
			float scale = 0;
			if (ScaleAnimationComp.IsAnimation) {
				scale = (float) ScaleAnimationComp.Update(gameTime);
			}

			if (scale != 0) {
				Vector2 transform = TransformAnimationComp.Update(gameTime);
				MatrixComponentAnimation = Matrix.CreateTranslation(new Vector3(-(Rectf.X + Rectf.Width / 2), -Rectf.Y, 0)) * Matrix.CreateScale(new Vector3(scale, scale, 1f)) * Matrix.CreateTranslation(new Vector3(Rectf.X + Rectf.Width / 2, Rectf.Y, 0)) * Matrix.CreateTranslation(new Vector3(transform.X, transform.Y, 0));
			} else {
				MatrixComponentAnimation = Matrix.CreateTranslation(new Vector3(TransformAnimationComp.Update(gameTime), 1));
			}
		} else {
			if (IsHide || IsDispose) {
				// Stops scrolling and list repaints so a hidden or disposing control does no more
				// item work.
				IsRenderListItems = false;
				TAnimation.Stop();
			}

			IsComponentAnimation = false;


			if (IsHide) {
				this.Enabled = false;
				this.Visible = false;
			}
			if (IsDispose) {
				this.Unload();
			}
		}
	}

	//		Update
	public override void Update(GameTime gameTime) {
		// Runs before the disposing check, so a dispose animation can still finish and reach
		// Unload.
		if (IsComponentAnimation) {
			this.ComponentAnimation(gameTime);
		}

		if (IsDisposing) {
			return;
		}

		if(TAnimation.IsAnimation){
			Transform = new Vector2(TAnimation.Update(gameTime), Transform.Y);
			IsRenderListItems = true;
		}

		if(LoadingAnimation.IsAnimation){
			Transform = new Vector2(Transform.X, LoadingAnimation.Update(gameTime));
			IsRenderListItems = true;
		}

		// Each touch snapshot published in LoaddedEffects is processed once, even if Update runs
		// more often than snapshots arrive.
		if (TCollectionIndex == LoaddedEffects.TCollectionIndex) {
			return;
		} else {
			TCollectionIndex = LoaddedEffects.TCollectionIndex;
		}

		TCollection = LoaddedEffects.TCollection;
		// Touches that start outside the items area are ignored; once captured, a drag keeps
		// receiving moves wherever the finger goes.
		if (TCollection.Count == 0 || IsDontTouch || (!IsTouchCaptured && !ItemsRectf.Contains(TCollection[0].Position))) {
			return;

		}

		TouchLoc = TCollection[0];
		PrevLoc = new TouchLocation();

		// A touch with no previous location is a new press. A press and release that both fall
		// between two processed snapshots (previous Pressed, now Released, not captured) also
		// count as a start, and capturing here lets the same pass complete them as a tap.
		bool bDragStart = !TouchLoc.TryGetPreviousLocation(out PrevLoc);
		if (!bDragStart && !IsTouchCaptured && PrevLoc.State == TouchLocationState.Pressed && TouchLoc.State == TouchLocationState.Released) {
			bDragStart = true;
			IsTouchCaptured = true;
		}

		bool bDrag = !bDragStart && IsTouchCaptured && TouchLoc.State != TouchLocationState.Released && (PrevLoc.State == TouchLocationState.Pressed || PrevLoc.State == TouchLocationState.Moved);
		bool bDragCompleted = TouchLoc.State == TouchLocationState.Released && IsTouchCaptured;

		if (bDragStart) {
			TAnimation.Stop();
			DragStarted();
		}

		if (bDrag) {
			Drag();
		}

		if (bDragCompleted) {
			DragCompleted();
		}

		bool bSelectingIndex = bDragStart;
		// A release counts as a tap only if the total travel stayed under the tolerance.
		bool bSelectedIndex = bDragCompleted && ClickDistance < SliderMoventmentClickTolerance;

		// Hit-test selection applies only in Zero transform mode; Center mode selects by what is
		// centered.
		if ((SliderTransformMode == SliderTransformModes.Zero) && (bSelectingIndex)) {
			this.SetSelectingIndex();
		}
		if ((SliderTransformMode == SliderTransformModes.Zero) && (bSelectedIndex)) {
			this.SetSelectedIndex();
		}

		base.Update(gameTime);
	}

	/// <summary>
	/// Converts the release point to strip coordinates and divides by the stride to get a
	/// fractional index. Example: Transform.X -35, no padding, touch x 300 gives strip x 335, then
	/// 3.35, so it is item 3 at fraction 0.35 ≤ 0.9. The touch Y must also lie inside the
	/// vertically centered item band. Points left of item 0 give a negative fraction and miss.
	/// </summary>
	private void SetSelectedIndex() {
		Vector2 tmpPos = new Vector2(TouchLoc.Position.X - Rectf.X, TouchLoc.Position.Y - Rectf.Y);

		Vector2 pos = Transform - tmpPos - _Padding;

		float endF = 0.0f + -pos.X / ItemSizeWidth_ItemLeftMargin;
		int start = (int)endF;
		if (start < 0) {
			start = 0;
		}

		Vector2 rectfLocationY = new Vector2((pos.X) +  (start) * ItemSize.Width + (start) * ItemLeftMargin, ItemsRectfSizeOrigin.Y - ItemSizeOrigin.Y);

		float endF2 = endF - start;
		float tmpPosY = tmpPos.Y - Padding.Top;

		if (endF2 >= 0 && endF2 <= ItemRatio && tmpPosY >= rectfLocationY.Y && tmpPosY <= rectfLocationY.Y + ItemSize.Height)  {
			// A hit beyond the last item leaves the selection unchanged.
			if (LstTextures.Count > start) {
				SelectedIndex = start;
			}
		} else {
			if (IsUnselectItemIsPointOutSide) {
				SelectedIndex = -1;
			}
		}

	}

	/// <summary>
	/// Same hit test as SetSelectedIndex, applied to the press point. The highlight index is always
	/// cleared on a miss.
	/// </summary>
	private void SetSelectingIndex() {
		Vector2 tmpPos = new Vector2(TouchLoc.Position.X - Rectf.X, TouchLoc.Position.Y - Rectf.Y);

		Vector2 pos = Transform - tmpPos - _Padding;

		float endF = 0.0f + -pos.X / ItemSizeWidth_ItemLeftMargin;
		int start = (int)endF;
		if (start < 0) {
			start = 0;
		}

		Vector2 rectfLocationY = new Vector2((pos.X) +  (start) * ItemSize.Width + (start) * ItemLeftMargin, ItemsRectfSizeOrigin.Y - ItemSizeOrigin.Y);

		float endF2 = endF - start;
		float tmpPosY = tmpPos.Y - Padding.Top;

		if (endF2 >= 0 && endF2 <= ItemRatio && tmpPosY >= rectfLocationY.Y && tmpPosY <= rectfLocationY.Y + ItemSize.Height)  {
			if (LstTextures.Count > start) {
				SelectingIndex = start;
			}
		} else {
			SelectingIndex = -1;
		}
	}
	/// <summary>
	/// Fractional index of the item whose center is at the view center. Example in Center mode:
	/// Transform.X 155 gives -(155 - 200) / 100 - 0.45 = 0. Without realValue the middle index is
	/// subtracted, so 8 titles range from -3.5 to 3.5. It stores the result in Value, which is why
	/// some callers ignore the return.
	/// </summary>
	private float CalcCenterSliderValue(bool realValue = false) {
		float tmpV = -(Transform - ItemsRectfSizeOrigin).X / ItemSizeWidth_ItemLeftMargin;
		tmpV -=  ItemRatioOrigin;		
		if (!realValue) {
			tmpV -= LstTitlesCountCenter;
		}

		Value = tmpV;
		// Only values greater than LstTextures.Count are reduced to Count - 1.
		if (LstTextures.Count < Value) {
			Value = LstTextures.Count - 1;
		} 

		return Value;
	}
	/// <summary>
	/// Resets the travel counter and the last delta so that a stale fling from an earlier gesture
	/// cannot carry over.
	/// </summary>
	private void DragStarted() {
		this.IsTouchCaptured = true;
		this.DragStartPos = TouchLoc.Position;
		this.ClickDistance = 0;
		this.LastDragDistance = 0;
	}
	private void Drag() {
		// In Zero mode, moving past the tap tolerance cancels the press highlight. In Center mode,
		// Value is refreshed on every move.
		if (this.SliderTransformMode == SliderTransformModes.Zero) {
			if (this.ClickDistance < SliderMoventmentClickTolerance) {
				this.ClickDistance += Vector2.Distance(TouchLoc.Position, PrevLoc.Position);
			} else { 
				this.SelectingIndex = -1;
			}
		} else {
			this.CalcCenterSliderValue();
		}
		Vector2 vec = TouchLoc.Position - PrevLoc.Position;

		// Only the latest frame's horizontal delta is kept; DragCompleted uses it as the fling
		// velocity.
		this.LastDragDistance = vec.X;
		Transform.X += vec.X;

		// Clamps to the scroll bounds, so dragging never overscrolls.
		if (Transform.X <= this.MaxTransformX) {
			this.Transform.X = this.MaxTransformX;
		}
		if (Transform.X >= this.MinTransformX) {
			this.Transform.X = this.MinTransformX;
		}

		this.IsRenderListItems = true;
	}
	/// <summary>
	/// The straight-line distance from press to release is added to ClickDistance, so a press that
	/// ends away from where it started does not count as a tap. A fast enough last move starts a
	/// fling. Otherwise, Near with Center snaps to the nearest item at once.
	/// </summary>
	private void DragCompleted() {
		this.SelectingIndex = -1;
		this.IsTouchCaptured = false;

		this.DragEndPos = TouchLoc.Position;
		// ClickDistance plus
		if (this.ClickDistance < SliderMoventmentClickTolerance) {
			this.ClickDistance += Vector2.Distance(this.DragStartPos, this.DragEndPos);
		}

		float distance = this.LastDragDistance;

		if ((this.SliderSelectMode == SliderSelectModes.OnlyAnimationNear && Math.Abs(distance) >= (this.AnimationNearMinDistance)) || (this.SliderSelectMode != SliderSelectModes.OnlyAnimationNear && Math.Abs(distance) > (this.AnimationMinDistance))) {


			float from = this.Transform.X;
			// Fling target = current offset + last delta × the platform swipe multiplier. For
			// example, a delta of -12 with a multiplier of 10 gives a target 120 further left. The
			// target is then clamped to the bounds.
			float to = this.Transform.X + distance * PlatformSpec.GetScaledSizeIfDemo(PlatformSpec.SwipeMultiplier * PlatformSpec.Scale);

			if (to <= this.MaxTransformX) {
				to = this.MaxTransformX;
				// When the fling would overshoot an end, Near with Center selects from the current
				// position at once.
				if (this.SliderSelectMode == SliderSelectModes.Near && this.SliderTransformMode == SliderTransformModes.Center) {
					this.SelectedIndex = (int)Math.Round(this.CalcCenterSliderValue(true), MidpointRounding.AwayFromZero);
				}
			}
			if (to >= this.MinTransformX) {
				to = this.MinTransformX;
				if (this.SliderSelectMode == SliderSelectModes.Near && this.SliderTransformMode == SliderTransformModes.Center) {
					this.SelectedIndex = (int)Math.Round(this.CalcCenterSliderValue(true), MidpointRounding.AwayFromZero);
				}
			}

			this.TAnimation.Init(from, to, 0, this.ItemsRectf.Width, Quadratic.EaseOut, this.MaxDuralation, false, false, 0);

			// Requests the snap-to-nearest step when this fling animation finishes.
			this.IsSelectNearValue = true;
		} else if (this.SliderSelectMode == SliderSelectModes.Near && this.SliderTransformMode == SliderTransformModes.Center) {

			this.SelectNearValue();
			this.IsRenderListItems = true;
		}

		this.IsRenderListItems =true;
	}

	/// <summary>
	/// Moves by the fractional part of the center value toward the nearer whole item. For example,
	/// with stride 100, a center value of 2.3 moves Transform.X by +30 to land on 2.0, and 2.7
	/// moves it by -30 to reach 3.0. If the strip is already aligned, it selects immediately
	/// without animating.
	/// </summary>
	private void SelectNearValue () {
		float currentVal = Math.Abs(CalcCenterSliderValue(true));
		float pos = (int)(currentVal);
		float value2Pos = (currentVal - pos);

		float from = Transform.X;
		float to = 0.0f;

		if (value2Pos <= 0.5f) { 
			to = Transform.X + ItemSizeWidth_ItemLeftMargin * value2Pos;
		} else {
			to = Transform.X - (ItemSizeWidth_ItemLeftMargin * (1 - value2Pos));
		}

		if (Transform.X == to) {
			SelectedIndex = (int)Math.Round(CalcCenterSliderValue(true), MidpointRounding.AwayFromZero);
			return;
		}

		if (to >= this.MinTransformX) {
			to = this.MinTransformX;
			if (this.SliderSelectMode == SliderSelectModes.Near && this.SliderTransformMode == SliderTransformModes.Center) {
				this.SelectedIndex = (int)Math.Round(this.CalcCenterSliderValue(true), MidpointRounding.AwayFromZero);
			}
		}

		if (to <= this.MaxTransformX) {
			to = this.MaxTransformX;
			if (this.SliderSelectMode == SliderSelectModes.Near && this.SliderTransformMode == SliderTransformModes.Center) {
				this.SelectedIndex = (int)Math.Round(this.CalcCenterSliderValue(true), MidpointRounding.AwayFromZero);
			}
		}

		// Cleared so that the finish of this snap selects the item instead of snapping again.
		this.IsSelectNearValue = false;

		this.TAnimation.Init(from, to, 0, this.ItemsRectf.Width, Quadratic.EaseOut, this.MaxDuralation, false, false, 0);
	}

	/// <summary>
	/// Scrolls so that item selectValue is centered: Min minus selectValue strides. In Zero mode,
	/// half the view minus half an item is added, which with width 400 and item 90 is 155. Animated
	/// calls only start the scroll and leave SelectedIndex to the finish handler. Immediate calls
	/// jump and then set the selection according to the select mode.
	/// </summary>
	public void SelectValue (float selectValue, bool animated = true, bool isSelectNearValue = true) {
		this.TAnimation.Stop();

		// Called only to refresh Value.
		CalcCenterSliderValue(true);

		float tmpTransfromX = this.ItemSizeWidth_ItemLeftMargin * (float)selectValue;
		float from = Transform.X;
		float to = this.MinTransformX - tmpTransfromX;

		if (SliderTransformMode == SliderTransformModes.Zero) {
			to += ItemsRectf.Width / 2 - ItemSizeV.X / 2;
		}

		// Clamping means items near either end stop at the edge instead of reaching the center.
		if (to >= this.MinTransformX) {
			to = this.MinTransformX;
			if (this.SliderSelectMode == SliderSelectModes.Near && this.SliderTransformMode == SliderTransformModes.Center) {
				this.SelectedIndex = (int)Math.Round(this.CalcCenterSliderValue(true), MidpointRounding.AwayFromZero);
			}
		}

		if (to <= this.MaxTransformX) {
			to = this.MaxTransformX;
			if (this.SliderSelectMode == SliderSelectModes.Near && this.SliderTransformMode == SliderTransformModes.Center) {
				this.SelectedIndex = (int)Math.Round(this.CalcCenterSliderValue(true), MidpointRounding.AwayFromZero);
			}
		}

		if (!animated) {
			Transform.X = to;
			IsRenderListItems = true;

			if (isSelectNearValue && IsSelectNearValue) {
				SelectNearValue();
			} else if (this.SliderSelectMode == SliderSelectModes.Near) {
				this.SelectedIndex = (int)Math.Round(this.CalcCenterSliderValue(true), MidpointRounding.AwayFromZero);
			} else if (this.SliderSelectMode != SliderSelectModes.OnlyAnimationNear) {
				// Truncates a fractional request: 2.8 selects 2.
				SelectedIndex = (int)selectValue;
			}
		} else {
			this.TAnimation.Init(from, to, 0, this.ItemsRectf.Width, Quadratic.EaseOut, this.MaxDuralation, false, false, 0);
		}
	}

	/// <summary>
	/// Records whether the running slide is a slide-in (true) or a slide-out (false);
	/// LoadingAnimation_Finished hides the control after a slide-out.
	/// </summary>
	private bool IsEnabled {
		get;
		set;
	}	
	/// <summary>
	/// Slides the items up from the bottom of the screen to rest, using the field MaxDuralation.
	/// </summary>
	public void StartLoadAnimation () {
		this.IsEnabled = true;
		this.Enabled = true;
		this.Visible = true;
		float from = PlatformSpec.RealResolution.Height;
		float to = 0;

		LoadingAnimation.Init(from, to, Quadratic.EaseOut, MaxDuralation, false, false, 0);
	}
	/// <summary>
	/// Slides the items down off the screen. When isUnload is true, the control is unloaded once
	/// the slide finishes.
	/// </summary>
	public void StartUnLoadAnimation (bool isUnload = false) {
		this.IsUnload = isUnload;
		this.IsEnabled = false;
		this.Enabled = true;
		this.Visible = true;

		float from = 0;
		float to = PlatformSpec.RealResolution.Height;

		LoadingAnimation.Init(from, to, Quadratic.EaseOut, MaxDuralation, false, false, 0);
	}
	/// <summary>
	/// The parameter overrides the field duration. Transform.X is first pushed left by (index +
	/// visible items + 1) item widths, for example (2 + 4.44 + 1) × -90 ≈ -670, so the animated
	/// SelectValue sweeps in while Y drops from one control height above.
	/// </summary>
	public void StartLoadAnimation (float MaxDuralation) {
		this.IsEnabled = true;
		this.Enabled = true;
		this.Visible = true;

		Transform.X = (SelectedIndex + ItemsRectf.Width / ItemSize.Width + 1) * - ItemSize.Width;

		SelectValue(SelectedIndex);

		float from = -Rectf.Height;
		float to = 0;

		LoadingAnimation.Init(from, to, Quadratic.EaseOut, MaxDuralation, false, false, 0);
	}
	/// <summary>
	/// Slides the items upward by twice the control height, with an explicit duration.
	/// </summary>
	public void StartUnLoadAnimation (float MaxDuralation, bool isUnload = false) {
		this.IsUnload = isUnload;
		this.IsEnabled = false;
		this.Enabled = true;
		this.Visible = true;

		float from = 0;
		float to = -Rectf.Height * 2;

		LoadingAnimation.Init(from, to, Quadratic.EaseOut, MaxDuralation, false, false, 0);
	}
	private bool IsUnload;
	/// <summary>
	/// Runs for both slide-in and slide-out. Only a slide-out leaves the control hidden, and only a
	/// requested unload releases it.
	/// </summary>
	void LoadingAnimation_Finished (object sender, EventArgs e) {
		if (!this.IsEnabled) {
			this.Enabled = false;
			this.Visible = false;
		}

		if (IsUnload) {
			this.Unload();
		}
	}
	//		Draw
	public override void Draw (GameTime gameTime) {
		// Only Enabled is checked. A component that is visible but disabled draws nothing.
		if (!this.Enabled) {
			return;
		}

		// Repaints the items target only when something changed since the last frame.
		if(IsRenderListItems){
			IsRenderListItems = false;
			this.GraphicsDevice.SetRenderTarget(this.RT2dItems);
			this.DrawListItems();
			this.GraphicsDevice.SetRenderTarget(null);
		}

		if (IsComponentAnimation) {
			SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, null, null, null, null, MatrixComponentAnimation);
		} else {
			SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
		}

		
		SBatch.Draw(this.RT2dControl, this.RT2dControlLocation, Color.White);
		SBatch.Draw(this.RT2dItems, this.RT2dItemsLocation, Color.White);

		//if slider is needed and the touch input ihnibits the slider which needs a touch for a point
		// draw it
		if (IsSliderNeeded && (TAnimation.IsAnimation || IsTouchCaptured)) {
			float tmpWidth = MaxTransformX - MinTransformX;
			float value = Transform.X - MinTransformX;
			float val = value / tmpWidth; 

			float sliderHeigth = 4 * PlatformSpec.Scale;
			SBatch.Draw(Text2dPoint, RT2dItemsLocation + new Vector2((ItemsRectf.Width - ThumbSize) * val , ItemsRectf.Height- sliderHeigth), null, PlatformSpec.UIItemsBgColor, 0f, Vector2.Zero, new Vector2(ThumbSize, sliderHeigth), SpriteEffects.None, 0f);

		}
		
		SBatch.End();

		base.Draw(gameTime);
	}
	/// <summary>
	/// Fills the interior inset by BorderThickness, then draws four strips. The right strip runs
	/// one thickness lower to cover the bottom-right corner. Example: thickness 2 on 400×100 gives
	/// interior (2,2) 396×96, top 400×2, left (0,2) 2×96, right (398,2) 2×98, bottom (0,98) 398×2.
	/// </summary>
	private void DrawBg() {
		this.GraphicsDevice.Clear(Color.Transparent);

		Rectanglef  thumbRect = new Rectanglef(BorderThickness, BorderThickness, this.Rectf.Width - BorderThickness * 2, this.Rectf.Height - BorderThickness * 2);

		SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);

		float newX = thumbRect.X - BorderThickness;

		SBatch.Draw(Text2dPoint, new Vector2(thumbRect.X, thumbRect.Y), null, ControlBgColor, 0f, Vector2.Zero, new Vector2(thumbRect.Width, thumbRect.Height), SpriteEffects.None, 0f);

		SBatch.Draw(Text2dPoint, new Vector2(newX, thumbRect.Y - BorderThickness), null, BorderColor, 0f, Vector2.Zero, new Vector2(thumbRect.Width + BorderThickness * 2, BorderThickness), SpriteEffects.None, 0f);
		SBatch.Draw(Text2dPoint, new Vector2(newX, thumbRect.Y), null, BorderColor, 0f, Vector2.Zero, new Vector2(BorderThickness, thumbRect.Height) , SpriteEffects.None, 0f);
		SBatch.Draw(Text2dPoint, new Vector2(thumbRect.Width + thumbRect.X, thumbRect.Y), null, BorderColor, 0f, Vector2.Zero, new Vector2(BorderThickness, thumbRect.Height + BorderThickness), SpriteEffects.None, 0f);
		SBatch.Draw(Text2dPoint, new Vector2(newX, thumbRect.Height + thumbRect.Y), null, BorderColor, 0f, Vector2.Zero, new Vector2(thumbRect.Width + BorderThickness, BorderThickness), SpriteEffects.None, 0f);

		SBatch.End();
	}
	/// <summary>
	/// Draws a rounded rectangle of ItemSize with ItemsCornerRadius; DrawListItem tints it with the
	/// item's color.
	/// </summary>
	private void DrawItemBg() {
		this.GraphicsDevice.Clear(Color.Transparent);

		XnaHelper.DrawRoundedRect(ItemSize, 0, ItemsCornerRadius);
	}
	/// <summary>
	/// Draws only the items in view: from floor(-X / stride) to ceil(that + Endf), clamped to [0,
	/// count]. For example, X = -250, stride 100 and Endf 4 give items 2 to 6.
	/// </summary>
	private void DrawListItems() {
		this.GraphicsDevice.Clear(Color.Transparent);

		Vector2 tmpTransform = Transform;

		float endF = 0.0f + -tmpTransform.X / ItemSizeWidth_ItemLeftMargin;
		int start = (int)endF;
		int end = (int)Math.Ceiling(endF + Endf);

		if (start < 0) {
			start = 0;
		}

		if (end > LstTitles.Count) {
			end = LstTitles.Count;
		}

		float tmpTransformY = Transform.Y;

		float pctTransformY = 0.0f;
		// During the slide, the item at index x is offset by Y × (end - x) / (end - start). The
		// first visible item moves the full distance and later ones less, which staggers the
		// arrival. For example, with start 2 and end 7, item 2 moves Y × 1.0 and item 6 moves Y ×
		// 0.2.
		if (LoadingAnimation.IsAnimation) {
			pctTransformY = 1.0f / (end - start);
		}

		for (int x = start; x < end; x++) {
			if (LoadingAnimation.IsAnimation) {
				tmpTransformY = tmpTransform.Y *(pctTransformY * (end - x));
			}
			// An item is highlighted if it is either selected or currently pressed.
			this.DrawListItem(new Vector2((tmpTransform.X) +  (x) * ItemSize.Width + (x) * ItemLeftMargin, tmpTransformY + ItemsRectfSizeOrigin.Y -ItemSizeOrigin.Y), this.LstTitles[x], ((x == SelectedIndex || x == SelectingIndex) ? ItemSelectedBgColor : ItemBgColor), x, end - x);

		}
	}
	/// <summary>
	/// Each item uses its own Immediate batch. The background is drawn before any effect pass is
	/// applied, so only the icon goes through the blend effect. Rounded mode ends and restarts the
	/// batch around the cached background.
	/// </summary>
	private void DrawListItem (Vector2 pos, string content, Color color, int index, int count) {
		SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);

		if (ItemBorderMode == ItemBorderModes.Full) {
			SBatch.Draw(this.Text2dPoint, pos, null, color, 0, Vector2.Zero, this.ItemSizeV, SpriteEffects.None, 0);
		} else {
			SBatch.End();

			SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
			SBatch.Draw(this.RT2dItemBg, pos + Text2DItemBgPos, null, color, 0, Vector2.Zero, Vector2.One, SpriteEffects.None, 1);
			SBatch.End();
			SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
		}

		// Blur rises linearly over the first half of the scroll animation and falls over the
		// second half. The amount is divided by 5 and by count (visible items from this one to the
		// end of the range). For example, a duration of 10 at elapsed 3 with count 4 gives 3 / 5 /
		// 4 = 0.15.
		if (this.AnimationBlurEffect && this.TAnimation.IsAnimation) {
			this.EffFastBlurTextureBlend.Parameters["BlendTexture"].SetValue(LstTextures[index]);
			this.EffFastBlurTextureBlend.Parameters["intensity"].SetValue(LstIntensities[index]);

			float half = this.TAnimation.Duralation/2;
			float amount = 0;
			if (this.TAnimation.Elapsed <= half) {
				amount = this.TAnimation.Elapsed;
			} else {
				amount = this.TAnimation.Duralation - this.TAnimation.Elapsed;
			}

			this.EffFastBlurTextureBlend.Parameters["BlurAmount"].SetValue(amount/5/count);
				
			// The blur center is the left edge when the strip moves left (From > To) and the right
			// edge otherwise.
			if (this.TAnimation.From > this.TAnimation.To) {
				EffFastBlurTextureBlend.Parameters["Center"].SetValue(new Vector2(0f, .5f));
			} else {
				EffFastBlurTextureBlend.Parameters["Center"].SetValue(new Vector2(1f, .5f));
			}

			this.EffFastBlurTextureBlend.CurrentTechnique.Passes[LstBlendingModes[index]].Apply();
		} else {
			this.EffTextureBlend.Parameters["BlendTexture"].SetValue(LstTextures[index]);
			this.EffTextureBlend.Parameters["intensity"].SetValue(LstIntensities[index]);
			this.EffTextureBlend.CurrentTechnique.Passes[LstBlendingModes[index]].Apply();
		}

		SBatch.Draw(this.Text2dItem, pos + Text2DItemPos, null, Color.White, 0, Vector2.Zero, this.ScaleText2dItem, SpriteEffects.None, 1);
		SBatch.End();

		//Draw Text
		SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
		// Titles share the FullText-derived scale. The text is centered horizontally, and its
		// bottom sits 4 scaled pixels above ItemSize.Height / TextCenter.
		Vector2 measure = this.Font.MeasureString (content) * this.TextScale;
		Vector2 measureHalf = (measure)/2;

		SBatch.DrawString(this.Font, content, pos + new Vector2(ItemSizeOrigin.X - measureHalf.X, ItemSize.Height / this.TextCenter - measure.Y - 4f * PlatformSpec.Scale), this.TextColor, 0, Vector2.Zero, this.TextScale, SpriteEffects.None, 1);

		SBatch.End();

	}
	//		Dispose and Unloading
	protected override void Dispose(bool disposing) {
		base.Dispose(disposing);
	}
	protected override void UnloadContent() {
		base.UnloadContent();
	}
	/// <summary>
	/// Removes the component from the game and releases its animations, per-item textures, render
	/// targets and icon. This includes textures passed to the constructor. The two component
	/// animations are released only if SetMatrixAnimation created them.
	/// </summary>
	public void Unload () {
		this.Enabled = false;
		this.Visible = false;

		this.Game.Components.Remove(this);

		this.TAnimation.Unload();
		this.LoadingAnimation.Unload();

		if (TransformAnimationComp != null) {
			this.TransformAnimationComp.Unload();
		}

		if (ScaleAnimationComp != null) {
			this.ScaleAnimationComp.Unload();
		}

		for (int i = this.LstTextures.Count - 1; i >= 0 ; i--) {
			this.LstTextures[i].Dispose();
			this.LstTextures[i] = null;

			this.LstTextures.RemoveAt(i);
		}

		this.RT2dControl.Dispose();
		this.RT2dControl = null;

		this.RT2dItems.Dispose();
		this.RT2dItems = null;

		this.RT2dItemBg.Dispose();
		this.RT2dItemBg = null;

		this.Text2dPoint.Dispose();
		this.Text2dPoint = null;

		this.Text2dItem.Dispose();
		this.Text2dItem = null;

		base.Dispose ();
	}
	protected override void OnVisibleChanged(object sender, EventArgs args) {
		base.OnVisibleChanged (sender, args);
	}
	protected override void OnEnabledChanged (object sender, EventArgs args) {
		base.OnEnabledChanged(sender, args);
	}

    /// <summary>
    /// Reference string whose measured width sets the font and TextScale for all titles.
    /// </summary>
    public string FullText = "-111110-";
	/// <summary>
	/// Last touch snapshot index handled by Update; it starts at -1 so the first snapshot is
	/// processed.
	/// </summary>
	private int TCollectionIndex = -1;
}
}
