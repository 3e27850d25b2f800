/*
 * Insert-statement context that adds parameters, variables and system variables under a keyword
 * filter excluding functions, and allows parameter info. Its filter keeps state: seeing a
 * table-valued function switches it from showing other items to showing only variables and
 * parameters, and CopyTo carries that state into copies.
 */
using Devart.SytaTor.ZalbeLia.Core.Contexts;
using System.Drawing;
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell.Common;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
	internal class SqlInsertStatementComplexContext : SqlDmlColumnContext
	{
		/// <summary>
		/// Starts false and is only ever set to true here; CopyTo copies it, so a clone keeps the
		/// switch.
		/// </summary>
		private bool isFunctionContext;

		public SqlInsertStatementComplexContext(CodeContexts name)
			: base(name)
		{
			AddType(DeclarationType.Parameter | DeclarationType.Variable | DeclarationType.SystemVariable, KeywordFilter.ExcludeFunction);
			SetProperty("ParameterInfoAllowed", true);
		}

		/// <summary>
		/// isFunctionContext is set when a table-valued function declaration is seen and is kept
		/// for later calls: variables and parameters are accepted only in that context and
		/// rejected otherwise.
		/// </summary>
		public override bool DeclarationFilterPredicate(IDeclaration declaration, ISyntaxContext syntaxContext, Point position)
		{
			if (IsTableValuedFunction(declaration))
			{
				// The function itself is hidden; only the switch is recorded.
				isFunctionContext = true;
				return false;
			}
			if (!base.DeclarationFilterPredicate(declaration, syntaxContext, position))
			{
				return false;
			}
			bool filterVariablesOrParams = declaration.Type == DeclarationType.Parameter || declaration.Type == DeclarationType.Variable || declaration.Type == DeclarationType.SystemVariable;
			// For example, before any table-valued function a column that passes the base is shown
			// and a variable is hidden; once one has been seen, the variable is shown and the
			// column hidden.
			if (!isFunctionContext)
			{
				return !filterVariablesOrParams;
			}
			return filterVariablesOrParams;
		}

		private bool IsTableValuedFunction(IDeclaration declaration)
		{
			BitSet innerDeclarationType = declaration.Type;
			// A column prefix takes its referenced declaration's type, following a synonym one
			// step further to its target and keeping the prefix's own type if that target is null.
			if (declaration.Type == DeclarationType.ColumnPrefix)
			{
				ReferenceDeclaration reference = (ReferenceDeclaration)declaration;
				if (reference.ReferencedDeclaration != null)
				{
					if (reference.ReferencedDeclaration.Type == DeclarationType.Synonym)
					{
						innerDeclarationType = ((ReferenceDeclaration)reference.ReferencedDeclaration).ReferencedDeclaration?.Type ?? innerDeclarationType;
					}
					else
					{
						innerDeclarationType = reference.ReferencedDeclaration.Type;
					}
				}
			}
			else if (declaration.Type == DeclarationType.Synonym)
			{
				// A plain synonym is judged by the type it refers to.
				innerDeclarationType = ((ReferenceDeclaration)declaration).ReferencedType;
			}
			return innerDeclarationType == DeclarationType.TableValuedFunction;
		}

		/// <summary>
		/// Copies the flag before the base copy; the cast requires the target to be a
		/// SqlInsertStatementComplexContext.
		/// </summary>
		protected override void CopyTo(CodeContext context)
		{
			((SqlInsertStatementComplexContext)context).isFunctionContext = isFunctionContext;
			base.CopyTo(context);
		}
	}
}
