/*
 * Code context offering assemblies, CLR classes and CLR methods as its declaration types.
 */
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
	internal class ClrMethodContext : CodeContext
	{
		public ClrMethodContext(CodeContexts name)
			: base(name, DeclarationType.Assembly | DeclarationType.ClrClass | DeclarationType.ClrMethod)
		{
		}
	}
}
