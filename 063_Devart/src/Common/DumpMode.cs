namespace Devart.Common
{
	using System.Runtime.InteropServices;

	/// <summary>
	/// Specifies a mode to dump metadata.
	/// </summary>
	/// <remarks>
	/// Note that DumpMode is a <b>flags</b> enumeration type. This means that you
	/// can combine <see cref="Schema"/> and <see cref="Data"/> values.
	/// You can verify if a dump mode include a mode using the binary "and"
	/// operator expression "<c>if ((mode &amp;DumpMode.Schema) != 0)</c>".
	/// </remarks>
	[System.Flags]
	[ComVisible(true)]
	public enum DumpMode 
	{
		/// <summary>
		/// Dump both data and schema.
		/// </summary>
		All = Data | Schema,
		/// <summary>
		/// Dump only schema.
		/// </summary>
		Schema = 0x1,
		/// <summary>
		/// Dump only data.
		/// </summary>
		Data = 0x2
	}
}
