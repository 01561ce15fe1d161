// Stand-in for Unity's coroutines (engine not rebuilt): Coroutine, the yield instructions, and their stepping by the player loop.
using System;
using System.Collections;

namespace UnityEngine {
	public class YieldInstruction {
	}

	public class WaitForSeconds : YieldInstruction {
		internal float seconds;

		public WaitForSeconds( float seconds ) {
			this.seconds = seconds;
		}
	}

	// Yielded, it holds the coroutine while keepWaiting is true.
	public abstract class CustomYieldInstruction {
		public abstract bool keepWaiting { get; }
	}

	public sealed class Coroutine : YieldInstruction {
		internal MonoBehaviour owner;
		internal string methodName;
		internal bool done;
		IEnumerator routine;
		object waitFor;
		double resumeAt;
		int yieldFrame;

		internal static Coroutine start( MonoBehaviour owner, IEnumerator routine, string methodName ) {
			Coroutine c = new Coroutine();
			c.owner = owner;
			c.routine = routine;
			c.methodName = methodName;
			Host.coroutines.Add( c );
			c.advance();
			return c;
		}

		// Runs to the next yield and notes what it waits for; a yielded enumerator runs as a nested coroutine.
		void advance() {
			try {
				if( !routine.MoveNext() ) {
					done = true;
					return;
				}
			} catch( Exception e ) {
				done = true;
				Debug.LogException( e );
				return;
			}
			waitFor = routine.Current;
			yieldFrame = Host.frame;
			WaitForSeconds seconds = waitFor as WaitForSeconds;
			if( seconds != null ) {
				resumeAt = Time.clock + seconds.seconds;
			} else if( waitFor is IEnumerator ) {
				waitFor = start( owner, (IEnumerator)waitFor, null );
			}
		}

		bool ready() {
			if( waitFor is WaitForSeconds ) {
				return Time.clock >= resumeAt - 1e-6;
			} else if( waitFor is Coroutine ) {
				return ( (Coroutine)waitFor ).done;
			} else if( waitFor is CustomYieldInstruction ) {
				return !( (CustomYieldInstruction)waitFor ).keepWaiting;
			}
			return Host.frame > yieldFrame;
		}

		internal void resumeIfReady() {
			if( !owner ) {
				done = true;
			}
			if( !done && ready() ) {
				advance();
			}
		}
	}
}
