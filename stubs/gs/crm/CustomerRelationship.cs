// Stand-in for the "gs" client library's CRM (gs.crm; server not rebuilt): the campaigns that the server would
// answer a trigger with. The stand-in server runs no campaigns, so no trigger has an event.
using System.Collections.Generic;
using gs.popup;

namespace gs.crm {
	public class CustomerRelationshipManager {
		// The event for this trigger, or null when there is none.
		public CustomerRelationshipEvent checkForEvent( string trigger ) {
			UnityEngine.Debug.Log( "[gs crm] " + trigger + ": no campaign" );
			return null;
		}
	}

	// One campaign's answer: its type ("sale", "deep_link", ...), its popup and data; done once completed.
	public class CustomerRelationshipEvent {
		public string type { get; private set; }
		public Popup popup { get; private set; }
		public IDictionary<string, object> data { get; private set; }
		bool completed;

		public CustomerRelationshipEvent( string type, Popup popup, IDictionary<string, object> data ) {
			this.type = type;
			this.popup = popup;
			this.data = data;
		}

		public bool hasNext() {
			return !completed;
		}

		public void complete() {
			completed = true;
		}
	}
}
