using System;

namespace VsExtensions
{
	/// <summary>
	/// The package's command sets: its own commands (run the query at the caret, open its windows)
	/// and the query editor's context menu.
	/// </summary>
	internal static class CommandSetGuids
	{
		internal static readonly Guid lOCRXsI7CI = new Guid("5E1A6D2C-3B61-4C8E-9E51-7C1A0A2F4B01");
		internal static readonly Guid OHJRo08i53 = new Guid("5E1A6D2C-3B61-4C8E-9E51-7C1A0A2F4B02");
	}
}
