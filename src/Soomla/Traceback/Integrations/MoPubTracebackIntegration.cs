/*
 * Supplies the fixed name, display name, version and native library paths that describe one
 * traceback integration to its NativeTracebackIntegration base. Its single object is created
 * lazily and held in a static field behind a private constructor.
 */
namespace Soomla.Traceback.Integrations {
    public class MoPubTracebackIntegration : NativeTracebackIntegration {
        private const string TAG ="SoomlaTraceback MoPubIntegration";
        
        private static MoPubTracebackIntegration instance;
        private MoPubTracebackIntegration() {}
        
        private static MoPubTracebackIntegration Instance{
            get { 
                
                // The first read creates the object, and every later read returns that same
                // object.
                if (instance == null) {
                    instance = new MoPubTracebackIntegration();
                }
                return instance;
            }
            
        }

        override
        public string GetIntegrationName() {
            return "mopub";
        }
        
        override
        public string GetIntegrationDisplayName() {
            return "MoPub";
        }
        
        override
        public string GetIntegrationVersion() {
            return "3.0.3";
        }

        override
        public string[] GetDependencies() {
            // Two paths under Plugins: the iOS static library first, then the Android jar.
            return new string[] {
                "Plugins/iOS/SoomlaTraceback/libMoPubTracebackIntegration.a"
                , "Plugins/Android/SoomlaTraceback/libs/MoPubTracebackIntegration.jar"
            };
        }
        
        override
        public string GetiOSClassName() {
            return "";
        }
        
        override
        public string GetAndroidClassName() {
            return "";
        }
    }
}
