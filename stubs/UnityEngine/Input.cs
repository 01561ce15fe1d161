// Stand-in for Unity's UnityEngine.Input (engine not rebuilt): the pointer position and keys, set by the host.
using System.Collections.Generic;

namespace UnityEngine {
	public enum KeyCode {
		None = 0,
		Escape = 27
	}

	public static class Input {
		static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();

		public static Vector3 mousePosition { get; set; }

		public static bool multiTouchEnabled { get; set; } = true;

		// A key pressed through Host.PressKey goes down and up within the next frame.
		public static bool GetKey( KeyCode key ) {
			return down.Contains( key );
		}

		public static bool GetKeyDown( KeyCode key ) {
			return down.Contains( key );
		}

		public static bool GetKeyUp( KeyCode key ) {
			return down.Contains( key );
		}

		internal static void press( KeyCode key ) {
			lock( pressed ) {
				pressed.Add( key );
			}
		}

		internal static void beginFrame() {
			lock( pressed ) {
				down.UnionWith( pressed );
				pressed.Clear();
			}
		}

		internal static void endFrame() {
			down.Clear();
		}
	}
}
