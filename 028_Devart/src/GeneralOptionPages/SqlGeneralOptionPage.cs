using Devart.SytaTor.SqlServer;
using Devart.SytaTor.Localization;

namespace GeneralOptionPages
{
	/// <summary>
	/// SQL Server General detection page
	/// </summary>
	internal class SqlGeneralOptionPage : Devart.SytaTor.ZalbeLia.GeneralOptionPage
	{
		/// <summary>
		/// Initializes a new instance of the SqlGeneralOptionPage class.
		/// </summary>
		/// <param name="vsRootKey">rootKey</param>
        /// <param name="handleSqlErrors">The flag passed to the base option page.</param>
        public SqlGeneralOptionPage(string vsRootKey, bool handleSqlErrors)
            : base(vsRootKey, handleSqlErrors)
		{
		}

		/// <summary>
		/// Gets a flag indicating whether Detect Server Changes is supported.
		/// </summary>
		protected override bool IsDetectServerChangesSupported
		{
			// Server change detection is always offered on this page.
			get { return true; }
		}

		/// <summary>
		/// Gets the Detect Server Changes restriction text.
		/// </summary>
		protected override string DetectServerChangesRestriction
		{
            get { return MsZalbeLiaSR.DetectServerChangesOptionRestriction; }
		}
	}
}
