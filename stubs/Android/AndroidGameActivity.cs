// Stand-in for MonoGame's Microsoft.Xna.Framework.AndroidGameActivity (MonoGame.Framework.Android; in this app's fork
// it is an AndroidX ComponentActivity): the activity that hosts the game. Here the game shows in a DesktopGL window of a
// portrait phone's size (Resources.Screen), the mouse acts as a finger, Escape is the Back key, typed text goes to the
// keyboard's EditText, and the game's thread is the UI thread.
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using Android.OS;
using Android.Views;
using Android.Views.InputMethods;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

namespace Microsoft.Xna.Framework
{
	public class AndroidGameActivity : AndroidX.Activity.ComponentActivity
	{
		// MonoGame keeps the game being made in Game.Instance (not public); MonoGame-Android's platform reads its activity
		// there. The stand-in reads the game there to do what that platform does for a new game.
		static readonly Func<Game> currentGame = (Func<Game>)typeof(Game)
			.GetProperty("Instance", BindingFlags.NonPublic | BindingFlags.Static).GetMethod
			.CreateDelegate(typeof(Func<Game>));
		// DesktopGL's Mouse reads SDL's global pointer, which X (Xvfb) does not move while a button is held; SDL's window
		// pointer follows the motion events.
		[DllImport("libSDL2-2.0.so.0")]
		static extern uint SDL_GetMouseState(out int x, out int y);
		static AndroidGameActivity current;
		Game game;
		MouseState lastMouse;
		Vector2 lastPosition;

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			current = this;
		}

		// Called when the screen's metrics are read: the game's constructor reads them for its back buffer, and that is
		// when MonoGame-Android's platform sets up a new game (its view in the game's services, its window).
		internal static void AttachCurrentGame()
		{
			var game = current != null ? currentGame() : null;
			if (game != null && game != current.game)
				current.Attach(game);
		}

		void Attach(Game game)
		{
			this.game = game;
			game.Services.AddService(typeof(View), new View(this));
			game.Window.Title = Android.Content.Context.ManifestLabel;
			// On a phone "full screen" is the whole phone; here the phone is the window.
			var graphics = (GraphicsDeviceManager)game.Services.GetService(typeof(IGraphicsDeviceManager));
			graphics.IsFullScreen = false;
			graphics.PreparingDeviceSettings += (sender, e) => e.GraphicsDeviceInformation.PresentationParameters.IsFullScreen = false;
			TouchPanel.EnableMouseTouchPoint = true;
			game.Window.TextInput += (sender, e) => InputMethodManager.Type(e.Character);
			game.Window.KeyUp += (sender, e) =>
			{
				if (e.Key == Keys.Escape)
					OnKeyUp(Keycode.Back, new KeyEvent(Keycode.Back));
			};
			game.Components.Add(new UiThread(game, this));
		}

		// The mouse's left button is the finger: it presses, moves and lifts a touch each frame it changes.
		void UpdateFinger()
		{
			var mouse = Mouse.GetState();
			SDL_GetMouseState(out int x, out int y);
			var position = new Vector2(x, y);
			bool isDown = mouse.LeftButton == ButtonState.Pressed, wasDown = lastMouse.LeftButton == ButtonState.Pressed;
			if (isDown || wasDown)
			{
				var state = !wasDown ? TouchLocationState.Pressed : !isDown ? TouchLocationState.Released : TouchLocationState.Moved;
				if (state != TouchLocationState.Moved || position != lastPosition)
					TouchPanelExtensions.AddNativeTouch(game.Window, state, position);
			}
			lastMouse = mouse;
			lastPosition = position;
		}

		internal override void OnHome()
		{
			game?.Exit();
		}

		// The UI thread's turn in each frame: the first frame lays the views out and starts the activity; every frame runs
		// the work posted to the UI thread.
		sealed class UiThread : GameComponent
		{
			readonly AndroidGameActivity activity;
			bool started;

			public UiThread(Game game, AndroidGameActivity activity) : base(game)
			{
				this.activity = activity;
			}

			public override void Update(GameTime gameTime)
			{
				if (!started)
				{
					started = true;
					activity.ContentView?.DispatchLayout();
					Android.App.Application.DispatchActivityStarted(activity);
				}
				activity.UpdateFinger();
				Android.App.Activity.RunPostedActions();
			}
		}
	}
}
