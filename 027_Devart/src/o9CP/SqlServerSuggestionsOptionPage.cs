/*
 * Builds the standalone suggestions page under Completion. It turns on the server-change detection
 * and keep-connection-open settings and supplies the restriction text for detection.
 */
namespace o9CP
{
    using Devart.SytaTor;
    using Devart.SytaTor.Common.SqlServer;
    using Devart.SytaTor.ZalbeLia;
    using Devart.SytaTor.SqlServer;
    using Devart.Shell;

    /// <summary>
    /// AddinSuggestionsOptionPage subclasses this page and registers it again for the add-in
    /// feature.
    /// </summary>
    [CompletionOptionPageCategory, OptionPage(Id="Suggestions", Category="Completion", Name="ZalbeLiaSuggestionsPage", Resource=typeof(ZalbeLiaSR), Order=70, Feature="ZalbeLiaStandalone")]
    internal class SqlServerSuggestionsOptionPage : SuggestionsOptionPage
    {
        public SqlServerSuggestionsOptionPage() : base("ZalbeLiaSqlServer")
        {
        }

        /// <summary>
        /// Returning true enables the detect-server-changes option, which
        /// DetectServerChangesRestriction then qualifies.
        /// </summary>
        protected override bool IsDetectServerChangesSupported
        {
            get
            {
                return true;
            }
        }

        protected override string DetectServerChangesRestriction
        {
            get
            {
                // The restriction text comes from MsZalbeLiaSR, while the attribute registers the
                // page with ZalbeLiaSR.
                return MsZalbeLiaSR.DetectServerChangesOptionRestriction;
            }
        }

        public override bool AllowKeepConnectioOpen
        {
            get
            {
                return true;
            }
        }
    }
}
