using Devart.SytaTor.SqlServer;
using Devart.SytaTor.Localization;

namespace AdvancedOptionPages
{
	/// <summary>
	/// SQL Server Advanced option page.
	/// </summary>
	internal class SqlAdvancedOptionPage : Devart.SytaTor.ZalbeLia.AdvancedOptionPage
	{		
		/// <summary>
		/// Initializes a new instance of the SqlAdvancedOptionPage class.
		/// </summary>		
		public SqlAdvancedOptionPage(string vsRootKey)
			: base(vsRootKey)
		{
		}

		/// <summary>
		/// Gets the text of the "Quote identifiers" option of Advanced page.
		/// </summary>
        protected override string QuoteIdentifiersLabelText
		{
			get
			{
                // Label text comes from the SQL Server resource set.
                return MsZalbeLiaSR.ZalbeLiaAdvancedPage_QuoteIdentifiers;
			}
		}

		/// <summary>
		/// Gets the text of the "Quote when needed" option of Advanced page.
		/// </summary>
		protected override string GetQuotesRequiredText()
		{
			return MsZalbeLiaSR.ZalbeLiaAdvancedPage_QuoteWhenNeeded;
		}

		/// <summary>
		/// Gets the text of the "Include default schema" option of Advanced page.
		/// </summary>
		protected override string GetIncludeSchemaText()
		{
			return MsZalbeLiaSR.ZalbeLiaAdvancedPage_IncludeDefaultSchema;
		}

	}
}
