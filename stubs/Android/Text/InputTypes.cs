// Stand-in for Android.Text.InputTypes (Mono.Android): the kinds of text an editor takes.
using System;

namespace Android.Text
{
	[Flags]
	public enum InputTypes
	{
		ClassText = 1,
	}
}
