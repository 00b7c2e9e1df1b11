namespace Zallavo.MCD.Communication.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "15.9.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("450")]
        public int CV1Time {
            get {
                return ((int)(this["CV1Time"]));
            }
            set {
                this["CV1Time"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("450")]
        public int PhotoTime {
            get {
                return ((int)(this["PhotoTime"]));
            }
            set {
                this["PhotoTime"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("30 30 30 30 30 30 30 30 30 31")]
        public string PreStackIDStr {
            get {
                return ((string)(this["PreStackIDStr"]));
            }
            set {
                this["PreStackIDStr"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00")]
        public string PreStackExtInfoStr {
            get {
                return ((string)(this["PreStackExtInfoStr"]));
            }
            set {
                this["PreStackExtInfoStr"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("30 30 30 30 30 30 30 30 30 31")]
        public string NextStackIDStr {
            get {
                return ((string)(this["NextStackIDStr"]));
            }
            set {
                this["NextStackIDStr"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00")]
        public string NextStackExtInfoStr {
            get {
                return ((string)(this["NextStackExtInfoStr"]));
            }
            set {
                this["NextStackExtInfoStr"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("30 30 30 30 30 30 30 30 30 31")]
        public string CurrStackIDStr {
            get {
                return ((string)(this["CurrStackIDStr"]));
            }
            set {
                this["CurrStackIDStr"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00")]
        public string CurrStackExtInfoStr {
            get {
                return ((string)(this["CurrStackExtInfoStr"]));
            }
            set {
                this["CurrStackExtInfoStr"] = value;
            }
        }
    }
}
