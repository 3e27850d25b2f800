/*
 * Gives the member list an identifier stack whose items are SqlServerIdentifierState objects. The
 * cast requires a SqlSyntaxSchema and throws InvalidCastException for any other schema.
 */
namespace o9CP
{
    using Devart.SytaTor.LanguageService;
    using Devart.SytaTor.ZalbeLia;
    using Devart.Shell;

    internal sealed class SqlServerMemberListContextHelper : MemberListContextHelper
    {
        public SqlServerMemberListContextHelper(IIocContainer container, IZalbeLiaController controller) : base(container, controller)
        {
        }

        public override IContextDetectorState CreateState(ISyntaxSchema syntaxSchema)
        {
            SqlSyntaxSchema syntax = (SqlSyntaxSchema) syntaxSchema;
            return new IdentifiersStackState(syntax, () => new SqlServerIdentifierState(syntax));
        }
    }
}
