// Stand-in for the copy behind Unity's Object.Instantiate (engine not rebuilt): clones an object tree and points its inner references at the clones.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine {
	static class Cloner {
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		public static Object clone( Object original, Vector3? position, Quaternion? rotation ) {
			if( !original ) {
				throw new ArgumentException( "The Object you want to instantiate is null." );
			}
			Component component = original as Component;
			GameObject source = component ? component.gameObject : original as GameObject;
			if( !source ) {
				return original.copy();
			}
			Dictionary<object, object> map = new Dictionary<object, object>( ReferenceEqualityComparer.Instance );
			List<Component> pairs = new List<Component>();
			GameObject root = cloneTree( source, map, pairs );
			root.name = source.name + "(Clone)";
			for( int i = 0; i < pairs.Count; i += 2 ) {
				copyFields( pairs[i], pairs[i + 1], map );
			}
			if( position.HasValue ) {
				root.transform.position = position.Value;
				root.transform.rotation = rotation.Value;
			}
			// Into the scene: registered, and woken if active.
			foreach( Component c in components( root ) ) {
				MonoBehaviour b = c as MonoBehaviour;
				if( b ) {
					Host.register( b );
				}
			}
			Host.activateTree( root );
			return (Object)map[original];
		}

		static GameObject cloneTree( GameObject source, Dictionary<object, object> map, List<Component> pairs ) {
			Transform from = source.transform;
			Transform to = (Transform)Activator.CreateInstance( from.GetType(), true );
			GameObject clone = new GameObject( source.name, to, source.activeSelf );
			to.localPosition = from.localPosition;
			to.localScale = from.localScale;
			to.localEulerAngles = from.localEulerAngles;
			map[source] = clone;
			map[from] = to;
			pairs.Add( from );
			pairs.Add( to );
			foreach( Component c in source.components ) {
				if( c != from ) {
					Component n = (Component)Activator.CreateInstance( c.GetType(), true );
					clone.attach( n );
					map[c] = n;
					pairs.Add( c );
					pairs.Add( n );
				}
			}
			foreach( Transform child in from ) {
				cloneTree( child.gameObject, map, pairs ).transform.attachTo( to );
			}
			return clone;
		}

		static IEnumerable<Component> components( GameObject go ) {
			foreach( Component c in go.components ) {
				yield return c;
			}
			foreach( Transform child in go.transform ) {
				foreach( Component c in components( child.gameObject ) ) {
					yield return c;
				}
			}
		}

		// The engine's own bookkeeping (owner, tree, messages) is not copied; everything declared below it is.
		static bool isEngine( Type t ) {
			return t == typeof( object ) || t == typeof( Object ) || t == typeof( Component ) || t == typeof( Behaviour )
				|| t == typeof( MonoBehaviour ) || t == typeof( Transform );
		}

		static void copyFields( Component from, Component to, Dictionary<object, object> map ) {
			// Every instance field below the engine classes is copied, including private and
			// unserialized ones, unlike Unity, which copies only serialized fields and leaves the
			// rest at their defaults.
			for( Type t = from.GetType(); !isEngine( t ); t = t.BaseType ) {
				foreach( FieldInfo f in t.GetFields( Fields ) ) {
					f.SetValue( to, remap( f.GetValue( from ), map ) );
				}
			}
			Behaviour b = from as Behaviour;
			if( b ) {
				( (Behaviour)to ).m_enabled = b.m_enabled;
			}
		}

		static object remap( object value, Dictionary<object, object> map ) {
			object mapped;
			if( value == null ) {
				return null;
			} else if( value is Object ) {
				return map.TryGetValue( value, out mapped ) ? mapped : value;
			} else if( value is UnityEventBase ) {
				return ( (UnityEventBase)value ).copy( target => remap( target, map ) );
			}
			Array array = value as Array;
			if( array != null && array.Rank == 1 ) {
				Array copy = Array.CreateInstance( array.GetType().GetElementType(), array.Length );
				for( int i = 0; i < array.Length; i++ ) {
					copy.SetValue( remap( array.GetValue( i ), map ), i );
				}
				return copy;
			}
			Type type = value.GetType();
			if( type.IsGenericType && type.GetGenericTypeDefinition() == typeof( List<> ) ) {
				IList list = (IList)Activator.CreateInstance( type );
				foreach( object item in (IList)value ) {
					list.Add( remap( item, map ) );
				}
				return list;
			}
			// Any other object, such as a dictionary or a plain class instance, is shared with the
			// original here, whereas Unity gives each serialized plain class field its own copy.
			return value;
		}
	}
}
