// Stand-in for Unity's UnityEngine.Screen (engine not rebuilt): a portrait phone screen unless the host sets another.
namespace UnityEngine {
	public enum ScreenOrientation {
		Portrait = 1,
		PortraitUpsideDown,
		LandscapeLeft,
		LandscapeRight,
		AutoRotation
	}

	public static class Screen {
		static ScreenOrientation m_orientation = ScreenOrientation.Portrait;

		public static int width { get; set; } = 640;
		public static int height { get; set; } = 1138;

		public static bool autorotateToPortrait { get; set; } = true;
		public static bool autorotateToPortraitUpsideDown { get; set; } = true;
		public static bool autorotateToLandscapeLeft { get; set; } = true;
		public static bool autorotateToLandscapeRight { get; set; } = true;

		// The device's orientation. AutoRotation leaves it as it is: the host turns the device by
		// setting a fixed orientation.
		public static ScreenOrientation orientation {
			get { return m_orientation; }
			set {
				if( value != ScreenOrientation.AutoRotation ) {
					m_orientation = value;
				}
			}
		}
	}
}
