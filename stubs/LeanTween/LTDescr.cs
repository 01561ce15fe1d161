// Stand-in for LeanTween's LTDescr (tween library not rebuilt): one tween, its settings and callbacks, stepped by LeanTween each frame.
using System;
using UnityEngine;

public class LTDescr {
	internal enum Kind { Move, MoveLocal, MoveLocalX, MoveLocalY, Scale, Rotate, RotateZ, RotateAroundLocal, AlphaCanvas, Value, Call }

	public int id { get; private set; }

	internal readonly GameObject obj;	// null for value tweens and delayed calls made without an object
	internal bool live = true;			// false once finished, dropped or cancelled
	internal bool finished;

	readonly Kind kind;
	readonly bool hasObject;
	readonly float time;
	internal CanvasGroup group;
	internal Vector3 from, to;			// the one-float kinds use x alone
	internal float angle;				// rotateAroundLocal: degrees added in all
	float delay, passed, lastEased;
	bool started;
	LeanTweenType ease = LeanTweenType.linear;

	Action onStart;
	Action onComplete;
	Action<object> onCompleteObject;
	object onCompleteParam;
	Action<float> onUpdate;
	Action<float, object> onUpdateObject;
	object onUpdateParam;

	internal LTDescr( int id, Kind kind, GameObject obj, float time ) {
		this.id = id;
		this.kind = kind;
		this.obj = obj;
		this.hasObject = !ReferenceEquals( obj, null );
		this.time = time;
	}

	public LTDescr setDelay( float delay ) {
		this.delay = delay;
		return this;
	}

	public LTDescr setEase( LeanTweenType ease ) {
		this.ease = ease;
		return this;
	}

	public LTDescr setEaseInQuad() {
		return setEase( LeanTweenType.easeInQuad );
	}

	public LTDescr setOnStart( Action onStart ) {
		this.onStart = onStart;
		return this;
	}

	public LTDescr setOnUpdate( Action<float> onUpdate ) {
		this.onUpdate = onUpdate;
		return this;
	}

	public LTDescr setOnUpdate( Action<float, object> onUpdate ) {
		this.onUpdateObject = onUpdate;
		return this;
	}

	public LTDescr setOnUpdateParam( object param ) {
		onUpdateParam = param;
		return this;
	}

	// Only this one-argument form: an Action<object> one beside it would make `delegate { }` ambiguous.
	public LTDescr setOnComplete( Action onComplete ) {
		this.onComplete = onComplete;
		onCompleteObject = null;
		return this;
	}

	public LTDescr setOnComplete( Action<object> onComplete, object param ) {
		onCompleteObject = onComplete;
		onCompleteParam = param;
		this.onComplete = null;
		return this;
	}

	public LTDescr setOnCompleteParam( object param ) {
		onCompleteParam = param;
		return this;
	}

	bool gone {
		get { return hasObject && obj == null || kind == Kind.AlphaCanvas && group == null; }
	}

	// Advances the tween by dt seconds; false once it is over (finished, or its object destroyed).
	internal bool tick( float dt ) {
		if( gone )
			return false;
		if( !started ) {
			delay -= dt;
			if( delay > 0f )
				return true;
			dt = -delay;	// the part of this frame after the delay
			started = true;
			begin();
			if( onStart != null )
				onStart();
			if( gone )
				return false;
		}
		passed += dt;
		float ratio = time > 0f ? Math.Min( passed / time, 1f ) : 1f;
		float value = apply( curve( ease, ratio ) );
		if( onUpdate != null )
			onUpdate( value );
		if( onUpdateObject != null )
			onUpdateObject( value, onUpdateParam );
		finished = ratio >= 1f;
		return !finished;
	}

	internal void complete() {
		if( onComplete != null )
			onComplete();
		else if( onCompleteObject != null )
			onCompleteObject( onCompleteParam );
	}

	// The start values are read when the tween starts, after its delay, as a chained tween expects.
	void begin() {
		switch( kind ) {
			case Kind.Move: from = obj.transform.position; break;
			case Kind.MoveLocal: from = obj.transform.localPosition; break;
			case Kind.MoveLocalX: from.x = obj.transform.localPosition.x; break;
			case Kind.MoveLocalY: from.x = obj.transform.localPosition.y; break;
			case Kind.Scale: from = obj.transform.localScale; break;
			case Kind.Rotate: from = obj.transform.localEulerAngles; break;
			case Kind.RotateZ: from.x = obj.transform.localEulerAngles.z; break;
			case Kind.AlphaCanvas: from.x = group.alpha; break;
		}
	}

	// Sets the eased value on the target; gives what onUpdate receives (the value, or the eased ratio).
	float apply( float e ) {
		Transform t = hasObject ? obj.transform : null;
		float x = from.x + ( to.x - from.x ) * e;
		switch( kind ) {
			case Kind.Move: t.position = lerp( e ); break;
			case Kind.MoveLocal: t.localPosition = lerp( e ); break;
			case Kind.Scale: t.localScale = lerp( e ); break;
			case Kind.Rotate: t.localEulerAngles = lerp( e ); break;
			case Kind.MoveLocalX: {
				Vector3 p = t.localPosition;
				p.x = x;
				t.localPosition = p;
				break;
			}
			case Kind.MoveLocalY: {
				Vector3 p = t.localPosition;
				p.y = x;
				t.localPosition = p;
				break;
			}
			case Kind.RotateZ: {
				Vector3 a = t.localEulerAngles;
				a.z = x;
				t.localEulerAngles = a;
				break;
			}
			case Kind.RotateAroundLocal: {
				// Adds this frame's share of the angle about the axis (to).
				float d = angle * ( e - lastEased );
				lastEased = e;
				Vector3 a = t.localEulerAngles;
				t.localEulerAngles = new Vector3( a.x + to.x * d, a.y + to.y * d, a.z + to.z * d );
				break;
			}
			case Kind.AlphaCanvas: group.alpha = x; break;
			case Kind.Value: return x;
		}
		return e;
	}

	Vector3 lerp( float e ) {
		return new Vector3( from.x + ( to.x - from.x ) * e, from.y + ( to.y - from.y ) * e, from.z + ( to.z - from.z ) * e );
	}

	static float curve( LeanTweenType ease, float t ) {
		switch( ease ) {
			case LeanTweenType.easeInQuad: return t * t;
			case LeanTweenType.easeOutQuad: return t * ( 2f - t );
			case LeanTweenType.easeInCubic: return t * t * t;
			case LeanTweenType.easeInOutSine: return ( 1f - (float)Math.Cos( Math.PI * t ) ) / 2f;
			case LeanTweenType.easeOutBounce: return bounce( t );
			default: return t;
		}
	}

	static float bounce( float t ) {
		const float n = 7.5625f, d = 2.75f;
		if( t < 1f / d )
			return n * t * t;
		if( t < 2f / d ) {
			t -= 1.5f / d;
			return n * t * t + 0.75f;
		}
		if( t < 2.5f / d ) {
			t -= 2.25f / d;
			return n * t * t + 0.9375f;
		}
		t -= 2.625f / d;
		return n * t * t + 0.984375f;
	}
}
