namespace Devart.SytaTor.ZalbeLia
{
	/// <summary>
	/// Specifies possible values that control
	/// verifying syntax and code context when actual text of document changes.
	/// </summary>
	public enum ContextStatus
	{
		/// <summary>
		/// Specifies that completion manager should call ContextHelper.CompareContext
		/// to verify if syntax and code context need update.
		/// </summary>
		PreUpdateCheck,

		/// <summary>
		/// Specifies that syntax context verification passed; now code context should be updated.
		/// </summary>
		UpdateSyntaxContext,

		/// <summary>
		/// Specifies that syntax context verification started.
		/// </summary>
		UpdateCodeContext,

		/// <summary>
		/// Specifies that context verification did not passed and
		/// syntax and code context was updated.
		/// </summary>
		CodeContextUpdated
	}
}
