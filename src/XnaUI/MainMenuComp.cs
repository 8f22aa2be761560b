/*
 * Builds a bottom-anchored column of UIButtonView components for a main menu, adds each one to
 * Game.Components and animates them in. A button click either acts at once or records a CloseModes
 * value and starts the close animation. Which rows exist is fixed in LoadContent from PlatformSpec
 * flags and IsImageOpenned, so IsImageOpenned and Padding must be set before the component loads.
 * The close path runs from ComponentCloseAnimation to CloseAnimation's Finished event to Unload,
 * which removes the component, raises at most one public event matching the recorded CloseMode,
 * drops every subscriber and disposes. Rectf and ItemsRectf are taken in unscaled units and hold
 * PlatformSpec.Scale-scaled values once LoadContent or ReSize has run.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using XNAAnimation;

namespace XnaUI {
	
	public class MainMenuComp : DrawableGameComponent {
		/// <summary>
		/// These events are raised with null EventArgs, so handlers must not read e. Camera,
		/// CloseImage, Library and Close fire only from Unload, after the close animation ends;
		/// Rate and MoreApps can also fire straight from a click.
		/// </summary>
		public event EventHandler CameraClicked;
		public event EventHandler CloseImageClicked;
		public event EventHandler LibraryClicked;
		public event EventHandler RateClicked;
		public event EventHandler MoreAppsClicked;
		public event EventHandler CloseClicked;

		#region Props
		
		private SpriteBatch SBatch;
		private Texture2D Text2dResult;
		private UIButtonView BtnCamera;
		private UIButtonView BtnLibrary;
		private UIButtonView BtnCloseImage;
		private UIButtonView BtnRate;
		private UIButtonView BtnFeedBack;
		private UIButtonView BtnMoreApps;
		private UIButtonView BtnCopyClipboard;
		private UIButtonView BtnPasteFromClipboard;
		private UIButtonView BtnClose;


		float Duralation;
		float Delay;
		/// <summary>
		/// Drives the component's own removal: ComponentCloseAnimation starts it, Update advances
		/// it, and its Finished event calls Unload.
		/// </summary>
		FloatAnimation CloseAnimation;
		Vector2 Center;

		/// <summary>
		/// Set by ComponentCloseAnimation; from then on Update skips base.Update but still advances
		/// CloseAnimation.
		/// </summary>
		public bool IsDisposing { get; private set; }

		private bool _IsDontTouch;

		public bool IsDontTouch {
			get { return _IsDontTouch; }
			set {
				_IsDontTouch = value;
			}
		}
		/// <summary>
		/// Starts as UseAs, which Unload's switch does not handle, so if nothing sets another mode,
		/// no event is raised when the menu closes.
		/// </summary>
		private CloseModes CloseMode = CloseModes.UseAs;

		/// <summary>
		/// Read once when the field is initialised, and then used for both the row count and the
		/// creation and animation of BtnMoreApps.
		/// </summary>
		private bool IsMoreAppsAvailable = SharedClasses.PlatformSpec.IsMoreAppsAvailable;

		int TCollectionIndex = -1;
		public bool IsComponentAnimation;
		/// <summary>
		/// Read only in LoadContent and the animation methods. Setting it after loading adds no
		/// rows, and the animations would then reach for buttons that were never created.
		/// </summary>
		public bool IsImageOpenned;

		public SharedClasses.Rectanglef Rectf { get; private set; }
		public SharedClasses.Rectanglef ItemsRectf { get; private set; }
		public SharedClasses.Margin Padding;

		#endregion
		
		/// <summary>
		/// The rectangle is kept unscaled here; LoadContent derives ItemsRectf from it and only
		/// then scales both by PlatformSpec.Scale.
		/// </summary>
		public MainMenuComp(Game game, SharedClasses.Rectanglef rect, ref Texture2D text2dResult) : base(game) {
			Text2dResult = text2dResult;
			Rectf = rect;
		}

		/// <summary>
		/// Records which button began the close, so Unload knows which event to raise. UseAs and
		/// Null fall to the default branch, and no event is raised for them.
		/// </summary>
		enum CloseModes : byte {
			Camera,
			Library,
			Rate,
			MoreApps,
			Close,
			CloseImage,
			UseAs,
			Null
		}

		public override void Initialize() {
			base.Initialize();
		}

		/// <summary>
		/// Gets the recf.
		/// the size is real resolution
		/// </summary>
		public SharedClasses.Rectanglef GetRectf() {
			// Divides each part of Rectf by PlatformSpec.Scale, which undoes the scaling applied
			// in LoadContent or ReSize. For example, with Scale 2 a stored width of 800 comes back
			// as 400.
			return new SharedClasses.Rectanglef(Rectf.X / SharedClasses.PlatformSpec.Scale, Rectf.Y / SharedClasses.PlatformSpec.Scale, Rectf.Width / SharedClasses.PlatformSpec.Scale, Rectf.Height / SharedClasses.PlatformSpec.Scale);

		}
		protected override void LoadContent() {
			// The cast means a SpriteBatch must already be registered in Game.Services before this
			// component loads.
			SBatch = (SpriteBatch)Game.Services.GetService(typeof(SpriteBatch));
			// Marks the menu as the active component; ComponentCloseAnimation clears this flag
			// again.
			SharedClasses.PlatformSpec.IsActiveCompIsMainMenuComp = true;

			// Insets the unscaled Rectf by Padding. Because the button rows below are placed from
			// this rectangle, Padding has to be set before loading.
			ItemsRectf = new SharedClasses.Rectanglef(Padding.Left + Rectf.X, Padding.Top + Rectf.Y, Rectf.Width - (Padding.Left + Padding.Right), Rectf.Height - (Padding.Top + Padding.Bottom));
			#region Inits
			CloseAnimation = new FloatAnimation();
			#endregion

			#region Buttons
			float itemHeight = SharedClasses.PlatformSpec.BeforeAfterButtonSize;
			float itemWidth = itemHeight;
			// The wide rows reach this far beyond ItemsRectf on the left and on the right, which
			// is why their width adds captionSize * 2.
			float captionSize = 1 * SharedClasses.PlatformSpec.Scale;
			var centerHeight = SharedClasses.PlatformSpec.PanelHeight;
			float margin = SharedClasses.PlatformSpec.ItemsMargin;
			// Counts the wide rows: Camera, Library, CloseImage, Rate, FeedBack and MoreApps make
			// six. One is removed when MoreApps is off, one when rating is not offered, and one
			// when there is no camera.
			int number = IsMoreAppsAvailable ? 6 : 5;
			// The Rate row is offered only when the app is not rated yet and sharing is either
			// built in or not supported.
			bool isRate = !SharedClasses.PlatformSpec.IsRated && (SharedClasses.PlatformSpec.IsBuiltInShare || !SharedClasses.PlatformSpec.IsShareSupported);
			number = isRate ? number : number - 1;
			number = SharedClasses.PlatformSpec.IsCameraAvailable ? number : number - 1;
			// Anchors the column to the bottom of ItemsRectf. It reserves room for number rows,
			// one square close button of the same size and seven margins. With Y 0, height 800,
			// item 50, margin 10 and number 6, the first row starts at 800 - (300 + 50 + 70) =
			// 380. The rows then start at 380, 440, 500, 560, 620 and 680, and the close button at
			// 740, which leaves one margin below it.
			var startButtonItems = (ItemsRectf.Y + ItemsRectf. Height) - ((itemHeight * number) + SharedClasses.PlatformSpec.BeforeAfterButtonSize + SharedClasses.PlatformSpec.ItemsMargin * 7);
			// The horizontal inset of each row's caption, set to one and a half times the panel
			// height.
			float btnTxtMargin = centerHeight * 1.5f;
			float txtScaleHeightRatio = 0.4f;
			float rightIconWidthRatio = 0.4f;

			if(SharedClasses.PlatformSpec.IsCameraAvailable) {
				var btnRectfCamera = new SharedClasses.Rectanglef(ItemsRectf.X - captionSize, startButtonItems, ItemsRectf.Width + captionSize * 2, itemHeight);
				BtnCamera = new UIButtonView(Game, btnRectfCamera, SwitchModes.Tapped, "Content/ComponentIcons/Camera.png", null, ButtonContentModes.OnlyIcon, SharedClasses.Strings.GetString("Camera")) {
					CornerRadius = 0, TextAlignment = TextAlignments.Left,
					BorderThickness = 1 * SharedClasses.PlatformSpec.Scale, TextScaleHeightRatio = txtScaleHeightRatio, MaxIconWidthRatio = 0.5f, MaxIconHeightRatio = 0.5f, MaxRightIconHeightRatio = rightIconWidthRatio,
					HorizontalTextMargin = btnTxtMargin, IconCenterIsCornerRadius = false, BgColor = Color.Transparent,
					TextColor = SharedClasses.PlatformSpec.UITextColor,
					ItemsBgColor = SharedClasses.PlatformSpec.UIItemsBgColor,
					BorderColor = SharedClasses.PlatformSpec.UIBorderColor,
					ThumbColor = SharedClasses.PlatformSpec.UIThumbColor,
				};
				BtnCamera.Initialize();
				Game.Components.Add(BtnCamera);
				BtnCamera.Clicked += BtnCamera_Clicked;
				// Advances by one row plus a margin. Without a camera, Library takes the first row
				// instead.
				startButtonItems += itemHeight + margin;
			}

			var btnRectfLibrary = new SharedClasses.Rectanglef(ItemsRectf.X - captionSize, startButtonItems, ItemsRectf.Width + captionSize * 2, itemHeight);
			string libraryText = SharedClasses.Strings.GetString("PhotoLibrary");
			BtnLibrary = new UIButtonView(Game, btnRectfLibrary, SwitchModes.Tapped, "Content/ComponentIcons/Library.png", null, ButtonContentModes.OnlyIcon, libraryText ) {
				CornerRadius = 0, TextAlignment = TextAlignments.Left,
				BorderThickness = 1 * SharedClasses.PlatformSpec.Scale, TextScaleHeightRatio = txtScaleHeightRatio, MaxIconWidthRatio =0.5f, MaxIconHeightRatio = 0.5f,  MaxRightIconHeightRatio = rightIconWidthRatio,
				HorizontalTextMargin = btnTxtMargin, IconCenterIsCornerRadius = false, BgColor = Color.Transparent,
				TextColor = SharedClasses.PlatformSpec.UITextColor,
				ItemsBgColor = SharedClasses.PlatformSpec.UIItemsBgColor,
				BorderColor = SharedClasses.PlatformSpec.UIBorderColor,
				ThumbColor = SharedClasses.PlatformSpec.UIThumbColor,
			};
			BtnLibrary.Initialize();
			Game.Components.Add(BtnLibrary);
			BtnLibrary.Clicked += BtnLibrary_Clicked;



			startButtonItems += itemHeight + margin;

			// The remaining rows exist only when an image is open. Without one, just Camera and
			// Library are built, but they stay at the offsets worked out for the full count.
			if(IsImageOpenned) {
				#region IsImageOpenned
				var btnRectfCloseImage = new SharedClasses.Rectanglef(ItemsRectf.X - captionSize, startButtonItems, ItemsRectf.Width + captionSize * 2, itemHeight);
				BtnCloseImage = new UIButtonView(Game, btnRectfCloseImage, SwitchModes.Tapped, "Content/ComponentIcons/Cancel.png", null, ButtonContentModes.OnlyIcon, SharedClasses.Strings.GetString("CloseThisImage")) {
					CornerRadius = 0, TextAlignment = TextAlignments.Left,
					BorderThickness = 1 * SharedClasses.PlatformSpec.Scale, TextScaleHeightRatio = txtScaleHeightRatio, MaxIconWidthRatio = 0.5f, MaxIconHeightRatio = 0.5f,  MaxRightIconHeightRatio = rightIconWidthRatio,
					HorizontalTextMargin = btnTxtMargin, IconCenterIsCornerRadius = false, BgColor = Color.Transparent,
					TextColor = SharedClasses.PlatformSpec.UITextColor,
					ItemsBgColor = SharedClasses.PlatformSpec.UIItemsBgColor,
					BorderColor = SharedClasses.PlatformSpec.UIBorderColor,
					ThumbColor = SharedClasses.PlatformSpec.UIThumbColor,
				};
				BtnCloseImage.Initialize();
				Game.Components.Add(BtnCloseImage);
				BtnCloseImage.Clicked += BtnCloseImage_Clicked;
				// Each optional row advances startButtonItems only when it is built, so skipped
				// rows leave no gap. This matches the reduced number used above.
				if(isRate) {
					startButtonItems += itemHeight + margin;
					var btnRectfRate = new SharedClasses.Rectanglef(ItemsRectf.X - captionSize, startButtonItems, ItemsRectf.Width + captionSize * 2, itemHeight);
					BtnRate = new UIButtonView(Game, btnRectfRate, SwitchModes.Tapped, "Content/ComponentIcons/Rate.png", null, ButtonContentModes.OnlyIcon, SharedClasses.Strings.GetString("RateThisApp")) {
						CornerRadius = 0, TextAlignment = TextAlignments.Left,
						BorderThickness = 1 * SharedClasses.PlatformSpec.Scale, TextScaleHeightRatio = txtScaleHeightRatio, MaxIconWidthRatio = 0.5f, MaxIconHeightRatio = 0.5f,  MaxRightIconHeightRatio = rightIconWidthRatio,
						HorizontalTextMargin = btnTxtMargin, IconCenterIsCornerRadius = false, BgColor = Color.Transparent,
						TextColor = SharedClasses.PlatformSpec.UITextColor,
						ItemsBgColor = SharedClasses.PlatformSpec.UIItemsBgColor,
						BorderColor = SharedClasses.PlatformSpec.UIBorderColor,
						ThumbColor = SharedClasses.PlatformSpec.UIThumbColor,
					};
					BtnRate.Initialize();
					Game.Components.Add(BtnRate);
					BtnRate.Clicked += BtnRate_Clicked;
				}
				startButtonItems += itemHeight + margin;
				var btnRectfFeedBack = new SharedClasses.Rectanglef(ItemsRectf.X - captionSize, startButtonItems, ItemsRectf.Width + captionSize * 2, itemHeight);
				BtnFeedBack = new UIButtonView(Game, btnRectfFeedBack, SwitchModes.Tapped, "Content/ComponentIcons/FeedBack.png", null, ButtonContentModes.OnlyIcon, SharedClasses.Strings.GetString("FeedBack")) {
					CornerRadius = 0, TextAlignment = TextAlignments.Left,
					BorderThickness = 1 * SharedClasses.PlatformSpec.Scale, TextScaleHeightRatio = txtScaleHeightRatio, MaxIconWidthRatio = 0.5f, MaxIconHeightRatio = 0.5f,  MaxRightIconHeightRatio = rightIconWidthRatio,
					HorizontalTextMargin = btnTxtMargin, IconCenterIsCornerRadius = false, BgColor = Color.Transparent,
					TextColor = SharedClasses.PlatformSpec.UITextColor,
					ItemsBgColor = SharedClasses.PlatformSpec.UIItemsBgColor,
					BorderColor = SharedClasses.PlatformSpec.UIBorderColor,
					ThumbColor = SharedClasses.PlatformSpec.UIThumbColor,
				};
				BtnFeedBack.Initialize();
				Game.Components.Add(BtnFeedBack);
				BtnFeedBack.Clicked += BtnFeedBack_Clicked;
				if(IsMoreAppsAvailable) {
					startButtonItems += itemHeight + margin;
					var btnRectfMoreApps = new SharedClasses.Rectanglef(ItemsRectf.X - captionSize, startButtonItems, ItemsRectf.Width + captionSize * 2, itemHeight);
					BtnMoreApps = new UIButtonView(Game, btnRectfMoreApps, SwitchModes.Tapped, "Content/ComponentIcons/MoreApps.png", null, ButtonContentModes.OnlyIcon, SharedClasses.Strings.GetString("MoreApps")) {
						CornerRadius = 0, TextAlignment = TextAlignments.Left,
						BorderThickness = 1 * SharedClasses.PlatformSpec.Scale, TextScaleHeightRatio = txtScaleHeightRatio, MaxIconWidthRatio = 0.5f, MaxIconHeightRatio = 0.5f,  MaxRightIconHeightRatio = rightIconWidthRatio,
						HorizontalTextMargin = btnTxtMargin, IconCenterIsCornerRadius = false, BgColor = Color.Transparent,
						TextColor = SharedClasses.PlatformSpec.UITextColor,
						ItemsBgColor = SharedClasses.PlatformSpec.UIItemsBgColor,
						BorderColor = SharedClasses.PlatformSpec.UIBorderColor,
						ThumbColor = SharedClasses.PlatformSpec.UIThumbColor,
					};
					BtnMoreApps.Initialize();
					Game.Components.Add(BtnMoreApps);
					BtnMoreApps.Clicked += BtnMoreApps_Clicked;


				}
				// This step is taken whether or not MoreApps was built, so it always moves past
				// the last wide row before the close button is placed.
				startButtonItems +=  itemHeight + margin;
				#endregion

				// The close button is a square itemHeight by itemHeight, inset by margin from the
				// left edge of ItemsRectf rather than stretched across it. It has no text and is
				// marked as the back button.
				var btnRectfClose = new SharedClasses.Rectanglef(ItemsRectf.X + margin, startButtonItems, itemHeight, itemHeight);
				BtnClose = new UIButtonView(Game, btnRectfClose, SwitchModes.Tapped
					, "Content/ComponentIcons/Cancel.png", null, ButtonContentModes.IconAndText, "") {
					IsBackButton = true
					,
					CornerRadius = 1,
					BorderThickness = 1 * SharedClasses.PlatformSpec.Scale, TextScaleHeightRatio = 0.25f, MaxIconWidthRatio = 0.4f, MaxIconHeightRatio = 0.4f, IconCenterIsCornerRadius = false, BgColor = Color.Transparent, TextColor = Color.White,
						#region Colors
					ItemsBgColor = SharedClasses.PlatformSpec.UIItemsBgColor,
					BorderColor = SharedClasses.PlatformSpec.UIBorderColor,
					ThumbColor = SharedClasses.PlatformSpec.UIThumbColor,
					#endregion
				};
				BtnClose.Initialize();
				Game.Components.Add(BtnClose);
				BtnClose.Clicked += BtnClose_Clicked;
			}
			#endregion

			// Scaling happens after every button has been placed in unscaled units, so only these
			// two rectangles and Center carry the scale.
			Rectf = Rectf.Scale(SharedClasses.PlatformSpec.Scale);
			ItemsRectf = ItemsRectf.Scale(SharedClasses.PlatformSpec.Scale);
			Center = new Vector2(ItemsRectf.X + ItemsRectf.Width / 2, ItemsRectf.Y + ItemsRectf.Height / 2);
			#region Component Opening Animation
			ComponentOpenAnimation();
			#endregion
			base.LoadContent();
		}

		/// <summary>
		/// Expects rectf in the same unscaled units as the constructor and repeats LoadContent's
		/// inset, scale and centre steps. The buttons are not moved or rebuilt.
		/// </summary>
		public void ReSize(SharedClasses.Rectanglef rectf) {
			ItemsRectf = new SharedClasses.Rectanglef(Padding.Left + rectf.X, Padding.Top + rectf.Y, rectf.Width - (Padding.Left + Padding.Right), rectf.Height - (Padding.Top + Padding.Bottom));
			var centerHeight = SharedClasses.PlatformSpec.PanelHeight;
			Rectf = rectf.Scale(SharedClasses.PlatformSpec.Scale);
			ItemsRectf = ItemsRectf.Scale(SharedClasses.PlatformSpec.Scale);
			Center = new Vector2(ItemsRectf.X + ItemsRectf.Width / 2, ItemsRectf.Y + ItemsRectf.Height / 2);

		}

		/// <summary>
		/// Each button is given two pairs of values: 0 to 1, and a vector going to Vector2.Zero.
		/// The vector is the distance from the button's top to RealResolution.Height; for example,
		/// a height of 1280 and a Y of 380 give (0, 900). The null and flag checks mirror the
		/// conditions under which each button was created in LoadContent.
		/// </summary>
		private void ComponentOpenAnimation() {
			if(SharedClasses.PlatformSpec.IsCameraAvailable) {
				BtnCamera.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut,
				0, 1, new Vector2(0, SharedClasses.PlatformSpec.RealResolution.Height - BtnCamera.Rectf.Y), Vector2.Zero, Duralation, Delay);
			}
			BtnLibrary.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut,
				0, 1, new Vector2(0, SharedClasses.PlatformSpec.RealResolution.Height - BtnLibrary.Rectf.Y), Vector2.Zero, Duralation, Delay);
			if(IsImageOpenned) {
				BtnCloseImage.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut,
				0, 1, new Vector2(0, SharedClasses.PlatformSpec.RealResolution.Height - BtnCloseImage.Rectf.Y), Vector2.Zero, Duralation, Delay);
				if(BtnRate != null) {
					BtnRate.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut,
					0, 1, new Vector2(0, SharedClasses.PlatformSpec.RealResolution.Height - BtnRate.Rectf.Y), Vector2.Zero, Duralation, Delay);
				}
				if(BtnFeedBack != null) {
					BtnFeedBack.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut,
					0, 1, new Vector2(0, SharedClasses.PlatformSpec.RealResolution.Height - BtnFeedBack.Rectf.Y), Vector2.Zero, Duralation, Delay);
				}
				if(IsMoreAppsAvailable) {
					BtnMoreApps.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1, new Vector2(0, SharedClasses.PlatformSpec.RealResolution.Height - BtnMoreApps.Rectf.Y), Vector2.Zero, Duralation, Delay);
				}
				BtnClose.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1, new Vector2(0, SharedClasses.PlatformSpec.RealResolution.Height - BtnClose.Rectf.Y), Vector2.Zero, Duralation, Delay);
			}
		}

		/// <summary>
		/// Runs the open animation in reverse order of values: from 1 to 0.8, and from Vector2.Zero
		/// out to the same height offset, with EaseIn on the way out. If it is called again before
		/// Unload, the CloseMode set last is the one Unload reads.
		/// </summary>
		public void ComponentCloseAnimation() {
			float duration = 0.4f;
			SharedClasses.PlatformSpec.IsActiveCompIsMainMenuComp = false;

			if(SharedClasses.PlatformSpec.IsCameraAvailable) {
				BtnCamera.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn,
				1, 0.8f, Vector2.Zero, new Vector2(0, SharedClasses.PlatformSpec.RealResolution.Height - BtnCamera.Rectf.Y), duration, Delay, true, true);
			}
			BtnLibrary.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn,
				1, 0.8f, Vector2.Zero, new Vector2(0, SharedClasses.PlatformSpec.RealResolution.Height - BtnLibrary.Rectf.Y), duration, Delay, true, true);
			if(IsImageOpenned) {
				BtnCloseImage.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn,
				1, 0.8f, Vector2.Zero, new Vector2(0, SharedClasses.PlatformSpec.RealResolution.Height - BtnCloseImage.Rectf.Y), duration, Delay, true, true);
				if(BtnRate != null) {
					BtnRate.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.8f, Vector2.Zero, new Vector2(0, SharedClasses.PlatformSpec.RealResolution.Height - BtnRate.Rectf.Y), duration, Delay, true, true);
				}
				if(BtnFeedBack != null) {
					BtnFeedBack.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn,
					1, 0.8f, Vector2.Zero, new Vector2(0, SharedClasses.PlatformSpec.RealResolution.Height - BtnFeedBack.Rectf.Y), duration, Delay, true, true);
				}
				if(IsMoreAppsAvailable) {
					BtnMoreApps.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.8f, Vector2.Zero, new Vector2(0, SharedClasses.PlatformSpec.RealResolution.Height - BtnMoreApps.Rectf.Y), duration, Delay, true, true);
				}
				BtnClose.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.8f, Vector2.Zero, new Vector2(0, SharedClasses.PlatformSpec.RealResolution.Height - BtnClose.Rectf.Y), duration, Delay, true, true);
			}

			IsDisposing = true;
			// The 0 to 1 value is not used here. The timer lasts duration + 0.2 = 0.6 s, longer
			// than the buttons' 0.4 s, so the buttons finish moving before Finished calls Unload.
			CloseAnimation.Init(0,1, Linear.EaseNone,duration + 0.2f,false,false,Delay);
			CloseAnimation.Finished += CloseAnimation_Finished;
		}

		void CloseAnimation_Finished(object sender, EventArgs e) {
			Unload();
		}

		/// <summary>
		/// CloseAnimation is advanced even while IsDisposing is set, since its Finished event is
		/// what eventually calls Unload.
		/// </summary>
		public override void Update(GameTime gameTime) {
			if(CloseAnimation.IsAnimation) {
				CloseAnimation.Update(gameTime);
			}
			if(IsDisposing) {
				return;
			}


			base.Update(gameTime);
		}

		/// <summary>
		/// Sets CloseModes.Null so that Unload raises no event, then runs the same close path as a
		/// button click.
		/// </summary>
		public void ForceExit() {
			CloseMode = CloseModes.Null;
			ComponentCloseAnimation();

		}
		void BtnCamera_Clicked(object sender, EventArgs e) {
			CloseMode = CloseModes.Camera;
			ComponentCloseAnimation();
		}
		/// <summary>
		/// If the platform says rating closes the menu, RateClicked is deferred to Unload.
		/// Otherwise it is raised at once and the menu stays open.
		/// </summary>
		void BtnRate_Clicked(object sender, EventArgs e) {
			if(SharedClasses.PlatformSpec.IsRateClosesMainComp) {
				CloseMode = CloseModes.Rate;
				ComponentCloseAnimation();
			} else {
				if(RateClicked != null) {
					RateClicked(this, null);
				}
			}
		}

		/// <summary>
		/// Sends feedback without closing the menu or raising any event.
		/// </summary>
		void BtnFeedBack_Clicked(object sender, EventArgs e) {
			SharedClasses.PlatformSpec.SendFeedBack();
		}
		/// <summary>
		/// Follows the same rule as Rate, controlled by IsMoreAppsClosesMainComp.
		/// </summary>
		void BtnMoreApps_Clicked(object sender, EventArgs e) {
			if(SharedClasses.PlatformSpec.IsMoreAppsClosesMainComp) {
				CloseMode = CloseModes.MoreApps;
				ComponentCloseAnimation();
			} else {
				if(MoreAppsClicked != null) {
					MoreAppsClicked(this, null);
				}
			}
		}

		void BtnClose_Clicked(object sender, EventArgs e) {
			CloseMode = CloseModes.Close;
			ComponentCloseAnimation();
		}

		void BtnCloseImage_Clicked(object sender, EventArgs e) {
			CloseMode = CloseModes.CloseImage;
			ComponentCloseAnimation();
		}

		void BtnLibrary_Clicked(object sender, EventArgs e) {
			CloseMode = CloseModes.Library;
			ComponentCloseAnimation();
		}
		/// <summary>
		/// The buttons are separate entries in Game.Components, so this Draw adds nothing of its
		/// own.
		/// </summary>
		public override void Draw(GameTime gameTime) {
			base.Draw(gameTime);
		}

		protected override void Dispose(bool disposing) {
			base.Dispose(disposing);
		}

		protected override void UnloadContent() {
			base.UnloadContent();
		}

		/// <summary>
		/// Removes every subscriber from all six events. GetInvocationList returns an array, so
		/// removing handlers inside the loop does not disturb the iteration.
		/// </summary>
		void ClearAllDelegatesOfTheEventHandler() {
			if(CameraClicked != null) {
				foreach(Delegate d in CameraClicked.GetInvocationList()) {
					CameraClicked -= (EventHandler)d;
				}
			}
			if(CloseImageClicked != null) {
				foreach(Delegate d in CloseImageClicked.GetInvocationList()) {
					CloseImageClicked -= (EventHandler)d;
				}
			}
			if(LibraryClicked != null) {
				foreach(Delegate d in LibraryClicked.GetInvocationList()) {
					LibraryClicked -= (EventHandler)d;
				}
			}
			if(RateClicked != null) {
				foreach(Delegate d in RateClicked.GetInvocationList()) {
					RateClicked -= (EventHandler)d;
				}
			}
			if(MoreAppsClicked != null) {
				foreach(Delegate d in MoreAppsClicked.GetInvocationList()) {
					MoreAppsClicked -= (EventHandler)d;
				}
			}
			if(CloseClicked != null) {
				foreach(Delegate d in CloseClicked.GetInvocationList()) {
					CloseClicked -= (EventHandler)d;
				}
			}
		}
		/// <summary>
		/// Called from CloseAnimation's Finished event. The component is disabled, hidden and
		/// removed from Game.Components before any handler runs. The matching event is raised
		/// before the subscribers are cleared, because clearing them first would leave it with no
		/// handlers.
		/// </summary>
		public void Unload() {
			Enabled = false;
			Visible = false;

			Game.Components.Remove(this);
			// At most one event is raised, chosen by CloseMode. UseAs and Null go to the default
			// branch and raise nothing.
			switch(CloseMode) {
				case CloseModes.Camera:if(CameraClicked != null) {
					CameraClicked(this, null);
				}
					break;
				case CloseModes.Library:
					if(LibraryClicked != null) {
						LibraryClicked(this, null);
					}
					break;
				case CloseModes.CloseImage:
					if(CloseImageClicked != null) {
						CloseImageClicked(this, null);
					}
					break;
				case CloseModes.MoreApps:
					if(MoreAppsClicked != null) {
						MoreAppsClicked(this, null);
					}
					break;
				case CloseModes.Rate:
					if(RateClicked != null) {
						RateClicked(this, null);
					}
					break;
				case CloseModes.Close:
					if(CloseClicked != null) {
						CloseClicked(this, null);
					}
					break;
				default:break;
			}
			// Runs after the event so that each subscription gets at most one callback; it also
			// releases this component's references to the subscribers.
			ClearAllDelegatesOfTheEventHandler();
			CloseAnimation.Unload();
			Dispose();
		}
		protected override void OnVisibleChanged(object sender, EventArgs args) {
			base.OnVisibleChanged(sender, args);
		}

		protected override void OnEnabledChanged(object sender, EventArgs args) {
			base.OnEnabledChanged(sender, args);
		}
	}
}
