/*
 * Builds the text that smart tags insert into SQL code. GenerateText picks a generator by the
 * numeric tag type: 1 gives a formatted, comma-separated column list; 2 gives an INSERT column and
 * VALUES clause; 3 gives an UPDATE SET and WHERE clause; 4 hands the first declaration to a
 * subclass's GenerateSourceText; 5 gives name = value pairs for stored procedure parameters. Names
 * come from a NameGenerator fed by settings from CreateGenerationSettings. Values come from the
 * GetParamDefaultValue overloads, which follow references to the declarations they point at. The
 * column list changes shared option groups for one call and restores them in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Generators;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Options;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Utils;
using Devart.SytaTor.Utils.Profiles;
using Devart.Shell;
using Devart.Shell.Common.OptionGroup;
using Devart.Shell.Common.Utils;
using Devart.SytaTor.CodeDom;
using NameGenerator = Devart.SytaTor.ZalbeLia.Core.Features.Common.Generators.NameGenerator;

namespace Devart.SytaTor.ZalbeLia.Core.Features.SmartTag
{
	public abstract class SmartTagTextGenerator
	{
		protected readonly ISchemaObjectNameConverter nameConverter;
		protected readonly ICodeFormatter formatter;
		protected readonly IStringListEx lines;
		protected readonly IZalbeLiaEnvironmentDescriptor environment;

		/// <summary>
		/// Reached from GenerateText only for type 4, and only with the first declaration of a
		/// non-empty sequence.
		/// </summary>
		protected abstract CompletionResult GenerateSourceText(int type, IDeclaration declaration, EntireContext contextInfo);

		public SmartTagTextGenerator(IIocContainer container, IStringListEx lines, IZalbeLiaEnvironmentDescriptor environment)
		{
			Container = container;
			nameConverter = container.Resolve<ISchemaObjectNameConverter>();
			this.lines = lines;
			this.environment = environment;
			formatter = container.Resolve<ICodeFormatter>();
		}

		protected IIocContainer Container
		{
			get; private set;
		}
		/// <summary>
		/// Resolved from Container on first access and reused on later calls.
		/// </summary>
		protected NameGenerator NameGenerator
		{
			get
			{
				if (m_nameGenerator == null)
				{
					m_nameGenerator = Container.Resolve<NameGenerator>();
				}
				return m_nameGenerator;
			}
		}

		private NameGenerator m_nameGenerator;

		/// <summary>
		/// Returns null for a type outside 1 to 5, and for type 4 when declarations is empty.
		/// </summary>
		public virtual CompletionResult GenerateText(int type, IEnumerable<IDeclaration> declarations, EntireContext contextInfo)
		{
			CompletionResult result = null;
			if (type == 1)
			{
				result = GenerateTableText(declarations, contextInfo);
			}
			else if (type == 2)
			{
				result = GenerateInsertText(declarations);
			}
			else if (type == 3)
			{
				result = GenerateUpdateText(declarations);
			}
			else if (type == 4 && declarations.Any())
			{
				result = GenerateSourceText(type, declarations.First(), contextInfo);
			}
			else if (type == 5)
			{
				result = GenerateStoredProcedureExecuteText(declarations, contextInfo);
			}
			return result;
		}

		/// <summary>
		/// The count is of name parts the user already typed. For example, 1 part qualifies columns
		/// with the table, and 2 parts use database qualification.
		/// </summary>
		protected virtual QualificationType GetColumnQualificationType(int enteredNameParts)
		{
			QualificationType result;
			if (enteredNameParts == 1)
			{
				result = QualificationType.AppendTable;
			}
			else
			{
				result = QualificationType.AppendDatabase;
			}
			return result;
		}

		/// <summary>
		/// FullName starts as true; GenerateTableText overwrites it for each item before generating
		/// a name.
		/// </summary>
		protected Devart.SytaTor.ZalbeLia.Core.Features.Common.Generators.GenerationSettings CreateGenerationSettings(EntireContext contextInfo)
		{
			var owners = ServiceManager.GetService<IDeclarationRepository>().GetLocalOwners(contextInfo.SyntaxContext, environment, contextInfo.CodeContext.LocalOwnersMask);
			return new Devart.SytaTor.ZalbeLia.Core.Features.Common.Generators.GenerationSettings
				{
					{ "FullName", true },
					{ "AvaliableTypes", contextInfo.CodeContext.GetAvaliableTypes() },
					{ "DefaultOwners", environment.GetDefaultOwners(contextInfo.Position) },
					{ "LocalOwners", owners.Result },
					{ "CodeContext", contextInfo.CodeContext.Properties },
					{ "Environment", environment }
				};
		}

		private CompletionResult GenerateTableText(IEnumerable<IDeclaration> declatations, EntireContext c)
		{
			ISyntaxContext context = c.SyntaxContext;
			// The option group is shared, so the original qualification values are saved here for
			// the outer finally block.
			ZalbeLiaOptionGroup options = (ZalbeLiaOptionGroup) ServiceManager.Options.GetOptionGroup("ZalbeLiaOptions");
			bool setOption = false;
			bool m_qualifyColumnName = options.QualifyColumnName;
			QualificationType m_columnQualification = options.QualificationType;
			try
			{
				// When the user has typed a qualifier and qualification is off, it is switched on
				// for this call only. setOption makes sure the finally block restores values only
				// in that case.
				if (context.SearchCriteria.Count > 0 && !m_qualifyColumnName)
				{
					setOption = true;
					options.QualifyColumnName = true;
					options.QualificationType = GetColumnQualificationType(context.SearchCriteria.Count);
				}
				var builder = new StringBuilder();
				var generationSettings = CreateGenerationSettings(c);
				// Only declarations applicable for completion are emitted, and a comma goes before
				// each one after the first.
				declatations.Where(d => d.ApplicableForCompletion).ForEach((item, index) =>
				{
					if (index > 0)
					{
						builder.Append(",");
					}
					// The full name is dropped only for items whose parent is an unnamed
					// ReferenceDeclaration.
					generationSettings["FullName"] = !(item.Parent is ReferenceDeclaration) || !((ReferenceDeclaration) item.Parent).IsUnnamed;
					builder.Append(NameGenerator.Generate((ICompletionItem) item, generationSettings).Text);
				});
				// Formatting parses the text as a statement that starts at the context's start
				// position and column, so the result fits where it is inserted.
				var settings = new CodeFormatterSettings(Container, StartParseRule.Statement);
				settings.SetStartPosition(context.Start, MiscUtils.GetColumnPosition(lines, context.Start));
				var profileOptionsGroup = ServiceManager.Options.GetOptionGroup("FormatProfiles") as IProfileOptionGroup;
				// The active profile's line break before the first column is forced off while
				// formatting, so the list stays on the current line. The saved value is put back
				// even if formatting throws.
				bool value = ((OptionGroup) profileOptionsGroup.ActiveProfile).GetValue<bool>("Select_SelectList_LineBreakBeforeFirstColumn");
				try
				{
					((OptionGroup) profileOptionsGroup.ActiveProfile).SetValue("Select_SelectList_LineBreakBeforeFirstColumn", false);
					return new CompletionResult(formatter.FormatText(builder.ToString(), null, settings), 0);
				}
				finally
				{
					((OptionGroup) profileOptionsGroup.ActiveProfile).SetValue("Select_SelectList_LineBreakBeforeFirstColumn", value);
				}
			}
			finally
			{
				if (setOption)
				{
					options.QualifyColumnName = m_qualifyColumnName;
					options.QualificationType = m_columnQualification;
				}
			}
		}

		private CompletionResult GenerateInsertText(IEnumerable<IDeclaration> declarations)
		{
			if (declarations == null)
				return null;
			var editableDeclarations = declarations.Where(d => IsDeclarationEditable(d));
			// Each column uses CompletionAlias when it is not null, otherwise its validated and
			// quoted name. The lazy editableDeclarations query runs again for VALUES in the same
			// order, so the values line up with the columns.
			var column = string.Join(",", editableDeclarations.Select(a => a.CompletionAlias ?? NameGenerator.QuoteName(nameConverter.Validate(a.Name))));
			// With no editable columns, the text is null inside a non-null result. Example:
			// editable a, and b with a default, gives " (a,b) VALUES (a's type default,DEFAULT);".
			return new CompletionResult(string.IsNullOrEmpty(column) ? null : string.Format(CultureInfo.InvariantCulture, " ({0}) VALUES ({1});", column, string.Join(",", editableDeclarations.Select(a => GetParamDefaultValue(a, false)))), 0);
		}

		private CompletionResult GenerateStoredProcedureExecuteText(IEnumerable<IDeclaration> declarations, EntireContext context)
		{
			var builder = new StringBuilder();
			var generationSettings = CreateGenerationSettings(context);
			// A space goes before the first parameter and a comma before each later one. Every
			// item must be a TypedDeclaration for the cast to succeed.
			declarations.ForEach((item, index) =>
			{
				builder.Append(index > 0 ? "," : " ");
				var param = (TypedDeclaration)item;
				var paramName = NameGenerator.Generate(param, generationSettings).Text;
				builder.AppendFormat(CultureInfo.CurrentCulture, "{0} = {1}", paramName, GetParamDefaultValue(param));
			});
			return new CompletionResult(builder.ToString(), 0);
		}

		/// <summary>
		/// Overload resolution picks this hook only for stored procedure parameters, whose static
		/// type is TypedDeclaration.
		/// </summary>
		protected virtual string GetParamDefaultValue(TypedDeclaration typedObject)
		{
			return typedObject.DataTypeInfo.DefaultValue;
		}

		/// <summary>
		/// References are followed to their target. Declarations that are not columns count as
		/// editable. ColumnDeclaration goes through IsColumnAllowed, and other column kinds use
		/// IsEditable.
		/// </summary>
		private bool IsDeclarationEditable(IDeclaration declaration)
		{
			var reference = declaration as IDeclarationReference;
			if (reference != null && reference.ReferencedDeclaration != null)
			{
				return IsDeclarationEditable(reference.ReferencedDeclaration);
			}

			var column = declaration as IColumnDeclaration;
			return column == null || (column is ColumnDeclaration ? IsColumnAllowed((ColumnDeclaration)column) : column.IsEditable);
		}

		/// <summary>A column is offered when it can be edited (a language's generator leaves out more).</summary>
		protected virtual bool IsColumnAllowed(ColumnDeclaration column)
		{
			return column.IsEditable;
		}

		/// <summary>
		/// When wantDefaultValue is false, a declaration reporting an existing default yields the
		/// keyword DEFAULT. Otherwise the result is the type's default value, or NULL when there is
		/// no type info.
		/// </summary>
		private string GetParamDefaultValue(IDeclaration declaration, bool wantDefaultValue = false)
		{
			var reference = declaration as IDeclarationReference;
			if (reference != null && reference.ReferencedDeclaration != null)
			{
				return GetParamDefaultValue(reference.ReferencedDeclaration, wantDefaultValue);
			}

			if (!wantDefaultValue && declaration.Properties != null && declaration.Properties.IsPropertySupported("IsDefaultExist") && declaration.Properties.GetProperty<bool>("IsDefaultExist"))
			{
				return "DEFAULT";
			}

			var typed = declaration as ITypedDeclaration;
			if (typed == null || typed.DataTypeInfo == null)
			{
				return "NULL";
			}
			return typed.DataTypeInfo.DefaultValue;
		}

		private CompletionResult GenerateUpdateText(IEnumerable<IDeclaration> declarations)
		{
			// SET lists editable columns as name = value, comma-separated. Through the private
			// overload, columns with defaults get DEFAULT.
			var builder = new StringBuilder(); 
			foreach (var declaration in declarations)
			{
				if (!IsDeclarationEditable(declaration))
				{
					continue;
				}
				if (builder.Length > 0)
				{
					builder.Append(",");
				}
				var name = nameConverter.Validate(declaration.Name);
				name = NameGenerator.QuoteName(name);
				var value = GetParamDefaultValue(declaration);
				builder.AppendFormat("{0} = {1}", name, value);
			}

			// The placeholder stays when declarations is empty, when there is no primary key
			// index, or when no key column matches a declaration.
			var dependent = "<Search Conditions>";
			if (declarations.Any())
			{
				// The parent of the first declaration is taken as the composite that holds all the
				// columns and their indexes.
				var indexes = (declarations.First().Parent as ICompositeDeclaration).Members.GetMembersOfType(DeclarationType.Index);

				// The first index flagged as a primary key is used.
				var primaryKey = (indexes != null && indexes.Count > 0) ? (IndexDeclaration)indexes.FirstOrDefault(index => ((IndexDeclaration)index).IsPrimaryKey) : null;
				if (primaryKey != null)
				{
					var builder1 = new StringBuilder();
					foreach (var item in primaryKey.Columns)
					{
						// Key columns are matched by exact name; key columns not among the
						// declarations are skipped. If none match, the placeholder is kept.
						var d = declarations.FirstOrDefault(candidate => candidate.Name == item);
						if (d != null)
						{
							if (builder1.Length > 0)
							{
								builder1.Append(" AND ");
							}
							// Passing true keeps DEFAULT out of WHERE. Example: key (id, code)
							// gives "id = type default AND code = type default" with the names
							// quoted.
							var value = GetParamDefaultValue((ITypedDeclaration)d, true);
							var name = nameConverter.Validate(d.Name);
							name = NameGenerator.QuoteName(name);
							builder1.AppendFormat("{0} = {1}", name, value);
						}
					}
					if (builder1.Length > 0)
						dependent = builder1.ToString();
				}
			}

			// The result has the shape " SET a = v,b = DEFAULT WHERE key = v;", or it ends in the
			// placeholder.
			return new CompletionResult(string.Format(CultureInfo.InvariantCulture, " SET {0} WHERE {1};", builder, dependent), 0);
		}
	}
}
