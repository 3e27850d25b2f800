using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace Devart.Shell
{
    /// <summary>
    /// Represents shell features available in shell.exe
    /// </summary>
    [SuppressMessage("Microsoft.StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Cannot be changed to not break compatibility.")]
    public class ShellFeatures
    {
	    /// <summary>
	    /// Settings Manager
	    /// </summary>
	    public const string SettingsManagment = "SettingsManagment";

	    /// <summary>
		/// Error List
		/// </summary>
		public const string ErrorList = "ErrorList";

		/// <summary>
		/// Output
		/// </summary>
		public const string Output = "Output";

		/// <summary>
		/// DocumentsCategory
		/// </summary>
		public const string DocumentsCategories = "DocumentsCategories";

		/// <summary>
		/// Projects
		/// </summary>
		public const string Projects = "Projects";

		/// <summary>
		/// FindReplace
		/// </summary>
		public const string FindReplace = "FindReplace";

		/// <summary>
		/// PropertyBrowser
		/// </summary>
		public const string PropertyBrowser = "PropertyBrowser";

		/// <summary>
		/// Short-cuts
		/// </summary>
		public const string Shortcuts = "Shortcuts";

		/// <summary>
		/// Options
		/// </summary>
		public const string Options = "Options";

		/// <summary>
		/// Web Browser
		/// </summary>
		public const string WebBrowser = "WebBrowser";

		/// <summary>
		/// Autotest
		/// </summary>
		public const string Autotest = "Autotest";
		
		/// <summary>
		/// Restore documents
		/// </summary>
		public const string RestoreDocuments = "RestoreDocuments";

		/// <summary>
		/// Recent files
		/// </summary>
		public const string RecentFiles = "RecentFiles";

		/// <summary>
		/// Notifications
		/// </summary>
		public const string Notifications = "Notification";

		/// <summary>
		/// Text Editor Advanced Options
		/// </summary>
		public const string TextEditorAdvancedOptions = "AdvancedTextEditorOptions";

        /// <summary>
        /// Text Editor Advanced Fonts&amp;Colors Options
        /// </summary>
        public const string TextEditorAdvancedFontsColors = "TextEditorAdvancedFontsColors";

		/// <summary>
		/// Save Dialog displays VS-like filters
		/// </summary>
		public const string SaveDialogFilterLikeVS = "SaveDialogFilterLikeVS";

        /// <summary>
        /// Allow to configure SMTP Options
        /// </summary>
        public const string SmtpOptions = "SmtpOptions";

		/// <summary>
		/// Allow to configure Studio UI Options
		/// </summary>
		public const string StudioUIOptions = "StudioUIOptions";

		/// <summary>
		/// Document History
		/// </summary>
		public const string DocumentHistory = "DocumentHistory";

		/// <summary>
		/// Initializes a new instance of the <see cref="ShellFeatures"/> class.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ShellFeatures()
		{
		}
    }
}
