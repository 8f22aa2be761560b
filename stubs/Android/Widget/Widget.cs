// Stand-in for Mono.Android's Android.Widget: the layouts, the text views (an EditText gets the keyboard's text, see
// Android.Views.InputMethods), the font ListView with its adapter, and Toast (shown on the console).
using System;
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;

namespace Android.Widget
{
	public class RelativeLayout : ViewGroup
	{
		public RelativeLayout(Context context) : base(context)
		{
		}
	}

	public class LinearLayout : ViewGroup
	{
		public LinearLayout(Context context) : base(context)
		{
		}

		public new class LayoutParams : ViewGroup.LayoutParams
		{
			public LayoutParams(int width, int height) : base(width, height)
			{
			}
		}
	}

	public class TextView : View
	{
		string text = "";
		float textSize;
		Color textColor = Color.Argb(255, 0, 0, 0);
		Typeface typeface = Typeface.Default;

		public TextView(Context context) : base(context)
		{
			textSize = 18 * Android.Content.Res.Resources.Screen.Density;
		}

		public string Text
		{
			get { return text; }
			set
			{
				text = value ?? "";
				AfterTextChanged?.Invoke(this, new AfterTextChangedEventArgs());
			}
		}

		public ImeAction ImeOptions { get; set; }

		public event EventHandler<AfterTextChangedEventArgs> AfterTextChanged;
		public event EventHandler<EditorActionEventArgs> EditorAction;

		/// <summary>
		/// Does nothing in this stub, whereas Android applies the given input type to the view.
		/// </summary>
		public void SetRawInputType(InputTypes type)
		{
		}

		public void SetTextColor(Color color)
		{
			textColor = color;
		}

		/// <summary>
		/// Ignored here; on Android this shows or hides the text cursor.
		/// </summary>
		public void SetCursorVisible(bool visible)
		{
		}

		public void SetWidth(int pixels)
		{
			SetSize(pixels, null);
		}

		public void SetHeight(int pixels)
		{
			SetSize(null, pixels);
		}

		/// <summary>
		/// Ignored in this stub; Android keeps the view at least this tall.
		/// </summary>
		public void SetMinHeight(int minPixels)
		{
		}

		/// <summary>
		/// Every unit but Px is scaled by density here, unlike Android, which converts Sp, Pt, In
		/// and Mm each its own way.
		/// </summary>
		public void SetTextSize(ComplexUnitType unit, float size)
		{
			textSize = unit == ComplexUnitType.Px ? size : size * Android.Content.Res.Resources.Screen.Density;
		}

		/// <summary>
		/// The style argument is ignored; Android applies it, faking bold or italic when the
		/// typeface lacks them.
		/// </summary>
		public void SetTypeface(Typeface tf, TypefaceStyle style)
		{
			typeface = tf ?? Typeface.Default;
		}

		// The Enter key of the keyboard: the editor action the view is set up for (ImeOptions).
		internal void OnEditorAction()
		{
			EditorAction?.Invoke(this, new EditorActionEventArgs(ImeOptions));
		}

		public override void Draw(Canvas canvas)
		{
			base.Draw(canvas);
			using (var paint = new Paint(PaintFlags.AntiAlias) { Color = textColor, TextSize = textSize })
			{
				paint.SetTypeface(typeface);
				var metrics = paint.GetFontMetricsInt();
				float baseline = PaddingTop + (Height - PaddingTop - (metrics.Descent - metrics.Ascent)) / 2f - metrics.Ascent;
				canvas.DrawText(text, PaddingLeft, baseline, paint);
			}
		}

		public sealed class EditorActionEventArgs : EventArgs
		{
			internal EditorActionEventArgs(ImeAction actionId)
			{
				ActionId = actionId;
			}

			public ImeAction ActionId { get; }
			public bool Handled { get; set; }
		}
	}

	public class EditText : TextView
	{
		ViewStates visibility;

		public EditText(Context context) : base(context)
		{
		}

		// A focusable EditText that shows takes the keyboard, as one the user taps does.
		internal override void OnAttached()
		{
			if (Focusable && visibility == ViewStates.Visible)
				InputMethodManager.Target = this;
		}

		public override ViewStates Visibility
		{
			get { return visibility; }
			set
			{
				visibility = value;
				if (value == ViewStates.Visible && Focusable && Parent != null)
					InputMethodManager.Target = this;
				else if (value != ViewStates.Visible && InputMethodManager.Target == this)
					InputMethodManager.Target = null;
			}
		}

		public override void ClearFocus()
		{
			if (InputMethodManager.Target == this)
				InputMethodManager.Target = null;
		}

		internal void Type(char character)
		{
			if (character == '\b')
			{
				if (Text.Length > 0)
					Text = Text.Substring(0, Text.Length - 1);
			}
			else if (character == '\r' || character == '\n')
				OnEditorAction();
			else if (!char.IsControl(character))
				Text += character;
		}
	}

	public interface IListAdapter
	{
		int Count { get; }
		Java.Lang.Object GetItem(int position);
		View GetView(int position, View convertView, ViewGroup parent);
	}

	public abstract class BaseAdapter : Java.Lang.Object, IListAdapter
	{
		public abstract int Count { get; }
		public abstract Java.Lang.Object GetItem(int position);
		public abstract long GetItemId(int position);
		public abstract View GetView(int position, View convertView, ViewGroup parent);

		// The list reads its rows from the adapter each time it is drawn, so a change shows by itself.
		public void NotifyDataSetChanged()
		{
		}
	}

	public abstract class BaseAdapter<T> : BaseAdapter
	{
		public abstract T this[int position] { get; }

		public override Java.Lang.Object GetItem(int position)
		{
			return Java.Lang.Object.Wrap(this[position]);
		}
	}

	public enum ChoiceMode
	{
		None = 0,
		Single = 1,
	}

	public abstract class AdapterView : ViewGroup
	{
		protected AdapterView(Context context) : base(context)
		{
		}

		internal abstract IListAdapter ListAdapter { get; }
		internal int FirstVisiblePosition { get; set; }

		public event EventHandler<ItemClickEventArgs> ItemClick;

		public Java.Lang.Object GetItemAtPosition(int position)
		{
			return ListAdapter.GetItem(position);
		}

		public void SetSelection(int position)
		{
			FirstVisiblePosition = position;
		}

		public sealed class ItemClickEventArgs : EventArgs
		{
			internal ItemClickEventArgs(AdapterView parent, int position)
			{
				Parent = parent;
				Position = position;
			}

			public AdapterView Parent { get; }
			public int Position { get; }
		}
	}

	public class ListView : AdapterView
	{
		public ListView(Context context) : base(context)
		{
		}

		public IListAdapter Adapter { get; set; }
		public ChoiceMode ChoiceMode { get; set; }

		internal override IListAdapter ListAdapter
		{
			get { return Adapter; }
		}

		public void SetSelector(int resID)
		{
		}

		/// <summary>
		/// Jumps at once and puts the row at the top, while Android animates a scroll that only
		/// brings the row into view.
		/// </summary>
		public void SmoothScrollToPosition(int position)
		{
			FirstVisiblePosition = position;
		}

		// The rows from the first visible one down, as far as the list is high.
		public override void Draw(Canvas canvas)
		{
			base.Draw(canvas);
			float y = 0;
			for (int i = FirstVisiblePosition; Adapter != null && i < Adapter.Count && y < Height; i++)
			{
				var row = Adapter.GetView(i, null, this);
				canvas.Native.Save();
				canvas.Translate(0, y);
				row.Draw(canvas);
				canvas.Native.Restore();
				y += row.Height;
			}
		}
	}

	public enum ToastLength
	{
		Short = 0,
		Long = 1,
	}

	public class Toast : Java.Lang.Object
	{
		readonly string text;

		Toast(string text)
		{
			this.text = text;
		}

		/// <summary>
		/// Context and duration are ignored in this stub.
		/// </summary>
		public static Toast MakeText(Context context, string text, ToastLength duration)
		{
			return new Toast(text);
		}

		public void SetGravity(GravityFlags gravity, int xOffset, int yOffset)
		{
		}

		// A toast is a short note to the user: printed on the console.
		public void Show()
		{
			Console.WriteLine("[Toast] " + text);
		}
	}
}

namespace Android.Text
{
	public sealed class AfterTextChangedEventArgs : EventArgs
	{
	}
}
