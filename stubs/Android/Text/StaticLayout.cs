// Stand-in for Android.Text.StaticLayout (Mono.Android): a Layout built once through its Builder.
using System;

namespace Android.Text
{
	/// <summary>
	/// Builder gathers the source range and settings, with Android's defaults, for one layout pass;
	/// its Dispose here frees nothing.
	/// </summary>
	public class StaticLayout : Layout
	{
		StaticLayout(Builder b)
			: base(b.Text, b.Paint, b.Width, b.Align, b.SpacingAdd, b.SpacingMult, b.IncludePad)
		{
		}

		public sealed class Builder : IDisposable
		{
			internal string Text;
			internal TextPaint Paint;
			internal int Width;
			internal Alignment Align = Alignment.AlignNormal;
			internal float SpacingAdd = 0;
			internal float SpacingMult = 1;
			internal bool IncludePad = true;

			Builder() { }

			public static Builder Obtain(string source, int start, int end, TextPaint paint, int width)
			{
				return new Builder { Text = source.Substring(start, end - start), Paint = paint, Width = width };
			}

			public Builder SetAlignment(Alignment alignment)
			{
				Align = alignment;
				return this;
			}

			public Builder SetLineSpacing(float spacingAdd, float spacingMult)
			{
				SpacingAdd = spacingAdd;
				SpacingMult = spacingMult;
				return this;
			}

			public Builder SetIncludePad(bool includePad)
			{
				IncludePad = includePad;
				return this;
			}

			public StaticLayout Build()
			{
				return new StaticLayout(this);
			}

			public void Dispose()
			{
			}
		}
	}
}
