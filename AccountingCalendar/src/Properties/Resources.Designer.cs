namespace AccountingCalendar.Properties {
    
    
    /// <summary>
    /// Strings of Resources.resx: the headers given to events from the calendar server.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("AccountingCalendar.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static string header_tax_ua {
            get { return ResourceManager.GetString("header_tax_ua"); }
        }
        
        internal static string header_tax_ru {
            get { return ResourceManager.GetString("header_tax_ru"); }
        }
        
        internal static string header_stat_ua {
            get { return ResourceManager.GetString("header_stat_ua"); }
        }
        
        internal static string header_stat_ru {
            get { return ResourceManager.GetString("header_stat_ru"); }
        }
        
        internal static string header_report_ua {
            get { return ResourceManager.GetString("header_report_ua"); }
        }
        
        internal static string header_report_ru {
            get { return ResourceManager.GetString("header_report_ru"); }
        }
    }
}
