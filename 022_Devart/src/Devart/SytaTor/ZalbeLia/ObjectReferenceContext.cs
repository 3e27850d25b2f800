using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia
{
	/// <summary>
	/// Suggestions for a reference to a schema object of any kind (the factory's ObjectReference
	/// context): the objects a schema holds, with the database and schema as their owners.
	/// </summary>
	public class ObjectReferenceContext : CodeContext
	{
		public ObjectReferenceContext(CodeContexts id)
			: base(id, DeclarationType.Table | DeclarationType.View | DeclarationType.Procedure | DeclarationType.Function
				| DeclarationType.TableValuedFunction | DeclarationType.Synonym | DeclarationType.Sequence | DeclarationType.Trigger
				| DeclarationType.UserTableType | DeclarationType.UserDataType | DeclarationType.Schema | DeclarationType.Database,
				DeclarationType.Database | DeclarationType.Schema)
		{
		}
	}
}
