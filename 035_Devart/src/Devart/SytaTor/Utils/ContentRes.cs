namespace Devart.SytaTor.Utils
{
	/// <summary>
	/// This class contains constant string resources as well as resource strings
	/// used in resources in this module
	/// </summary>
    public class ContentRes
    {
        public const string DatabaseProvider_LoadFailed = "Failed to load database provider for {0}.";
        public const string OptionProvider_UnknownOptionPage = "Unknown option page \"{0}\".";
        public const string OptionProvider_UnknownOptionGroup = "Unknown option group \"{0}\".";
        public const string PropertyProvider_UnknownProperty = "Unknown property name \"{0}\".";
        public const string InvalidArgument = "Invalid argument \"{0}\" in method \"{1}\".";
        
        /// <summary>
        /// The private constructor keeps the class from being instantiated; it only holds
        /// constants.
        /// </summary>
        private ContentRes()
        {
            // Avoid to create an instance of this class
        }
    }
}
