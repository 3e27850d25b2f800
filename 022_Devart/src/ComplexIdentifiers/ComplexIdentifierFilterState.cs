using Devart.SytaTor.ZalbeLia.Core;
using Devart.SytaTor.ZalbeLia.Core.ContextDetection;
using Devart.SytaTor.ZalbeLia.Core.SyntaxContexts;
namespace ComplexIdentifiers
{
    using Devart.SytaTor.Data;
    using Devart.SytaTor.LanguageService;
    using Devart.SytaTor.LanguageService.Lexer;
    using Devart.SytaTor.ZalbeLia;
    using System;

    /// <summary>
    /// Represents identifier state with <see cref="ISqlTokenizer"/> based on <see cref="ComplexIdentifierStateBase"/>.
    /// </summary>
    internal class ComplexIdentifierFilterState : ComplexIdentifierStateBase
    {
        /// <summary>
        /// Token index of the first filter token in Tokens, or -1 while no filter has been found
        /// yet.
        /// </summary>
        private int filterStartIndex;
        /// <summary>
        /// Once set, a later reset condition ends the scan instead of clearing Tokens, so the
        /// recorded filter index stays valid.
        /// </summary>
        private bool filterStartIndexResetQuery;

        /// <summary>
        /// Initializes a new instance of the <see cref="ComplexIdentifierFilterState"/> class.
        /// </summary>
        /// <param name="syntaxSchema">The <see cref="SqlSyntaxSchema"/> object.</param>
        public ComplexIdentifierFilterState(SqlSyntaxSchema syntaxSchema)
            : base(syntaxSchema)
        {
            // -1 means no filter, which IsFilterExists checks with >= 0.
            this.filterStartIndex = -1;
            this.syntaxSchema = syntaxSchema;
        }

        /// <summary>
        /// Gets the index of the token where the filter starts.
        /// </summary>
        /// <returns>The filter start token index.</returns>
        public int GetFilterTokenIndex()
        {
            return this.filterStartIndex;
        }

        /// <summary>
        /// Gets a value indicating whether filter exists.
        /// </summary>
        /// <value>Returns <c>true</c> if filter exists; otherwise <c>false</c>.</value>
        public override bool IsFilterExists
        {
            get
            {
                return this.filterStartIndex >= 0;
            }
        }

        /// <inheritdoc/>
        protected override bool StartCheck(bool tokenFound, IToken token, RelativePosition position)
        {
            // On a reset, Tokens are cleared only if no filter position has been fixed yet;
            // otherwise returning false keeps the collected tokens.
            if (this.ResetTokensCondition(tokenFound, token))
            {
                // fix for: "SELECT START WITH go to @test|"
                if (this.filterStartIndexResetQuery)
                {
                    return false;
                }

                this.ClearTokens();
            }

            // fix for: "INSERT TOP 1 INTO suppr|" and "SELECT * FROM ([type_name|"
            if (position == RelativePosition.OnTokenStart || position == RelativePosition.BeforeToken)
            {
                // A position at or next to the found token pins the current reading, so any later
                // reset stops the scan.
                this.filterStartIndexResetQuery = true;
            }

            if (token.Type == Antlr.Runtime.Token.EOF)
            {
                // fix for: "dbo.My_Database.[br@|"
                return false;
            }

            // Always returns false, so the filter only records its start index and never ends the
            // scan itself.
            return true;
        }

        /// <inheritdoc/>
        protected override bool UpdateFilter(bool tokenFound, RelativePosition position)
        {
            // AfterFound counts as an update even when the base class reports none.
            bool filterUpdated = base.UpdateFilter(tokenFound, position) || position == RelativePosition.OnTokenStart;

            if (filterUpdated)
            {
                if (tokenFound)
                {
                    // Points at the token just added, for example the third token gives index 2.
                    this.filterStartIndex = this.Tokens.Count - 1;
                    this.filterStartIndexResetQuery = true;
                }
            }

            // fix for: "SELECT * FROM [Northwind].[TestDb].[dbo].Customers JO|"
            return false;
        }

        /// <inheritdoc/>
        protected override bool CanAddToken(IToken token, RelativePosition position)
        {
            // Identifier starts with numbers are not supported.
            return !Devart.SytaTor.LanguageService.TokenInfo.IsNumber(token.Type) && base.CanAddToken(token, position);
        }
    }
}
