/*
 * Tweens a Vector3 like the float and Vector2 tweens, easing X, Y and Z separately on one shared
 * clock. It takes elapsed seconds as a float instead of GameTime, has only the fixed-duration
 * Init, and returns Vector3.Zero while idle. A run ends by returning To exactly, clearing
 * IsAnimation and raising Finished.
 */
using Microsoft.Xna.Framework;
using System;

namespace XNAAnimation {
	public class Vector3Animation {
		private AnimationFunction AnimationFunc;
		public bool IsDisposed { get; private set; }
		public Vector3 From { get; private set; }
		public Vector3 To { get; private set; }
		public float Duralation { get; private set; }
		public float Elapsed { get; private set; }
		private Vector3 Difference;
		private float Delay;
		public bool AutoReverse { get; private set; }
		public bool Forever { get; private set; }
		private bool IsDelay;
		public bool IsAnimation;
		/// <summary>
		/// アニメーションが終了した時の処理を呼び出すイベントハンドラ
		/// 引数：
		///    object　sender　アニメーションクラスオブジェクト
		///    EventArgs e　使われません
		/// </summary>
		public event EventHandler Finished;

		public Vector3Animation() { }

		public void Init(
			Vector3 from,
			Vector3 to,
			AnimationFunction animationFunction,
			float duralation,
			bool autoReverse = false,
			bool forever = false,
			float delay = 0f) {
			AnimationFunc = animationFunction;
			From = from;
			To = to;
			Duralation = duralation;

			//变化量
			Difference = CalculateDifference(To, From);
			AutoReverse = autoReverse;
			Forever = forever;
			// A delay of zero or less keeps whatever Delay and IsDelay held before.
			if (delay > 0) {
				Delay = delay;
				IsDelay = true;
			}
			Elapsed = 0;
			IsAnimation = true;
		}
		public void ReInit() {
			Elapsed = 0;
			IsAnimation = true;
		}

		/// <summary>
		/// Without Forever the reverse flag is cleared, so the animation goes there and back once;
		/// with it, it swings back and forth until stopped.
		/// </summary>
		private void Invert() {
			if (!Forever) {
				AutoReverse = false;
			}
			var from = From;
			From = To;
			To = from;
			Difference = CalculateDifference(To, From);
			Elapsed = 0;
			if (Delay > 0) {
				IsDelay = true;
			}
			IsAnimation = true;
		}

		public void Stop() {
			IsAnimation = false;
		}

		public Vector3 Update(float elapsed) {
			if (IsAnimation) {
				Elapsed += elapsed;
				if (IsDelay) {
					// Ending the delay resets Elapsed to 0, so time past the delay in that frame
					// is dropped.
					if (Elapsed >= Delay) {
						Elapsed = 0;
						IsDelay = false;
						return From;
					}
					return From;
				} else {
					if (Elapsed >= Duralation) {
						if (AutoReverse) {
							Invert();
							return From;
						}
						if (Forever) {
							ReInit();
							return From;
						}
						// Reading To before raising Finished keeps this frame's result fixed even
						// if a handler calls Init.
						var to = To;
						IsAnimation = false;
						Finished?.Invoke(this, null);
						return to;
					} else {
						return UpdatePosition(Elapsed, From, Difference, Duralation);
					}
				}
			}
			return Vector3.Zero;
		}

		private Vector3 UpdatePosition(float elapsed, Vector3 from, Vector3 change, float duration) {
			return new Vector3(
				AnimationFunc(elapsed, from.X, change.X, duration),
				AnimationFunc(elapsed, from.Y, change.Y, duration),
				AnimationFunc(elapsed, from.Z, change.Z, duration));
		}

		private Vector3 CalculateDifference(Vector3 to, Vector3 from) {
			return to - from;
		}
		/// <summary>
		/// Removes each subscribed handler one by one, leaving Finished null.
		/// </summary>
		private void ClearAllDelegatesOfTheEventHandler() {
			if (Finished != null) {
				foreach (var d in
				 Finished.GetInvocationList()) {
					Finished -= (EventHandler)d;
				}
			}
		}
		public void Unload() {
			Stop();
			AnimationFunc = null;
			ClearAllDelegatesOfTheEventHandler();
			IsDisposed = true;
		}
	}
}
