/*
 * Extends complex identifier tracking with SQL Server rules. Each override asks the base first and
 * only widens its answer, so base behavior is kept.
 */
namespace o9CP
{
    using Devart.SytaTor.LanguageService;
    using Devart.SytaTor.LanguageService.Lexer;
    using Devart.SytaTor.ZalbeLia;
    using Devart.Shell.LanguageService;
    using System;

    internal class SqlServerIdentifierState : ComplexIdentifierState
    {
        public SqlServerIdentifierState(SqlSyntaxSchema syntax) : base(syntax)
        {
        }

        protected override bool ResetTokensCondition(bool contextTokenFound, IToken lastAccessedToken)
        {
            bool flag = base.ResetTokensCondition(contextTokenFound, lastAccessedToken);
            // When the base would keep the tokens, a previous token of type 0x1b or a command
            // still forces a reset.
            if (!flag && (base.LastToken != null))
            {
                flag = (base.LastToken.Type == 0x1b) || base.syntaxSchema.IsCommand(base.LastToken.Type);
            }
            return flag;
        }

        protected override bool CanAddToken(IToken token, RelativePosition position)
        {
            bool flag = base.CanAddToken(token, position);
            if (!flag)
            {
                // Tokens of type 0x1b and commands are accepted, and a ':' only when it touches
                // the previous token, so a colon after whitespace is rejected.
                flag = ((token.Type == 0x1b) || base.syntaxSchema.IsCommand(token.Type)) || ((token.Text == ":") && (position == RelativePosition.RightAfter));
            }
            return flag;
        }

        protected override MemberModifier MemberAccess(IToken token)
        {
            // Double-colon tokens count as DoubleColon member access; every other token goes to
            // the base.
            if (base.syntaxSchema.IsDoubleColon(token.Type))
            {
                return MemberModifier.DoubleColon;
            }
            return base.MemberAccess(token);
        }
    }
}
