/*
 * Adds schemas to the declarations accepted by the trigger-owner context.
 */
using System.Runtime.CompilerServices;
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
	public class SqlTriggerOwnerContext : TriggerOwnerContext
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public SqlTriggerOwnerContext(string name)
			: base(name)
		{
			base.AddType(DeclarationType.Schema);
		}
	}
}
