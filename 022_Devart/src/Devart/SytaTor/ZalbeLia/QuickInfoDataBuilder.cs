/*
 * Builds the data for a quick-info tooltip about an item shown at an editor position. The item can
 * be a declaration, or a code snippet when the CodeSnippets feature is available. BuildData first
 * refreshes the cached colors from the font-color options, because every caption and cell uses
 * them. It then resolves a declaration against the default owners for the position and fills in
 * the caption, engine, description, row table, row count and spatial-reference text. Captions
 * carry inline <b> and <color=r, g, b> markup. Tables are lists of rows of cells, and column
 * members are resolved again one by one before their rows are built.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text;
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell;
using Devart.Shell.Common;
using Wintellect.PowerCollections;
using Devart.SytaTor;
using Devart.SytaTor.CodeDom;

namespace Devart.SytaTor.ZalbeLia
{
	/// <summary>
	/// Holds the services resolved once at construction and the colors refreshed at each BuildData
	/// call; the private builders read those colors, so they assume BuildData has run first.
	/// </summary>
	public class QuickInfoDataBuilder
	{
		/// <summary>
		/// Kept so that IsTableSourceDeclaration can resolve IServerTypesTree each time it is
		/// called.
		/// </summary>
		private IIocContainer _iocContainer;

		/// <summary>
		/// Supplies the default owners for a position, which every resolver call in this class
		/// uses.
		/// </summary>
		private IZalbeLiaEnvironmentDescriptor _environment;

		private ISchemaObjectNameConverter _nameConverter;

		private ICodeFormatter _formatter;

		private IDeclarationRenderer _renderer;

		private IDeclarationResolver _resolver;

		/// <summary>
		/// Theme colors cached by UpdateColors; they are only valid after it has run.
		/// </summary>
		private Color _codeColor;

		private Color _dataTypeColor;

		private Color _functionColor;

		private Color _keywordColor;

		public QuickInfoDataBuilder(IIocContainer container, IZalbeLiaEnvironmentDescriptor environment)
		{
			_iocContainer = container;
			_environment = environment;
			_nameConverter = container.Resolve<ISchemaObjectNameConverter>();
			_formatter = container.Resolve<ICodeFormatter>();
			_renderer = container.Resolve<IDeclarationRenderer>();
			// The resolver is the only service resolved with the environment passed as an
			// argument.
			_resolver = container.Resolve<IDeclarationResolver>(environment);
		}

		/// <summary>
		/// Returns null when the item is neither a declaration nor a snippet, or is a snippet while
		/// the CodeSnippets feature is unavailable. The declaration check comes before the feature
		/// check, so declarations are handled whatever the feature state is.
		/// </summary>
		public QuickInfoData BuildData(object item, Point position)
		{
			UpdateColors();
			bool snippetsAvaliable = ServiceManager.Features.IsAvailable("CodeSnippets");
			QuickInfoData result = null;
			Declaration declaration = item as Declaration;
			
			if(declaration != null)
			{
				// Resolution runs before building, because the caption and row code reads
				// reference state and referenced declarations.
				_resolver.Resolve(declaration, _environment.GetDefaultOwners(position), false, null);
				result = CreateDeclarationQuickInfo(declaration, position);
			}
			else if (snippetsAvaliable && item is CodeSnippet)
			{
				result = CreateCodeSnippetQuickInfo((CodeSnippet)item);
			}
			else if (snippetsAvaliable && item is CodeSnippetWithSource)
			{
				result = CreateCodeSnippetQuickInfo((item as CodeSnippetWithSource));
			}
			return result;
		}

		/// <summary>
		/// Mapped objects are followed through their referenced declaration by recursion until a
		/// declaration that is not mapped is reached; an unresolved mapping yields null, so no
		/// tooltip is shown.
		/// </summary>
		private QuickInfoData CreateDeclarationQuickInfo(Declaration declaration, Point position)
		{
			if ((declaration.Type & DeclarationType.MappedObjects) != DeclarationType.None)
			{
				IDeclarationReference mappedReference = (IDeclarationReference)declaration;
				if (mappedReference.ReferencedDeclaration == null)
				{
					return null;
				}
				return CreateDeclarationQuickInfo((Declaration)mappedReference.ReferencedDeclaration, position);
			}
			// Columns always get image 1042 instead of their own. RowCount is -1 while that
			// property is not ready. The spatial organization and description are joined with no
			// separator, and each part is empty when it is not ready: for example "A" and "B" give
			// "AB".
			QuickInfoData result = new QuickInfoData
			{
				ImageIndex = ((declaration.Type != DeclarationType.Column) ? declaration.ImageIndex : 1042),
				OverlayIndex = declaration.OverlayIndex,
				Caption = BuildCaption(declaration),
				Engine = BuildEngine(declaration),
				Description = BuildDescription(declaration),
				DataTable = BuildDataTable(declaration, position),
				RowCount = (declaration.CheckPropertyStatus("RowCount", PropertyStatus.Ready) ? declaration.GetProperty<long>("RowCount") : (-1L)),
				HtmlDescription = (declaration.CheckPropertyStatus("SpatialReferenceSystemOrganization", PropertyStatus.Ready) ? declaration.GetProperty<string>("SpatialReferenceSystemOrganization") : "")
			};
			result.HtmlDescription += (declaration.CheckPropertyStatus("SpatialReferenceSystemDescription", PropertyStatus.Ready) ? declaration.GetProperty<string>("SpatialReferenceSystemDescription") : "");
			return result;
		}

		/// <summary>
		/// Plain snippets use their shortcut as the caption.
		/// </summary>
		private QuickInfoData CreateCodeSnippetQuickInfo(CodeSnippet snippet)
		{
			return new QuickInfoData
			{
				ImageIndex = snippet.ImageIndex,
				OverlayIndex = snippet.OverlayIndex,
				Caption = snippet.Shortcut,
				Description = snippet.Description,
				DataTable = BuildCodeSnippetdataTable(snippet, doHightlight: true)
			};
		}

		/// <summary>
		/// Snippets that come with a source use the title of the wrapped snippet as the caption and
		/// pass false for the highlight flag.
		/// </summary>
		private QuickInfoData CreateCodeSnippetQuickInfo(CodeSnippetWithSource snippet)
		{
			return new QuickInfoData
			{
				ImageIndex = snippet.Snippet.ImageIndex,
				OverlayIndex = snippet.Snippet.OverlayIndex,
				Caption = snippet.Snippet.Title,
				Description = snippet.Snippet.Description,
				DataTable = BuildCodeSnippetdataTable(snippet.Snippet, doHightlight: false)
			};
		}

		private List<Row> BuildCodeSnippetdataTable(CodeSnippet snippet, bool doHightlight)
		{
			List<Row> rows = new List<Row>();
			// Removing CR first lets both CRLF and LF text split on LF; for example "a\r\n\r\nb"
			// yields the rows "a" and "b", because empty lines are skipped.
			string[] lines = snippet.Code.Replace("\r", "").Split('\n');
			foreach (string line in lines)
			{
				if (!string.IsNullOrEmpty(line))
				{
					Row row = new Row();
					row.Cells = new List<Cell>
					{
						new Cell(line, -1, _codeColor)
					};
					rows.Add(row);
				}
			}
			return rows;
		}

		/// <summary>
		/// The checks run in a fixed order and the first match wins: table-source references, typed
		/// functions, table-valued functions, typed variables and constants, resolved synonyms,
		/// resolved transactions, and finally the simple caption.
		/// </summary>
		private string BuildCaption(Declaration declaration)
		{
			IDeclarationReference reference = declaration as IDeclarationReference;
			if (reference != null && (declaration.Type & DeclarationType.TableSourceReferences) != DeclarationType.None)
			{
				return BuildReferenceCaption(reference);
			}
			ITypedDeclaration typed = declaration as ITypedDeclaration;
			if (typed != null)
			{
				if (declaration.Type == DeclarationType.Function || declaration.Type == DeclarationType.BuiltInFunction)
				{
					string type = typed.DataTypeInfo?.GetTypeString(_formatter);
					// Appends " returns" with the return type in keyword color, for example "...
					// returns <color=r, g, b>int</color>", and appends nothing when the type
					// string is null or empty.
					return string.Format(CultureInfo.InvariantCulture, "{0}{1}", BuildSimpleCaption(declaration), string.IsNullOrEmpty(type) ? string.Empty : string.Format(CultureInfo.InvariantCulture, " returns <color={0}, {1}, {2}>{3}</color>", _keywordColor.R, _keywordColor.G, _keywordColor.B, type));
				}
			}
			if (declaration.Type == DeclarationType.TableValuedFunction)
			{
				// Table-valued functions always show the literal return type "table".
				return string.Format(CultureInfo.InvariantCulture, "{0}{1}", BuildSimpleCaption(declaration), string.Format(" returns <color={0}, {1}, {2}>{3}</color>", _keywordColor.R, _keywordColor.G, _keywordColor.B, "table"));
			}
			if (declaration.Type == DeclarationType.Variable || declaration.Type == DeclarationType.Constant || declaration.Type == DeclarationType.CursorParameter)
			{
				ITypedDeclaration typedDecl = declaration as ITypedDeclaration;
				if (typedDecl != null && typedDecl.DataTypeInfo != null)
				{
					// Passes a null formatter to GetTypeString, unlike the function branch above,
					// which passes _formatter.
					return string.Format(CultureInfo.InvariantCulture, "{0} <color={1}, {2}, {3}>{4}</color>", BuildSimpleCaption(declaration), _dataTypeColor.R, _dataTypeColor.G, _dataTypeColor.B, typedDecl.DataTypeInfo.GetTypeString(null));
				}
			}
			if (declaration.Type == DeclarationType.Synonym && reference != null && reference.ReferencedDeclaration != null)
			{
				// The synonym's own name is shown in bold, and its target's caption follows in
				// parentheses without bold because multiline is false.
				StringBuilder caption = new StringBuilder(BuildLongCaption(declaration, multiline: true));
				caption.AppendFormat(" ({0})", BuildDetailedCaption(reference.ReferencedDeclaration, multiline: false));
				return caption.ToString();
			}
			if (declaration.Type == DeclarationType.Transaction)
			{
				if (reference?.ReferencedDeclaration != null)
				{
					// A resolved transaction shows the caption of its referenced declaration,
					// found by recursion.
					return BuildCaption((Declaration)reference.ReferencedDeclaration);
				}
			}
			return BuildSimpleCaption(declaration);
		}

		/// <summary>
		/// Subqueries are labelled with their type name, which falls back to "SubQuery" for aliases
		/// or when the renderer returns the Unknown text. For resolved references, the renderer's
		/// Format string receives the keyword RGB, the target's long caption, the formatted
		/// reference name and the target's type string as arguments 0 to 5. Unresolved references
		/// fall back to the simple caption.
		/// </summary>
		private string BuildReferenceCaption(IDeclarationReference reference)
		{
			if (reference is SubqueryReferenceDeclaration)
			{
				string typeName = _renderer.GetTypeString(reference.Type, true);
				if (reference.Type == DeclarationType.Alias || string.Compare(typeName, GlossaryRes.Unknown) == 0)
				{
					typeName = "SubQuery";
				}
				return string.Format(CultureInfo.InvariantCulture, "{0} ({1})", BuildLongCaption(reference, multiline: true), typeName);
			}
			if (reference.State == ReferenceState.Resolved)
			{
				IDeclaration decl = reference.ReferencedDeclaration;
				if (decl != null)
				{
					// Alias names follow the alias case option; all other references follow the
					// identifier case option.
					string name = (reference.Type == DeclarationType.Alias) ? _formatter.FormatWord(reference.Name, "TextCase_Alias") : _formatter.FormatWord(reference.Name, "TextCase_Identifier");
					return string.Format(CultureInfo.InvariantCulture, _renderer.GetRenderString(DeclarationRenderString.Format), _keywordColor.R, _keywordColor.G, _keywordColor.B, BuildLongCaption(decl, multiline: true), name, _renderer.GetTypeString(decl.Type, true));
				}
			}
			return BuildSimpleCaption(reference);
		}

		private string BuildSimpleCaption(IDeclaration declaration)
		{
			// A simple caption is the detailed caption with the name in bold.
			return BuildDetailedCaption(declaration, multiline: true);
		}

		/// <summary>
		/// Adds " (type)" when the renderer returns a type string and " DISABLED" when the
		/// IsDisabled property is true; multi-column and join-condition declarations get neither
		/// suffix. For example, parent "dbo" and table "orders" give "dbo.&lt;b&gt;orders&lt;/b&gt;
		/// (Table)", with case settings applied.
		/// </summary>
		private string BuildDetailedCaption(IDeclaration declaration, bool multiline)
		{
			StringBuilder builder = new StringBuilder(BuildLongCaption(declaration, multiline));
			if (declaration.Type != DeclarationType.MultiColumn && declaration.Type != DeclarationType.JoinCondition)
			{
				string type = _renderer.GetTypeString(declaration, true);
				if (!string.IsNullOrEmpty(type))
				{
					builder.AppendFormat(" ({0})", type);
				}
				if (declaration.GetProperty<bool>("IsDisabled"))
				{
					builder.Append(" DISABLED");
				}
			}
			return builder.ToString();
		}

		private string BuildLongCaption(IDeclaration declaration, bool multiline)
		{
			StringBuilder builder = new StringBuilder();
			IDeclaration parent = declaration.Parent;
			// The parent prefix is left out when the parent is missing, has no name, or is an
			// unnamed query.
			if (parent != null && !string.IsNullOrEmpty(parent.Name) && (parent.Type & DeclarationType.UnnamedQuery) == 0)
			{
				builder.AppendFormat("{0}.", _formatter.FormatWord(parent.Name, "TextCase_Identifier"));
			}
			if (!string.IsNullOrEmpty(declaration.Name))
			{
				// Join conditions, join clauses and multi-columns keep their name exactly as
				// written; other names get the case option chosen by GetCaseOfIDeclaration.
				bool originalCase = declaration.Type == DeclarationType.JoinCondition || declaration.Type == DeclarationType.JoinClause || declaration.Type == DeclarationType.MultiColumn;
				builder.AppendFormat(multiline ? "<b>{0}</b>" : "{0}", originalCase ? declaration.Name : _formatter.FormatWordCase(declaration.Name, GetCaseOfIDeclaration(declaration)));
			}
			return builder.ToString();
		}

		/// <summary>
		/// Chooses a text case; the first matching rule wins. Original-case functions keep their
		/// typed case, then come built-ins, system data types, column aliases, and variables or
		/// parameters, and the identifier option is the fallback.
		/// </summary>
		private TextCase GetCaseOfIDeclaration(IDeclaration iDeclaration)
		{
			FunctionDeclaration fDeclaration = iDeclaration as FunctionDeclaration;
			if (fDeclaration != null && fDeclaration.OnlyOriginalCase)
			{
				return TextCase.AsTyped;
			}
			if (iDeclaration.Type == DeclarationType.BuiltInFunction)
			{
				return (TextCase)_formatter.Options.GetValue("TextCase_Builtin");
			}
			if ((iDeclaration.Type & DeclarationType.SystemDataTypes) != DeclarationType.None)
			{
				return (TextCase)_formatter.Options.GetValue("TextCase_DataType");
			}
			if ((iDeclaration.Type & DeclarationType.ColumnAlias) != DeclarationType.None)
			{
				return (TextCase)_formatter.Options.GetValue("TextCase_Alias");
			}
			if ((iDeclaration.Type & DeclarationType.UserVariable) != DeclarationType.None || (iDeclaration.Type & DeclarationType.Parameters) != DeclarationType.None)
			{
				return (TextCase)_formatter.Options.GetValue("TextCase_Variable");
			}
			return (TextCase)_formatter.Options.GetValue("TextCase_Identifier");
		}

		/// <summary>
		/// Returns null when the declaration has no properties, does not support Engine, or has an
		/// empty engine; otherwise it returns the engine name in bold.
		/// </summary>
		private string BuildEngine(Declaration declaration)
		{
			string engine = ((declaration.Properties != null && declaration.Properties.IsPropertySupported("Engine")) ? declaration.Properties.GetProperty<string>("Engine") : null);
			if (string.IsNullOrEmpty(engine))
			{
				return null;
			}
			return $"<b>{engine}</b>";
		}

		/// <summary>
		/// An empty description on a reference falls back to the referenced declaration's
		/// description, or to an empty string while the reference is unresolved; a declaration that
		/// is not a reference keeps its own value, even null.
		/// </summary>
		private string BuildDescription(IDeclaration declaration)
		{
			string result = declaration.Description;
			if (string.IsNullOrEmpty(result) && declaration is IDeclarationReference)
			{
				IDeclaration referred = (declaration as IDeclarationReference).ReferencedDeclaration;
				return (referred == null) ? string.Empty : referred.Description;
			}
			return result;
		}

		/// <summary>
		/// Returns null when no branch builds rows, for example for a column with no composite
		/// parent, a constraint with no source text, or any type not listed here.
		/// </summary>
		private List<Row> BuildDataTable(IDeclaration declaration, Point position)
		{
			List<Row> rows = null;
			
			if (declaration.Type == DeclarationType.MacrosVariable)
			{
				// A macro variable is treated as a reference, and its reference text is shown as a
				// single cell.
				Cell cell = new Cell(((IDeclarationReference)declaration).ReferenceText, -1);
				rows = new List<Row>
				{
					new Row
					{
						Cells = new List<Cell> { cell }
					}
				};
				
			}
			else
			{
				// Table-valued functions are excluded from this branch, so they fall through to
				// the later checks.
				if ((declaration.Type & DeclarationType.TableValuedFunction) == DeclarationType.None && (IsTableSourceDeclaration(declaration) || declaration.Type == DeclarationType.MultiColumn))
				{
					rows = BuildCompositeColumnRows(declaration, position);
				}
				else if ((DeclarationType.StoredRoutine & declaration.Type) != DeclarationType.None)
				{
					rows = BuildProcedureDeclarationRows(declaration, position);
				}
				else if (declaration.Type == DeclarationType.Column)
				{
					var tkDeclaration = declaration.Parent as ICompositeDeclaration;
					if(tkDeclaration != null)
					{
						// The index and foreign-key members of the column's parent decide which
						// key image the column row gets.
						var indexMembers = tkDeclaration.Members.GetMembersOfType(DeclarationType.Index);
						var fkMembers = tkDeclaration.Members.GetMembersOfType(DeclarationType.ForeignKey);
						rows = new List<Row> { BuildColumnRow(declaration, indexMembers, fkMembers) };
					}
				}
				else if (declaration.Type == DeclarationType.Parameter)
				{
					rows = new List<Row> { BuildParameterRow((ParameterDeclaration)declaration) };
				}
				else if ((declaration.Type & DeclarationType.Constraints) != DeclarationType.None)
				{
					string sourceText = declaration.GetProperty<string>("SourceText");
					if (!string.IsNullOrEmpty(sourceText))
					{
						rows = new List<Row>
						{
							new Row
							{
								Cells = new List<Cell> { new Cell(sourceText, -1) }
							}
						};
					}
				}
			}
			return rows;
		}

		/// <summary>
		/// Parameter rows come first. When the routine's type declaration is a variable, that
		/// variable's own type declaration supplies the columns. Column rows follow after a
		/// separator row, and any column without a key image gets image 1042.
		/// </summary>
		private List<Row> BuildProcedureDeclarationRows(IDeclaration declaration, Point position)
		{
			List<Row> rows = BuildFunctionDeclarationRows(declaration);
			IDeclaration resolvedDeclaration = declaration;
			ITypedDeclaration typedDecl = declaration as ITypedDeclaration;
			if (typedDecl != null && typedDecl.TypeDeclaration != null && typedDecl.TypeDeclaration.Type == DeclarationType.Variable)
			{
				resolvedDeclaration = ((ITypedDeclaration)typedDecl.TypeDeclaration).TypeDeclaration;
			}
			List<Row> columns = BuildTableValuedDeclarationRows(resolvedDeclaration, position);
			foreach (Row row2 in columns)
			{
				if (row2.ImageIndex < 0)
				{
					row2.ImageIndex = 1042;
				}
			}
			if (columns != null && columns.Count > 0)
			{
				rows.Add(
					new Row
					{
						RowType = RowType.Separator
					}
				);
				rows.AddRange(columns);
			}
			return rows;
		}

		private List<Row> BuildCompositeColumnRows(IDeclaration declaration, Point position)
		{
			List<Row> rows = new List<Row>();
			ICompositeDeclaration composite = declaration as ICompositeDeclaration;
			// Variables and parameters list the members of their type declaration when it is
			// composite, and their own members otherwise.
			if (declaration.Type == DeclarationType.Variable || declaration.Type == DeclarationType.Parameter)
			{
				ITypedDeclaration typedDecl = composite as ITypedDeclaration;
				if (typedDecl != null && typedDecl.TypeDeclaration != null)
				{
					composite = typedDecl.TypeDeclaration as ICompositeDeclaration ?? composite;
				}
			}
			IList<IDeclaration> columns = composite.Members.GetMembersOfType(DeclarationType.Column);
			IList<IDeclaration> indexMembers = composite.Members.GetMembersOfType(DeclarationType.Index);
			IList<IDeclaration> fkMembers = composite.Members.GetMembersOfType(DeclarationType.ForeignKey);
			IDefaultNameMap owners = _environment.GetDefaultOwners(position);
			foreach (IDeclaration column in columns)
			{
				// Each column is resolved before its row is built so that references have their
				// target and data type available.
				_resolver.Resolve(column, owners, false, null);
				rows.Add(BuildColumnRow(column, indexMembers, fkMembers));
			}
			return rows;
		}

		/// <summary>
		/// Each parameter row takes the parameter's own image and overlay; a declaration that is
		/// not composite yields an empty list.
		/// </summary>
		private List<Row> BuildFunctionDeclarationRows(IDeclaration declaration)
		{
			List<Row> rows = new List<Row>();
			if (declaration is ICompositeDeclaration composite)
			{
				foreach (ParameterDeclaration parameter in composite.GetParameters())
				{
					Row row = BuildParameterRow(parameter);
					row.ImageIndex = ((Declaration)parameter).ImageIndex;
					row.OverlayIndex = ((Declaration)parameter).OverlayIndex;
					rows.Add(row);
				}
			}
			return rows;
		}

		private List<Row> BuildTableValuedDeclarationRows(IDeclaration declaration, Point position)
		{
			List<Row> columns = new List<Row>();
			if (declaration is ICompositeDeclaration composite)
			{
				IList<IDeclaration> members = composite.Members.GetMembersOfType(DeclarationType.Column);
				IList<IDeclaration> indexMembers = composite.Members.GetMembersOfType(DeclarationType.Index);
				// Foreign keys are matched here by mask, while the column and index lists match
				// the exact type.
				IList<IDeclaration> fkMembers = composite.Members.GetMembersByMask(DeclarationType.ForeignKey);
				IDefaultNameMap owners = _environment.GetDefaultOwners(position);
				foreach (IDeclaration member in members)
				{
					_resolver.Resolve(member, owners, false, null);
					Row row = BuildColumnRow(member);
					row.ImageIndex = GetImageIndex(member, indexMembers, fkMembers);
					columns.Add(row);
				}
			}
			return columns;
		}

		/// <summary>
		/// Maps a direction to its display text; ReturnValue and any other direction throw
		/// InvalidOperationException.
		/// </summary>
		private string GetDirectionName(ParameterDirection direction)
		{
			string result;
			switch (direction)
			{
			case ParameterDirection.Input:
				result = "INPUT";
				break;
			case ParameterDirection.InputOutput:
				result = "IN OUT";
				break;
			case ParameterDirection.Output:
				result = "OUTPUT";
				break;
			default:
				throw new InvalidOperationException();
			}
			return result;
		}

		/// <summary>
		/// The three cells are the parameter text in code color, then the data type and the
		/// direction in keyword color.
		/// </summary>
		private Row BuildParameterRow(ParameterDeclaration parameter)
		{
			return new Row
			{
				Cells = new List<Cell>
				{
					new Cell(((Declaration)parameter).Text, ((Declaration)parameter).ImageIndex, _codeColor),
					new Cell(_renderer.GetDataTypeString(parameter), -1, _keywordColor),
					new Cell(GetDirectionName(parameter.Direction), -1, _keywordColor)
				}
			};
		}

		private Row BuildColumnRow(IDeclaration column, IList<IDeclaration> indexMembers, IList<IDeclaration> fkMembers)
		{
			Row row = BuildColumnRow(column);
			row.ImageIndex = GetImageIndex(column, indexMembers, fkMembers);
			return row;
		}

		/// <summary>
		/// Subqueries always count as table sources. For other composites, a reference is tested by
		/// its referenced type (foreign keys by their own type) against the server's table-source
		/// type mask.
		/// </summary>
		private bool IsTableSourceDeclaration(IDeclaration declaration)
		{
			if (declaration is SubqueryReferenceDeclaration)
			{
				return true;
			}
			if (declaration is ICompositeDeclaration)
			{
				IDeclarationReference reference = declaration as IDeclarationReference;
				return (((reference != null && reference.Type != DeclarationType.ForeignKey) ? reference.ReferencedType : declaration.Type) & _iocContainer.Resolve<IServerTypesTree>().TableSourceTypes) != DeclarationType.None;
			}
			return false;
		}

		/// <summary>
		/// Returns the key image for a column. The shared predicate checks the columns of a foreign
		/// key or an index, and any member that is not a foreign key is cast to IndexDeclaration.
		/// Names are compared ignoring case and quotes.
		/// </summary>
		private int GetImageIndex(IDeclaration column, IList<IDeclaration> indexMembers, IList<IDeclaration> fkMembers)
		{
			int result = -1;
			Predicate<IDeclaration> belongsToIndex = delegate (IDeclaration declaration)
			{
				IForeignKey foreignKey = declaration as IForeignKey;
				IList<string> columnNames = (foreignKey != null) ? foreignKey.Columns : ((IndexDeclaration)declaration).Columns;
				return columnNames.Any((string columnName) => _nameConverter.Compare(column.Name, columnName, ValidateOptions.IgnoreCase | ValidateOptions.IgnoreQuotes) == 0);
			};
			bool hasFkReference = Algorithms.Exists(fkMembers, belongsToIndex);
			// Only the first index that contains the column is used.
			int idx = Algorithms.FindFirstIndexWhere(indexMembers, belongsToIndex);
			if (idx >= 0)
			{
				IndexDeclaration index = (IndexDeclaration)indexMembers[idx];
				// When the column is both in an index and in a foreign key, the image is 3905 for
				// a primary key, 3906 for a unique constraint and 1015 otherwise; index-only
				// columns take the index's image, foreign-key-only columns get 1015, and -1 means
				// neither.
				if (hasFkReference)
				{
					if (index.IsPrimaryKey)
					{
						result = 3905;
					}
					else if (index.IsUniqueConstraint)
					{
						result = 3906;
					}
					else
					{
						result = 1015;
					}
				}
				else
				{
					result = ((Declaration)index).ImageIndex;
				}
			}
			else if (hasFkReference)
			{
				result = 1015;
			}
			return result;
		}

		/// <summary>
		/// Always adds the name cell. It adds the data type and flag cells only when the column, or
		/// the target of a resolved reference, is a ColumnDeclaration with type info.
		/// </summary>
		private Row BuildColumnRow(IDeclaration column)
		{
			Row row = new Row();
			row.Cells = new List<Cell>
			{
				new Cell(_formatter.FormatWord(column.Name, "TextCase_Identifier"), -1, _codeColor)
			};
			ColumnDeclaration columnDeclaration = column as ColumnDeclaration;
			IDeclarationReference reference = null;
			if (columnDeclaration == null)
			{
				IDeclarationReference r = column as IDeclarationReference;
				reference = r;
				if (r != null && reference.State == ReferenceState.Resolved)
				{
					columnDeclaration = reference.ReferencedDeclaration as ColumnDeclaration;
				}
			}
			if (columnDeclaration != null && columnDeclaration.DataTypeInfo != null)
			{
				string dataTypeString = _renderer.GetDataTypeString(columnDeclaration);
				row.Cells.Add(new Cell(dataTypeString, -1, _dataTypeColor));
				string flagString = GetFlagString(columnDeclaration);
				if (!string.IsNullOrEmpty(flagString))
				{
					row.Cells.Add(new Cell(flagString, -1, _keywordColor));
				}
			}
			return row;
		}

		/// <summary>
		/// The keyword text is added when IsNullable is unsupported or false. "identity" is used
		/// when IsIdentity is supported and true, and "not null" otherwise; when IsNullable is true
		/// the result is empty, even for an identity column.
		/// </summary>
		private string GetFlagString(ColumnDeclaration column)
		{
			string result = string.Empty;
			bool isNullable = !column.Properties.IsPropertySupported("IsNullable") || !column.Properties.GetProperty<bool>("IsNullable");
			bool isIdentity = column.Properties.IsPropertySupported("IsIdentity") && column.Properties.GetProperty<bool>("IsIdentity");
			if (isNullable)
			{
				result = (isIdentity ? _formatter.FormatWord("identity", "TextCase_Keyword") : _formatter.FormatWord("not null", "TextCase_Keyword"));
			}
			return result;
		}

		/// <summary>
		/// Reads the Code, DataType, Function and Keyword colors from the text font-color options.
		/// Any failure, such as a missing key or a wrong cast, is traced and rethrown, so BuildData
		/// fails rather than keeping the earlier colors.
		/// </summary>
		private void UpdateColors()
		{
			try
			{
				SortedList<string, ColoredElement> textColors = (SortedList<string, ColoredElement>)ServiceManager.Options.GetValue("Text", "FontColorsOptions");
				TextElement textEl = (TextElement)textColors["Code"];
				_codeColor = textEl.ForeColor;
				textEl = (TextElement)textColors["DataType"];
				_dataTypeColor = textEl.ForeColor;
				textEl = (TextElement)textColors["Function"];
				_functionColor = textEl.ForeColor;
				textEl = (TextElement)textColors["Keyword"];
				_keywordColor = textEl.ForeColor;
			}
			catch (Exception ex)
			{
				Tracer.WriteException(ex);
				throw;
			}
		}
	}
}
