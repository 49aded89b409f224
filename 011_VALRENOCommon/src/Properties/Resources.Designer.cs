#pragma warning disable 1591

namespace VALRENO.Common.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("VALRENO.Common.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string ENUMERATIONEDITOR_E_MAX {
            get {
                return ResourceManager.GetString("ENUMERATIONEDITOR_E_MAX", resourceCulture);
            }
        }
        
        internal static string ENUMERATIONEDITOR_E_MIN {
            get {
                return ResourceManager.GetString("ENUMERATIONEDITOR_E_MIN", resourceCulture);
            }
        }
        
        internal static string ENUMERATIONEDITOR_E_MINMAX {
            get {
                return ResourceManager.GetString("ENUMERATIONEDITOR_E_MINMAX", resourceCulture);
            }
        }
    }
}
