/*
 * Holds a refactoring engine and several code-completion contexts. The engine returns
 * user-variable and parameter identifiers from Validate without base validation. Each context adds
 * declaration types to those of its base context through AddType in its constructor. The
 * table-source contexts also override DeclarationFilterPredicate to decide whether variables and
 * parameters are admitted, and override Clone so that a copy is built as the derived type.
 */
using System;
using System.Drawing;
using System.Runtime.CompilerServices;
using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.ZalbeLia.Refactor;
using Devart.Shell;
using Devart.Shell.Common;
using TableSourceCompletion;

namespace VariableRefactoring
{
    internal class VariableRefactoringEngine: RefactoringEngine
    {
        /// <summary>
        /// Declaration types whose identifiers Validate returns unchanged.
        /// </summary>
        private readonly BitSet types = DeclarationType.UserVariable | DeclarationType.Parameters;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public VariableRefactoringEngine(IIocContainer container, IZalbeLiaEnvironmentDescriptor env)
            : base(container, env)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string Validate(string identifier, BitSet originalType)
        {
            // Identifiers of these types skip base validation and come back exactly as given.
            if (this.types.Contains(originalType)) 
                return identifier;

            return base.Validate(identifier, originalType);
        }
    }
}
namespace CreateColumnCompletion
{
	internal class CreateColumnSchemaContext: CreateColumnContext
	{
        [MethodImpl(MethodImplOptions.NoInlining)]
        public CreateColumnSchemaContext(string name)
			: base(name)
		{
			// Schemas and synonyms are added to what the base column context offers.
			AddType(DeclarationType.Schema | DeclarationType.Synonym);
		}
	}
}
namespace DataTypeCompletion
{
	internal class DataTypeCompletionContext: DataTypeContext
	{
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DataTypeCompletionContext(string name)
            : base(name)
        {
            // Database is passed as a separate second argument, apart from the combined
            // ClrDataType and Schema mask.
            AddType(DeclarationType.ClrDataType | DeclarationType.Schema, DeclarationType.Database);
        }
	}
}
namespace TableSourceCompletion
{
	internal class TableSourceCompletionContext: TableSourceContext
	{
        [MethodImpl(MethodImplOptions.NoInlining)]
        public TableSourceCompletionContext(string name)
            : base(name)
        {
            AddType(DeclarationType.CteTable | DeclarationType.Variable | DeclarationType.Parameter | DeclarationType.Schema | DeclarationType.LinkedServer | DeclarationType.Synonym | DeclarationType.Server);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override object Clone()
        {
            // Clone builds a new instance with the same Name, and CopyTo then transfers the rest
            // of the state onto it.
            TableSourceCompletionContext context = new TableSourceCompletionContext(this.Name);
            this.CopyTo(context);

            return context;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool DeclarationFilterPredicate(IDeclaration declaration, ISyntaxContext syntaxContext, Point position)
        {
            // Variables and parameters are judged by IsTableSource alone, bypassing the base
            // filter; all other declarations go through the base filter.
            if (declaration.Type == DeclarationType.Variable || declaration.Type == DeclarationType.Parameter)
            {
                return declaration.IsTableSource();
            }
            else
            {
                return base.DeclarationFilterPredicate(declaration, syntaxContext, position);
            }
        }
	}
}
namespace RoutineTableSourceCompletion
{
    internal class DbObjectInRoutineContext: TableSourceCompletionContext
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DbObjectInRoutineContext(string name)
            : base(name)
        {
            // The filter passed along with the types limits keyword items to functions other than
            // UPDATE.
            AddType(DeclarationType.Variable | DeclarationType.Parameter | DeclarationType.TableValuedFunction | DeclarationType.BuiltInTableFunction | DeclarationType.Server, ItemFilter);
            this.SetProperty("ParameterInfoAllowed", true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ItemFilter(KeywordItem keywordItem)
        {
            return keywordItem.IsFunction && keywordItem.Text != "UPDATE";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool DeclarationFilterPredicate(IDeclaration declaration, ISyntaxContext syntaxContext, Point position)
        {
            // A variable or parameter of type xml is accepted here; any other falls through to the
            // table-source filter, which admits it only if IsTableSource holds.
            if (declaration.Type == DeclarationType.Variable || declaration.Type == DeclarationType.Parameter)
            {
                if (TableValuedXmlType(declaration as ITypedDeclaration)) return true;
            }
            return base.DeclarationFilterPredicate(declaration, syntaxContext, position);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override object Clone()
        {
            DbObjectInRoutineContext context = new DbObjectInRoutineContext(this.Name);
            this.CopyTo(context);

            return context;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool TableValuedXmlType(ITypedDeclaration typedDeclaration)
        {
            // The type name comparison ignores case, so both "XML" and "xml" match; a null
            // declaration or missing type info yields false.
            return (typedDeclaration != null && typedDeclaration.DataTypeInfo != null && string.Equals(typedDeclaration.DataTypeInfo.Name, "xml", StringComparison.InvariantCultureIgnoreCase));
        }
    }
}
namespace TableFunctionCompletion
{
	internal class TableValuedFunctionContext: UEb4eeagCpqEuIjjCuO.RoutineTableSourceContext
	{
        [MethodImpl(MethodImplOptions.NoInlining)]
        public TableValuedFunctionContext(string name)
			: base(name)
		{
            // Table-valued functions are added on top of what the base routine table-source
            // context offers.
            AddType(DeclarationType.TableValuedFunction);
		}
	}
}
