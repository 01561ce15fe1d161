// Stand-in for Prime31's AndroidNotificationConfiguration (plugin not rebuilt): what a local notification shows and when.
namespace Prime31 {
	public class AndroidNotificationConfiguration {
		public long secondsFromNow;
		public string title;
		public string subtitle;
		public string tickerText;
		public string extraData;
		public string groupKey;

		public AndroidNotificationConfiguration( long secondsFromNow, string title, string subtitle, string tickerText ) {
			this.secondsFromNow = secondsFromNow;
			this.title = title;
			this.subtitle = subtitle;
			this.tickerText = tickerText;
		}
	}
}
