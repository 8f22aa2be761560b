/*
 * Tweens a Vector2 the way FloatAnimation tweens a float: the easing function runs on X and Y
 * separately with the same elapsed time and duration, so both axes start and finish together.
 * Delay, the one-time or endless back-and-forth, looping and Finished behave as in FloatAnimation.
 * Update takes a GameTime and returns Vector2.Zero while idle. Unload stops the run, drops the
 * easing and removes every Finished handler.
 */
using Microsoft.Xna.Framework;
using System;

namespace XNAAnimation {
	public class Vector2Animation {
		private AnimationFunction AnimationFunc;
		public bool IsDisposed { get; private set; }
		public Vector2 From { get; private set; }
		public Vector2 To { get; private set; }
		public float Duralation { get; private set; }
		public float Elapsed { get; private set; }
		private Vector2 Difference;
		private float Delay;
		private bool AutoReverse;
		private bool Forever;
		private bool IsDelay;
		public bool IsAnimation;
		/// <summary>
		/// アニメーションが終了した時の処理を呼び出すイベントハンドラ
		/// 引数：
		///    object　sender　アニメーションクラスオブジェクト
		///    EventArgs e　使われません
		/// </summary>
		public event EventHandler Finished;

		public Vector2Animation() { }

		public void Init(
			Vector2 from,
			Vector2 to,
			AnimationFunction animationFunction,
			float duralation,
			bool isReverseAnimation = false,
			bool isLooping = false,
			float delay = 0f) {
			AnimationFunc = animationFunction;
			From = from;
			To = to;
			Duralation = duralation;

			//变化量
			Difference = CalculateDifference(To, From);
			AutoReverse = isReverseAnimation;
			Forever = isLooping;
			// A delay of zero or less keeps whatever Delay and IsDelay held before.
			if (delay > 0) {
				Delay = delay;
				IsDelay = true;
			}
			Elapsed = 0;
			IsAnimation = true;
		}

		public void Init(
			Vector2 from,
			Vector2 to,
			Vector2 min,
			Vector2 max,
			AnimationFunction animationFunction,
			float maxDuralation,
			bool autoReverse = false,
			bool forever = false,
			float delay = 0f) {
			AnimationFunc = animationFunction;
			From = from;
			To = to;
			var maxDistance = Math.Abs(Vector2.Distance(max, min));
			var distance = Math.Abs(Vector2.Distance(from, to));
			// Duration scales with straight-line distance: min (0,0), max (0,100), from (0,0) to
			// (0,50) and maxDuralation 1 give 50 / 100 * 1 = 0.5 s.
			Duralation = distance / maxDistance * maxDuralation;
			Difference = CalculateDifference(To, From);
			AutoReverse = autoReverse;
			Forever = forever;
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
		/// Swaps From and To for the way back; AutoReverse survives only with Forever, so a
		/// non-looping run reverses once.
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

		public Vector2 Update(GameTime gameTime) {
			if (IsAnimation) {
				// The frame's seconds are added before any check, so one long frame can jump past
				// the delay or the whole duration.
				Elapsed += (float)gameTime.ElapsedGameTime.TotalSeconds;
				if (IsDelay) {
					// The frame that ends the delay restarts timing from 0 and still returns From.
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
						// Captured before Finished so a handler that re-initialises does not
						// change what this frame returns.
						var to = To;
						IsAnimation = false;
						Finished?.Invoke(this, null);
						return to;
					} else {
						return UpdatePosition(Elapsed, From, Difference, Duralation);
					}
				}
			}
			return Vector2.Zero;
		}

		/// <summary>
		/// Each component eases from its own start by its own change; with Elastic or Back easings
		/// both axes overshoot in step.
		/// </summary>
		private Vector2 UpdatePosition(float elapsed, Vector2 from, Vector2 change, float duration) {
			return new Vector2(
				AnimationFunc(elapsed, from.X, change.X, duration),
				AnimationFunc(elapsed, from.Y, change.Y, duration));
		}

		private Vector2 CalculateDifference(Vector2 to, Vector2 from) {
			return to - from;
		}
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
