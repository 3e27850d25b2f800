namespace Devart.Shell
{
	/// <summary>
	/// This class contains error codes for oracle server errors
	/// that are used in different DA&amp;DD logic allowing to analyze the reasons of errors
	/// and to show more helpful messages to the end user
	/// </summary>
	internal static class OracleServerErrors
	{
		/// <summary>
		/// Server error numbers, matched against codes the server returns so the user gets a
		/// clearer message.
		/// </summary>
		public const int TableOrViewDoesNotExist = 942;
		public const int SynonymTranslationIsNoLongerValid = 980;
		public const int NoDataFound = 1403;
		public const int PlanTableNotFound = 2402;
		public const int PlanTableDoesNotHaveCorrectFormat = 2403;
		public const int SpecifiedPlanTableNotFound = 2404;
		public const int LineNumColumnNum = 6550;
		/// <summary>
		/// 24344 and 24439 mean the statement succeeded but compiled with errors or warnings, so
		/// they need not be treated as a failed run.
		/// </summary>
		public const int SuccessWithCompilationError = 24344;
		public const int SuccessWithCompilationWarning = 24439;
	}
}
