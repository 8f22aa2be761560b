using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using FaceArt.Shared;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Plugin.InAppBilling;
using SharedClasses;
using SkiaSharp;
using XNAAnimation;
using XnaUI;
using Xunit;
using Xunit.Abstractions;

namespace FaceArt.Tests
{
	/// <summary>
	/// Every test in this collection drives one shared running game, and xUnit runs them one after
	/// another. So each test has to leave MainComp showing and the user without a purchase.
	/// </summary>
	[Collection("Program")]
	public class ProgramTests
	{
		readonly ProgramFixture program;
		readonly ITestOutputHelper output;

		public ProgramTests(ProgramFixture program, ITestOutputHelper output)
		{
			this.program = program;
			this.output = output;
		}

		FunctionsMenuComp OpenToolMenu()
		{
			var mainComp = program.Find<MainComp>();
			// The menu button is tapped only once MainComp's close animation has stopped.
			program.WaitFor(() => !ProgramFixture.Field<FloatAnimation>(mainComp, "CloseAnimation").IsAnimation);
			program.Tap(ProgramFixture.Field<UIButtonView>(mainComp, "BtnFuncsMenu"));
			return OpenToolMenuShown();
		}

		FunctionsMenuComp OpenToolMenuShown()
		{
			FunctionsMenuComp menu = null;
			// A menu that is closing can still be in Components while it disposes, so it is
			// skipped. Otherwise the old menu could be returned.
			program.WaitFor(() => (menu = program.Game.Components.OfType<FunctionsMenuComp>().FirstOrDefault(m => !m.IsDisposing)) != null);
			// Returns only after the help image's slide-in has stopped, so taps on the menu land
			// where its controls rest.
			program.WaitFor(() => !ProgramFixture.Field<Vector2Animation>(menu, "TransformAnimationText2dHelpImage").IsAnimation);
			return menu;
		}

		// The component a tool opened: the one with OK and Cancel buttons.
		DrawableGameComponent OpenedTool() => program.Run(() => program.Game.Components.OfType<DrawableGameComponent>()
			.FirstOrDefault(c => c.Enabled && c.GetType().GetProperty("CancelButton") != null && !(c is FunctionsMenuComp)
				&& c.GetType().GetProperty("IsDisposing")?.GetValue(c) is not true));

		void CancelTool(DrawableGameComponent tool)
		{
			// Each tool is its own type with a CancelButton property, so the button is reached by
			// reflection and clicked on the game thread.
			program.Run(() => ((UIButtonView)tool.GetType().GetProperty("CancelButton").GetValue(tool)).FireButtonClicked(false));
			program.WaitFor(() => program.Find<MainComp>() != null, 30);
		}

		/// <summary>
		/// The tool names, grouped. LstPro holds a Pro flag at the same group and index as each
		/// name.
		/// </summary>
		static List<KeyValuePair<string, string[]>> Tools(FunctionsMenuComp menu) => ProgramFixture.Field<List<KeyValuePair<string, string[]>>>(menu, "LstFuncs");

		static bool IsProTool(FunctionsMenuComp menu, int group, int index) =>
			ProgramFixture.Field<List<KeyValuePair<string, bool[]>>>(menu, "LstPro")[group].Value[index];

		[Fact]
		public void SharedPhotoOpensInMainComp()
		{
			using var bitmap = SKBitmap.Decode(ProgramFixture.Photo);
			var result = program.Run(() => LoaddedEffects.Text2DResult);
			Assert.Equal(bitmap.Width, result.Width);
			Assert.Equal(bitmap.Height, result.Height);
		}

		// Opens each tool of the menu (or only those named) in turn and cancels it; a Pro tool opens the purchase dialog
		// instead while the user has not paid.
		void OpenEveryTool(ICollection<string> only = null)
		{
			var menu = OpenToolMenu();
			var tools = Tools(menu);
			for (int group = 0; group < tools.Count; group++)
			{
				for (int index = 0; index < tools[group].Value.Length; index++)
				{
					var name = tools[group].Value[index];
					bool isPro = IsProTool(menu, group, index);
					if (only != null && !only.Contains(name))
						continue;
					output.WriteLine(name);
					// Starts the tool by name, as the menu does. This skips turning the wheel to
					// each one.
					program.Run(() => menu.StartComponent(name, isPro));
					if (isPro && !PlatformSpec.IsPro)
					{
						program.WaitFor(() => program.Find<UIInAppDialogSubscription>() != null);
						// While the purchase dialog is up, no tool may have opened behind it.
						Assert.Null(OpenedTool());
						program.WaitFor(() => program.Find<UIInAppDialogSubscription>() == null, 30);
						// No network here: the dialog's answer is a message, which the user closes.
						program.WaitFor(() => program.IsAsking);
						// Answers the message prompt that ends the failed purchase.
						program.Type("1");
						continue;
					}
					// A tool that blends a second photo (Blender) asks the photo picker for it first.
					program.WaitFor(() => OpenedTool() != null || program.IsAsking);
					if (program.IsAsking)
						program.Type(ProgramFixture.Photo);
					program.WaitFor(() => OpenedTool() != null);
					CancelTool(OpenedTool());
					// Cancelling a tool returns to MainComp, so the menu is opened again for the
					// next tool. The final BtnClose tap then hits the newest menu.
					menu = OpenToolMenu();
				}
			}
			program.Tap(ProgramFixture.Field<UIButtonView>(menu, "BtnClose"));
			program.WaitFor(() => program.Find<MainComp>() != null);
		}

		[Fact]
		public void TappingTheWheelsCentredToolOpensIt()
		{
			// The menu opens on the tool chosen last: Brightness Contrast, whose centring leaves a fraction of a pixel.
			program.Run(() =>
			{
				// SelectedGroup and SelectedFunc are static, so they outlive a menu and decide
				// where the next one opens. Group 2, index 8 is the tool named above.
				typeof(FunctionsMenuComp).GetField("SelectedGroup", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 2);
				ProgramFixture.Field<int[]>(typeof(FunctionsMenuComp), "SelectedFunc")[2] = 8;
			});
			var wheel = ProgramFixture.Field<UIListView_TextureList_ModMenu>(OpenToolMenu(), "SliderMenu");
			program.WaitFor(() => !wheel.TAnimation.IsAnimation);
			program.Tap(program.Run(() => wheel.ItemsRectf.Center));
			program.WaitFor(() => OpenedTool() is BrightnessContrastComp);
			CancelTool(OpenedTool());
		}

		[Fact]
		public void EveryToolOpensItsComponentOrThePurchaseDialog()
		{
			OpenEveryTool();
		}

		[Fact]
		public void ARestoredPurchaseOpensEveryProTool()
		{
			var menu = OpenToolMenu();
			// Collects every name whose LstPro flag is set, across all groups.
			var proTools = Tools(menu).SelectMany((group, g) => group.Value.Where((name, i) => IsProTool(menu, g, i))).ToList();
			proTools.Remove(" Text on Path"); // opens its text dialog over itself, so its Cancel is not the way out
			program.Tap(ProgramFixture.Field<UIButtonView>(menu, "BtnClose"));
			program.WaitFor(() => program.Find<MainComp>() != null);

			WithRestoredPurchase(() => OpenEveryTool(proTools));
		}

		// A purchase that this test makes, restored through the program's own restore on a network.
		void WithRestoredPurchase(Action action)
		{
			// The purchase is added before the restore, so the restore finds it.
			var purchase = new InAppBillingPurchase { ProductId = "fotogenicpro", TransactionIdentifier = "test", State = PurchaseState.Purchased, TransactionDateUtc = DateTime.UtcNow };
			InAppBillingImplementation.Purchases[ItemType.InAppPurchase].Add(purchase);
			try
			{
				// Reports a network, so the restore does not stop at the no-network message.
				program.Run(() => new AppNetworkCallback().OnAvailable(null));
				program.Run(() => ((Game1)program.Game).RestoreInApp());
				program.WaitFor(() => PlatformSpec.IsPro);

				action();
			}
			finally
			{
				// Runs even when the action fails, so later tests again see an unpaid user without
				// a network.
				InAppBillingImplementation.Purchases[ItemType.InAppPurchase].Clear();
				program.Run(() => { PlatformSpec.IsProPermanent = false; new AppNetworkCallback().OnUnavailable(); });
			}
		}

		/// <summary>
		/// Reads the result texture on the game thread, one Color for each pixel.
		/// </summary>
		Color[] Pixels() => program.Run(() =>
		{
			var data = new Color[LoaddedEffects.Text2DResult.Width * LoaddedEffects.Text2DResult.Height];
			LoaddedEffects.Text2DResult.GetData(data);
			return data;
		});

		/// <summary>
		/// Counts pixels that differ at all. Both pictures must be the same size.
		/// </summary>
		static int Changed(Color[] before, Color[] after)
		{
			Assert.Equal(before.Length, after.Length);
			return before.Zip(after).Count(p => p.First != p.Second);
		}

		// The mean difference of two pictures' channels, 0 to 255: a JPEG step of the session keeps it near 0.
		static double Distance(Color[] a, Color[] b) =>
			a.Zip(b).Average(p => (Math.Abs(p.First.R - p.Second.R) + Math.Abs(p.First.G - p.Second.G) + Math.Abs(p.First.B - p.Second.B)) / 3.0);

		[Fact]
		public void BackUndoesToTheSharedPhotoAndNextRedoesTheEdit()
		{
			var menu = OpenToolMenu();
			program.Run(() => menu.StartComponent(" Vignette", false));
			VignetteComp comp = null;
			program.WaitFor(() => (comp = program.Find<VignetteComp>()) != null && !comp.OkButton.IsComponentAnimation);
			program.Tap(comp.OkButton);
			program.WaitFor(() => program.Find<MainComp>() != null, 30);
			var edited = Pixels();
			var shared = program.Run(() =>
			{
				var data = new Color[LoaddedEffects.Text2DOrj.Width * LoaddedEffects.Text2DOrj.Height];
				LoaddedEffects.Text2DOrj.GetData(data);
				return data;
			});
			Assert.True(Distance(shared, edited) > 5, "the vignette did not change the photo");

			// The session's first step is the photo shared to the app, its last the edit.
			var mainComp = program.Find<MainComp>();
			// Back is tapped until it hides at the first step, then Next until it hides at the
			// last. A button that never hides would keep this loop running.
			foreach (var (name, expected) in new[] { ("BtnBack", shared), ("BtnNext", edited) })
			{
				var button = ProgramFixture.Field<UIButtonView>(mainComp, name);
				while (program.Run(() => button.Visible))
					program.Tap(button);
				// The limit of 2 allows for JPEG loss across the session's steps.
				Assert.True(Distance(expected, Pixels()) < 2, name + " did not reach the session's end");
			}
		}

		// A finger dragged from one point to another in a few steps.
		void Drag(Vector2 from, Vector2 to)
		{
			program.Touch(TouchLocationState.Pressed, from);
			// Ten moves of a tenth each. Example: from (0,0) to (100,0) it touches 10, 20, up to
			// 100.
			for (int step = 1; step <= 10; step++)
			{
				program.Touch(TouchLocationState.Moved, from + (to - from) * step / 10f);
				// Waits for the game thread between moves, so each move is handled apart.
				program.Run(() => { });
			}
			program.Touch(TouchLocationState.Released, to);
		}

		// Opens a Pro tool on a restored purchase, lets it come in, does in it what the test does and taps its OK.
		void UseProTool<T>(string name, Action<T> use = null) where T : DrawableGameComponent
		{
			WithRestoredPurchase(() =>
			{
				var menu = OpenToolMenu();
				program.Run(() => menu.StartComponent(name, true));
				T comp = null;
				UIButtonView ok = null;
				// OK is read only once the component has stopped animating, because && stops
				// early. Both animations must be over before use.
				program.WaitFor(() => (comp = program.Find<T>()) != null && !ProgramFixture.Field<bool>(comp, "IsComponentAnimation")
					&& !(ok = (UIButtonView)typeof(T).GetProperty("OkButton").GetValue(comp)).IsComponentAnimation);
				use?.Invoke(comp);
				// The tool may hide OK while in use, so the tap waits until it shows and has
				// settled.
				program.WaitFor(() => ok.Visible && !ok.IsComponentAnimation);
				program.Tap(ok);
				program.WaitFor(() => program.Find<MainComp>() != null, 30);
			});
		}

		[Fact]
		public void FluidDragBendsThePhotosSideAndOkKeepsIt()
		{
			var before = Pixels();
			UseProTool<FluidComp>(" Fluid", comp =>
			{
				program.WaitFor(() => !ProgramFixture.Field<FloatAnimation>(comp, "FAnimationForFade").IsAnimation);
				// The photo's left side, a third of the way down, pulled in.
				var top = program.Run(() => comp.Rectf.Location + new Vector2(60, 330));
				Drag(top, top + new Vector2(100, 0));
			});
			// More than 1% of the pixels must change. Example: 480×360 = 172,800 pixels needs over
			// 1,728.
			Assert.True(Changed(before, Pixels()) > before.Length / 100, "the photo was not bent");
		}

		[Fact]
		public void ParticleBrushPaintsOverThePhotoAndOkKeepsIt()
		{
			var before = Pixels();
			UseProTool<ParticleComp>(" Bokeh", comp =>
			{
				// A stroke across the photo's middle.
				var middle = program.Run(() => ProgramFixture.Field<UIImageParticleMaskView>(comp, "ImageParticleMaskView").Rectf.Center);
				Drag(middle - new Vector2(150, 0), middle + new Vector2(150, 0));
				var next = ProgramFixture.Field<UIButtonView>(comp, "BtnNext");
				program.WaitFor(() => !next.IsComponentAnimation);
				program.Tap(next);
			});
			// The limit here is 0.1%, as the stroke covers less of the photo than a bend.
			Assert.True(Changed(before, Pixels()) > before.Length / 1000, "the particles were not kept in the photo");
		}

		[Fact]
		public void MaskKeepsThePhotoInsideItInItsOwnColours()
		{
			var before = Pixels();
			UseProTool<MaskComp>(" Mask", comp =>
			{
				// Move, the switch's first item, and a drag pans the photo.
				var switchView = ProgramFixture.Field<UISwitchView>(comp, "SwitchFuncButtons");
				var items = program.Run(() => switchView.Rectf);
				// A tenth of the width lands inside the first item while the switch holds no more
				// than ten equal items.
				program.Tap(new Vector2(items.X + items.Width / 10, items.Center.Y));
				// Vector2 is a struct, so this keeps the position from before the drag.
				var photoAt = ProgramFixture.Field<Vector2>(comp, "SpritePos");
				var middle = program.Run(() => ProgramFixture.Field<Rectanglef>(comp, "ImageBgRectf").Center);
				Drag(middle, middle + new Vector2(40, 40));
				Assert.NotEqual(photoAt, ProgramFixture.Field<Vector2>(comp, "SpritePos"));
			});
			var after = Pixels();
			var (width, height) = program.Run(() => (LoaddedEffects.Text2DResult.Width, LoaddedEffects.Text2DResult.Height));
			// The mask lies over the photo's middle; outside it the mask colour fills the photo.
			int middle = height / 2 * width + width / 2;
			Assert.True(Distance(new[] { before[middle] }, new[] { after[middle] }) < 4, "the photo inside the mask was tinted");
			Assert.True(Changed(before, after) > before.Length / 10, "the mask colour did not fill the photo outside the mask");
		}

		[Fact]
		public void TattooOpensOnATattooThatOkPutsOnThePhoto()
		{
			var before = Pixels();
			UseProTool<TattooComp>(" Tattoo");
			Assert.True(Distance(before, Pixels()) > 1, "no tattoo was put on the photo");
		}

		[Fact]
		public void SaveWritesTheEditedPhotoAsJpeg()
		{
			var folder = Path.Combine(program.Home, "Pictures", "Fotogenic");
			// The folder may not exist before the first save. Counting first means only a new file
			// passes the wait.
			int before = Directory.Exists(folder) ? Directory.GetFiles(folder, "*.jpg").Length : 0;
			program.Tap(ProgramFixture.Field<UIButtonView>(program.Find<MainComp>(), "BtnSaveMenu"));
			program.WaitFor(() => Directory.Exists(folder) && Directory.GetFiles(folder, "*.jpg").Length > before, 30);

			// The newest file by write time is taken as the one just saved.
			var saved = Directory.GetFiles(folder, "*.jpg").OrderBy(File.GetLastWriteTimeUtc).Last();
			using var bitmap = SKBitmap.Decode(saved);
			var result = program.Run(() => LoaddedEffects.Text2DResult);
			Assert.Equal(result.Width, bitmap.Width);
			Assert.Equal(result.Height, bitmap.Height);

			// Then the share screen opens; Home goes back to the photo.
			program.WaitFor(() => program.Find<ShareResultComp>() != null, 30);
			program.Tap(ProgramFixture.Field<UIButtonView>(program.Find<ShareResultComp>(), "BtnHome"));
			program.WaitFor(() => program.Find<MainComp>() != null, 30);
		}

		[Fact]
		public void ShareSendsTheSavedPhoto()
		{
			var folder = Path.Combine(program.Home, "Pictures", "Fotogenic");
			int before = Directory.Exists(folder) ? Directory.GetFiles(folder, "*.jpg").Length : 0;
			program.Tap(ProgramFixture.Field<UIButtonView>(program.Find<MainComp>(), "BtnSaveMenu"));
			program.WaitFor(() => program.Find<ShareResultComp>() != null && Directory.GetFiles(folder, "*.jpg").Length > before, 30);
			var shareResult = program.Find<ShareResultComp>();
			var share = ProgramFixture.Field<UIButtonView>(shareResult, "BtnShare");
			program.WaitFor(() => !share.IsComponentAnimation);

			// The host prints the intents it is handed: here no other app takes them.
			var printed = new StringWriter();
			// Console output is captured only around the tap. The finally always restores the old
			// writer.
			var console = Console.Out;
			Console.SetOut(printed);
			try
			{
				program.Tap(share);
			}
			finally
			{
				Console.SetOut(console);
			}
			// Singleline lets .*? cross lines. It takes the STREAM extra of the first SEND intent,
			// up to whitespace.
			var sent = System.Text.RegularExpressions.Regex.Match(printed.ToString(), @"action\.SEND\b.*?extra\.STREAM: (\S+)", System.Text.RegularExpressions.RegexOptions.Singleline);
			Assert.True(sent.Success, "no photo was sent: " + printed);
			var saved = Directory.GetFiles(folder, "*.jpg").OrderBy(File.GetLastWriteTimeUtc).Last();
			using var stream = Android.App.Application.Context.ContentResolver.OpenInputStream(Android.Net.Uri.Parse(sent.Groups[1].Value));
			using var sentBytes = new MemoryStream();
			stream.CopyTo(sentBytes);
			// The sent stream must match the newest saved file byte for byte.
			Assert.Equal(File.ReadAllBytes(saved), sentBytes.ToArray());

			program.Tap(ProgramFixture.Field<UIButtonView>(shareResult, "BtnHome"));
			program.WaitFor(() => program.Find<MainComp>() != null, 30);
		}

		[Fact]
		public void PhotoLibraryOpensThePickedPhotoAtItsSize()
		{
			// A landscape photo, then the fixture's own again, so that the other tests find it open.
			var landscape = Path.Combine(program.Home, "landscape.jpg");
			// The landscape photo comes first and the fixture's photo last. Reversing the order
			// would leave other tests on the wrong photo.
			using (var picture = new SKBitmap(480, 360))
			using (var file = File.Create(landscape))
			{
				picture.Erase(SKColors.Teal);
				picture.Encode(file, SKEncodedImageFormat.Jpeg, 90);
			}
			foreach (var photo in new[] { landscape, ProgramFixture.Photo })
			{
				program.Tap(ProgramFixture.Field<UIButtonView>(program.Find<MainComp>(), "BtnMainMenu"));
				MainMenuComp mainMenu = null;
				program.WaitFor(() => (mainMenu = program.Find<MainMenuComp>()) != null);
				var library = ProgramFixture.Field<UIButtonView>(mainMenu, "BtnLibrary");
				program.WaitFor(() => !library.IsComponentAnimation);
				program.Tap(library);
				program.WaitFor(() => program.IsAsking);
				program.Type(photo);
				program.WaitFor(() => program.Find<MainComp>() != null, 30);

				using var bitmap = SKBitmap.Decode(photo);
				Assert.Equal((bitmap.Width, bitmap.Height), program.Run(() => (LoaddedEffects.Text2DResult.Width, LoaddedEffects.Text2DResult.Height)));
			}
		}

		[Fact]
		public void PlayButtonPlaysTheToolsDemo()
		{
			bool finished = false;
			EventHandler onFinished = (s, e) => finished = true;
			// The event is static, so the handler is removed in finally. Otherwise it would stay
			// subscribed after this test.
			TouchMacroComp.MacroFinished += onFinished;
			try
			{
				// The menu opens on the tool chosen last: Stretch, whose help image has one Play button.
				program.Run(() =>
				{
					// Group 0, index 3 is Stretch.
					typeof(FunctionsMenuComp).GetField("SelectedGroup", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0);
					ProgramFixture.Field<int[]>(typeof(FunctionsMenuComp), "SelectedFunc")[0] = 3;
				});
				var menu = OpenToolMenu();
				program.Tap(ProgramFixture.Field<UIButtonView>(menu, "BtnPlay"));
				program.WaitFor(() => program.Find<TouchMacroComp>() != null);
				// The demo plays on the tool's help image, not on the 1x1 placeholder that stands in for a missing file.
				var picture = ProgramFixture.Field<Texture2D>(program.Find<StretchComp>(), "Text2DSource");
				using (var helpImage = SKBitmap.Decode(Path.Combine(AppContext.BaseDirectory, "Content/HelpImages/HelpImage-Stretch.jpg")))
					Assert.Equal((helpImage.Width, helpImage.Height), program.Run(() => (picture.Width, picture.Height)));
				var lines = program.Find<UIStretchView>();
				// The line's position is read before the demo ends. The demo must leave it lower,
				// so a larger Y.
				float top = program.Run(() => lines.TransformYTop);
				program.WaitFor(() => finished, 150);
				Assert.True(program.Run(() => lines.TransformYTop) > top, "the demo did not drag the top line down");
				// Cancel after a demo goes back to the tool menu, whose Close goes back to the photo.
				var tool = OpenedTool();
				// After a demo, Cancel leads to the tool menu rather than MainComp. That is why
				// the shown menu is awaited, not MainComp.
				program.Run(() => ((UIButtonView)tool.GetType().GetProperty("CancelButton").GetValue(tool)).FireButtonClicked(false));
				program.WaitFor(() => program.Find<FunctionsMenuComp>() != null, 30);
				program.Tap(ProgramFixture.Field<UIButtonView>(OpenToolMenuShown(), "BtnClose"));
				program.WaitFor(() => program.Find<MainComp>() != null, 30);
			}
			finally
			{
				TouchMacroComp.MacroFinished -= onFinished;
			}
		}


		[Fact]
		public void StringsGiveTheEnglishTextOrMarkAMissingKey()
		{
			Assert.Equal("Dodge Burn", program.Run(() => Strings.GetString(" Dodge Burn")));
			// A missing key comes back as " ??? => " followed by the key.
			Assert.Equal(" ??? => NoSuchKey", program.Run(() => Strings.GetString("NoSuchKey")));

			// Each tool of the menu has its name and the description its help image shows.
			var menu = OpenToolMenu();
			foreach (var name in Tools(menu).SelectMany(group => group.Value))
				Assert.DoesNotContain("???", program.Run(() => Strings.GetString(name) + Strings.GetString(name + "Desc")));
			program.Tap(ProgramFixture.Field<UIButtonView>(menu, "BtnClose"));
			program.WaitFor(() => program.Find<MainComp>() != null);
		}

		[Fact]
		public void TextIsDrawnIntoATexture()
		{
			// The caption and bubble settings draw their text this way; an empty text gives a clear texture.
			long Ink(string text)
			{
				var (width, height, rgba) = PlatformSpec.DrawText(text, "abel", 1, false, 200, 60);
				// Four bytes per pixel, with alpha read as the fourth.
				Assert.Equal(width * height * 4, rgba.Length);
				long alpha = 0;
				// Adds up the alpha bytes at 3, 7, 11 and so on.
				for (int i = 3; i < rgba.Length; i += 4)
					alpha += rgba[i];
				return alpha;
			}
			Assert.True(Ink("Hi") > 0);
			Assert.Equal(0, Ink(""));
		}

		[Fact]
		public void EveryPackedEffectLoadsAndDrawsEachPass()
		{
			foreach (var file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Content/Shaders"), "*.glx"))
			{
				program.Run(() =>
				{
					XnaHelper.LoadEffect(out Effect effect, "Content/Shaders/" + Path.GetFileName(file));
					foreach (var pass in effect.CurrentTechnique.Passes)
					{
						// In Immediate mode each Draw is sent at once, so the pass applied just
						// before is the one in effect.
						LoaddedEffects.SBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
						pass.Apply();
						// A 4×4 target is enough for each pass to run once.
						LoaddedEffects.SBatch.Draw(LoaddedEffects.Text2DResult, new Rectangle(0, 0, 4, 4), Color.White);
						LoaddedEffects.SBatch.End();
					}
				});
			}
		}
	}
}
