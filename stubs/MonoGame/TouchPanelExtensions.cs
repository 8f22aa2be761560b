// Stand-in for the TouchPanel members of the MonoGame Android fork that DesktopGL 3.8.3 lacks. They look at
// DesktopGL's own touch state (the mouse is the finger here, TouchPanel.EnableMouseTouchPoint) without reading it
// through GetState, which would age the touches the program has not seen yet.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Microsoft.Xna.Framework.Input.Touch
{
	public static class TouchPanelExtensions
	{
		static readonly FieldInfo PrimaryWindowField = typeof(TouchPanel).GetField("PrimaryWindow", BindingFlags.NonPublic | BindingFlags.Static);
		static readonly FieldInfo TouchStateField = typeof(TouchPanelState).GetField("_touchState", BindingFlags.NonPublic | BindingFlags.Instance);
		static readonly PropertyInfo TimestampProperty = typeof(TouchPanelState).GetProperty("CurrentTimestamp", BindingFlags.NonPublic | BindingFlags.Static);

		static readonly MethodInfo AddEventMethod = typeof(TouchPanelState).GetMethod("AddEvent", BindingFlags.NonPublic | BindingFlags.Instance,
			new[] { typeof(int), typeof(TouchLocationState), typeof(Vector2), typeof(bool) });
		static int nativeTouches;

		static TimeSpan checkedFrame = TimeSpan.MinValue;
		static (int Id, TouchLocationState State, Vector2 Position)[] lastTouches = Array.Empty<(int, TouchLocationState, Vector2)>();
		static bool isChanged;

		// The touches TouchPanel holds now (those GetState will give), or none before the game has a window.
		static List<TouchLocation> CurrentTouches
		{
			get
			{
				var window = (GameWindow)PrimaryWindowField.GetValue(null);
				if (window == null)
					return new List<TouchLocation>();
				return (List<TouchLocation>)TouchStateField.GetValue(TouchPanel.GetState(window));
			}
		}

		// A finger of the device (DesktopGL makes no touches of its own): TouchPanelState.AddEvent (internal) takes it.
		internal static void AddNativeTouch(GameWindow window, TouchLocationState state, Vector2 position)
		{
			nativeTouches += state == TouchLocationState.Pressed ? 1 : state == TouchLocationState.Released ? -1 : 0;
			AddEventMethod.Invoke(TouchPanel.GetState(window), new object[] { 0, state, position, true });
		}

		extension(TouchPanel)
		{
			// Whether the touches (fingers, their states or positions) changed since the last frame's check;
			// every check in one frame gives the same answer.
			public static bool IsTouchStatusChanged
			{
				get
				{
					var frame = (TimeSpan)TimestampProperty.GetValue(null);
					if (frame != checkedFrame)
					{
						checkedFrame = frame;
						var touches = CurrentTouches.Select(t => (t.Id, t.State, t.Position)).ToArray();
						isChanged = !touches.SequenceEqual(lastTouches);
						lastTouches = touches;
					}
					return isChanged;
				}
			}

			// The touches TouchPanel's state holds down (a touch released and not yet given out is not down).
			public static int TouchesCount => CurrentTouches.Count(t => t.State != TouchLocationState.Released);

			// The fingers down on the device (the mouse's left button here).
			public static int NativeTouchesCount => nativeTouches;

			// Drops the touches TouchPanel still holds, so the next GetState starts from the fingers that move again.
			public static void ResetAllTouches()
			{
				CurrentTouches.Clear();
			}
		}
	}
}
