// Stand-in for the UniGif decoder (not rebuilt): StbImageSharp decodes the GIF's frames into Texture2D stand-ins of their size, with their delays.
using System;
using System.Collections.Generic;
using System.IO;
using StbImageSharp;
using UnityEngine;

public static class UniGif {
	public class GifTexture {
		public Texture2D m_texture2d;
		public float m_delaySec;

		public GifTexture( Texture2D texture2d, float delaySec ) {
			m_texture2d = texture2d;
			m_delaySec = delaySec;
		}
	}

	// Null when the bytes are no GIF it can read.
	public static List<GifTexture> GetTextureList( byte[] bytes, out int width, out int height, out int loopCount ) {
		width = height = loopCount = 0;
		var list = new List<GifTexture>();
		try {
			foreach( AnimatedFrameResult frame in ImageResult.AnimatedGifFramesFromStream( new MemoryStream( bytes ) ) ) {
				width = frame.Width;
				height = frame.Height;
				// A delay of 0 is shown as 0.1 s, as browsers do; the game's frame loop needs a positive delay.
				float delay = frame.DelayInMs > 0 ? frame.DelayInMs / 1000f : 0.1f;
				list.Add( new GifTexture( new Texture2D( frame.Width, frame.Height ), delay ) );
			}
		} catch( Exception e ) {
			Debug.LogWarning( "UniGif: " + e.Message );
			return null;
		}
		loopCount = readLoopCount( bytes );
		return list.Count > 0 ? list : null;
	}

	// The NETSCAPE2.0 extension's count (0: for ever); without it a GIF plays once.
	static int readLoopCount( byte[] bytes ) {
		byte[] tag = System.Text.Encoding.ASCII.GetBytes( "NETSCAPE2.0" );
		for( int i = 0; i + tag.Length + 4 < bytes.Length; i++ ) {
			if( bytes.AsSpan( i, tag.Length ).SequenceEqual( tag ) && bytes[i + tag.Length] == 3 && bytes[i + tag.Length + 1] == 1 )
				return bytes[i + tag.Length + 2] | bytes[i + tag.Length + 3] << 8;
		}
		return 1;
	}
}
