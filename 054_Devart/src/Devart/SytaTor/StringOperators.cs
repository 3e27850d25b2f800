/*
 * Five operators numbered 0 to 4; a default value is Equals.
 */
namespace Devart.SytaTor {
	public enum StringOperators {
		Equals = 0,
		NotEquals = 1,
		Contains = 2,
		StartsWith = 3,
		EndsWith = 4
	}
}
