/*
 * Its only declaration types are assemblies, CLR classes and CLR methods, passed straight to the
 * CodeContext base with no extra properties.
 */
namespace Devart.SytaTor.ZalbeLia.SqlServer
{
    using Devart.SytaTor.DeclarationRepository;
    using Devart.SytaTor.ZalbeLia;

    internal class AssemblyOrUdtContext : CodeContext
    {
        public AssemblyOrUdtContext(CodeContexts id)
            : base(id, DeclarationType.Assembly | DeclarationType.ClrClass | DeclarationType.ClrMethod)
        {
        }
    }
}
