/*
 * SelectListExpressionContext variant whose only change is reporting '=' as a forbidden
 * auto-commit character.
 */
namespace Devart.SytaTor.ZalbeLia.SqlServer
{
    using Devart.SytaTor.DeclarationRepository;
    using Devart.SytaTor.ZalbeLia;
    using Devart.Shell.Common;
    using Devart.SytaTor.ZalbeLia.Core.Contexts;

    using static Devart.SytaTor.DeclarationRepository.DeclarationType;

    internal class MergeReturnSetValueFullContext : SelectListExpressionContext
    {
        private System.Collections.Generic.List<char> forbiddenCharacter = new System.Collections.Generic.List<char> { '=' };

        public MergeReturnSetValueFullContext(CodeContexts id)
            : base(id)
        {
        }

        /// <summary>
        /// Returns the same list instance on each call, so a caller that modifies it changes this
        /// context's later behavior.
        /// </summary>
        public override System.Collections.Generic.List<char> ForbiddenAutoCommitCharacters => this.forbiddenCharacter;
    }
}
