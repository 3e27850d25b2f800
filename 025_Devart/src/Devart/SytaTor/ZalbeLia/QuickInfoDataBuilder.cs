/*
 * Builds quick-info data for a declaration, a code snippet or a snippet wrapper. The result is a
 * caption with inline <b> and <color=R, G, B> markup, an optional engine line, a description and a
 * table of rows and cells. BuildData is the only public entry; it first reloads four colors from
 * the "Text"/"FontColorsOptions" options into fields, which every later builder reads.
 * Declarations pass through GenerateCaption for the header and BuildDataTable for the rows, which
 * picks a column, parameter, routine or table-source layout by declaration type. Name casing comes
 * from the formatter and its options, type words from the renderer, and column-to-key matching
 * from the name converter.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Text;

using Wintellect.PowerCollections;

using Devart.SytaTor.DeclarationRepository;
using Devart.Shell;
using Devart.Shell.Common;

namespace Devart.SytaTor.ZalbeLia
{
	/// <summary>
	/// Between calls the only changing state is the four color fields, which BuildData rewrites
	/// each time; the injected services are assigned only in the constructor.
	/// </summary>
	public class QuickInfoDataBuilder
	{
		/// <summary>
		/// Joins the common caption ({0}) with a return-type suffix ({1}); the suffix is empty when
		/// no return type is known.
		/// </summary>
		private const string FunctionCaptionTemplate = "{0}{1}";
		/// <summary>
		/// {0} to {2} take the R, G and B bytes of the function color and {3} takes the type text.
		/// For example, color 0,0,255 with "int" gives " returns &lt;color=0, 0,
		/// 255&gt;int&lt;/color&gt;".
		/// </summary>
		private const string FunctionReturnValueTemplate = " returns <color={0}, {1}, {2}>{3}</color>";
		/// <summary>
		/// Subquery reference caption: the name, then the type word in parentheses, e.g.
		/// "&lt;b&gt;t&lt;/b&gt; (SubQuery)".
		/// </summary>
		private const string ReferenceOnExpressionCaption = "{0} ({1})";
		private const string VariableCaption = "{0} <color={1}, {2}, {3}>{4}</color>";

		/// <summary>
		/// Used for subquery references that are aliases or whose renderer type word equals the
		/// unknown glossary text.
		/// </summary>
		private const string ReferenceTypeSubQuery = "SubQuery";
		private const string ReferenceTypeExpression = "Expression";

		/// <summary>
		/// Both tags pass through the formatter with the keyword case option before they are shown.
		/// </summary>
		private const string NotNullTag = "not null";
		private const string IdentityTag = "identity";

		/// <summary>
		/// Used only to match a column name against index and constraint column lists, with quoted
		/// identifiers allowed and case ignored.
		/// </summary>
		private ISchemaObjectNameConverter nameConverter;
		private ICodeFormatter formatter;
		private IDeclarationRenderer renderer;
		/// <summary>
		/// UpdateColorSchema fills these at the start of each BuildData call, and every row and
		/// caption builder reads them; they hold default colors until the first call.
		/// </summary>
		private Color textColor;
		private Color dataTypeColor;
		private Color functionColor;
		private Color keywordColor;

		public QuickInfoDataBuilder(ISchemaObjectNameConverter nameConverter
			, ICodeFormatter formatter
			, IDeclarationRenderer renderer)
		{
			this.nameConverter = nameConverter;
			this.formatter = formatter;
			this.renderer = renderer;
		}

		/// <summary>
		/// Returns null for any item that is not a Declaration, CodeSnippet or CodeSnippetWrapper.
		/// Colors are reloaded even then, so a broken color option throws before any type check.
		/// </summary>
		public QuickInfoData BuildData(object item)
		{
			// This must run first, because the builders below embed the color fields into cells
			// and markup.
			UpdateColorSchema();

			QuickInfoData result = null;
			if (item is Declaration)
				result = BuildDeclarationData((Declaration)item);
			else if (item is CodeSnippet)
				result = BuildCodeSnippetData((CodeSnippet)item);
			else if (item is CodeSnippetWrapper)
				result = BuildCodeSnippetWrapperData((CodeSnippetWrapper)item);

			return result;
		}


		private QuickInfoData BuildDeclarationData(Declaration declaration)
		{
			// Mapped objects with a resolved target have no tooltip of their own. The referenced
			// declaration is rendered in their place, recursively, so a chain of mappings is followed to its end.
			if ((declaration.Type & DeclarationType.MappedObjects) != 0)
			{
				IDeclarationReference mappedDeclaration = (IDeclarationReference)declaration;
				if (mappedDeclaration.ReferencedDeclaration != null)
					return BuildDeclarationData((Declaration)mappedDeclaration.ReferencedDeclaration);
			}

			// Columns get a fixed image index instead of their own; every other declaration keeps
			// its ImageIndex and OverlayIndex.
			QuickInfoData data = new QuickInfoData
			{
				ImageIndex = declaration.Type != DeclarationType.Column ? declaration.ImageIndex : 0x412, //column
				OverlayIndex = declaration.OverlayIndex,
				Caption = GenerateCaption(declaration),
				Engine = GenerateEngine(declaration),
				Description = GetDescription(declaration),
				DataTable = BuildDataTable(declaration)
			};

			return data;
		}

		/// <summary>
		/// Snippets use their shortcut as the caption, while wrappers use the wrapped snippet's
		/// title; both list the code lines as rows.
		/// </summary>
		private QuickInfoData BuildCodeSnippetData(CodeSnippet snippet)
		{
			QuickInfoData data = new QuickInfoData
			{
				ImageIndex = snippet.ImageIndex,
				OverlayIndex = snippet.OverlayIndex,
				Caption = snippet.Shortcut,
				Description = snippet.Description,
				DataTable = BuildDataTable(snippet, true)
			};

			return data;
		}

		private QuickInfoData BuildCodeSnippetWrapperData(CodeSnippetWrapper wrapper)
		{
			QuickInfoData data = new QuickInfoData
			{
				ImageIndex = wrapper.Snippet.ImageIndex,
				OverlayIndex = wrapper.Snippet.OverlayIndex,
				Caption = wrapper.Snippet.Title,
				Description = wrapper.Snippet.Description,
				DataTable = BuildDataTable(wrapper.Snippet, false)
			};

			return data;
		}

		/// <summary>
		/// Yields one single-cell row in the text color per non-empty code line. For example,
		/// "a\r\n\r\nb" becomes "a\n\nb", splits into "a", "" and "b", and yields two rows; lines
		/// holding only spaces are kept.
		/// </summary>
		private List<Row> BuildDataTable(CodeSnippet snippet, bool addTitle)
		{
			List<Row> dataTable = new List<Row>();

			// Removing carriage returns lets CRLF and LF text split on the same character.
			string[] codeLines = snippet.Code.Replace("\r", "").Split('\n');
			foreach (string codeLine in codeLines)
			{
				if (string.IsNullOrEmpty(codeLine))
					continue;

				Row row = new Row { Cells = new List<Cell> { new Cell(codeLine, -1, textColor) } };
				dataTable.Add(row);
			}

			return dataTable;
		}

		/// <summary>
		/// The first matching style wins: table-source reference, function with return type,
		/// table-valued function, typed variable, constant or cursor parameter, resolved synonym,
		/// and finally the common "name (type)" caption.
		/// </summary>
		private string GenerateCaption(Declaration declaration)
		{
			IDeclarationReference referenceDeclaration = declaration as IDeclarationReference;
			if (referenceDeclaration != null && (declaration.Type & DeclarationType.TableSourceReferences) != 0)
				return GenerateTableSourceDeclarationCaption(referenceDeclaration);

			ITypedDeclaration typed = declaration as ITypedDeclaration;
			// Functions and built-in functions get their return type, when non-empty, in the
			// function color; a typed declaration of any other type falls through to the checks
			// below.
			if (typed != null)
				if (declaration.Type == DeclarationType.Function || declaration.Type == DeclarationType.BuiltInFunction)
				{
					// If the type info is null or its string is empty, the suffix is empty and the
					// caption is just the common caption.
					string returnType = typed.DataTypeInfo != null ? typed.DataTypeInfo.GetTypeString(formatter) : null;
                    return string.Format(CultureInfo.InvariantCulture, FunctionCaptionTemplate,
						GenerateCommonCaption(declaration), !string.IsNullOrEmpty(returnType) 
                        ? string.Format(CultureInfo.InvariantCulture, FunctionReturnValueTemplate, functionColor.R,
						functionColor.G, functionColor.B, returnType) : string.Empty);
                }

			// Table-valued functions always show the literal "table" as the return type; no data
			// type info is read.
			if (declaration.Type == DeclarationType.TableValuedFunction)
				return string.Format(CultureInfo.InvariantCulture, FunctionCaptionTemplate,
					GenerateCommonCaption(declaration), string.Format(FunctionReturnValueTemplate,
					functionColor.R, functionColor.G, functionColor.B, "table"));

			// If none of these three has data type info, it falls through to the later checks and
			// ends with the common caption.
			if (declaration.Type == DeclarationType.Variable
				|| declaration.Type == DeclarationType.Constant
				|| declaration.Type == DeclarationType.CursorParameter)
			{
				ITypedDeclaration typedDeclaration = declaration as ITypedDeclaration;
				if (typedDeclaration != null && typedDeclaration.DataTypeInfo != null)
					return string.Format(CultureInfo.InvariantCulture, VariableCaption, GenerateCommonCaption(declaration),
						dataTypeColor.R, dataTypeColor.G, dataTypeColor.B, typedDeclaration.DataTypeInfo.GetTypeString((ICodeFormatter)null));
			}

			// The caption is the bold synonym name followed by the target's unbolded common
			// caption in parentheses; an unresolved synonym falls back to the common caption.
			if (declaration.Type == DeclarationType.Synonym)
			{
				IDeclarationReference name = declaration as IDeclarationReference;
				if (name != null && name.ReferencedDeclaration != null)
				{
					StringBuilder result = new StringBuilder(GenerateDeclarationName(declaration, true));
					result.AppendFormat(" ({0})", GenerateCommonCaption(name.ReferencedDeclaration, false));
					return result.ToString();
				}
			}

			return GenerateCommonCaption(declaration);
		}

		/// <summary>
		/// There are three outcomes: subquery references show "name (type)", resolved references
		/// fill the renderer's table-source template, and anything else gets the common caption.
		/// </summary>
		private string GenerateTableSourceDeclarationCaption(IDeclarationReference referenceDeclaration)
		{
			if (referenceDeclaration is SubqueryReferenceDeclaration)
			{
				string type = renderer.GetTypeString(referenceDeclaration.Type, true);
				if (referenceDeclaration.Type == DeclarationType.Alias ||
					string.Compare(type, GlossaryRes.Unknown) == 0)
				{
					type = ReferenceTypeSubQuery;
				}

				return string.Format(CultureInfo.InvariantCulture, ReferenceOnExpressionCaption,
					GenerateDeclarationName(referenceDeclaration, true), type);
			}
			
			// Only a resolved reference with a non-null target uses the template; every other
			// reference falls through to the common caption.
			if (referenceDeclaration.State == ReferenceState.Resolved)
			{
				IDeclaration declaration = referenceDeclaration.ReferencedDeclaration;
				if (declaration != null)
				{
					// The reference's own name is cased with the alias option for aliases and the
					// identifier option otherwise. It becomes the template's fifth argument, after
					// the three keyword color bytes and the target name; the target's type word
					// comes last.
					string autogenerationName = referenceDeclaration.Type == DeclarationType.Alias
						? formatter.FormatWord(referenceDeclaration.Name, "TextCase_Alias")
						: formatter.FormatWord(referenceDeclaration.Name, "TextCase_Identifier");

					return string.Format(CultureInfo.InvariantCulture, renderer.GetRenderString(
						DeclarationRenderString.TableSourceQuickInfo), keywordColor.R, keywordColor.G, keywordColor.B,
						GenerateDeclarationName(declaration, true), autogenerationName, renderer.GetTypeString(declaration.Type, true));
				}
			}

			return GenerateCommonCaption(referenceDeclaration);
		}

		private string GenerateCommonCaption(IDeclaration decl)
		{
			return GenerateCommonCaption(decl, true);
		}

		/// <summary>
		/// Appends " (type)" from the renderer, except for multi-columns and join conditions; an
		/// empty type string adds nothing.
		/// </summary>
		private string GenerateCommonCaption(IDeclaration decl, bool fontFormatting)
		{
			StringBuilder result = new StringBuilder(GenerateDeclarationName(decl, fontFormatting));
			if (decl.Type != DeclarationType.MultiColumn && decl.Type != DeclarationType.JoinCondition)
			{
				string typeStr = renderer.GetTypeString(decl.Type, true);
				if (!string.IsNullOrEmpty(typeStr))
					result.AppendFormat(" ({0})", typeStr);
			}

			return result.ToString();
		}

		/// <summary>
		/// Prefixes the parent's cased name and a dot unless the parent is null, unnamed or an
		/// unnamed query. For example, parent "dbo" and name "id" give "dbo.&lt;b&gt;id&lt;/b&gt;"
		/// before casing; an empty own name leaves only the prefix.
		/// </summary>
		private string GenerateDeclarationName(IDeclaration decl, bool fontFormatting)
		{
			StringBuilder result = new StringBuilder();
			IDeclaration parentDeclaration = decl.Parent;
			if (parentDeclaration != null && !string.IsNullOrEmpty(parentDeclaration.Name)
				&& (parentDeclaration.Type & DeclarationType.UnnamedQuery) == 0)
			{
				result.AppendFormat("{0}.", formatter.FormatWord(parentDeclaration.Name, "TextCase_Identifier"));
			}

			if (!string.IsNullOrEmpty(decl.Name))
			{
				// Join conditions, join clauses and multi-columns keep their raw name and skip
				// case formatting.
				bool preserveCase = decl.Type == DeclarationType.JoinCondition || decl.Type == DeclarationType.JoinClause
					|| decl.Type == DeclarationType.MultiColumn;

				result.AppendFormat(fontFormatting ? "<b>{0}</b>" : "{0}"
					, preserveCase ? decl.Name : formatter.FormatWordCase(decl.Name, ResolveTextCase(decl)));
			}

			return result.ToString();
		}

		/// <summary>
		/// The first hit wins: a function marked OnlyOriginalCase keeps its case even if it is
		/// built-in. Then built-in functions, system data types and column aliases use their own
		/// options, and everything else uses the identifier option.
		/// </summary>
		private TextCase ResolveTextCase(IDeclaration decl)
		{
			FunctionDeclaration function = decl as FunctionDeclaration;
			if (function != null && function.OnlyOriginalCase)
				return TextCase.OriginalCase;

			if (decl.Type == DeclarationType.BuiltInFunction)
				return (TextCase)formatter.Options.GetValue("TextCase_Builtin");

			if ((decl.Type & DeclarationType.SystemDataTypes) != 0)
				return (TextCase)formatter.Options.GetValue("TextCase_DataType");

			if ((decl.Type & DeclarationType.ColumnAlias) != 0)
				return (TextCase)formatter.Options.GetValue("TextCase_Alias");

			return (TextCase)formatter.Options.GetValue("TextCase_Identifier");
		}

		/// <summary>
		/// Returns null when the properties are absent, "Engine" is unsupported or its value is
		/// empty, so the engine line can be left out.
		/// </summary>
		private string GenerateEngine(Declaration declaration)
		{
			string engineName = declaration.Properties != null && declaration.Properties.IsPropertySupported("Engine")
				? declaration.Properties.GetProperty<string>("Engine") : null;

			return string.IsNullOrEmpty(engineName) ? null : string.Format("<b>{0}</b>", engineName);
		}

		/// <summary>
		/// Uses the referenced declaration's description when the declaration's own one is null or
		/// empty. An unresolved reference gives an empty string, and a non-reference returns its
		/// own empty value unchanged.
		/// </summary>
		private string GetDescription(IDeclaration decl)
		{
			string description = decl.Description;

			if (string.IsNullOrEmpty(description))
			{
				IDeclarationReference declarationReference = decl as IDeclarationReference;
				if (declarationReference != null)
				{
					IDeclaration referencedDeclaration = declarationReference.ReferencedDeclaration;
					return referencedDeclaration == null ? string.Empty : referencedDeclaration.Description;
				}
			}

			return description;
		}

		/// <summary>
		/// The first matching branch wins. Types that match no branch, and columns whose parent is
		/// not composite, return null rather than an empty list.
		/// </summary>
		private List<Row> BuildDataTable(IDeclaration declaration)
		{
			List<Row> result = null;
			if (declaration.Type == DeclarationType.MacrosVariable)
			{
				Cell cell = new Cell(((IDeclarationReference)declaration).ReferenceText, -1);
				result = new List<Row>() { new Row() { Cells = new List<Cell>() { cell } } };
			}
			else if ((declaration.Type & DeclarationType.TableValuedFunction) == 0
				&& (IsTableSourceDeclaration(declaration) || declaration.Type == DeclarationType.MultiColumn))
			{
				result = BuildTableSourceDataTable(declaration);
			}
			else if ((DeclarationType.StoredRoutine & declaration.Type) != 0)
			{
				result = GetRoutineData(declaration);
			}
			else if (declaration.Type == DeclarationType.Column)
			{
				// A lone column is matched against its parent's indexes and constraints, so its
				// image reflects keys on that parent.
				ICompositeDeclaration declList = declaration.Parent as ICompositeDeclaration;
				if (declList != null)
				{
					IList<IDeclaration> indexes = declList.Members.GetMembersOfType(DeclarationType.Index);
					IList<IDeclaration> constraints = declList.Members.GetMembersOfType(DeclarationType.Constraint);
					result = new List<Row>{BuildColumnRow(declaration, indexes, constraints)};
				}
			}
			else if (declaration.Type == DeclarationType.Parameter)
				result = new List<Row> { BuildParameterRow((ParameterDeclaration)declaration) };

			return result;
		}

		/// <summary>
		/// Parameter rows come first, then a separator, then the result columns; the separator is
		/// added only when at least one column row exists.
		/// </summary>
		private List<Row> GetRoutineData(IDeclaration declaration)
		{
			List<Row> result = GetParametersData(declaration);

			// When the routine's type declaration is a variable, the columns come from that
			// variable's own type declaration instead.
			IDeclaration bindingDeclaration = declaration;
			ITypedDeclaration typed = declaration as ITypedDeclaration;
			if (typed != null && typed.TypeDeclaration != null
				&& typed.TypeDeclaration.Type == DeclarationType.Variable)
			{
				bindingDeclaration = ((ITypedDeclaration)typed.TypeDeclaration).TypeDeclaration;
			}
			List<Row>iresult = GetTableData(bindingDeclaration);
			// Column rows with no key image get the fixed default image index.
			foreach (Row row in iresult)
				if (row.ImageIndex < 0)
					row.ImageIndex = 0x412;
			if (iresult != null && iresult.Count > 0)
			{
				result.Add(new Row() { RowType = RowType.Separator });
				result.AddRange(iresult);
			}

			return result;
		}

		/// <summary>
		/// Emits one row per column member, in member order, each with its key image. For variables
		/// and parameters, the columns come from their type declaration when it is composite, and
		/// from the declaration itself otherwise.
		/// </summary>
		private List<Row> BuildTableSourceDataTable(IDeclaration declaration)
		{
			List<Row> result = new List<Row>();

			ICompositeDeclaration cdeclaration = declaration as ICompositeDeclaration;
			if (declaration.Type == DeclarationType.Variable || declaration.Type == DeclarationType.Parameter)
			{
				ITypedDeclaration typed = declaration as ITypedDeclaration;
				if (typed != null && typed.TypeDeclaration != null)
				{
					cdeclaration = typed.TypeDeclaration as ICompositeDeclaration ?? cdeclaration;
				}
			}

			IList<IDeclaration> columns = cdeclaration.Members.GetMembersOfType(DeclarationType.Column);
			IList<IDeclaration> indexes = cdeclaration.Members.GetMembersOfType(DeclarationType.Index);
			IList<IDeclaration> constraints = cdeclaration.Members.GetMembersOfType(DeclarationType.Constraint);

			foreach (IDeclaration column in columns)
			{
				result.Add(BuildColumnRow(column, indexes, constraints));
			}

			return result;
		}

		/// <summary>
		/// Builds one row per parameter, in GetParameters order, copying the parameter's image and
		/// overlay onto the row; a non-composite routine yields an empty list.
		/// </summary>
		private List<Row> GetParametersData(IDeclaration routine)
		{
			List<Row> result = new List<Row>();

			ICompositeDeclaration declarationList = routine as ICompositeDeclaration;
			if (declarationList != null)
			{
				foreach (ParameterDeclaration parameter in declarationList.GetParameters())
				{
					Row row = BuildParameterRow(parameter);
					row.ImageIndex = parameter.ImageIndex;
					row.OverlayIndex = parameter.OverlayIndex;
					result.Add(row);
				}
			}

			return result;
		}

		/// <summary>
		/// A non-composite declaration yields an empty list; each column member is cast to
		/// Declaration by the loop.
		/// </summary>
		private List<Row> GetTableData(IDeclaration declaration)
		{
			List<Row> result = new List<Row>();
			ICompositeDeclaration declarationList = declaration as ICompositeDeclaration;
			if (declarationList != null)
			{
				IList<IDeclaration> columns = declarationList.Members.GetMembersOfType(DeclarationType.Column);
				IList<IDeclaration> indexes = declarationList.Members.GetMembersOfType(DeclarationType.Index);
				IList<IDeclaration> constraints = declarationList.Members.GetMembersOfType(DeclarationType.Constraint);

				foreach (Declaration column in columns)
				{
					Row tempRow = BuildColumnInfoRow(column);
					tempRow.ImageIndex = GetColumnImage(column, indexes, constraints);
					result.Add(tempRow);
				}
			}

			return result;
		}

		/// <summary>
		/// Any value other than Input, Output or InputOutput, such as ReturnValue, throws
		/// InvalidOperationException.
		/// </summary>
		private string GetDirectionText(ParameterDirection direction)
		{
			switch (direction)
			{
				case ParameterDirection.Input:
					return "INPUT";
				case ParameterDirection.InputOutput:
					return "IN OUT";
				case ParameterDirection.Output:
					return "OUTPUT";
				default:
					throw new InvalidOperationException();
			}
		}
		
		/// <summary>
		/// The row has three cells: the parameter text with its image in the text color, then the
		/// formatted type and the direction word, both in the keyword color.
		/// </summary>
		private Row BuildParameterRow(ParameterDeclaration parameter)
		{
			return new Row
				{
					Cells = new List<Cell>
                    {
                        new Cell(parameter.Text, parameter.ImageIndex, textColor),
                        new Cell(parameter.GetFormattedTypeString(formatter), -1, keywordColor),
                        new Cell(GetDirectionText(parameter.Direction), -1, keywordColor)
                    }
				};
		}

		private Row BuildColumnRow(IDeclaration column
			, IList<IDeclaration> indexes, IList<IDeclaration> constraints)
		{
			Row temp = BuildColumnInfoRow(column);
			temp.ImageIndex = GetColumnImage(column, indexes, constraints);
			return temp;
		}

		/// <summary>
		/// Subquery references always count. Other composites count when their type has a
		/// TableSource bit, using the referenced type for references other than constraints and the
		/// own type otherwise; non-composites never count.
		/// </summary>
		private bool IsTableSourceDeclaration(IDeclaration decl)
		{
			SubqueryReferenceDeclaration subquery = decl as SubqueryReferenceDeclaration;
			if (subquery != null)
				return true;

			ICompositeDeclaration composite = decl as ICompositeDeclaration;
			if (composite != null)
			{
				IDeclarationReference reference = decl as IDeclarationReference;
				DeclarationType type = reference != null && reference.Type != DeclarationType.Constraint
					? reference.ReferencedType : decl.Type;

				return (type & DeclarationType.TableSource) != 0;
			}

			return false;
		}

		/// <summary>
		/// Returns -1 when no index or constraint lists the column. A match by an index alone gives
		/// that index's ImageIndex. A match by both an index and a constraint gives 0xF41 for a
		/// primary key, 0xF42 for a unique constraint and 0x3F7 otherwise; a match by a constraint
		/// alone gives 0x3F7.
		/// </summary>
		private int GetColumnImage(IDeclaration column
			, IList<IDeclaration> indexes, IList<IDeclaration> constraints)
		{
			int result = -1;

			// Foreign keys are checked through their own column list. Every other entry is cast to
			// IndexDeclaration, so each non-foreign-key entry passed in must be one or the cast
			// throws.
			Predicate<IDeclaration> constraintPredicate = delegate(IDeclaration declaration)
			{
				ForeignKeyDeclaration foreignKey = declaration as ForeignKeyDeclaration;
				return (foreignKey != null ? foreignKey.Columns : ((IndexDeclaration)declaration).Columns)
					.Exists(delegate(string columnName)
					{
						return nameConverter.Compare(column.Name, columnName, ValidateOptions.AllowQuotedIdentifiers | ValidateOptions.CaseInsensitive) == 0;
					});
			};
			bool hasConstraints = Algorithms.Exists(constraints, constraintPredicate);
			// When several indexes list the column, only the first one decides the image.
			int indexIndex = Algorithms.FindFirstIndexWhere(indexes, constraintPredicate);
			if (indexIndex >= 0)
			{
				IndexDeclaration index = (IndexDeclaration)indexes[indexIndex];
				if (!hasConstraints)
					result = index.ImageIndex;
				else
				{
					if (index.IsPrimaryKey)
						result = 0xF41;
					else if (index.IsUniqueConstraint)
						result = 0xF42;
					else
						result = 0x3F7;
				}
			}
			else if (hasConstraints)
				result = 0x3F7;

			return result;
		}

		/// <summary>
		/// Creates a new row for a column declaration.
		/// </summary>
		/// <param name="decl">Column declaration</param>
		private Row BuildColumnInfoRow(IDeclaration decl)
		{
			// The name cell is always present; the type and tag cells follow only when a
			// ColumnDeclaration with type info is found.
			Row result = new Row();
			result.Cells = new List<Cell>
				{
					new Cell(formatter.FormatWord(decl.Name, "TextCase_Identifier"), -1
					, textColor) //column name
				};
			ColumnDeclaration column = decl as ColumnDeclaration;
			IDeclarationReference reference = null;
			// A reference is followed to its target only when resolved, so an unresolved one shows
			// just the name.
			if (column == null)
			{
				reference = decl as IDeclarationReference;
				if (reference != null && reference.State == ReferenceState.Resolved)
					column = reference.ReferencedDeclaration as ColumnDeclaration;
			}
			if ( column != null && column.DataTypeInfo != null)
			{
				string type = column.GetFormattedTypeString(formatter);
				result.Cells.Add(new Cell(type, -1, dataTypeColor));
				string tag = GetColumnTag(column);
				if (!string.IsNullOrEmpty(tag))
					result.Cells.Add(new Cell(tag, -1, keywordColor));
			}
			return result;
		}

		/// <summary>
		/// The tag is non-empty only when IsNullable reports false or is unsupported; then it is
		/// "identity" for identity columns and "not null" otherwise. For example, IsNullable false
		/// with IsIdentity true gives "identity", and IsNullable true gives "".
		/// </summary>
		private string GetColumnTag(ColumnDeclaration column)
		{
			string result = string.Empty;
            bool isNullable = column.Properties.IsPropertySupported("IsNullable") ?
				!column.Properties.GetProperty<bool>("IsNullable") : true;
            bool isIdentity = column.Properties.IsPropertySupported("IsIdentity") ?
                column.Properties.GetProperty<bool>("IsIdentity") : false;

			if (isNullable)
			{
				result = isIdentity ? formatter.FormatWord(IdentityTag, "TextCase_Keyword") :
					formatter.FormatWord(NotNullTag, "TextCase_Keyword");
			}

			return result;
		}

		/// <summary>
		/// Copies the fore colors of the Code, DataType, Function and Keyword elements. A missing
		/// key or a non-TextElement entry throws, which makes BuildData fail.
		/// </summary>
		private void UpdateColorSchema()
		{
			try
			{
				SortedList<string, ColoredElement> elements = (SortedList<string, ColoredElement>)ServiceManager.
					Options.GetValue("Text", "FontColorsOptions");

				TextElement element = (TextElement)elements["Code"];
				textColor = element.ForeColor;

				element = (TextElement)elements["DataType"];
				dataTypeColor = element.ForeColor;

				element = (TextElement)elements["Function"];
				functionColor = element.ForeColor;

				element = (TextElement)elements["Keyword"];
				keywordColor = element.ForeColor;
			}
			catch (Exception e)
			{
				// The exception is traced and rethrown; colors assigned before the failure keep
				// their new values, and the rest keep their earlier ones.
				Tracer.WriteException(e);
				throw;
			}
		}
	}
}
