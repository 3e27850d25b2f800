/*
 * Four statement-processing options with explicit values 0 to 3; None equals the default zero.
 */
namespace Devart.Shell {
	internal enum SqlProcessStatementOption {
		None = 0,
		BeginGroup = 1,
		EndGroup = 2,
		SeparateGroup = 3
	}
}
