/*
 * Opens one of five image-editing components (vignette, mask, frames, borders, doodle comic) over
 * the function menu and hands control back when its OK or Cancel button is clicked. It also slides
 * the menu's own controls, help image and title in and out. Each Start method first calls
 * StartCloseAnimation to move the menu away. It then builds its component on either a help image
 * (demo mode) or Text2DSource, adds it to Game.Components, hooks its two buttons and, in demo
 * mode, attaches a touch macro. The shared IsDemo flag and the component field link a Start method
 * to its click handlers, which unhook both buttons, null the field and raise GotoFunctionMenu
 * (demo) or GotoMainMenu with IsImageModified true for OK and false for Cancel.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

using XNAAnimation;

using SharedClasses;

namespace XnaUI
{
	public partial class FunctionsMenuComp:DrawableGameComponent
	{
		#region vignette	

		/// <summary>
		/// A non-null helpImage switches to demo mode: the component edits that image and is told
		/// to dispose it on unload. Without one it edits Text2DSource, and
		/// IsDisposeSourceAfterUnload stays false so that texture is not marked for disposal.
		/// </summary>
		public void StarVignetteComp(Texture2D helpImage = null, string macroName = "")
		{
			// The default isDispose of true means the menu's controls slide out, get unloaded and
			// IsDisposing is set, so the menu is torn down rather than merely hidden.
			StartCloseAnimation ();

			Rectanglef rect = PlatformSpec.CompRect;

			// IsDemo is a member, not a local, because the OK and Cancel handlers read it later to
			// decide where to route; it must therefore describe the component that is currently
			// open.
			IsDemo = helpImage != null;


			Texture2D source = null;
			if (IsDemo) {
				source = helpImage;
			} else {
				source = Text2DSource;
			}

			#region Set rect
			// Stays 1 outside demo mode; it is only handed to AddTouchMacroComp, which is called
			// just in demo mode.
			float rectWidthAdjusment = 1f;
			if (IsDemo) {
				// GetDemoRect returns a pair: Item1 replaces the full component rect with the demo
				// area, and Item2 is the width adjustment passed on to the touch macro.
				var result = GetDemoRect ();

				rect = result.Item1;

				rectWidthAdjusment = result.Item2;
			}

			#endregion
			// Transparent background colours let the menu underneath show through; zoom is limited
			// to between 1 and PlatformSpec.MaxScale, and the component starts with a fade
			// animation.
			vignetteComp = new VignetteComp (Game, rect, ref source) {
				IsDemo = IsDemo,
				IsDisposeSourceAfterUnload = IsDemo,
				IsInitWithFadeAnimation = true,
				BgColor = Color.Transparent,
				ControlBgColor = Color.Transparent,
				MinScale = 1,
				MaxScale = PlatformSpec.MaxScale,
				FadeAnimDuralation = 1,
			};

			Game.Components.Add (vignetteComp);

			// Both handlers remove both subscriptions before nulling vignetteComp, so only the
			// first click of either button is routed.
			vignetteComp.OkButton.Clicked += VignetteCompOkButton_Clicked;
			vignetteComp.CancelButton.Clicked += VignetteCompCancelButton_Clicked;

			vignetteComp.Initialize ();

			if (IsDemo) {
				// Only demo mode creates the macro, which matches the handlers calling
				// macro.FadeCloseAnimation only when IsDemo is true.
				var action = new Action (vignetteComp.Clean);

				AddTouchMacroComp (action, macroName, rect, rectWidthAdjusment, vignetteComp.CancelButton);
			}
		}

		/// <summary>
		/// Completes the vignette edit: unhooks both buttons and drops the component reference,
		/// then routes back to the function menu in demo mode or to the main menu with
		/// IsImageModified set to true.
		/// </summary>
		void VignetteCompOkButton_Clicked (object sender, EventArgs e)
		{
			vignetteComp.OkButton.Clicked -= VignetteCompOkButton_Clicked;
			vignetteComp.CancelButton.Clicked -= VignetteCompCancelButton_Clicked;
			vignetteComp = null;

			// IsDemo still holds the value set by StarVignetteComp, because no other vignette path
			// changes it in between.
			if (IsDemo) {
				macro.FadeCloseAnimation ();
			
				if (GotoFunctionMenu != null) {
					GotoFunctionMenu (this, null);

					// Runs only after a subscriber was actually invoked; if GotoFunctionMenu has
					// no subscriber, nothing is raised and nothing is cleared.
					ClearAllDelegatesOfTheEventHandler ();
				}
			} else {
				if (GotoMainMenu != null) {
					GotoMainMenu (this, 
					              new ImageEventArgs () { IsImageModified = true });

					ClearAllDelegatesOfTheEventHandler ();
				}
			}
		}

		/// <summary>
		/// Same steps as the OK handler, except that the main-menu path reports IsImageModified as
		/// false.
		/// </summary>
		void VignetteCompCancelButton_Clicked (object sender, EventArgs e)
		{
			vignetteComp.OkButton.Clicked -= VignetteCompOkButton_Clicked;
			vignetteComp.CancelButton.Clicked -= VignetteCompCancelButton_Clicked;
			vignetteComp = null;

			if (IsDemo) {
				macro.FadeCloseAnimation ();

				if (GotoFunctionMenu != null) {
					GotoFunctionMenu (this, null);

					ClearAllDelegatesOfTheEventHandler ();
				}
			} else {
				if (GotoMainMenu != null) {
					GotoMainMenu (this, 
					              new ImageEventArgs () { IsImageModified = false });

					ClearAllDelegatesOfTheEventHandler ();
				}
			}
		}
		#endregion

		#region mask

		/// <summary>
		/// Follows the same steps as the vignette start. The mask component additionally gets a
		/// rectangular frame, a white brush, platform scale arrow and frame colours, and a frame
		/// distance scaled to the device.
		/// </summary>
		void StartMaskComp(Texture2D helpImage = null, string macroName = "")
		{
			StartCloseAnimation ();

			Rectanglef rect = PlatformSpec.CompRect;

			IsDemo = helpImage != null;


			Texture2D source = null;
			if (IsDemo) {
				source = helpImage;
			} else {
				source = Text2DSource;
			}

			#region Set rect
			float rectWidthAdjusment = 1f;
			if (IsDemo) {
				var result = GetDemoRect ();

				rect = result.Item1;

				rectWidthAdjusment = result.Item2;
			}

			#endregion
			// FrameDistance grows with the platform scale: with PlatformSpec.Scale of 2 the frame
			// sits 30 units out instead of 15.
			maskComp = new MaskComp (Game, rect, ref source) {
				IsDemo = IsDemo,
				IsDisposeSourceAfterUnload = IsDemo,
				IsInitWithFadeAnimation = true,
				FrameType = FrameTypes.Rectangle,
				BgColor = Color.Transparent,
				ControlBgColor = Color.Transparent,
				BrushColor = Color.White,
				ScaleArrowColor = PlatformSpec.ScaleArrowColor,
				ScaleFrameColor = PlatformSpec.ScaleFrameColor,
				FrameDistance = 15f * PlatformSpec.Scale,
				MinScale = 1,
				MaxScale = PlatformSpec.MaxScale,
				FadeAnimDuralation = 1,
			};

			Game.Components.Add (maskComp);

			maskComp.OkButton.Clicked += MaskCompOkButton_Clicked;
			maskComp.CancelButton.Clicked += MaskCompCancelButton_Clicked;

			maskComp.Initialize ();

			if (IsDemo) {
				var action = new Action (maskComp.Clean);

				AddTouchMacroComp (action, macroName, rect, rectWidthAdjusment, maskComp.CancelButton);
			}
		}

		/// <summary>
		/// Mask OK: unhooks both buttons before nulling maskComp, then routes by IsDemo; the
		/// main-menu path reports the image as modified.
		/// </summary>
		void MaskCompOkButton_Clicked (object sender, EventArgs e)
		{

			maskComp.OkButton.Clicked -= MaskCompOkButton_Clicked;
			maskComp.CancelButton.Clicked -= MaskCompCancelButton_Clicked;
			maskComp = null;

			if (IsDemo) {
				macro.FadeCloseAnimation ();

				if (GotoFunctionMenu != null) {
					GotoFunctionMenu (this, null);

					ClearAllDelegatesOfTheEventHandler ();
				}
			} else {
				if (GotoMainMenu != null) {
					GotoMainMenu (this, 
					              new ImageEventArgs () { IsImageModified = true });

					ClearAllDelegatesOfTheEventHandler ();
				}
			}
		}

		/// <summary>
		/// Mask Cancel: same routing as OK, but the main-menu path sends IsImageModified false.
		/// </summary>
		void MaskCompCancelButton_Clicked (object sender, EventArgs e)
		{

			maskComp.OkButton.Clicked -= MaskCompOkButton_Clicked;
			maskComp.CancelButton.Clicked -= MaskCompCancelButton_Clicked;
			maskComp = null;

			if (IsDemo) {
				macro.FadeCloseAnimation ();

				if (GotoFunctionMenu != null) {
					GotoFunctionMenu (this, null);

					ClearAllDelegatesOfTheEventHandler ();
				}
			} else {
				if (GotoMainMenu != null) {
					GotoMainMenu (this, 
					              new ImageEventArgs () { IsImageModified = false });

					ClearAllDelegatesOfTheEventHandler ();
				}
			}
		}
		#endregion

		#region frames
		/// <summary>
		/// Same flow as the other Start methods, but here Initialize is called before the buttons
		/// are hooked and before the component joins Game.Components.
		/// </summary>
		void StarFramesComp(Texture2D helpImage = null, string macroName = "")
		{
			StartCloseAnimation ();

			Rectanglef rect = PlatformSpec.CompRect;

			IsDemo = helpImage != null;

			Texture2D source = null;
			if (IsDemo) {
				source = helpImage;
			} else {
				source = Text2DSource;
			}

			#region Set rect
			float rectWidthAdjusment = 1f;
			if (IsDemo) {
				var result = GetDemoRect ();

				rect = result.Item1;

				rectWidthAdjusment = result.Item2;
			}

			#endregion
			framesComp = new FramesComp (Game, rect, ref source) {
				IsDemo = IsDemo,
				IsDisposeSourceAfterUnload = IsDemo,
				IsInitWithFadeAnimation = true,
				BgColor = Color.Transparent,
				ControlBgColor = Color.Transparent,
				MinScale = 1,
				MaxScale = PlatformSpec.MaxScale,
				FadeAnimDuralation = 1,
			};
			// OkButton and CancelButton are read right after Initialize, so they must be usable
			// once Initialize has returned.
			framesComp.Initialize ();


			framesComp.OkButton.Clicked += FramesCompOkButton_Clicked;
			framesComp.CancelButton.Clicked += FramesCompCancelButton_Clicked;

			Game.Components.Add (framesComp);


			if (IsDemo) {
				var action = new Action (framesComp.Clean);

				AddTouchMacroComp (action, macroName, rect, rectWidthAdjusment, framesComp.CancelButton);
			}
		}



		/// <summary>
		/// Frames OK: unhooks, nulls framesComp, then goes to the function menu (demo) or to the
		/// main menu with IsImageModified true.
		/// </summary>
		void FramesCompOkButton_Clicked (object sender, EventArgs e)
		{
			framesComp.OkButton.Clicked -= FramesCompOkButton_Clicked;
			framesComp.CancelButton.Clicked -= FramesCompCancelButton_Clicked;
			framesComp = null;

			if (IsDemo) {
				macro.FadeCloseAnimation ();

				if (GotoFunctionMenu != null) {
					GotoFunctionMenu (this, null);

					ClearAllDelegatesOfTheEventHandler ();
				}
			} else {
				if (GotoMainMenu != null) {
					GotoMainMenu (this, 
					              new ImageEventArgs () { IsImageModified = true });

					ClearAllDelegatesOfTheEventHandler ();
				}
			}
		}

		/// <summary>
		/// Frames Cancel: identical to the OK path apart from IsImageModified being false.
		/// </summary>
		void FramesCompCancelButton_Clicked (object sender, EventArgs e)
		{
			framesComp.OkButton.Clicked -= FramesCompOkButton_Clicked;
			framesComp.CancelButton.Clicked -= FramesCompCancelButton_Clicked;
			framesComp = null;

			if (IsDemo) {
				macro.FadeCloseAnimation ();

				if (GotoFunctionMenu != null) {
					GotoFunctionMenu (this, null);

					ClearAllDelegatesOfTheEventHandler ();
				}
			} else {
				if (GotoMainMenu != null) {
					GotoMainMenu (this, 
					              new ImageEventArgs () { IsImageModified = false });

					ClearAllDelegatesOfTheEventHandler ();
				}
			}
		}
		#endregion

		#region Borders

		/// <summary>
		/// Same setup as the vignette start; the only extra setting is IsShowValues, which is true
		/// here.
		/// </summary>
		public void StarBordersComp(Texture2D helpImage = null, string macroName = "")
		{
			StartCloseAnimation ();

			Rectanglef rect = PlatformSpec.CompRect;

			IsDemo = helpImage != null;


			Texture2D source = null;
			if (IsDemo) {
				source = helpImage;
			} else {
				source = Text2DSource;
			}
				
			#region Set rect
			float rectWidthAdjusment = 1f;
			if (IsDemo) {
				var result = GetDemoRect ();

				rect = result.Item1;

				rectWidthAdjusment = result.Item2;
			}

			#endregion

			bordersComp = new BordersComp(Game, rect, ref source) {
				IsDemo = IsDemo,
				IsDisposeSourceAfterUnload = IsDemo,
				IsShowValues = true,
				IsInitWithFadeAnimation = true,
				BgColor = Color.Transparent,
				ControlBgColor = Color.Transparent,
				MinScale = 1,
				MaxScale = PlatformSpec.MaxScale,
				FadeAnimDuralation = 1,
			};

			Game.Components.Add (bordersComp);

			bordersComp.OkButton.Clicked += BordersCompOkButton_Clicked;
			bordersComp.CancelButton.Clicked += BordersCompCancelButton_Clicked;

			bordersComp.Initialize ();

			if (IsDemo) {
				var action = new Action (bordersComp.Clean);

				AddTouchMacroComp (action, macroName, rect, rectWidthAdjusment, bordersComp.CancelButton);
			}
		}

		/// <summary>
		/// Borders OK: unhooks both buttons, nulls bordersComp, then routes by IsDemo with
		/// IsImageModified true on the main-menu path.
		/// </summary>
		void BordersCompOkButton_Clicked (object sender, EventArgs e)
		{
			bordersComp.OkButton.Clicked -= BordersCompOkButton_Clicked;
			bordersComp.CancelButton.Clicked -= BordersCompCancelButton_Clicked;
			bordersComp = null;

			if (IsDemo) {
				macro.FadeCloseAnimation ();

				if (GotoFunctionMenu != null) {
					GotoFunctionMenu (this, null);

					ClearAllDelegatesOfTheEventHandler ();
				}
			} else {
				if (GotoMainMenu != null) {
					GotoMainMenu (this, 
					              new ImageEventArgs () { IsImageModified = true });

					ClearAllDelegatesOfTheEventHandler ();
				}
			}
		}

		/// <summary>
		/// Borders Cancel: same routing, reporting the image as unmodified.
		/// </summary>
		void BordersCompCancelButton_Clicked (object sender, EventArgs e)
		{
			bordersComp.OkButton.Clicked -= BordersCompOkButton_Clicked;
			bordersComp.CancelButton.Clicked -= BordersCompCancelButton_Clicked;
			bordersComp = null;

			if (IsDemo) {
				macro.FadeCloseAnimation ();

				if (GotoFunctionMenu != null) {
					GotoFunctionMenu (this, null);

					ClearAllDelegatesOfTheEventHandler ();
				}
			} else {
				if (GotoMainMenu != null) {
					GotoMainMenu (this, 
					              new ImageEventArgs () { IsImageModified = false });

					ClearAllDelegatesOfTheEventHandler ();
				}
			}
		}
		#endregion


		#region DoodleComic 

		/// <summary>
		/// Builds the doodle comic component with the frame settings used for the mask, but sets
		/// IsClickForSelectToTexture to false. Like the frames start, it calls Initialize before
		/// hooking the buttons and adding the component to the game.
		/// </summary>
		void StartDoddleComp(Texture2D helpImage = null, string macroName = "")
		{
			StartCloseAnimation ();



			Rectanglef rect = PlatformSpec.CompRect;

			IsDemo = helpImage != null;


			Texture2D source = null;
			if (IsDemo) {
				source = helpImage;
			} else {
				source = Text2DSource;
			}

			#region Set rect
			float rectWidthAdjusment = 1f;
			if (IsDemo) {
				var result = GetDemoRect ();

				rect = result.Item1;

				rectWidthAdjusment = result.Item2;
			}
				
			#endregion
			doddleComicComp = new DoddleComicComp (Game, rect, ref source) {
				IsDemo = IsDemo,
				IsDisposeSourceAfterUnload = IsDemo,
				IsClickForSelectToTexture = false,
				IsInitWithFadeAnimation = true,
				FrameType = FrameTypes.Rectangle,
				BgColor = Color.Transparent,
				ControlBgColor = Color.Transparent,
				ScaleArrowColor = PlatformSpec.ScaleArrowColor,
				ScaleFrameColor = PlatformSpec.ScaleFrameColor,
				FrameDistance = 15f * PlatformSpec.Scale,
				MinScale = 1,
				MaxScale = PlatformSpec.MaxScale,
				FadeAnimDuralation = 1,
			};
			doddleComicComp.Initialize ();


			doddleComicComp.OkButton.Clicked += DoddleComicCompOkButton_Clicked;
			doddleComicComp.CancelButton.Clicked += DoddleComicCompCancelButton_Clicked;

			Game.Components.Add (doddleComicComp);


			if (IsDemo) {
				var action = new Action (doddleComicComp.Clean);

				AddTouchMacroComp (action, macroName, rect, rectWidthAdjusment, doddleComicComp.CancelButton);
			}
		}

		/// <summary>
		/// Doodle OK: unhooks, nulls doddleComicComp, then routes by IsDemo with IsImageModified
		/// true for the main menu.
		/// </summary>
		void DoddleComicCompOkButton_Clicked (object sender, EventArgs e)
		{
			doddleComicComp.OkButton.Clicked -= DoddleComicCompOkButton_Clicked;
			doddleComicComp.CancelButton.Clicked -= DoddleComicCompCancelButton_Clicked;
			doddleComicComp = null;

			if (IsDemo) {
				macro.FadeCloseAnimation ();

				if (GotoFunctionMenu != null) {
					GotoFunctionMenu (this, null);

					ClearAllDelegatesOfTheEventHandler ();
				}
			} else {
				if (GotoMainMenu != null) {
					GotoMainMenu (this, 
					              new ImageEventArgs () { IsImageModified = true });

					ClearAllDelegatesOfTheEventHandler ();
				}
			}
		}

		/// <summary>
		/// Doodle Cancel: same routing with IsImageModified false.
		/// </summary>
		void DoddleComicCompCancelButton_Clicked (object sender, EventArgs e)
		{
			doddleComicComp.OkButton.Clicked -= DoddleComicCompOkButton_Clicked;
			doddleComicComp.CancelButton.Clicked -= DoddleComicCompCancelButton_Clicked;
			doddleComicComp = null;

			if (IsDemo) {
				macro.FadeCloseAnimation ();

				if (GotoFunctionMenu != null) {
					GotoFunctionMenu (this, null);

					ClearAllDelegatesOfTheEventHandler ();
				}
			} else {
				if (GotoMainMenu != null) {
					GotoMainMenu (this, 
					              new ImageEventArgs () { IsImageModified = false });

					ClearAllDelegatesOfTheEventHandler ();
				}
			}
		}
		#endregion


		#region animation
		/// <summary>
		/// Re-enables the menu and slides each control up into place over 0.25 after Delay. The
		/// start offset is (0, screen height − Y), which puts a control's top on the bottom edge:
		/// for a height of 1080 and a button at Y 900 the offset is 180, easing to zero.
		/// </summary>
		private void StartOpenAnimation()
		{
			IsEnabled = true;
			Enabled = true;
			Visible = true;

			var fktIn =	Circular.EaseOut;
			var fktOut = Circular.EaseOut;
			float startDuralation = 0.25f;



			BtnClose.SetMatrixAnimation(
				fktIn,
				fktOut,
				0, 1,
				new Vector2(0, PlatformSpec.RealResolution.Height - BtnClose.Rectf.Y), Vector2.Zero,
				startDuralation,
				Delay, false, false);

			BtnQuickMenu.SetMatrixAnimation(
				fktIn,
				fktOut,
				0, 1,
				new Vector2(0, PlatformSpec.RealResolution.Height - BtnQuickMenu.Rectf.Y), Vector2.Zero,
				startDuralation,
				Delay, false, false);

			// Only one play layout is animated: the single BtnPlay, or, when Is2Demo is set, the
			// two demo buttons.
			if (IsPlayButtonEnabled) {
				if (!Is2Demo) {
					BtnPlay.SetMatrixAnimation(
						fktIn,
						fktOut,
						0, 1,
						new Vector2(0, PlatformSpec.RealResolution.Height - BtnPlay.Rectf.Y), Vector2.Zero,
						startDuralation,
						Delay,
						false, false);
				} else {
					BtnPlayDemo_1.SetMatrixAnimation(
						fktIn,
						fktOut,
						0, 1,
						new Vector2(0, PlatformSpec.RealResolution.Height - BtnPlayDemo_1.Rectf.Y), Vector2.Zero,
						startDuralation,
						Delay,
						false, false);
					BtnPlayDemo_2.SetMatrixAnimation(
						fktIn,
						fktOut,
						0, 1,
						new Vector2(0, PlatformSpec.RealResolution.Height - BtnPlayDemo_2.Rectf.Y), Vector2.Zero,
						startDuralation,
						Delay,
						false, false);
				}
			}

			SliderMenu.SetMatrixAnimation(
				fktIn,
				fktOut,
				0, 1,
				new Vector2(0, PlatformSpec.RealResolution.Height - SliderMenu.Rectf.Y), Vector2.Zero,
				startDuralation,
				Delay, false, false);

			SwitchFuncButtons.SetMatrixAnimation(
				fktIn,
				fktOut,
				0, 1,
				new Vector2(0, PlatformSpec.RealResolution.Height - SwitchFuncButtons.Rectf.Y), Vector2.Zero,
				startDuralation,
				Delay, false, false);


			// The help image starts fully below the screen: for a screen height of 1080, a backup
			// Y of 200 and a scaled height of 300 it starts at Y 1580 and moves to
			// HelpImagePosBackup.
			TransformAnimationText2dHelpImage.Init(new Vector2(HelpImagePosBackup.X, PlatformSpec.RealResolution.Height + HelpImagePosBackup.Y + HelpImageScaledSize.Height),
				HelpImagePosBackup,
				fktIn,
				startDuralation, false, false, Delay);



			// The title and description image uses the same below-screen start, based on its own
			// backup position and height.
			TransformAnimationRt2DTitleAndDes.Init(new Vector2(Rt2DTitleAndDesPosBackup.X, PlatformSpec.RealResolution.Height + Rt2DTitleAndDesPosBackup.Y + Rt2DTitleAndDes.Height),
				Rt2DTitleAndDesPosBackup,
				fktIn,
				startDuralation, false, false, Delay);
		}



		/// <summary>
		/// Moves the menu out of view. With isDispose true it also unloads the controls, drops the
		/// quick-menu list, starts FAnimationForUnload and sets IsDisposing; with false it only
		/// hides and animates.
		/// </summary>
		void StartCloseAnimation(bool isDispose = true)
		{
			var fktIn =	Circular.EaseOut;
			var fktOut = Circular.EaseOut;

			// The close runs faster than Duralation: for a Duralation of 1, closeDuralation is
			// about 0.385.
			float closeDuralation = Duralation / 2.6f;

			// When the quick menu is open, its entries run their own close animation. The
			// quick-menu button, play buttons and slider are then unloaded directly on dispose
			// instead of being animated.
			if (IsQuickMenuActive) {
				IsQuickMenuActive = false;

				for (int i = 0; i < LstQuickMenu.Count; i++) {
					LstQuickMenu[i].ComponentCloseAnimation (isDispose);
				}
				if (isDispose) {
					LstQuickMenu.Clear ();
					LstQuickMenu = null;

					BtnQuickMenu.Unload ();
					BtnPlay.Unload ();
					BtnPlayDemo_1.Unload ();
					BtnPlayDemo_2.Unload ();
					SliderMenu.Unload ();
				}


			} else {
			
				// Each entry is unloaded and its slot nulled before the list is cleared and
				// released, so after a disposing close LstQuickMenu no longer exists.
				if (isDispose) {
					for (int i = 0; i < LstQuickMenu.Count; i++) {
						LstQuickMenu [i].Unload ();
						LstQuickMenu [i] = null;
					}
					LstQuickMenu.Clear ();
					LstQuickMenu = null;
				}

				// Bottom controls exit downward. The offset H − (Y − 2h) for H 1080, Y 980 and h
				// 50 is 200, moving the button's top to 1180, below the screen.
				BtnQuickMenu.SetMatrixAnimation(
					fktIn,
					fktOut,
					0, 1,
					Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - (BtnQuickMenu.Rectf.Y - BtnQuickMenu.Rectf.Height * 2)),
					closeDuralation,
					Delay,
					true, isDispose);

				if (IsPlayButtonEnabled) {
					if (!Is2Demo) {
						// Top controls exit upward. An offset of −(Y + 2h) for Y 40 and h 60 is
						// −160, leaving the top at −120.
						BtnPlay.SetMatrixAnimation(
							fktIn,
							fktOut,
							0, 1,
							Vector2.Zero, new Vector2(0, -(BtnPlay.Rectf.Y+BtnPlay.Rectf.Height*2)),
							closeDuralation,
							Delay,
							true, isDispose);
						// The demo buttons are not animated in this layout, so on dispose they are
						// unloaded right away.
						if (isDispose) {
							BtnPlayDemo_1.Unload ();
							BtnPlayDemo_2.Unload ();
						}
					} else {
						BtnPlayDemo_1.SetMatrixAnimation(
							fktIn,
							fktOut,
							0, 1,
							Vector2.Zero, new Vector2(0, -(BtnPlayDemo_1.Rectf.Y+BtnPlayDemo_1.Rectf.Height*2)),
							closeDuralation,
							Delay,
							true, isDispose);
						BtnPlayDemo_2.SetMatrixAnimation(
							fktIn,
							fktOut,
							0, 1,
							Vector2.Zero, new Vector2(0, -(BtnPlayDemo_2.Rectf.Y+BtnPlayDemo_2.Rectf.Height*2)),
							closeDuralation,
							Delay,
							true, isDispose);
						if (isDispose) {
							BtnPlay.Unload ();
						}
					}

				} else if (isDispose) {
					BtnPlay.Unload ();
					BtnPlayDemo_1.Unload ();
					BtnPlayDemo_2.Unload ();
				}

				SliderMenu.SetMatrixAnimation(
					fktIn,
					fktOut,
					0, 1,
					Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - (SliderMenu.Rectf.Y - SliderMenu.Rectf.Height * 2)),
					closeDuralation,
					Delay,
					true, isDispose);

				// The help image and title leave through the top with Back.EaseInOut, ending at Y
				// = −(backup Y + 2 × height).
				TransformAnimationText2dHelpImage.Init(HelpImagePosBackup, new Vector2(HelpImagePosBackup.X, -(HelpImagePosBackup.Y + HelpImageScaledSize.Height * 2)),
					Back.EaseInOut,
					closeDuralation, false, false, Delay);

				TransformAnimationRt2DTitleAndDes.Init(Rt2DTitleAndDesPosBackup, new Vector2(Rt2DTitleAndDesPosBackup.X, -(Rt2DTitleAndDesPosBackup.Y + Rt2DTitleAndDes.Height * 2)),
					Back.EaseInOut,
					closeDuralation, false, false, Delay);
			}

			// These steps run in both branches, so the hint animation stops and the text view is
			// hidden whether or not the quick menu was open. The text view is unloaded only on
			// dispose.
			StartFromHereAnimationForMenu.Stop();

			TextViewForMenu.Visible = false;
			TextViewForMenu.Enabled = false;
			if (isDispose) {
				TextViewForMenu.Unload ();
			}

			// BtnClose and SwitchFuncButtons are outside the quick-menu branch, so they slide out
			// in every case.
			BtnClose.SetMatrixAnimation(
				fktIn,
				fktOut,
				0, 1,
				Vector2.Zero, new Vector2(0, -(BtnClose.Rectf.Y+BtnClose.Rectf.Height*2)),
				closeDuralation,
				Delay,
				true, isDispose);

			SwitchFuncButtons.SetMatrixAnimation(
				fktIn,
				fktOut,
				0, 1,
				Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - (SwitchFuncButtons.Rectf.Y- SwitchFuncButtons.Rectf.Height*2)),
				closeDuralation,
				Delay,
				true, isDispose);

			// FAnimationForUnload runs from 0 to 1 over the same closeDuralation and Delay as the
			// controls, so it finishes together with their exit.
			if (isDispose) {
				FAnimationForUnload.Init (0f, 1f, Back.EaseInOut, closeDuralation, false, false, Delay);
			}
			if (isDispose) {
				IsDisposing = true;
			}
		}

		/// <summary>
		/// Opens the quick menu: its entries become visible and run their open animation while the
		/// menu's other controls slide off over 0.25. Every call passes false where
		/// StartCloseAnimation passes isDispose, so nothing is unloaded. BtnClose and
		/// SwitchFuncButtons are left in place.
		/// </summary>
		private void StartQuickMenuStartAnimation()
		{
			var fktIn =	Circular.EaseOut;
			var fktOut = Circular.EaseOut;
			float closeDuralation = 0.25f;

			for (int i = 0; i < LstQuickMenu.Count; i++) {
				LstQuickMenu[i].Visible = true;
				LstQuickMenu[i].Enabled = true;

				LstQuickMenu [i].ComponentOpenAnimation ();
			}

			// The play buttons leave upward using the same −(Y + 2h) offset as in the close
			// animation.
			if (IsPlayButtonEnabled) {
				if (!Is2Demo) {
					BtnPlay.SetMatrixAnimation(
						fktIn,
						fktOut,
						0, 1,
						Vector2.Zero, new Vector2(0, -(BtnPlay.Rectf.Y+BtnPlay.Rectf.Height*2)),
						closeDuralation,
						Delay,
						true, false);
				} else {
					BtnPlayDemo_1.SetMatrixAnimation(
						fktIn,
						fktOut,
						0, 1,
						Vector2.Zero, new Vector2(0, -(BtnPlayDemo_1.Rectf.Y+BtnPlayDemo_1.Rectf.Height*2)),
						closeDuralation,
						Delay,
						true, false);
					BtnPlayDemo_2.SetMatrixAnimation(
						fktIn,
						fktOut,
						0, 1,
						Vector2.Zero, new Vector2(0, -(BtnPlayDemo_2.Rectf.Y+BtnPlayDemo_2.Rectf.Height*2)),
						closeDuralation,
						Delay,
						true, false);
				}
			}

			StartFromHereAnimationForMenu.Stop();

			// Only hidden here, not unloaded, so it stays available once the quick menu closes.
			TextViewForMenu.Visible = false;
			TextViewForMenu.Enabled = false;

			BtnQuickMenu.SetMatrixAnimation(
				fktIn,
				fktOut,
				0, 1,
				Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - (BtnQuickMenu.Rectf.Y - BtnQuickMenu.Rectf.Height * 2)),
				closeDuralation,
				Delay,
				true, false);



			SliderMenu.SetMatrixAnimation(
				fktIn,
				fktOut,
				0, 1,
				Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - (SliderMenu.Rectf.Y - SliderMenu.Rectf.Height * 2)),
				closeDuralation,
				Delay,
				true, false);

			// Unlike the close path, the help image and title use Circular.EaseOut instead of
			// Back.EaseInOut, matching the rest of this animation.
			TransformAnimationText2dHelpImage.Init(HelpImagePosBackup, new Vector2(HelpImagePosBackup.X, -(HelpImagePosBackup.Y + HelpImageScaledSize.Height * 2)),
				fktIn,
				closeDuralation, false, false, Delay);

			TransformAnimationRt2DTitleAndDes.Init(Rt2DTitleAndDesPosBackup, new Vector2(Rt2DTitleAndDesPosBackup.X, -(Rt2DTitleAndDesPosBackup.Y + Rt2DTitleAndDes.Height * 2)),
				fktIn,
				closeDuralation, false, false, Delay);
		}
		#endregion
	}
}
