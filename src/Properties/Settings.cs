/*
 * Holds the program's user-chosen options: a file-name pattern and six on/off switches, each
 * defaulting to False. Every property reads and writes one entry of the ApplicationSettingsBase
 * store under a key spelled exactly like the property. All callers share one instance through
 * Default, so a change made through one reference is seen through every other.
 */
namespace TVScout.Properties {
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "9.0.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        /// <summary>
        /// Built once, when the class is first used. Synchronized wraps it so that reads and writes
        /// from several threads are serialized on the same store.
        /// </summary>
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        /// <summary>
        /// Always returns the same shared instance, never a fresh copy.
        /// </summary>
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        /// <summary>
        /// User scope makes the value writable at run time and stored per user. Until the store is
        /// saved, a change lasts only for the running process.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("{0} S{1}E{3} - {2}")]
        public string fileformat {
            get {
                // The indexer returns object, so the cast depends on the stored value keeping the
                // string type this property declares.
                return ((string)(this["fileformat"]));
            }
            set {
                // The key must match the one the getter reads, or a saved value would never be
                // read back.
                this["fileformat"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool forceUpdate {
            get {
                // An unboxing cast, so the stored value must be a bool and not some other type.
                return ((bool)(this["forceUpdate"]));
            }
            set {
                this["forceUpdate"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool renameFiles {
            get {
                return ((bool)(this["renameFiles"]));
            }
            set {
                this["renameFiles"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool getSeasonPosters {
            get {
                return ((bool)(this["getSeasonPosters"]));
            }
            set {
                this["getSeasonPosters"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool moveFiles {
            get {
                return ((bool)(this["moveFiles"]));
            }
            set {
                this["moveFiles"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool getEpisodePosters {
            get {
                return ((bool)(this["getEpisodePosters"]));
            }
            set {
                this["getEpisodePosters"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool getSeriesPosters {
            get {
                return ((bool)(this["getSeriesPosters"]));
            }
            set {
                this["getSeriesPosters"] = value;
            }
        }
    }
}
