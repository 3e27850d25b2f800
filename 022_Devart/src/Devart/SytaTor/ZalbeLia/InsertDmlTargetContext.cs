using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia
{
	/// <summary>
	/// Represents a class that processes an object from the Insert statement.
	/// </summary>
	public class InsertDmlTargetContext : DmlTargetContext
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="InsertDmlTargetContext" /> class.
		/// </summary>
		/// <param name="id">An ID of a code context.</param>
		public InsertDmlTargetContext(CodeContexts id) : base(id, null)
		{
			// These properties mark the context as an INSERT target; base passes null so no extra
			// types are added.
			base.SetProperty("AllowCheckGroupedColumnsOnly", true);
			base.SetProperty("IsInsertStatement", true);
			base.SetProperty("AllowedSmartTag", 2);
		}
	}
}
