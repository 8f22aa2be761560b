using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using SharedClasses;
using Xunit;

namespace FaceArt.Tests
{
	// The program as the launcher starts it (a photo shared to the app), on its own thread, in a home folder of its own
	// so that its settings, session backups and saved photos stay out of the user's. Tests act on the game's thread.
	public sealed class ProgramFixture : IDisposable
	{
		public static readonly string Photo = Path.Combine(AppContext.BaseDirectory, "Content/Textures/DemoImages/11.jpg");
		/// <summary>
		/// The folder is created fresh for each fixture, so no earlier run's settings or backups
		/// are read.
		/// </summary>
		public readonly string Home = Directory.CreateTempSubdirectory("fotogenic-home").FullName;
		readonly Thread thread;
		/// <summary>
		/// Lines typed before the program asks wait here in order. The program takes them one at a
		/// time.
		/// </summary>
		readonly System.Collections.Concurrent.BlockingCollection<string> typed = new System.Collections.Concurrent.BlockingCollection<string>();

		/// <summary>
		/// AddNativeTouch is internal to the program's assembly, so it is reached by reflection.
		/// The type and method names must match.
		/// </summary>
		static readonly MethodInfo addNativeTouch = typeof(Game1).Assembly.GetType("Microsoft.Xna.Framework.Input.Touch.TouchPanelExtensions")
			.GetMethod("AddNativeTouch", BindingFlags.NonPublic | BindingFlags.Static);

		public ProgramFixture()
		{
			// This must happen before the program starts, so that every path it derives from HOME
			// falls under Home.
			Environment.SetEnvironmentVariable("HOME", Home);
			// In .NET on Unix, XDG_CONFIG_HOME and XDG_DATA_HOME override the HOME-based folders.
			// Removing them keeps those folders under Home.
			foreach (var xdg in new[] { "XDG_CONFIG_HOME", "XDG_DATA_HOME", "XDG_PICTURES_DIR" })
				Environment.SetEnvironmentVariable(xdg, null);
			// Set before the program starts, so its console reads come from Type and not from the
			// test runner's input.
			Console.SetIn(new TypedLines(typed));
			// Started from another folder than the program's, as the README's command starts it from the repo root.
			Directory.SetCurrentDirectory(Home);
			// A background thread does not keep the test process alive if the program is still
			// running at the end. The arguments array is wrapped as Main's single parameter.
			thread = new Thread(() => typeof(Game1).Assembly.EntryPoint.Invoke(null, new object[] { new[] { Photo } })) { IsBackground = true };
			thread.Start();
			// The first start loads all content, so it gets 60 s instead of WaitFor's default of
			// 20.
			WaitFor(() => Find<XnaUI.MainComp>() != null, 60);
		}

		// What a user of this machine types at the console, where the program's dialogs and photo picker ask.
		public void Type(string line) => typed.Add(line);

		/// <summary>
		/// The Activity's private questions are counted on the game's thread, so the count is not
		/// read while a frame changes it.
		/// </summary>
		public bool IsAsking => Run(() => ((System.Collections.ICollection)typeof(Android.App.Activity)
			.GetField("questions", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Count > 0);

		sealed class TypedLines : TextReader
		{
			readonly System.Collections.Concurrent.BlockingCollection<string> lines;
			public TypedLines(System.Collections.Concurrent.BlockingCollection<string> lines) => this.lines = lines;
			/// <summary>
			/// Blocks until a test types a line, so the program waits and never sees end of input.
			/// Only ReadLine waits; other reads get TextReader's defaults.
			/// </summary>
			public override string ReadLine() => lines.Take();
		}

		/// <summary>
		/// Game.Instance is internal to MonoGame and is null until the game object exists.
		/// </summary>
		public Game Game => (Game)typeof(Game).GetProperty("Instance", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);

		// Runs on the game's thread in the next frame and gives its result.
		public T Run<T>(Func<T> func)
		{
			// Posting to the game's thread needs the activity, which exists only once the program
			// has started.
			while (PlatformSpec.MainActivity == null)
				Thread.Sleep(50);
			// Continuations run off the game's thread, so the test code after Run never runs
			// inside the game's frame.
			var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
			PlatformSpec.MainActivity.RunOnUiThread(() =>
			{
				// An exception is handed to the test, where Task.Result rethrows it wrapped in an
				// AggregateException.
				try { done.SetResult(func()); }
				catch (Exception e) { done.SetException(e); }
			});
			// If frames stop, the test fails after 30 s instead of hanging.
			Assert.True(done.Task.Wait(TimeSpan.FromSeconds(30)), "the game stopped running frames");
			return done.Task.Result;
		}

		public void Run(Action action) => Run(() => { action(); return true; });

		public void WaitFor(Func<bool> condition, double seconds = 20)
		{
			var end = DateTime.UtcNow.AddSeconds(seconds);
			// The condition is checked on the game's thread, once a frame at most, every 20 ms or
			// so.
			while (!Run(condition))
			{
				Assert.True(DateTime.UtcNow < end, "timed out waiting");
				Thread.Sleep(20);
			}
		}

		/// <summary>
		/// T must be a GameComponent type, or the cast throws. Only an enabled component counts.
		/// The result is null before the game exists.
		/// </summary>
		public T Find<T>() where T : class => Run(() => Game?.Components.OfType<T>().FirstOrDefault(c => ((GameComponent)(object)c).Enabled));

		public static T Field<T>(object owner, string name)
		{
			// A Type as owner reads a static field; any other owner reads its instance field. A
			// name that is not found makes GetField give null, and this line then throws.
			var type = owner as Type ?? owner.GetType();
			return (T)type.GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static)
				.GetValue(owner is Type ? null : owner);
		}

		// A finger on the screen, as the mouse is in the program: pressed, held a few frames, lifted.
		public void Tap(Vector2 position)
		{
			Touch(TouchLocationState.Pressed, position);
			// Each Run waits for a frame, so the press is held for at least four frames.
			for (int i = 0; i < 4; i++)
				Run(() => { });
			Touch(TouchLocationState.Released, position);
			// These frames let the released touch be handled before the test's next step.
			for (int i = 0; i < 4; i++)
				Run(() => { });
		}

		// Waits until a frame has read the touch, as a finger's next move comes a frame later (two posted in one frame
		// were read as one, and a press followed by a move was lost).
		public void Touch(TouchLocationState state, Vector2 position)
		{
			// The index is read in the same frame that the touch is added, so the wait cannot end
			// on a change made before the touch.
			int index = Run(() =>
			{
				addNativeTouch.Invoke(null, new object[] { Game.Window, state, position });
				return LoaddedEffects.TCollectionIndex;
			});
			WaitFor(() => LoaddedEffects.TCollectionIndex != index);
		}

		/// <summary>
		/// The tap lands on the centre of the button's Rectf.
		/// </summary>
		public void Tap(XnaUI.UIButtonView button) => Tap(button.Rectf.Center);

		public void Dispose()
		{
			// Game is null if the program never started. Exit is called on the game's thread.
			if (Game != null)
				Run(() => Game.Exit());
		}
	}

	/// <summary>
	/// All tests in the "Program" collection share one running program, and xUnit runs them one
	/// after another.
	/// </summary>
	[CollectionDefinition("Program")]
	public class ProgramCollection : ICollectionFixture<ProgramFixture>
	{
	}
}
