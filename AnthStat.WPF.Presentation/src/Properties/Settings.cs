/*
 * Holds the per-user application settings: the primary growth reference, the measurement system
 * and the culture. Each is a string read and written through the ApplicationSettingsBase indexer
 * under its own name. Default hands out one shared instance for the whole application.
 */
namespace AnthStat.WPF.Presentation.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "12.0.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        /// <summary>
        /// Wrapped by ApplicationSettingsBase.Synchronized, so calls made through Default are
        /// synchronized across threads.
        /// </summary>
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        /// <summary>
        /// User-scoped, so each user keeps a separate value; until a value is set, the getter
        /// returns the default "WHO".
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("WHO")]
        public string PrimaryGrowthReference {
            get {
                return ((string)(this["PrimaryGrowthReference"]));
            }
            set {
                this["PrimaryGrowthReference"] = value;
            }
        }
        
        /// <summary>
        /// Defaults to "Metric".
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Metric")]
        public string MeasurementSystem {
            get {
                return ((string)(this["MeasurementSystem"]));
            }
            set {
                this["MeasurementSystem"] = value;
            }
        }
        
        /// <summary>
        /// Defaults to "en-US". It is stored as a culture name string, not as a CultureInfo.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("en-US")]
        public string Culture {
            get {
                return ((string)(this["Culture"]));
            }
            set {
                this["Culture"] = value;
            }
        }
    }
}
