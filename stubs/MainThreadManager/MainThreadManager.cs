// Stand-in for the MainThreadManager plugin (not rebuilt): hands actions from any thread to the player loop's next frame.
using System;
using UnityEngine;

public class MainThreadManager {
	// The player loop's own queue (Host.NextFrame) does the work: nothing to create.
	public static void Create() {
	}

	// Thread-safe: the action runs at the start of the next frame.
	public static void Run( Action action ) {
		Host.NextFrame( action );
	}
}
