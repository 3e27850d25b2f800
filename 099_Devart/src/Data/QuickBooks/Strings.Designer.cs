namespace Devart.Data.QuickBooks {
    /// <summary>
    ///   Provides access to strongly typed strings.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Strings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Strings() {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Devart.Data.QuickBooks.Strings", typeof(Strings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Represents a connection to QuickBooks Online.
        /// </summary>
        internal static string QuickBooksConnection_Description {
            get {
                return ResourceManager.GetString("QuickBooksConnection_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Gets or sets a string that contains an access token..
        /// </summary>
        internal static string QuickBooksConnectionString_AccessToken {
            get {
                return ResourceManager.GetString("QuickBooksConnectionString_AccessToken", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Gets or sets a string that contains an access token secret.
        /// </summary>
        internal static string QuickBooksConnectionString_AccessTokenSecret {
            get {
                return ResourceManager.GetString("QuickBooksConnectionString_AccessTokenSecret", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Gets or sets a string that contains the company realm number.
        /// </summary>
        internal static string QuickBooksConnectionString_CompanyId {
            get {
                return ResourceManager.GetString("QuickBooksConnectionString_CompanyId", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Gets or sets a registed app consumer key.
        /// </summary>
        internal static string QuickBooksConnectionString_ConsumerKey {
            get {
                return ResourceManager.GetString("QuickBooksConnectionString_ConsumerKey", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Gets or sets a registered app consumer secret.
        /// </summary>
        internal static string QuickBooksConnectionString_ConsumerSecret {
            get {
                return ResourceManager.GetString("QuickBooksConnectionString_ConsumerSecret", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Gets a value indicating whether to use Quickbooks Sandbox server..
        /// </summary>
        internal static string QuickBooksConnectionString_Sandbox {
            get {
                return ResourceManager.GetString("QuickBooksConnectionString_Sandbox", resourceCulture);
            }
        }
    }
}
