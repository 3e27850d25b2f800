/*
 * Internal enum of product states, from NotInstalled at 0 to Incompatible at 5.
 */
using System.Diagnostics.CodeAnalysis;

namespace Devart.li
{
	internal enum ProductState
	{
		NotInstalled,
		Activated,
		Expired,
		Trial,
		TrialExpired,
		Incompatible
	}
}
