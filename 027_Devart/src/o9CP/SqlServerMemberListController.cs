/*
 * A member list controller that also opens on ':' and '@' and chooses a separate case option for
 * tokens of type 20.
 */
namespace o9CP
{
    using Devart.SytaTor;
    using Devart.SytaTor.LanguageService;
    using Devart.SytaTor.LanguageService.Lexer;
    using Devart.SytaTor.ZalbeLia;
    using Devart.Shell;
    using System;

    internal sealed class SqlServerMemberListController : MemberListController
    {
        public SqlServerMemberListController(IIocContainer container, IZalbeLiaWindowHost windowHost, IZalbeLiaEnvironmentDescriptor descriptor, IHostManager hostManager, LayoutManager layoutManager) : base(container, windowHost, descriptor, hostManager, layoutManager)
        {
        }

        protected override bool StartCharCheck(char c)
        {
            // The base check runs first, and ':' and '@' are only extra characters when it
            // refuses, so base start characters still work.
            if (!base.StartCharCheck(c))
            {
                return ((c == ':') || (c == '@'));
            }
            return true;
        }

        protected override string GetCaseOption(SqlToken token)
        {
            // Tokens of type 20 use the TextCase_Variable option; every other type keeps the base
            // choice.
            if (token.Type == 20)
            {
                return "TextCase_Variable";
            }
            return base.GetCaseOption(token);
        }
    }
}
