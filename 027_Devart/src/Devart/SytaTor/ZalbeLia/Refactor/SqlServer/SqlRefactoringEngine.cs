/*
 * Refactoring engine that skips the base name validation for user variables and parameters,
 * returning the proposed name unchanged for them; every other declaration type goes through the
 * base Validate.
 */
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.SqlServer;
using Devart.Shell;
using Devart.Shell.Common;

namespace Devart.SytaTor.ZalbeLia.Refactor.SqlServer
{
	internal class SqlRefactoringEngine : RefactoringEngine
	{
		private readonly BitSet SkipValidationTypes = DeclarationType.UserVariable | DeclarationType.Parameters;

		public SqlRefactoringEngine(IIocContainer container, IZalbeLiaEnvironmentDescriptor environment)
			: base(container, environment)
		{
		}

		public override string Validate(string newName, BitSet type)
		{
			if (SkipValidationTypes.Contains(type))
			{
				return newName;
			}
			return base.Validate(newName, type);
		}
	}
}
