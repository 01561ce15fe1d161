/*
 * Records completed tutorial steps as keys in the "tutorial" state entry, which is created on
 * first read. A step counts as done when Data.Opt finds a dictionary under its id.
 */
using System.Collections.Generic;

using UnityEngine;

using gs;
using gs.data;

using com.velvovik.soliatire;

namespace com.velvovik.solitaire.data.state
{
	public class TutorialState
	{
		public static IDictionary<string, object> tutorial
		{
			get 
			{
				IDictionary<string, object> _state = SolitaireClient.instance.state;

				if(!_state.ContainsKey("tutorial"))
				{
					_state["tutorial"] = new Dictionary<string,object>();
					save(false);
				}

				return _state["tutorial"] as IDictionary<string, object>;
			}
		}

		public static bool getStepCompleted(string id)
		{
			IDictionary<string, object> step = Data.Opt<IDictionary<string, object>>(tutorial, id);

			return (step != null);
		}

		public static void setStepCompleted(string id)
		{
			// Replaces any existing value with a new empty dictionary and requests an update on
			// each call.
			tutorial[id] = new Dictionary<string, object>();

			save(false);
		}

		private static void save(bool forceUpdate = false)
		{
			if(!forceUpdate)
			{
				SolitaireClient.instance.startUpdate();
			}
			else
			{
				SolitaireClient.instance.doUpdate();
			}
		}
	}
}
