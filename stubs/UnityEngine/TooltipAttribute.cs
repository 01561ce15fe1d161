// Stand-in for Unity's UnityEngine.TooltipAttribute (engine not rebuilt): an inspector hint on a field.
using System;

namespace UnityEngine {
	[AttributeUsage( AttributeTargets.Field )]
	public class TooltipAttribute : Attribute {
		public readonly string tooltip;

		public TooltipAttribute( string tooltip ) {
			this.tooltip = tooltip;
		}
	}
}
