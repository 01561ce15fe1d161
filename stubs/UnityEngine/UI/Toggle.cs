// Stand-in for Unity's UnityEngine.UI.Toggle (engine not rebuilt): an on/off switch whose listeners hear each change.
namespace UnityEngine.UI {
	public class Toggle : Selectable {
		public class ToggleEvent : Events.UnityEvent<bool> {
		}

		public ToggleEvent onValueChanged = new ToggleEvent();
		bool m_isOn;

		// Setting it runs onValueChanged when the value changes.
		public bool isOn {
			get { return m_isOn; }
			set { Set( value, true ); }
		}

		public void Set( bool value, bool sendCallback ) {
			if( m_isOn == value ) {
				return;
			}
			m_isOn = value;
			if( sendCallback ) {
				onValueChanged.Invoke( value );
			}
		}
	}
}
