namespace o9CP
{
    using Devart.SytaTor;
    using Devart.SytaTor.Common.SqlServer;
    using Devart.SytaTor.ZalbeLia;
    using Devart.SytaTor.SqlServer;
    using Devart.Shell;

    /// <summary>
    /// Page shown by the standalone feature. The add-in registers the subclass
    /// AddinAdvancedOptionPage under the same Id.
    /// </summary>
    [OptionPage(Id="Advanced", Category="Completion", Name="ZalbeLiaAdvancedPage", Resource=typeof(ZalbeLiaSR), Order=10, Feature="ZalbeLiaStandalone"), CompletionOptionPageCategory]
    internal class SqlServerAdvancedOptionPage : AdvancedOptionPage
    {
        /// <summary>
        /// The key "ZalbeLiaSqlServer" matches the key used by the suggestions page and by
        /// AddinUserSettings.
        /// </summary>
        public SqlServerAdvancedOptionPage() : base("ZalbeLiaSqlServer")
        {
        }

        /// <summary>
        /// The labels come from the SQL Server resource class, while the page registration uses
        /// ZalbeLiaSR.
        /// </summary>
        protected override string QuoteIdentifiersLabelText
        {
            get
            {
                return MsZalbeLiaSR.ZalbeLiaAdvancedPage_QuoteIdentifiers;
            }
        }

        protected override string GetQuotesRequiredText()
        {
            return MsZalbeLiaSR.ZalbeLiaAdvancedPage_QuoteWhenNeeded;
        }

        protected override string GetIncludeSchemaText()
        {
            return MsZalbeLiaSR.ZalbeLiaAdvancedPage_IncludeDefaultSchema;
        }
    }
}
