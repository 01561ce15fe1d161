// Stand-in for Soomla Traceback's NativeTracebackIntegration (crash-reporting SDK not rebuilt): the base class its integrations override.
namespace Soomla.Traceback.Integrations {
	public abstract class NativeTracebackIntegration {
		public abstract string GetIntegrationName();
		public abstract string GetIntegrationDisplayName();
		public abstract string GetIntegrationVersion();
		public abstract string[] GetDependencies();
		public abstract string GetiOSClassName();
		public abstract string GetAndroidClassName();
	}
}
