/*
 * Extends n9mu by adding aliases, linked servers, servers and built-in table functions, one
 * AddType call each, and enables parameter info.
 */
namespace Devart.SytaTor.ZalbeLia.SqlServer
{
    using Devart.SytaTor.ZalbeLia;
    using Devart.Shell.Common;

    using static Devart.SytaTor.DeclarationRepository.DeclarationType;

    internal class OwnerNameOnlyContext : n9mu
    {
        public OwnerNameOnlyContext(CodeContexts id)
            : base(id)
        {
            this.AddType(Alias);
            this.AddType(LinkedServer);
            this.AddType(Server);
            this.AddType(BuiltInTableFunction);
            this.SetProperty("ParameterInfoAllowed", true);
        }
    }
}
