// Stand-in for Soomla Traceback's Soomla.Traceback.SoomlaTraceback (crash-reporting SDK not rebuilt): logs its start.
using UnityEngine;

namespace Soomla.Traceback {
	public static class SoomlaTraceback {
		public static void Initialize( string appKey, string userId ) {
			Debug.Log( "SoomlaTraceback.Initialize: user " + userId );
		}
	}
}
