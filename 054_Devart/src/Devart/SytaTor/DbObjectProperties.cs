/*
 * Three properties numbered 0 to 2; a default-initialized value is Name.
 */
namespace Devart.SytaTor {
	public enum DbObjectProperties {
		Name = 0,
		SchemaName = 1,
		Owner = 2
	}
}
