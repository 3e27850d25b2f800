/*
 * Holds format strings for provider, option and property error messages. The placeholders take the
 * failing name, or for InvalidArgument, the argument and then the method. The private constructor
 * prevents instances.
 */
namespace Devart.SytaTor.Utils
{
	using System.Runtime.CompilerServices;
	using System.Resources;
	using System.Data.Common;
	using System.Windows.Forms;
	using Devart.Shell;
	using Devart.Common;
	using Devart.Common.Design;
    using Devart.SytaTor.DbObjects;

	internal class ContentRes
	{
		public const string DatabaseProvider_LoadFailed = "Failed to load database provider for {0}.";
		public const string OptionProvider_UnknownOptionPage = "Unknown option page \"{0}\".";
		public const string OptionProvider_UnknownOptionGroup = "Unknown option group \"{0}\".";
		public const string PropertyProvider_UnknownProperty = "Unknown property name \"{0}\".";
		public const string InvalidArgument = "Invalid argument \"{0}\" in method \"{1}\".";

		private ContentRes() {}
	}
}
