/*
 * Builds the return text for parameter info: table-valued functions, built-in table functions and
 * synonyms that point at a table-valued function show "returns table", other synonyms show the
 * base text of their target, and all remaining declarations use the base text.
 */
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia
{
	internal class SqlParameterInfoContentGenerator : ParameterInfoContentGenerator
	{
		public SqlParameterInfoContentGenerator(IDeclarationRenderer renderer)
			: base(renderer)
		{
		}

		protected override string GetReturnText(IDeclaration declaration)
		{
			if (declaration.Type == DeclarationType.TableValuedFunction || declaration.Type == DeclarationType.BuiltInTableFunction)
			{
				return "returns table";
			}
			if (declaration.Type == DeclarationType.Synonym)
			{
				ReferenceDeclaration synonym = (ReferenceDeclaration)declaration;
				if (synonym.ReferencedDeclaration.Type == DeclarationType.TableValuedFunction)
				{
					return "returns table";
				}
				return base.GetReturnText(synonym.ReferencedDeclaration);
			}
			return base.GetReturnText(declaration);
		}
	}
}
