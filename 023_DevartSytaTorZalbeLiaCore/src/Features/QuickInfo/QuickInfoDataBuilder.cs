/*
 * Builds the view model for a quick-info tooltip, either from a declaration found in the
 * repository or from a code-snippet completion item. The public BuildData entry first refreshes
 * the editor colors from the text options. It then follows mapped-object references to their
 * target and fills a caption marked up with <b> and <color=r, g, b> tags, along with an engine
 * name, a description, values read from declaration properties, and a list of rows. Declaration
 * type decides where the rows come from: a single reference-text cell, a column table built by the
 * nested Table class, a stored routine's parameters plus its result columns, one parameter row, or
 * constraint source text. Names are regenerated through the name generator so their quoting is
 * kept, and cased by the code formatter's options. The color fields are shared state: UpdateColors
 * writes them, and the caption and row builders read them.
 */
using Devart.Shell.Drawing;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text;
using Wintellect.PowerCollections;
using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Core.Features.CodeSnippets;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Generators;
using Devart.Shell;
using Devart.Shell.Common;
using Cell = Devart.SytaTor.ZalbeLia.Core.Features.QuickInfo.Cell;
using ColoredElement = Devart.Shell.Common.ColoredElement;
using Devart.SytaTor.CodeDom;

namespace Devart.SytaTor.ZalbeLia.Core.Features.QuickInfo
{
    public class QuickInfoDataBuilder
    {
        private readonly IIocContainer container;
        private readonly ISchemaObjectNameConverter nameConverter;
        private readonly Common.Generators.NameGenerator nameGenerator;
        private readonly IDeclarationRenderer declarationRenderer;
        private readonly ICodeFormatter codeFormatter;
        /// <summary>
        /// Fixed images used by GetColumnImage when a column appears in both an index and a
        /// constraint entry. They are static, so every builder instance shares them.
        /// </summary>
        private static readonly Devart.Windows.Forms.Drawing.ImageResource NotNullImage = new ImageDescriptor(1015);
        private static readonly Devart.Windows.Forms.Drawing.ImageResource PrimaryKeyImage = new ImageDescriptor(3905);
        private static readonly Devart.Windows.Forms.Drawing.ImageResource UniqueKeyImage = new ImageDescriptor(3906);
        /// <summary>
        /// These hold the colors read by UpdateColors at the start of the public BuildData. Until
        /// the first such call they keep the default Color value.
        /// </summary>
        private Color keywordColor;
        private Color funcColor;
        private Color dataTypeColor;
        private Color stringColor;
        private Color textColor;

        /// <summary>
        /// Reduce step for GetHugestImplementation. It returns whichever declaration has more
        /// Parameter members. On a tie declaration1 wins, so Aggregate keeps the earliest overload
        /// with the highest count: for counts 2, 3, 3 it keeps the first overload with 3.
        /// </summary>
        internal static ICompositeDeclaration GetHigherMembersDeclaration(ICompositeDeclaration declaration1, ICompositeDeclaration declaration2)
        {
            return declaration2.Members.GetMembersCount(DeclarationType.Parameter) > declaration1.Members.GetMembersCount(DeclarationType.Parameter) ? declaration2 : declaration1;
        }

        /// <summary>
        /// All services except one are resolved once here. The container is kept because
        /// HasSourceReference resolves IServerTypesTree on every call.
        /// </summary>
        public QuickInfoDataBuilder(IIocContainer container)
        {
            this.container = container;
            nameConverter = container.Resolve<ISchemaObjectNameConverter>();
            codeFormatter = container.Resolve<ICodeFormatter>();
            declarationRenderer = container.Resolve<IDeclarationRenderer>();
            nameGenerator = container.Resolve<Common.Generators.NameGenerator>();
        }

        /// <summary>
        /// Colors are refreshed before anything else so the caption and rows use the current
        /// font-color options. A null result gives the shared Incomplete model when the repository
        /// reports incomplete information, and null (no tooltip) otherwise.
        /// </summary>
        public QuickInfoViewModel BuildData(IRepositorySearchResult<IDeclaration> result, Point position)
        {
            UpdateColors();
            var declaration = result.Result;
            if (declaration == null)
            {
                return result.IncompleteInfo.IsIncomplete ? QuickInfoViewModel.Incomplete : null;
            }

            return BuildData(declaration, position);
        }

        /// <summary>
        /// Returns null when the CodeSnippets feature is unavailable, or when the item is neither a
        /// CodeSnippet nor a CodeSnippetWrapper. A wrapper is unwrapped to its Snippet. This path
        /// does not call UpdateColors, so snippet rows use the textColor left by the last BuildData
        /// call.
        /// </summary>
        public QuickInfoViewModel BuildSnippetData(ICompletionItem snippetItem)
        {
            if (!ServiceManager.Features.IsAvailable("CodeSnippets"))
            {
                return null;
            }

            var snippet = snippetItem as CodeSnippet;
            if (snippet == null)
            {
                var wrapper = snippetItem as CodeSnippetWrapper;
                if (wrapper == null)
                {
                    return null;
                }
                return BuildSnippetData(wrapper.Snippet);
            }
            return BuildSnippetData(snippet);
        }

        private QuickInfoViewModel BuildData(IDeclaration declaration, Point c)
        {
            // A mapped object is shown as the declaration it refers to, so the tooltip describes
            // the target rather than the mapping. The loop ends when it reaches a declaration whose
            // type is not a mapped object, or a mapping whose target did not resolve (no tooltip).
            if ((declaration.Type & DeclarationType.MappedObjects) != 0)
            {
                // The cast relies on every declaration with a mapped-object type bit also being an
                // IDeclarationReference.
                var reference = (IDeclarationReference)declaration;
                if (reference.ReferencedDeclaration == null)
                {
                    return null;
                }
                return BuildData(reference.ReferencedDeclaration, c);
            }
            // Every non-mapped declaration that reaches this point must also be an
            // ICompletionItem, because its Image and Overlay feed the tooltip.
            var item = (ICompletionItem)declaration;

            // A select-list alias gets only its image, overlay and type-string caption. It has no
            // description, rows or row count.
            if (declaration.Type == DeclarationType.SelectListAlias)
            {
                var data = new QuickInfoViewModel
                {
                    Image = item.Image,
                    Overlay = item.Overlay,
                    Caption = declarationRenderer.GetTypeString(declaration, true)
                };
                return data;
            }

            // Columns use the fixed column image instead of the item's own. RowCount is -1 when
            // the property is unsupported, so that 0 stays a real row count. HtmlDescription
            // starts with the spatial reference organization, or an empty string when that
            // property is unsupported.
            var result = new QuickInfoViewModel
            {
                Image = declaration.Type == DeclarationType.Column ? ColumnDeclaration.ColumnImage : item.Image,
                Overlay = item.Overlay,
                Caption = GetCaption(declaration),
                Engine = GetEngine(declaration),
                Description = GetDescription(declaration),
                DataTable = GetDataTable(declaration),
                IsComposite = IsComposite(declaration),
                RowCount = declaration.CheckPropertyStatus("RowCount", PropertyStatus.Supported) ? declaration.GetProperty<long>("RowCount") : -1L,
                HtmlDescription = declaration.CheckPropertyStatus("SpatialReferenceSystemOrganization",
                    PropertyStatus.Supported)
                    ? declaration.GetProperty<string>("SpatialReferenceSystemOrganization")
                    : string.Empty,
            };
            // The spatial reference description is appended straight after the organization text,
            // with no separator added here. It contributes an empty string when unsupported.
            result.HtmlDescription += declaration.CheckPropertyStatus("SpatialReferenceSystemDescription",
                PropertyStatus.Supported)
                ? declaration.GetProperty<string>("SpatialReferenceSystemDescription")
                : string.Empty;

            return result;
        }

        /// <summary>
        /// The tooltip for a snippet shows its shortcut as the caption, its description, and one
        /// row per code line.
        /// </summary>
        private QuickInfoViewModel BuildSnippetData(CodeSnippet snippet)
        {
            var data = new QuickInfoViewModel
            {
                Image = snippet.Image,
                Overlay = snippet.Overlay,
                Caption = snippet.Shortcut,
                Description = snippet.Description,
                DataTable = GetDataTable(snippet)
            };
            return data;
        }

        private List<Row> GetDataTable(CodeSnippet snippet)
        {
            var result = new List<Row>();
            // Carriage returns are removed before splitting on line feeds, so CRLF and LF text
            // give the same lines. Empty lines are skipped: "a\r\n\r\nb" gives two rows, "a" and
            // "b". A line holding only spaces is kept, because IsNullOrEmpty does not trim.
            var codeLines = snippet.Code.Replace("\r", "").Split('\n');
            foreach (var code in codeLines)
            {
                if (string.IsNullOrEmpty(code))
                {
                    continue;
                }

                var row = new Row
                {
                    Cells = new List<Cell>
                            {
                                new Cell(code, null, textColor)
                            }
                };
                result.Add(row);
            }

            return result;
        }

        /// <summary>
        /// The first matching case decides the caption, in this order: table source references,
        /// functions with a return type, table-valued functions, typed variables, constants and
        /// cursor parameters, resolved synonyms, and resolved transactions. Anything else gets the
        /// full name.
        /// </summary>
        private string GetCaption(IDeclaration declaration)
        {
            var reference = declaration as IDeclarationReference;
            // reference is computed once here and reused by the synonym and transaction cases
            // below. Those cases need it to be non-null.
            if (reference != null && (declaration.Type & DeclarationType.TableSourceReferences) != 0)
            {
                return FormatTableSourceReference(reference);
            }

            var typedDeclaration = declaration as ITypedDeclaration;
            if (typedDeclaration != null)
            {
                // Only these three function types get a "returns" suffix. Other typed declarations
                // fall through to the later cases. When the type string is null or empty, the
                // caption is just the full name.
                if (declaration.Type == DeclarationType.Function
                    || declaration.Type == DeclarationType.BuiltInFunction
                    || declaration.Type == DeclarationType.BuiltInTableFunction)
                {
                    var typeInfo = typedDeclaration.DataTypeInfo;
                    var typeString = typeInfo != null ? typeInfo.GetTypeString(codeFormatter) : null;
                    return string.Format(
                        CultureInfo.InvariantCulture,
                        "{0}{1}",
                        GetFullName(declaration),
                        !string.IsNullOrEmpty(typeString) ? string.Format(CultureInfo.InvariantCulture, " returns <color={0}, {1}, {2}>{3}</color>", funcColor.R, funcColor.G, funcColor.B, typeString) : string.Empty);
                }
            }

            // A table-valued function always shows the literal return type "table", in the
            // function color.
            if (declaration.Type == DeclarationType.TableValuedFunction)
            {
                return string.Format(
                    CultureInfo.InvariantCulture,
                    "{0}{1}",
                    GetFullName(declaration),
                    string.Format(" returns <color={0}, {1}, {2}>{3}</color>", funcColor.R, funcColor.G, funcColor.B, "table"));
            }

            // A variable, constant or cursor parameter without type information falls through, and
            // usually ends up with the full name.
            if (declaration.Type == DeclarationType.Variable
                || declaration.Type == DeclarationType.Constant
                || declaration.Type == DeclarationType.CursorParameter)
            {
                var typedDecl = declaration as ITypedDeclaration;
                if (typedDecl != null && typedDecl.DataTypeInfo != null)
                {
                    return string.Format(
                        CultureInfo.InvariantCulture,
                        "{0} <color={1}, {2}, {3}>{4}</color>",
                        GetFullName(declaration),
                        dataTypeColor.R, dataTypeColor.G, dataTypeColor.B,
                        typedDecl.DataTypeInfo.GetTypeString());
                }
            }

            // The synonym's own name is shown bold with its parent. The target follows in
            // parentheses through GetNamePart, without bold but with the target's type string and
            // details.
            if (declaration.Type == DeclarationType.Synonym && reference?.ReferencedDeclaration != null)
            {
                var sb = new StringBuilder(GetNameWithParent(declaration, true));
                sb.AppendFormat(" ({0})", GetNamePart(reference.ReferencedDeclaration, false));
                return sb.ToString();
            }

            // A resolved transaction takes the caption of the declaration it refers to, which may
            // recurse again. An unresolved one gets its own full name.
            if (declaration.Type == DeclarationType.Transaction && reference?.ReferencedDeclaration != null)
            {
                return GetCaption(reference.ReferencedDeclaration);
            }
            else
            {
                return GetFullName(declaration);
            }
        }

        /// <summary>
        /// A subquery shows its name and a type string. That type string becomes "SubQuery" for
        /// aliases, or when the renderer reports the Unknown glossary text. A resolved reference
        /// with a target is filled into the renderer's TableAliasFormat. The format gets the
        /// keyword color components, the target name with its parent, the alias as written, and the
        /// target type string. Any other reference gets its full name.
        /// </summary>
        private string FormatTableSourceReference(IDeclarationReference reference)
        {
            if (reference is SubqueryReferenceDeclaration)
            {
                var typeString = declarationRenderer.GetTypeString(reference.Type, true);
                if (reference.Type == DeclarationType.Alias ||
                    string.Compare(typeString, GlossaryRes.Unknown) == 0)
                    typeString = "SubQuery";
                return string.Format(CultureInfo.InvariantCulture, "{0} ({1})", GetNameWithParent(reference, true), typeString);
            }

            if (reference.State == ReferenceState.Resolved)
            {
                var declaration = reference.ReferencedDeclaration;
                if (declaration != null)
                {
                    // The reference's own quoted name is cased with the alias text case for
                    // aliases, and with the identifier case otherwise.
                    var actualName = codeFormatter.FormatWord((GetActualQuotedName(reference)), reference.Type == DeclarationType.Alias ? "TextCase_Alias" : "TextCase_Identifier");
                    return string.Format(CultureInfo.InvariantCulture, declarationRenderer.GetRenderString(DeclarationRenderString.TableAliasFormat), keywordColor.R, keywordColor.G, keywordColor.B, GetNameWithParent(declaration, true), actualName, declarationRenderer.GetTypeString(declaration.Type, true));
                }
            }
            return GetFullName(reference);
        }

        /// <summary>
        /// Regenerates the declaration's name, setting ForceQuote when the stored name is already
        /// quoted. This way a quoted identifier keeps its quotes in the tooltip.
        /// </summary>
        private string GetActualQuotedName(IDeclaration declaration)
        {
            var result = new GenerationSettings();
            result["ForceQuote"] = nameConverter.IsQuoted(declaration.Name);
            return nameGenerator.GenerateDeclaration(declaration, result).Text;
        }

        private string GetFullName(IDeclaration declaration)
        {
            return GetNamePart(declaration, true);
        }

        /// <summary>
        /// Adds the type string in parentheses, and " DISABLED" when the IsDisabled property is
        /// true, to the name with its parent. Multi-columns and join conditions skip both. Details,
        /// when not null, are added after " - " for every type. useEquials decides whether the name
        /// is wrapped in &lt;b&gt;.
        /// </summary>
        private string GetNamePart(IDeclaration declaration, bool useEquials)
        {
            var sb = new StringBuilder(GetNameWithParent(declaration, useEquials));
            if (declaration.Type != DeclarationType.MultiColumn && declaration.Type != DeclarationType.JoinCondition)
            {
                var typeString = declarationRenderer.GetTypeString(declaration, true);
                if (!string.IsNullOrEmpty(typeString))
                {
                    sb.AppendFormat(" ({0})", typeString);
                }
                if (declaration.GetProperty<bool>("IsDisabled"))
                {
                    sb.Append(" DISABLED");
                }
            }
            var details = declaration.Details;
            if (details != null)
            {
                sb.AppendFormat(" - {0}", details);
            }
            return sb.ToString();
        }

        /// <summary>
        /// A parent prefix with a trailing dot is added unless one of these holds: the item sets
        /// ExcludeParentName, the parent is an invisible ScriptVirtualOwner, the parent has no
        /// name, or the parent is an unnamed query. The parent always uses identifier case. Join
        /// conditions, join clauses and multi-columns show their raw Name. Other declarations are
        /// regenerated and cased by GetTextCase. An empty name leaves only the prefix, or an empty
        /// string.
        /// </summary>
        private string GetNameWithParent(IDeclaration declaration, bool useEquials)
        {
            var sb = new StringBuilder();
            var parent = declaration.Parent;
            var ctItem = declaration as ICompletionItem;
            if (ctItem == null || !ctItem.Options.HasFlag(CompletionTextOptions.ExcludeParentName))
            {
                if (parent != null)
                {
                    if (!(parent is ScriptVirtualOwner) || !((ScriptVirtualOwner) parent).Invisible)
                    {
                        if (!string.IsNullOrEmpty(parent.Name) && (parent.Type & DeclarationType.UnnamedQuery) == 0)
                        {
                            sb.AppendFormat("{0}.", codeFormatter.FormatWord(GetActualQuotedName(parent), "TextCase_Identifier"));
                        }
                    }
                }
            }
            if (!string.IsNullOrEmpty(declaration.Name))
            {
                var actualName = declaration.Type != DeclarationType.JoinCondition && declaration.Type != DeclarationType.JoinClause && declaration.Type != DeclarationType.MultiColumn
                                     ? codeFormatter.FormatWordCase((GetActualQuotedName(declaration)), GetTextCase(declaration))
                                     : declaration.Name;
                sb.AppendFormat(useEquials ? "<b>{0}</b>" : "{0}", actualName);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Picks the text case in this order. A function with OnlyOriginalCase keeps its written
        /// case. Then come built-in functions, system data types and column aliases. Next, anything
        /// that is neither a user variable nor a parameter gets identifier case, and the rest get
        /// variable case. A parameter therefore uses TextCase_Variable.
        /// </summary>
        private TextCase GetTextCase(IDeclaration declaration)
        {
            var scalarParameter = declaration as FunctionDeclaration;
            return scalarParameter != null && scalarParameter.OnlyOriginalCase
                ? TextCase.WrittenCase
                : declaration.Type == DeclarationType.BuiltInFunction
                      ? (TextCase)codeFormatter.Options.GetValue("TextCase_Builtin")
                      : (declaration.Type & DeclarationType.SystemDataTypes) != 0
                            ? (TextCase)codeFormatter.Options.GetValue("TextCase_DataType")
                            : (declaration.Type & DeclarationType.ColumnAlias) != 0
                                  ? (TextCase)codeFormatter.Options.GetValue("TextCase_Alias")
                                  : ((declaration.Type & DeclarationType.UserVariable) == 0 &&
                                        (declaration.Type & DeclarationType.Parameters) == 0)
                                        ? (TextCase)codeFormatter.Options.GetValue("TextCase_Identifier")
                                        : (TextCase)codeFormatter.Options.GetValue("TextCase_Variable");
        }

        /// <summary>
        /// Returns the Engine property wrapped in &lt;b&gt;. It returns null when the declaration
        /// has no properties, when the property is unsupported, or when the value is empty, so the
        /// view can omit the line.
        /// </summary>
        private string GetEngine(IDeclaration declaration)
        {
            var engine = declaration.Properties != null && declaration.Properties.IsPropertySupported("Engine") ? declaration.Properties.GetProperty<string>("Engine") : null;
            return string.IsNullOrEmpty(engine) ? null : string.Format("<b>{0}</b>", engine);
        }

        /// <summary>
        /// A declaration's own non-empty description wins. If it is empty and the declaration is a
        /// reference, the target's description is used, and that may itself be null or empty. An
        /// unresolved reference gives an empty string. A non-reference returns its own value, which
        /// may be null.
        /// </summary>
        private string GetDescription(IDeclaration declaration)
        {
            var description = declaration.Description;
            if (string.IsNullOrEmpty(description))
            {
                var reference = declaration as IDeclarationReference;
                if (reference != null)
                {
                    var referencedDeclaration = reference.ReferencedDeclaration;
                    if (referencedDeclaration == null)
                    {
                        return string.Empty;
                    }
                    return referencedDeclaration.Description;
                }
            }
            return description;
        }

        /// <summary>
        /// Every declaration type other than Database is reported as composite.
        /// </summary>
        private bool IsComposite(IDeclaration declaration)
        {
            return declaration.Type != DeclarationType.Database;
        }

        /// <summary>
        /// The first matching case decides the rows. The result is null when no case applies, for
        /// example a constraint without source text, or a column whose parent is a select-list
        /// alias. Null here is distinct from an empty list.
        /// </summary>
        private List<Row> GetDataTable(IDeclaration declaration)
        {
            List<Row> result = null;

            // Macro variables and column aliases that are references show their reference text as
            // one cell. If they are not references, they fall through to the checks below.
            if (declaration.Type == DeclarationType.MacrosVariable ||
                declaration.Type == DeclarationType.ColumnAlias)
            {
                var reference = declaration as IDeclarationReference;
                if (reference != null)
                {
                    var cell = new Cell(reference.ReferenceText, null);
                    result = new List<Row>
                    {
                        new Row {Cells = new List<Cell> {cell}},
                    };
                    return result;
                }
            }

            // Table-valued and built-in table functions are kept out of this branch even when they
            // have a table source, which leaves them to the stored-routine check.
            if ((declaration.Type & (DeclarationType.TableValuedFunction | DeclarationType.BuiltInTableFunction)) == 0
                && (HasSourceReference(declaration) || declaration.Type == DeclarationType.MultiColumn))
            {
                result = FillCompositeTableValue(declaration);
            }
            else if ((DeclarationType.StoredRoutine & declaration.Type) != 0)
            {
                result = FillStoredRoutineTableValue(declaration);
            }
            else if (declaration.Type == DeclarationType.Column)
            {
                var columnsParent = declaration.Parent as ICompositeDeclaration;
                // For a single column, only that column is rendered. The parent's indexes and
                // foreign keys are still passed so the column gets its key image.
                if (columnsParent != null && columnsParent.Type != DeclarationType.SelectListAlias)
                {
                    var indexes = columnsParent.Members.GetMembersOfType(DeclarationType.Index);
                    var constraints = columnsParent.Members.GetMembersOfType(DeclarationType.ForeignKey);
                    result = GetTable(new List<IDeclaration> { declaration }, indexes, constraints, columnsParent.Members.SyncRoot)
                        .ToTableValue(declaration.Type, textColor, dataTypeColor, keywordColor, stringColor).ToList();
                }
            }
            else if (declaration.Type == DeclarationType.Parameter)
            {
                result = new List<Row> { GetParameterTableValue((ParameterDeclaration)declaration) };
            }
            else if ((declaration.Type & DeclarationType.Constraints) != 0)
            {
                // A constraint shows its SourceText as one cell, when that text is present.
                var sourceText = declaration.GetProperty<string>("SourceText");
                if (!string.IsNullOrEmpty(sourceText))
                {
                    result = new List<Row> { new Row { Cells = new List<Cell> { new Cell(sourceText, null) } } };
                }
            }
            return result;
        }

        /// <summary>
        /// Parameter rows come from the largest overload. Next come result columns, taken from the
        /// routine's type declaration when that is a Variable (one level of indirection), and from
        /// the routine itself otherwise. Result columns without an image get the column image. The
        /// separator row is added only when at least one result column exists.
        /// </summary>
        private List<Row> FillStoredRoutineTableValue(IDeclaration declaration)
        {
            var result = GetParameters(declaration);

            var argDecl = declaration;
            var typedDecl = declaration as ITypedDeclaration;
            if (typedDecl != null && typedDecl.TypeDeclaration != null && typedDecl.TypeDeclaration.Type == DeclarationType.Variable)
            {
                // The cast requires the Variable type declaration to be an ITypedDeclaration. Its
                // own type declaration is then used as the shape of the result.
                argDecl = ((ITypedDeclaration)typedDecl.TypeDeclaration).TypeDeclaration;
            }
            var resultDeclaration = FillTypeTableValue(argDecl);
            // FillTypeTableValue returns an empty list, not null, for non-composite declarations.
            // So this loop runs before the count check without trouble.
            foreach (var row in resultDeclaration)
            {
                if (row.Image == null)
                {
                    row.Image = ColumnDeclaration.ColumnImage;
                }
            }
            if (resultDeclaration != null && resultDeclaration.Count > 0)
            {
                result.Add(new Row() { RowType = RowType.Separator });
                result.AddRange(resultDeclaration);
            }
            return result;
        }

        /// <summary>
        /// A variable or parameter whose type declaration is composite shows the columns of that
        /// type. Otherwise the declaration's own members are used. compositeDecl is used without a
        /// null check, and the HasSourceReference route passes only composite declarations.
        /// </summary>
        private List<Row> FillCompositeTableValue(IDeclaration declaration)
        {
            var compositeDecl = declaration as ICompositeDeclaration;
            if (compositeDecl != null && (compositeDecl.Type == DeclarationType.Variable || compositeDecl.Type == DeclarationType.Parameter))
            {
                var tTypedDecl = compositeDecl as ITypedDeclaration;
                if (tTypedDecl != null && tTypedDecl.TypeDeclaration != null)
                {
                    // If the type declaration is not composite, the variable or parameter itself
                    // is kept.
                    compositeDecl = tTypedDecl.TypeDeclaration as ICompositeDeclaration ?? compositeDecl;
                }
            }

            var columns = compositeDecl.Members.GetMembersOfType(DeclarationType.Column);
            var indexes = compositeDecl.Members.GetMembersOfType(DeclarationType.Index);
            var constraints = compositeDecl.Members.GetMembersOfType(DeclarationType.ForeignKey);
            // declaration.Type is passed instead of the type's own type, so a column label image
            // is suppressed only when the tooltip is for a Column.
            return GetTable(columns, indexes, constraints, compositeDecl.Members.SyncRoot)
                .ToTableValue(declaration.Type, textColor, dataTypeColor, keywordColor, stringColor).ToList();
        }

        /// <summary>
        /// Builds column rows for any composite declaration. Non-composites give an empty list.
        /// </summary>
        private List<Row> FillTypeTableValue(IDeclaration declaration)
        {
            var compositeDecl = declaration as ICompositeDeclaration;
            if (compositeDecl != null)
            {
                var columns = compositeDecl.Members.GetMembersOfType(DeclarationType.Column);
                var indexes = compositeDecl.Members.GetMembersOfType(DeclarationType.Index);
                var constraints = compositeDecl.Members.GetMembersByMask(DeclarationType.ForeignKey);
                return GetTable(columns, indexes, constraints, compositeDecl.Members.SyncRoot)
                    .ToTableValue(declaration.Type, textColor, dataTypeColor, keywordColor, stringColor).ToList();
            }
            return new List<Row>();
        }

        /// <summary>
        /// Columns are iterated while holding the member collection's SyncRoot. GetColumnImage also
        /// reads the index and constraint lists inside the same lock.
        /// </summary>
        private Table GetTable(IList<IDeclaration> columns, IList<IDeclaration> indexes, IList<IDeclaration> constraints, object lockObject)
        {
            var table = new Table(codeFormatter, declarationRenderer);
            lock (lockObject)
            {
                foreach (var declaration in columns)
                {
                    var declImage = GetColumnImage(declaration, indexes, constraints);
                    table.AddField(GetActualQuotedName(declaration), declaration, declImage);
                }
            }
            return table;
        }

        /// <summary>
        /// Each row takes the parameter's own image and overlay. A non-composite declaration gives
        /// an empty list.
        /// </summary>
        private List<Row> GetParameters(IDeclaration declaration)
        {
            var result = new List<Row>();
            var parentDeclaration = declaration as ICompositeDeclaration;
            if (parentDeclaration != null)
            {
                var parameters = GetHugestImplementation(parentDeclaration).GetParameters();
                foreach (var parameter in parameters)
                {
                    // Every parameter returned by GetParameters must be a ParameterDeclaration for
                    // this cast.
                    var tvRow = GetParameterTableValue((ParameterDeclaration)parameter);
                    tvRow.Image = parameter.Image;
                    tvRow.Overlay = parameter.Overlay;
                    result.Add(tvRow);
                }
            }
            return result;
        }

        /// <summary>
        /// Overloads are the members that have the same type as the container. If there are none,
        /// the container itself is used. Aggregate has no seed, so it needs at least one composite
        /// overload among them.
        /// </summary>
        private ICompositeDeclaration GetHugestImplementation(ICompositeDeclaration compositeDecl)
        {
            var overloads = compositeDecl.Members.GetMembersOfType(compositeDecl.Type);
            if (!overloads.Any())
            {
                return compositeDecl;
            }
            return overloads.OfType<ICompositeDeclaration>().Aggregate(GetHigherMembersDeclaration);
        }

        /// <summary>
        /// Maps the three direction values to their display text. Any other value, such as
        /// ReturnValue, gives an empty string, and so an empty cell.
        /// </summary>
        private static string ParameterDirectionToString(ParameterDirection direction)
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
                    return string.Empty;
            }
        }

        /// <summary>
        /// A parameter row always has three cells: the parameter text, its data type string, and
        /// its direction.
        /// </summary>
        private Row GetParameterTableValue(ParameterDeclaration parameter)
        {
            var row = new Row
            {
                Cells = new List<Cell>
                {
                    new Cell(parameter.Text, null, textColor),
                    new Cell(declarationRenderer.GetDataTypeString(parameter), null, keywordColor),
                    new Cell(ParameterDirectionToString(parameter.Direction), null, keywordColor)
                }
            };
            return row;
        }

        /// <summary>
        /// Subqueries always count as table sources. For a composite, the type tested is the
        /// referenced type, for references other than foreign keys, or its own type otherwise. That
        /// type is checked against the server's table source types, with IsTableSource as a further
        /// test. Non-composites return false.
        /// </summary>
        private bool HasSourceReference(IDeclaration decl)
        {
            if (decl is SubqueryReferenceDeclaration)
            {
                return true;
            }
            if (decl is ICompositeDeclaration)
            {
                var reference = decl as IDeclarationReference;
                var type = reference != null && ((IDeclaration)reference).Type != DeclarationType.ForeignKey
                               ? reference.ReferencedType
                               : decl.Type;
                return (type & container.Resolve<IServerTypesTree>().TableSourceTypes) != 0
                    || container.Resolve<IServerTypesTree>().IsTableSource(decl); // a variable of a table type or with columns
            }
            return false;
        }

        /// <summary>
        /// Chooses a column's image. containsConstraint is true when any constraint entry lists the
        /// column, and i is the first index that lists it. When both match, the image is the
        /// primary key image, the unique image, or otherwise NotNullImage. An index match alone
        /// gives the index's own image, and a constraint match alone gives NotNullImage. Neither
        /// gives null. Names are compared ignoring case and quotes, so "[Id]" matches "id".
        /// </summary>
        private Devart.Windows.Forms.Drawing.ImageResource GetColumnImage(IDeclaration declaration, IList<IDeclaration> indexes, IList<IDeclaration> constraints)
        {
            Devart.Windows.Forms.Drawing.ImageResource image = null;
            bool containsConstraint = Algorithms.Exists(constraints, index =>
            {
                var key = index as IForeignKey;
                // Entries that are not IForeignKey are cast to IndexDeclaration, so each list may
                // mix both kinds.
                IList<string> columns = key != null ? key.Columns : ((IndexDeclaration)index).Columns;
                return columns.Any(columnName => nameConverter.Compare(declaration.Name, columnName, ValidateOptions.IgnoreCase | ValidateOptions.IgnoreQuotes) == 0);
            });
            var i = Algorithms.FindFirstIndexWhere(indexes, index =>
            {
                var key = index as IForeignKey;
                IList<string> columns = key != null ? key.Columns : ((IndexDeclaration)index).Columns;
                return columns.Any(columnName => nameConverter.Compare(declaration.Name, columnName, ValidateOptions.IgnoreCase | ValidateOptions.IgnoreQuotes) == 0);
            });
            if (i >= 0)
            {
                // The matched entry is cast to IndexDeclaration here to read its key flags and
                // image.
                var index = (IndexDeclaration)indexes[i];
                image = !containsConstraint ? index.Image : index.IsPrimaryKey ? QuickInfoDataBuilder.PrimaryKeyImage : index.IsUniqueConstraint ? UniqueKeyImage : NotNullImage;
            }
            else if (containsConstraint)
            {
                image = NotNullImage;
            }
            return image;
        }

        #region Nested type: Table

        /// <summary>
        /// Collects one Fields entry per column and turns the entries into rows. The optional cells
        /// (type, not null, label) are added to every row once any field has filled them, so all
        /// rows have the same number of cells.
        /// </summary>
        private class Table
        {
            #region Nested type: Fields

            public struct Fields
            {
                public Devart.Windows.Forms.Drawing.ImageResource Image { get; set; }
                public string Name { get; set; }
                public string Type { get; set; }
                public string NotNull { get; set; }
                public string Label { get; set; }
                public Devart.Windows.Forms.Drawing.ImageResource LabelImage { get; set; }
            }

            #endregion

            private readonly IList<Fields> elements = new List<Fields>();
            private readonly ICodeFormatter codeFormatter;
            private readonly IDeclarationRenderer declarationRenderer;
            /// <summary>
            /// Backing field for IsLabelFilled. The other two flags are auto-properties with the
            /// same role.
            /// </summary>
            private bool isLabelFilled;

            public Table(ICodeFormatter codeFormatter, IDeclarationRenderer declarationRenderer)
            {
                this.codeFormatter = codeFormatter;
                this.declarationRenderer = declarationRenderer;
            }

            private bool IsTypeFilled
            {
                get;
                set;
            }

            private bool IsNotNullFilled
            {
                get;
                set;
            }

            private bool IsLabelFilled
            {
                get
                {
                    return isLabelFilled;
                }
                set
                {
                    isLabelFilled = value;
                }
            }

            /// <summary>
            /// The name gets identifier case. A resolved reference to a column takes its details
            /// from the referenced column. A field without a column or type information keeps only
            /// its name and image, and leaves every fill flag unchanged.
            /// </summary>
            public void AddField(string name, IDeclaration declaration, Devart.Windows.Forms.Drawing.ImageResource image)
            {
                var field = new Fields
                {
                    Name = codeFormatter.FormatWord(name, "TextCase_Identifier"),
                    Image = image,
                };

                var column = declaration as ColumnDeclaration;
                if (column == null)
                {
                    var reference = declaration as IDeclarationReference;
                    if (reference != null && reference.State == ReferenceState.Resolved)
                    {
                        column = reference.ReferencedDeclaration as ColumnDeclaration;
                    }
                }

                if (column != null && column.DataTypeInfo != null)
                {
                    field.Type = declarationRenderer.GetDataTypeString(column);
                    IsTypeFilled = true;
                    string strPart;
                    field.NotNull = strPart = GetColumnNotNullString(column);
                    // The flags are combined with OR, so once any column sets one it stays set for
                    // the whole table.
                    IsNotNullFilled = IsNotNullFilled | !String.IsNullOrEmpty(strPart);
                    field.Label = strPart = column.Label;
                    IsLabelFilled = IsLabelFilled | !String.IsNullOrEmpty(strPart);
                    field.LabelImage = column.LabelImage;
                }
                elements.Add(field);
            }

            /// <summary>
            /// Lazy iterator: rows are produced during enumeration, and the callers call ToList
            /// right away. The not-null and label cells appear only when type cells do. For
            /// example, take two typed columns where only one has a label: both rows get a label
            /// cell, and the other row's is blank.
            /// </summary>
            public IEnumerable<Row> ToTableValue(BitSet declarationType, Color textColor, Color dataTypeColor, Color keywordColor, Color stringColor)
            {
                foreach (var vfield in elements)
                {
                    var row = new Row { Image = vfield.Image };
                    var cells = new List<Cell>
                                    {
                                        GetSimpleCell(vfield.Name, textColor)
                                    };
                    if (IsTypeFilled)
                    {
                        cells.Add(GetSimpleCell(vfield.Type, dataTypeColor));
                        if (IsNotNullFilled)
                        {
                            cells.Add(GetSimpleCell(vfield.NotNull, keywordColor));
                        }
                        if (IsLabelFilled)
                        {
                            // The label image is dropped when the tooltip describes a single
                            // Column, and shown for tables and other containers.
                            cells.Add(GetFormattedCell(vfield.Label, declarationType == DeclarationType.Column ? null : vfield.LabelImage, stringColor));
                        }
                    }
                    row.Cells = cells;
                    yield return row;
                }
            }

            /// <summary>
            /// Gives "not null" when IsNullable is unsupported or false, and "identity" for
            /// identity columns. Either word is cased as a keyword. A nullable column gives an
            /// empty string.
            /// </summary>
            private string GetColumnNotNullString(ColumnDeclaration column)
            {
                string retValue = String.Empty;
                if (!column.Properties.IsPropertySupported("IsNullable") || !column.Properties.GetProperty<bool>("IsNullable"))
                {
                    var isIdentity = column.Properties.IsPropertySupported("IsIdentity") &&
                                    column.Properties.GetProperty<bool>("IsIdentity");
                    retValue =
                        codeFormatter.FormatWord(
                            (isIdentity ? "identity" : "not null"),
                            "TextCase_Keyword");
                }
                return retValue;
            }

            /// <summary>
            /// Null text becomes an empty string, so fields without type information render as
            /// blank cells.
            /// </summary>
            private Cell GetSimpleCell(string text, Color color)
            {
                return new Cell(text ?? String.Empty, null, color);
            }

            private Cell GetFormattedCell(string text, Devart.Windows.Forms.Drawing.ImageResource image, Color color)
            {
                return new Cell(text ?? String.Empty, image, color);
            }
        }

        #endregion

        /// <summary>
        /// Reads the colors from the "Text" font options. Each named entry must exist and be a
        /// TextElement. Otherwise the exception is traced and rethrown, and the colors assigned
        /// before the failure stay updated while the rest keep their earlier values.
        /// </summary>
        private void UpdateColors()
        {
            try
            {
                var optionsManager = ServiceManager.Options;
                var colors = (SortedList<string, ColoredElement>)optionsManager.GetValue("Text", "FontColorsOptions");
                var element = (TextElement)colors["Code"];
                textColor = element.ForeColor;
                element = (TextElement)colors["DataType"];
                dataTypeColor = element.ForeColor;
                element = (TextElement)colors["Function"];
                funcColor = element.ForeColor;
                element = (TextElement)colors["Keyword"];
                keywordColor = element.ForeColor;
                element = (TextElement)colors["String"];
                stringColor = element.ForeColor;
            }
            catch (Exception e)
            {
                Tracer.WriteException(e);
                throw;
            }
        }
    }
}
