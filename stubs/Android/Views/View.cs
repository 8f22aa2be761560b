// Stand-in for Mono.Android's Android.Views: views laid out in the activity's window (here the game window: a view's
// size comes from its layout parameters, or its parent's), the window with its insets, and keys.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;

namespace Android.Views
{
	public partial class View : Java.Lang.Object
	{
		int? width;
		int? height;
		ViewGroup.LayoutParams layoutParameters;

		public View(Context context)
		{
			Context = context;
		}

		public Context Context { get; }
		internal int Id { get; set; }
		internal ViewGroup Parent { get; set; }
		internal Window Window { get; set; }
		internal float X { get; private set; }
		internal float Y { get; private set; }

		public ViewGroup.LayoutParams LayoutParameters
		{
			get { return layoutParameters; }
			set { layoutParameters = value; }
		}

		// The laid-out size: set by the view itself, else its layout parameters, else (match parent) its parent's.
		public int Width
		{
			get { return width ?? Size(layoutParameters?.Width, p => p.Width, Android.Content.Res.Resources.Screen.WidthPixels); }
		}

		public int Height
		{
			get { return height ?? Size(layoutParameters?.Height, p => p.Height, Android.Content.Res.Resources.Screen.HeightPixels); }
		}

		int Size(int? wanted, Func<View, int> parentSize, int windowSize)
		{
			if (wanted >= 0)
				return wanted.Value;
			return Parent != null ? parentSize(Parent) : windowSize;
		}

		internal void SetSize(int? width, int? height)
		{
			this.width = width ?? this.width;
			this.height = height ?? this.height;
		}

		public virtual ViewStates Visibility { get; set; }
		public bool Focusable { get; set; }
		public bool FocusableInTouchMode { get; set; }

		public IBinder WindowToken
		{
			get { return RootView.Window; }
		}

		View RootView
		{
			get { return Parent != null ? Parent.RootView : this; }
		}

		public WindowInsets RootWindowInsets
		{
			get { return RootView.Window != null ? new WindowInsets() : null; }
		}

		public SystemUiFlags SystemUiFlags { get; set; }

		public event EventHandler<LayoutChangeEventArgs> LayoutChange;

		// Android lays the views out after the activity's OnCreate; here when the game window shows.
		internal virtual void DispatchLayout()
		{
			LayoutChange?.Invoke(this, new LayoutChangeEventArgs());
		}

		public void SetX(float x)
		{
			X = x;
		}

		public void SetY(float y)
		{
			Y = y;
		}

		internal int PaddingLeft { get; private set; }
		internal int PaddingTop { get; private set; }
		internal Android.Graphics.Color? Background { get; private set; }

		public void SetPadding(int left, int top, int right, int bottom)
		{
			PaddingLeft = left;
			PaddingTop = top;
		}

		public void SetBackgroundColor(Android.Graphics.Color color)
		{
			Background = color;
		}

		// Draws the view as it shows on the screen (its background; text views add their text) into the canvas.
		public virtual void Draw(Android.Graphics.Canvas canvas)
		{
			if (Background.HasValue)
				canvas.Native.DrawColor(Background.Value.Native, SkiaSharp.SKBlendMode.SrcOver);
		}

		public void SetMinimumHeight(int minHeight)
		{
		}

		public void RequestLayout()
		{
		}

		public void Measure(int widthMeasureSpec, int heightMeasureSpec)
		{
		}

		public virtual void ClearFocus()
		{
		}

		public T FindViewById<T>(int id) where T : View
		{
			return FindView(id) as T;
		}

		internal virtual View FindView(int id)
		{
			return Id == id ? this : null;
		}

		public sealed class LayoutChangeEventArgs : EventArgs
		{
		}

		public static class MeasureSpec
		{
			public static int MakeMeasureSpec(int size, MeasureSpecMode mode)
			{
				return (size & 0x3fffffff) | (int)mode;
			}
		}
	}

	public class ViewGroup : View
	{
		readonly List<View> children = new List<View>();

		public ViewGroup(Context context) : base(context)
		{
		}

		public void AddView(View child)
		{
			children.Add(child);
			child.Parent = this;
			child.OnAttached();
		}

		internal override void DispatchLayout()
		{
			base.DispatchLayout();
			foreach (var child in children.ToArray())
				child.DispatchLayout();
		}

		internal override View FindView(int id)
		{
			if (base.FindView(id) != null)
				return this;
			foreach (var child in children)
			{
				var found = child.FindView(id);
				if (found != null)
					return found;
			}
			return null;
		}

		public class LayoutParams : Java.Lang.Object
		{
			public const int MatchParent = -1;

			public LayoutParams(int width, int height)
			{
				Width = width;
				Height = height;
			}

			public int Width { get; set; }
			public int Height { get; set; }
		}
	}

	public partial class View
	{
		// Called when the view is added to a parent (an EditText then takes the keyboard, as a tapped one does).
		internal virtual void OnAttached()
		{
		}
	}

	public enum ViewStates
	{
		Visible = 0,
		Invisible = 4,
		Gone = 8,
	}

	public enum MeasureSpecMode
	{
		Unspecified = 0,
		Exactly = 0x40000000,
		AtMost = int.MinValue,
	}

	[Flags]
	public enum SystemUiFlags
	{
		Visible = 0,
		Fullscreen = 4,
		LayoutFullscreen = 1024,
	}

	[Flags]
	public enum GravityFlags
	{
		CenterVertical = 16,
	}

	public enum Keycode
	{
		Back = 4,
	}

	public class KeyEvent : Java.Lang.Object
	{
		internal KeyEvent(Keycode keyCode)
		{
			KeyCode = keyCode;
		}

		public Keycode KeyCode { get; }
	}

	public sealed class LayoutInflater : Java.Lang.Object
	{
		readonly Context context;

		internal LayoutInflater(Context context)
		{
			this.context = context;
		}

		// The one layout the app inflates: Android's simple_list_item_1, a TextView with the id text1.
		public View Inflate(int resource, ViewGroup root)
		{
			if (resource != Android.Resource.Layout.SimpleListItem1)
				throw new Android.Content.Res.Resources.NotFoundException("Resource ID #0x" + resource.ToString("x"));
			return new Android.Widget.TextView(context) { Id = Android.Resource.Id.Text1 };
		}
	}
}
