/*
 * Holds error message texts as constants with composite format placeholders {0} and {1}, to be
 * filled with names such as an option page or a method.
 */
namespace Devart.SytaTor.Utils
{
	internal class ContentRes
	{
		#region Properties

		public const string DatabaseProvider_LoadFailed = "Failed to load database provider for {0}.";
		public const string OptionProvider_UnknownOptionPage = "Unknown option page \"{0}\".";
		public const string OptionProvider_UnknownOptionGroup = "Unknown option group \"{0}\".";
		public const string PropertyProvider_UnknownProperty = "Unknown property name \"{0}\".";
		public const string InvalidArgument = "Invalid argument \"{0}\" in method \"{1}\".";
		
		#endregion

		/// <summary>
		/// The private constructor prevents instances from being created outside the class; all
		/// members are constants.
		/// </summary>
		private ContentRes()
		{
		}
	}
}
