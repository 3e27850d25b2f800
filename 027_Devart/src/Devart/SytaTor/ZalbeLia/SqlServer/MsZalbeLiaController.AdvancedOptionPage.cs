using Devart.SytaTor.SqlServer;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
	/// <summary>
	/// Supplies SQL Server wording for the quoting and schema options on the advanced page.
	/// </summary>
	internal class SqlServerAdvancedOptionPage : ZalbeLiaAdvancedOptionPage
	{
		public SqlServerAdvancedOptionPage(string id) : base(id)
		{
		}

		/// <summary>
		/// The label text comes from MsZalbeLiaSR, the resource class for this add-in.
		/// </summary>
		protected override string QuoteIdentifiersLabelText
		{
			get { return MsZalbeLiaSR.ZalbeLiaAdvancedPage_QuoteIdentifiers; }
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
