// Stand-in for Unity's UnityEngine.UI.Slider (engine not rebuilt): a value kept between a minimum and a maximum.
using System;

namespace UnityEngine.UI {
	public class Slider : Selectable {
		float m_minValue;
		float m_maxValue = 1f;
		float m_value;

		public float minValue {
			get { return m_minValue; }
			set {
				m_minValue = value;
				this.value = m_value;
			}
		}

		public float maxValue {
			get { return m_maxValue; }
			set {
				m_maxValue = value;
				this.value = m_value;
			}
		}

		public float value {
			get { return m_value; }
			set { m_value = Math.Max( m_minValue, Math.Min( m_maxValue, value ) ); }
		}
	}
}
