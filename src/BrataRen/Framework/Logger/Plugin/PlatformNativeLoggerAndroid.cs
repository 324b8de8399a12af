/*
 * Sends each formatted message to Android logcat by calling the static methods of android.util.Log
 * through Unity's Java bridge, choosing the method from the message's log level. Write sets the
 * shared configuration's formatCategoryManually to false while it runs, so BuildMessage adds the
 * bracketed category to the text, and then restores the caller's setting.
 */
using UnityEngine;

namespace BrataRen.Framework.Logger.Plugin {
    public class PlatformNativeLoggerAndroid : IPlugin {

        /// <summary>
        /// Handle to android.util.Log, created in the constructor and disposed in the finalizer,
        /// which runs whenever the garbage collector collects this object.
        /// </summary>
        private readonly AndroidJavaClass pluginClass;
        
        public PlatformNativeLoggerAndroid() {
            this.pluginClass = new AndroidJavaClass("android.util.Log");
        }
        
        ~PlatformNativeLoggerAndroid() {
            this.pluginClass.Dispose();
        }
        
        public void Write (LogFormatter i_logFormatter) {
            // The configuration object is shared with whatever built the formatter, so its current
            // value is saved here and put back after the message is written.
            bool configCategoryManually = i_logFormatter.configuration.formatCategoryManually;

            // Override option to manually format categories because Android Logcat function receives a Category param
            i_logFormatter.configuration.formatCategoryManually = false;
            
            // Levels map to logcat methods as follows: Verbose to v, Info to i, Debug and Custom
            // to d, Warning to w, Critical to e and Fatal to wtf, with any other value going to d.
            // Each call passes the category name as the logcat tag, and CallStatic<int> matches
            // the int these Java methods return.
            switch (i_logFormatter.logLevel) {
                
                case LogLevel.Verbose: {
                    this.pluginClass.CallStatic<int>("v", 
                        i_logFormatter.category.GetName(), i_logFormatter.BuildMessage()
                    );
                    break;
                }
                
                case LogLevel.Info: {
                    this.pluginClass.CallStatic<int>("i", 
                        i_logFormatter.category.GetName(), i_logFormatter.BuildMessage()
                    );
                    break;
                }
                
                case LogLevel.Debug: 
                case LogLevel.Custom: {
                    this.pluginClass.CallStatic<int>("d", 
                        i_logFormatter.category.GetName(), i_logFormatter.BuildMessage()
                    );
                    break;
                }
                
                case LogLevel.Warning: {
                    this.pluginClass.CallStatic<int>("w", 
                        i_logFormatter.category.GetName(), i_logFormatter.BuildMessage()
                    );
                    break;
                }
                
                case LogLevel.Critical: {
                    this.pluginClass.CallStatic<int>("e", 
                        i_logFormatter.category.GetName(), i_logFormatter.BuildMessage()
                    );
                    break;
                }
                
                case LogLevel.Fatal: {
                    this.pluginClass.CallStatic<int>("wtf", 
                        i_logFormatter.category.GetName(), i_logFormatter.BuildMessage()
                    );
                    break;
                }

                default: {
                    this.pluginClass.CallStatic<int>("d", 
                        i_logFormatter.category.GetName(), i_logFormatter.BuildMessage()
                    );
                    break;
                }
            }
            
            i_logFormatter.configuration.formatCategoryManually = configCategoryManually;
        }
    }
}
