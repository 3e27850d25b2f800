using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia
{
	/// <summary>
	/// Represents a class that processes the system data type.
	/// </summary>
	public class SystemDataTypeContext : CodeContext
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="SystemDataTypeContext" /> class.
		/// </summary>
		/// <param name="id">An ID of a code context.</param>
		public SystemDataTypeContext(CodeContexts id) : base(id, DeclarationType.SystemDataTypes, KeywordFilter.ExcludeDataType)
		{
		}
	}
}
