// Stand-in for the unity-webview plugin's WebViewObject (native web view not rebuilt): nothing is drawn; it records and logs what it loads.
using System;
using System.Collections.Generic;
using UnityEngine;

public class WebViewObject : MonoBehaviour {
	public readonly List<string> loadedUrls = new List<string>();
	public bool visible;
	public int marginLeft, marginTop, marginRight, marginBottom;

	public void Init( Action<string> cb, bool transparent, string ua, Action<string> err, Action<string> ld, bool enableWKWebView ) {
		Debug.Log( "WebViewObject.Init" );
	}

	public void SetMargins( int left, int top, int right, int bottom ) {
		marginLeft = left;
		marginTop = top;
		marginRight = right;
		marginBottom = bottom;
	}

	public void SetVisibility( bool v ) {
		visible = v;
	}

	public void LoadURL( string url ) {
		Debug.Log( "WebViewObject.LoadURL: " + url );
		loadedUrls.Add( url );
	}
}
