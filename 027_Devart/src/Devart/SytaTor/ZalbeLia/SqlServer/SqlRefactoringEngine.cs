/*
 * Refactoring engine whose Validate returns names of user variables and parameters unchanged,
 * leaving every other declaration type to the base validation.
 */
namespace Devart.SytaTor.ZalbeLia.SqlServer
{
    using Devart.SytaTor.DeclarationRepository;
    using Devart.SytaTor.LanguageService;
    using Devart.SytaTor.ZalbeLia.Refactor;
    using Devart.Shell;
    using Devart.Shell.Common;

    internal class SqlRefactoringEngine : RefactoringEngine
    {
        private readonly BitSet caseSensitiveObjects = DeclarationType.UserVariable | DeclarationType.Parameters;

        public SqlRefactoringEngine(IIocContainer container, IZalbeLiaEnvironmentDescriptor sourceDescriptor)
            : base(container, sourceDescriptor)
        {
        }

        public override string Validate(string context, BitSet type)
        {
            // A match skips base.Validate completely, so nothing it would do to the text is
            // applied to these names.
            if (this.caseSensitiveObjects.Contains(type))
            {
                return context;
            }

            return base.Validate(context, type);
        }
    }
}
