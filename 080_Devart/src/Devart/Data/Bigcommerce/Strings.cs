using System.Data;

namespace Devart.Data.Bigcommerce
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Strings
    {
        
        private static System.Resources.ResourceManager resourceMan;
        
        private static System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Strings()
        {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    System.Resources.ResourceManager temp = new System.Resources.ResourceManager("Devart.Data.Bigcommerce.Strings", typeof(Data.Bigcommerce.Strings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }
        
        internal static string BigcommerceConnection_Description {
            get {
                return ResourceManager.GetString("BigcommerceConnection_Description", resourceCulture);
            }
        }
        
        internal static string BigcommerceConnectionString_AccessToken {
            get {
                return ResourceManager.GetString("BigcommerceConnectionString_AccessToken", resourceCulture);
            }
        }
        
        internal static string BigcommerceConnectionString_AuthenticationToken {
            get {
                return ResourceManager.GetString("BigcommerceConnectionString_AuthenticationToken", resourceCulture);
            }
        }
        
        internal static string BigcommerceConnectionString_AuthenticationType {
            get {
                return ResourceManager.GetString("BigcommerceConnectionString_AuthenticationType", resourceCulture);
            }
        }
        
        internal static string BigcommerceConnectionString_ClientId {
            get {
                return ResourceManager.GetString("BigcommerceConnectionString_ClientId", resourceCulture);
            }
        }
        
        internal static string BigcommerceConnectionString_Server {
            get {
                return ResourceManager.GetString("BigcommerceConnectionString_Server", resourceCulture);
            }
        }
        
        internal static string BigcommerceConnectionString_StoreDates {
            get {
                return ResourceManager.GetString("BigcommerceConnectionString_StoreDates", resourceCulture);
            }
        }
        
        internal static string BigcommerceConnectionString_StoreId {
            get {
                return ResourceManager.GetString("BigcommerceConnectionString_StoreId", resourceCulture);
            }
        }
        
        internal static string BigcommerceConnectionString_UserId {
            get {
                return ResourceManager.GetString("BigcommerceConnectionString_UserId", resourceCulture);
            }
        }
    }
}
