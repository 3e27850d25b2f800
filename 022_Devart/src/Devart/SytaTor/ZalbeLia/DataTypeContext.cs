using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia
{
	/// <summary>
	/// Represents a class that processes system or user-defined data types.
	/// </summary>
	public class DataTypeContext : SystemDataTypeContext
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="DataTypeContext" /> class.
		/// </summary>
		/// <param name="id">An ID of a code context.</param>
		public DataTypeContext(CodeContexts id) : base(id)
		{
			// Adds user data types, plus databases and schemas for qualified names.
			base.AddType(DeclarationType.UserDataTypes | DeclarationType.Database | DeclarationType.Schema);
		}
	}
}
