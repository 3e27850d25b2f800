/*
 * ExpressionContext that additionally offers schemas and system variables; DeclarationType members
 * are named unqualified through the using static directive.
 */
namespace Devart.SytaTor.ZalbeLia.SqlServer
{
    using Devart.SytaTor.DeclarationRepository;
    using Devart.SytaTor.ZalbeLia;
    using Devart.Shell.Common;
    using Devart.SytaTor.ZalbeLia.Core.Contexts;

    using static Devart.SytaTor.DeclarationRepository.DeclarationType;

    internal class ExecutableContext : ExpressionContext
    {
        public ExecutableContext(CodeContexts id)
            : base(id)
        {
            this.AddType(Schema | SystemVariable);
        }
    }
}
