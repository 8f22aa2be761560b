/*
 * Maps calls that name their flags repeat and isPingPong onto the instance Init, where isPingPong
 * becomes the reverse flag and repeat the looping flag.
 */
using Microsoft.Xna.Framework;

namespace XNAAnimation {
	/// <summary>
	/// Init の repeat / isPingPong という引数名での呼び出し（UISwitchView）
	/// </summary>
	public static class AnimationInitExtensions {
		public static void Init(this FloatAnimation animation, float from, float to, AnimationFunction animationFunction, float duralation, bool repeat, bool isPingPong, float delay = 0f) {
			// An extension is picked only when no instance Init fits, so just named
			// repeat:/isPingPong: calls arrive here.
			animation.Init(from, to, animationFunction, duralation, isPingPong, repeat, delay);
		}

		public static void Init(this Vector2Animation animation, Vector2 from, Vector2 to, AnimationFunction animationFunction, float duralation, bool repeat, bool isPingPong, float delay = 0f) {
			animation.Init(from, to, animationFunction, duralation, isPingPong, repeat, delay);
		}
	}
}
