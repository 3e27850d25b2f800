/*
 * Context whose only declaration types are assemblies, CLR classes and CLR methods, with no extra
 * properties.
 */
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
	public class ClrMethodContext : CodeContext
	{
		public ClrMethodContext(string name)
			: base(name, DeclarationType.Assembly | DeclarationType.ClrClass | DeclarationType.ClrMethod)
		{

		}
	}
}
