// Stand-in for the LeanTween tween library (not rebuilt): tweens that the player loop steps every frame (Host.onFrame, Time.deltaTime).
using System;
using System.Collections.Generic;
using UnityEngine;

public static class LeanTween {
	static readonly List<LTDescr> tweens = new List<LTDescr>();
	static int lastId;

	static LeanTween() {
		Host.onFrame += update;
	}

	// The hook into the player loop is made on first use; nothing else to set up.
	public static void init() {
	}

	public static LTDescr move( GameObject gameObject, Vector3 to, float time ) {
		return add( LTDescr.Kind.Move, gameObject, time, to );
	}

	public static LTDescr moveLocal( GameObject gameObject, Vector3 to, float time ) {
		return add( LTDescr.Kind.MoveLocal, gameObject, time, to );
	}

	public static LTDescr moveLocalX( GameObject gameObject, float to, float time ) {
		return add( LTDescr.Kind.MoveLocalX, gameObject, time, new Vector3( to, 0f, 0f ) );
	}

	public static LTDescr moveLocalY( GameObject gameObject, float to, float time ) {
		return add( LTDescr.Kind.MoveLocalY, gameObject, time, new Vector3( to, 0f, 0f ) );
	}

	public static LTDescr scale( GameObject gameObject, Vector3 to, float time ) {
		return add( LTDescr.Kind.Scale, gameObject, time, to );
	}

	public static LTDescr rotate( GameObject gameObject, Vector3 to, float time ) {
		return add( LTDescr.Kind.Rotate, gameObject, time, to );
	}

	public static LTDescr rotateZ( GameObject gameObject, float to, float time ) {
		return add( LTDescr.Kind.RotateZ, gameObject, time, new Vector3( to, 0f, 0f ) );
	}

	// Turns the object by `add` degrees about its local axis over the time.
	public static LTDescr rotateAroundLocal( GameObject gameObject, Vector3 axis, float add, float time ) {
		LTDescr tween = LeanTween.add( LTDescr.Kind.RotateAroundLocal, gameObject, time, axis );
		tween.angle = add;
		return tween;
	}

	public static LTDescr alphaCanvas( CanvasGroup canvasGroup, float to, float time ) {
		LTDescr tween = new LTDescr( ++lastId, LTDescr.Kind.AlphaCanvas, canvasGroup.gameObject, time );
		tween.group = canvasGroup;
		tween.to = new Vector3( to, 0f, 0f );
		tweens.Add( tween );
		return tween;
	}

	// onUpdate gets the value.
	public static LTDescr value( float from, float to, float time ) {
		LTDescr tween = add( LTDescr.Kind.Value, null, time, new Vector3( to, 0f, 0f ) );
		tween.from = new Vector3( from, 0f, 0f );
		return tween;
	}

	// onUpdate gets the value and the tween's GameObject (unless setOnUpdateParam gives another).
	public static LTDescr value( GameObject gameObject, Action<float, object> callOnUpdate, float from, float to, float time ) {
		LTDescr tween = add( LTDescr.Kind.Value, gameObject, time, new Vector3( to, 0f, 0f ) );
		tween.from = new Vector3( from, 0f, 0f );
		return tween.setOnUpdate( callOnUpdate ).setOnUpdateParam( gameObject );
	}

	// Only Action forms: an Action<object> overload beside them would make `delegate { }` ambiguous.
	public static LTDescr delayedCall( float delayTime, Action callback ) {
		return add( LTDescr.Kind.Call, null, delayTime, new Vector3() ).setOnComplete( callback );
	}

	public static LTDescr delayedCall( GameObject gameObject, float delayTime, Action callback ) {
		return add( LTDescr.Kind.Call, gameObject, delayTime, new Vector3() ).setOnComplete( callback );
	}

	// Stops the tween without calling its onComplete.
	public static void cancel( int uniqueId ) {
		LTDescr tween = tweens.Find( t => t.id == uniqueId );
		if( tween != null )
			remove( tween );
	}

	public static void cancel( GameObject gameObject ) {
		cancel( gameObject, false );
	}

	public static void cancel( GameObject gameObject, bool callOnComplete ) {
		List<LTDescr> found = tweens.FindAll( t => ReferenceEquals( t.obj, gameObject ) );
		foreach( LTDescr tween in found )
			remove( tween );
		if( callOnComplete )
			foreach( LTDescr tween in found )
				tween.complete();
	}

	static LTDescr add( LTDescr.Kind kind, GameObject gameObject, float time, Vector3 to ) {
		LTDescr tween = new LTDescr( ++lastId, kind, gameObject, time );
		tween.to = to;
		tweens.Add( tween );
		return tween;
	}

	static void remove( LTDescr tween ) {
		tween.live = false;
		tweens.Remove( tween );
	}

	// A tween whose object was destroyed is dropped without callbacks; a finished one completes once, after its last value is set.
	static void update() {
		float dt = Time.deltaTime;
		foreach( LTDescr tween in tweens.ToArray() ) {
			if( !tween.live )
				continue;	// cancelled by an earlier callback this frame
			bool running;
			try {
				running = tween.tick( dt );
			} catch( Exception e ) {
				Debug.LogException( e );
				running = false;
				tween.finished = false;
			}
			if( running || !tween.live )
				continue;
			remove( tween );
			if( !tween.finished )
				continue;
			try {
				tween.complete();
			} catch( Exception e ) {
				Debug.LogException( e );
			}
		}
	}
}
