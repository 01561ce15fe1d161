// The start: builds the scene, runs the player loop for the given seconds (or until the game quits) and prints the screen.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace Example
{
	public static class Program
	{
		// dotnet run --project example -- [--seconds 5] [--data DIR]
		// With --data the game keeps its prefs and state in DIR, so the next start finds them;
		// without it each start is a first start, in a temporary folder removed at the end.
		public static int Main( string[] args )
		{
			float seconds = 5f;
			string data = null;
			for( int i = 0; i + 1 < args.Length; i += 2 ) {
				if( args[i] == "--seconds" ) {
					seconds = float.Parse( args[i + 1], CultureInfo.InvariantCulture );
				} else if( args[i] == "--data" ) {
					data = args[i + 1];
				} else {
					Console.Error.WriteLine( "usage: Example [--seconds S] [--data DIR]" );
					return 2;
				}
			}
			string folder = data ?? Path.Combine( Path.GetTempPath(), "solitaire-" + Guid.NewGuid().ToString( "N" ) );

			Scene.Build( folder );
			Host.RunUntil( () => Host.quit, seconds - Time.time );

			Console.WriteLine();
			Console.WriteLine( Scene.Describe() );
			if( data == null ) {
				Directory.Delete( folder, true );
			}
			return 0;
		}
	}
}
