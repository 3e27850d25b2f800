/*
 * Shared string names for source control: folder and file names, a factory id in GUID form,
 * option, wizard and page keys, and document captions.
 */
namespace Devart.SytaTor.SourceControl
{
    internal static class SourceControlConstants
    {
        public const string SourceControlFolderName = "SourceControl";

        public const string LinksConfigFileName = "sclinks.xml";

        public const string DocumentFactorySourceControl = "A2B2BBDC-EA75-4843-B862-C0BF1EB855AB";

        /// <summary>
        /// Same value as SourceControlFolderName and the shortcut and UI context names, so only the
        /// constant used tells the roles apart.
        /// </summary>
        public const string SourceControlOptions = "SourceControl";

		public const string LastLinkedRepository = "LastLinkedRepository";

        public const string SourceControlGeneralPage = "SourceControlGeneralPage";

        public const string SourceControlDocumentCaption = "Source Control";

        public const string HistoryDocumentCaption = "History"; 

        public const string LinkWizard = "LinkWizard";

        public const string LinkPageId = "LinkPageId";

        public const string OptionsPageId = "OptionsPageId";

        public const string DatabaseFolderName = "DF";

        public const string TfsAssociatedTasks = "TfsAssociatedTasks";
    }
}
