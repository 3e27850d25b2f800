using Devart.Shell.Common;

namespace Devart.SytaTor.ZalbeLia
{
	/// <summary>
	/// Represents a class that processes an owner of a database object.
	/// </summary>
	public class ObjectOwnerContext : CodeContext
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ObjectOwnerContext" /> class.
		/// </summary>
		/// <param name="id">An ID of a code context.</param>
		/// <param name="typesPriority">Declaration types which will be displayed.</param>
		public ObjectOwnerContext(CodeContexts id, BitSet typesPriority) : base(id, typesPriority)
		{
			// Marks the position as one where a new name is typed.
			base.SetProperty("DeclarationExpected", true);
		}
	}
}
