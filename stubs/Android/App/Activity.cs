// Stand-in for Mono.Android's Android.App.Activity: the screen the app runs in. The desktop host's side of it is here
// too: the UI thread (the game's thread, which runs posted work each frame), the console on which dialogs and the
// photo chooser are answered, and the answers to the intents the app starts.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;

namespace Android.App
{
	public partial class Activity : Context
	{
		static Thread uiThread;
		static readonly ConcurrentQueue<Action> uiQueue = new ConcurrentQueue<Action>();
		Window window;

		public Activity()
		{
			uiThread ??= Thread.CurrentThread;
		}

		public Intent Intent { get; set; }

		public Window Window
		{
			get { return window ??= new Window(this); }
		}

		public LayoutInflater LayoutInflater
		{
			get { return new LayoutInflater(this); }
		}

		public ComponentName ComponentName
		{
			get { return new ComponentName(PackageName, GetType().FullName); }
		}

		internal View ContentView { get; private set; }

		protected virtual void OnCreate(Bundle savedInstanceState)
		{
			Application.DispatchActivityCreated(this, savedInstanceState);
		}

		protected virtual void OnNewIntent(Intent intent)
		{
		}

		protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data)
		{
		}

		public virtual bool OnKeyUp(Keycode keyCode, KeyEvent e)
		{
			return false;
		}

		public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
		{
		}

		public void SetContentView(View view)
		{
			ContentView = view;
			view.Window = Window;
		}

		// The launcher's part: Android creates the activity, then calls OnCreate.
		internal void PerformCreate(Bundle savedInstanceState)
		{
			OnCreate(savedInstanceState);
		}

		#region UI thread
		public void RunOnUiThread(Action action)
		{
			if (Thread.CurrentThread == uiThread)
				action();
			else
				uiQueue.Enqueue(action);
		}

		// Work the UI thread does later (Android posts it to the main looper).
		internal static void Post(Action action)
		{
			uiQueue.Enqueue(action);
		}

		// Runs what other threads posted to the UI thread (called by the game loop each frame).
		internal static void RunPostedActions()
		{
			while (uiQueue.TryDequeue(out var action))
				action();
		}
		#endregion

		#region Console
		static readonly Queue<(string Question, Func<string, bool> Answer)> questions = new Queue<(string, Func<string, bool>)>();
		static Thread consoleReader;

		// Shows a question on the console; each line typed goes to the oldest open question, whose answer function runs
		// on the UI thread and says whether the line answered it (else the question is asked again).
		internal static void Ask(string question, Func<string, bool> answer)
		{
			lock (questions)
			{
				questions.Enqueue((question, answer));
				if (questions.Count == 1)
					Console.WriteLine(question);
				if (consoleReader == null)
				{
					consoleReader = new Thread(ReadConsole) { IsBackground = true, Name = "Console" };
					consoleReader.Start();
				}
			}
		}

		static void ReadConsole()
		{
			string line;
			while ((line = Console.ReadLine()) != null)
			{
				(string Question, Func<string, bool> Answer) open;
				lock (questions)
				{
					if (questions.Count == 0)
						continue;
					open = questions.Peek();
				}
				var typed = line;
				uiQueue.Enqueue(() =>
				{
					lock (questions)
					{
						if (questions.Count == 0 || questions.Peek() != open)
							return;
						if (!open.Answer(typed))
						{
							Console.WriteLine(open.Question);
							return;
						}
						questions.Dequeue();
						if (questions.Count > 0)
							Console.WriteLine(questions.Peek().Question);
					}
				});
			}
		}
		#endregion

		#region Intents
		const string ActionImageCapture = "android.media.action.IMAGE_CAPTURE";
		const string ActionAppSettings = "android.settings.APPLICATION_DETAILS_SETTINGS";
		const string CategoryHome = "android.intent.category.HOME";

		// What this machine answers: the home screen (leaving the app closes its window), links and the app's settings
		// page (shown on the console for the user to open), sending and sharing (shown on the console), and choosing a
		// picture (asked on the console). No store app (market: links) and no camera app exist here.
		internal static bool IsAnsweredByHost(Intent intent)
		{
			switch (intent.Action)
			{
				case Intent.ActionMain:
				case Intent.ActionSend:
				case Intent.ActionChooser:
				case Intent.ActionGetContent:
				case Intent.ActionPick:
				case ActionAppSettings:
					return true;
				case Intent.ActionView:
					return !intent.ToString().Contains("market:");
				default:
					return false;
			}
		}

		public void StartActivity(Intent intent)
		{
			if (!IsAnsweredByHost(intent))
				throw new ActivityNotFoundException("No Activity found to handle " + intent.Action);
			if (intent.Action == Intent.ActionMain && intent.Categories.Contains(CategoryHome))
				OnHome();
			else
				Console.WriteLine("[Android] " + intent);
		}

		public void StartActivityForResult(Intent intent, int requestCode)
		{
			if (!IsAnsweredByHost(intent))
				throw new ActivityNotFoundException("No Activity found to handle " + intent.Action);
			ChoosePicture(intent, requestCode);
		}

		// Choosing a picture (the gallery chooser): stubs/Android/App/Activity.Picker.cs.
		partial void ChoosePicture(Intent intent, int requestCode);

		// Going to the home screen: the app's window goes away (AndroidGameActivity closes the game).
		internal virtual void OnHome()
		{
		}
		#endregion
	}
}
