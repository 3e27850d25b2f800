/*
 * Builds the contents of a quick-info popup for a code-completion item: a declaration, a code
 * snippet or a snippet completion item. BuildData first refreshes four text colors from the shared
 * font-color options, then dispatches on the item's runtime type to a builder that fills a
 * QuickInfoData with icon indices, a caption, a description and a table of rows. Captions are
 * strings with inline bold and color tags whose names are cased through the formatter. Table rows
 * list columns, parameters or snippet lines, and column rows get a key-style icon chosen from the
 * owning table's indexes and constraints. The color fields are instance state written by every
 * BuildData call and read by all row and caption builders.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Text;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor;
using Devart.Shell;
using Devart.Shell.Common;
using SnippetCompletion;
using Wintellect.PowerCollections;

namespace Devart.SytaTor.ZalbeLia
{
    /// <summary>
    /// Stateless apart from the four color fields, which BuildData overwrites on each call before
    /// any builder reads them.
    /// </summary>
    public class QuickInfoDataBuilder
    {
        #region fields

        /// <summary>
        /// Used only to compare column names against the names listed in index and constraint
        /// declarations; a result of 0 counts as a match.
        /// </summary>
        private ISchemaObjectNameConverter nameConverter;
        /// <summary>
        /// Supplies word casing, type-string formatting and the options read by ResolveTextCase;
        /// nearly every caption and cell passes through it.
        /// </summary>
        private ICodeFormatter formatter;
        /// <summary>
        /// Supplies localized type names and the format string used for resolved table-source
        /// captions.
        /// </summary>
        private IDeclarationRenderer renderer;
        /// <summary>
        /// Filled by SetColors from the "Code" entry and used for code, name and parameter-text
        /// cells.
        /// </summary>
        private Color codeForeColor;
        private Color dataTypeForeColor;
        private Color functionForeColor;
        private Color keywordForeColor;

        #endregion fields

        #region .ctor

        [MethodImpl(MethodImplOptions.NoInlining)]
        public QuickInfoDataBuilder(ISchemaObjectNameConverter nameConverter, ICodeFormatter formatter, IDeclarationRenderer renderer)
        {
            // The three collaborators are stored as given, with no null checks; the color fields
            // stay at their default values until BuildData runs.
            this.nameConverter = nameConverter;
            this.formatter = formatter;
            this.renderer = renderer;
        }

        #endregion .ctor

        #region methods

        [MethodImpl(MethodImplOptions.NoInlining)]
        public QuickInfoData BuildData(object item)
        {
            // Colors must be loaded before dispatch because every builder below reads the color
            // fields; if the options lookup throws, the exception reaches the caller.
            SetColors();
            // An item of any other type falls through every branch, so null is returned.
            QuickInfoData res = null;
            if (item is Declaration)
            {
                res = BuildDataFromDeclaration((Declaration)item);
            }
            else if (item is CodeSnippet)
            {
                res = BuildDataFromSnippet((CodeSnippet)item);
            }
            else if (item is SnippetCompletionItem)
            {
                res = BuildDataFromSnippetSuggestionRecord((SnippetCompletionItem)item);
            }
            return res;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        QuickInfoData BuildDataFromDeclaration(Declaration declaration)
        {
            // For a mapped object the popup describes the target instead, by recursing on the
            // referenced declaration; a mapped object with no target falls through and is
            // described as itself.
            if ((declaration.Type & DeclarationType.MappedObjects) != BitSet.Empty)
            {
                // The direct cast assumes every declaration carrying a MappedObjects bit
                // implements IDeclarationReference.
                IDeclarationReference reference = (IDeclarationReference)declaration;
                if (reference.ReferencedDeclaration != null)
                {
                    return this.BuildDataFromDeclaration((Declaration)reference.ReferencedDeclaration);
                }
            }
            // Each field comes from its own helper, so caption, engine, description and table can
            // be changed independently.
            QuickInfoData res = new QuickInfoData
            {
                ImageIndex = declaration.Type != DeclarationType.Column ? declaration.ImageIndex : 1260,
                OverlayIndex = declaration.OverlayIndex,
                Caption = GetDeclarationCaption(declaration),
                Engine = GetEngine(declaration),
                Description = GetDeclarationDescription(declaration),
                DataTable = GetQuickInfoPopupDeclarationTable(declaration),
            };
            return res;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        QuickInfoData BuildDataFromSnippet(CodeSnippet snippet)
        {
            // A plain snippet is captioned by its shortcut, while a completion item below uses its
            // snippet's title.
            QuickInfoData res = new QuickInfoData
            {
                ImageIndex = snippet.ImageIndex,
                OverlayIndex = snippet.OverlayIndex,
                Caption = snippet.Shortcut,
                Description = snippet.Description,
                DataTable = GetQuickInfoPopupSnippetTable(snippet, true)
            };

            return res;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        QuickInfoData BuildDataFromSnippetSuggestionRecord(SnippetCompletionItem snippetSuggestion)
        {
            QuickInfoData res = new QuickInfoData
            {
                ImageIndex = snippetSuggestion.Snippet.ImageIndex,
                OverlayIndex = snippetSuggestion.Snippet.OverlayIndex,
                Caption = snippetSuggestion.Snippet.Title,
                Description = snippetSuggestion.Snippet.Description,
                DataTable = GetQuickInfoPopupSnippetTable(snippetSuggestion.Snippet, false)
            };
            return res;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        List<Row> GetQuickInfoPopupSnippetTable(CodeSnippet snippet, bool hideDescription)
        {
            // Each non-empty line of snippet code becomes a one-cell row in the code color.
            List<Row> res = new List<Row>();

            // Carriage returns are removed before splitting on line feeds, so CRLF and LF text
            // give the same rows: "a\r\n\r\nb" becomes "a\n\nb", splits into "a", "" and "b", and
            // the empty entry is skipped, leaving two rows.
            var lines = snippet.Code.Replace("\r", string.Empty).Split('\n');
            foreach (var l in lines)
            {
                if (!string.IsNullOrEmpty(l))
                {
                    Row r = new Row();
                    r.Cells = new List<Cell>();
                    r.Cells.Add(new Cell(l, -1, codeForeColor));
                    res.Add(r);
                }
            }

            return res;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        string GetDeclarationCaption(Declaration declaration)
        {
            // Table-source references get their own caption form; a declaration with that bit that
            // does not implement IDeclarationReference falls through to the checks below.
            if ((declaration.Type & DeclarationType.TableSourceReferences) != BitSet.Empty)
            {
                IDeclarationReference tsd = declaration as IDeclarationReference;
                if (tsd != null)
                {
                    return GetTablesourceDeclarationCaption(tsd);
                }
            }

            ITypedDeclaration typedDeclaration = declaration as ITypedDeclaration;
            if (typedDeclaration != null)
            {
                // Functions and built-in functions get a " returns" suffix in the function color,
                // but only when a type string is produced; otherwise the caption is the default
                // one alone.
                if (declaration.Type == DeclarationType.Function || declaration.Type == DeclarationType.BuiltInFunction)
                {
                    string dataType = (typedDeclaration.DataTypeInfo != null) ? typedDeclaration.DataTypeInfo.GetTypeString(this.formatter) : null;

                    // Color tags carry the color's red, green and blue components as decimals, for
                    // example " returns <color=0, 0, 255>int</color>" for pure blue.
                    return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}{1}",
                        GetDefaultCaption(declaration),
                        !string.IsNullOrEmpty(dataType) ? string.Format(System.Globalization.CultureInfo.InvariantCulture, " returns <color={0}, {1}, {2}>{3}</color>", this.functionForeColor.R, this.functionForeColor.G, this.functionForeColor.B, dataType) : string.Empty);
                }
            }
            // Table-valued functions always get the literal return type "table", whether or not a
            // typed declaration was matched above.
            if (declaration.Type == DeclarationType.TableValuedFunction)
            {
                return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}{1}", GetDefaultCaption(declaration), string.Format(" returns <color={0}, {1}, {2}>{3}</color>", functionForeColor.R, functionForeColor.G, functionForeColor.B, "table"));
            }
            // Variables, constants and cursor parameters append their data type in the data-type
            // color; here the type string is produced without a formatter, unlike the function
            // branch.
            if (declaration.Type == DeclarationType.Variable || declaration.Type == DeclarationType.Constant || declaration.Type == DeclarationType.CursorParameter)
            {
                ITypedDeclaration td = declaration as ITypedDeclaration;
                if (td != null && td.DataTypeInfo != null)
                {
                    return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0} <color={1}, {2}, {3}>{4}</color>",
                        GetDefaultCaption(declaration),
                        dataTypeForeColor.R, dataTypeForeColor.G, dataTypeForeColor.B,
                        td.DataTypeInfo.GetTypeString(null)
                        );
                }
            }

            // A synonym's caption is its own bold prefix followed by the target's caption in
            // parentheses, built unbolded so only the synonym name is bold.
            if (declaration.Type == DeclarationType.Synonym)
            {
                IDeclarationReference reference = declaration as IDeclarationReference;
                if (reference != null && reference.ReferencedDeclaration != null)
                {
                    StringBuilder sb = new StringBuilder(GetPrefix(declaration, true));
                    sb.AppendFormat(" ({0})", GetDeclarationCaption(reference.ReferencedDeclaration, false));
                    return sb.ToString();
                }
            }

            // Anything not matched above gets the bold name with its localized type in
            // parentheses.
            return GetDefaultCaption(declaration);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        string GetTablesourceDeclarationCaption(IDeclarationReference reference)
        {
            // Subqueries take this branch whether or not they are resolved.
            if (reference is SubqueryReferenceDeclaration)
            {
                string originalType = this.renderer.GetTypeString(reference.Type, true);
                // When the type is Alias or renders as the glossary's Unknown text, the literal
                // "SubQuery" is shown instead.
                if (reference.Type == DeclarationType.Alias || String.Compare(originalType, GlossaryRes.Unknown) == 0) originalType = "SubQuery";

                return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0} ({1})", GetPrefix(reference, true), originalType);
            }

            // Only resolved references with a target get the table-valued description; unresolved
            // ones fall back to the default caption.
            if (reference.State == ReferenceState.Resolved)
            {
                IDeclaration referencedDeclaration = reference.ReferencedDeclaration;
                if (referencedDeclaration != null)
                {
                    // An alias name is cased by the alias setting, and any other reference name by
                    // the identifier setting.
                    var alias = reference.Type == DeclarationType.Alias 
                        ? this.formatter.FormatWord(reference.Name, "TextCase_Alias")
                        : this.formatter.FormatWord(reference.Name, "TextCase_Identifier");
                    // The renderer's format string receives six arguments: keyword color R, G and
                    // B, the target's bold prefix, the cased reference name and the target's type
                    // string.
                    return string.Format(System.Globalization.CultureInfo.InvariantCulture, this.renderer.GetRenderString(DeclarationRenderString.TableValuedDesciption)
                        , this.keywordForeColor.R, this.keywordForeColor.G, this.keywordForeColor.B
                        , GetPrefix(referencedDeclaration, true)
                        , alias
                        , this.renderer.GetTypeString(referencedDeclaration.Type, true));
                }
            }

            return GetDefaultCaption(reference);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        string GetDefaultCaption(IDeclaration declaration)
        {
            // Always bolds the name; the unbolded overload is reached directly only for synonym
            // targets.
            return GetDeclarationCaption(declaration, true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        string GetDeclarationCaption(IDeclaration declaration, bool bolded)
        {
            StringBuilder caption = new StringBuilder(GetPrefix(declaration, bolded));
            // Multi-column and join-condition declarations get no type suffix; for others the
            // suffix is added only when the renderer returns a non-empty string.
            if (declaration.Type != DeclarationType.MultiColumn && declaration.Type != DeclarationType.JoinCondition)
            {
                string typeString = this.renderer.GetTypeString(declaration.Type, true);
                if (!String.IsNullOrEmpty(typeString))
                {
                    caption.AppendFormat(" ({0})", typeString);
                }
            }

            return caption.ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        string GetPrefix(IDeclaration declaration, bool bolded)
        {
            StringBuilder sb = new StringBuilder();

            IDeclaration parent = declaration.Parent;
            // The parent name becomes a qualifier ending in "." unless it is empty or the parent
            // is an unnamed query, so a column "id" under table "orders" reads "orders.id" after
            // casing.
            if (parent != null && !String.IsNullOrEmpty(parent.Name) && (parent.Type & DeclarationType.UnnamedQuery) == BitSet.Empty)
            {
                sb.AppendFormat("{0}.", this.formatter.FormatWord(parent.Name, "TextCase_Identifier"));
            }
            if (!String.IsNullOrEmpty(declaration.Name))
            {
                // Join conditions, join clauses and multi-columns keep their name text exactly as
                // stored; other names are cased by ResolveTextCase.
                bool ignoreTypeCase = declaration.Type == DeclarationType.JoinCondition || declaration.Type == DeclarationType.JoinClause || declaration.Type == DeclarationType.MultiColumn;
                // When bolded is false the name is emitted without the bold tag, which the synonym
                // caption relies on.
                sb.AppendFormat(bolded ? "<b>{0}</b>" : "{0}", ignoreTypeCase ? declaration.Name : this.formatter.FormatWordCase(declaration.Name, ResolveTextCase(declaration)));
            }

            return sb.ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        TextCase ResolveTextCase(IDeclaration decl)
        {
            // Checks run in order and the first match wins, so a function flagged to keep its
            // original case stays as typed even when it is also a built-in.
            FunctionDeclaration functionDeclaration = decl as FunctionDeclaration;
            if (functionDeclaration != null && functionDeclaration.OnlyOriginalCase)
            {
                return TextCase.AsTyped;
            }

            if (decl.Type == DeclarationType.BuiltInFunction)
            {
                return (TextCase)this.formatter.Options.GetValue("TextCase_Builtin");
            }
            // Any declaration whose type shares a bit with SystemDataTypes uses the data-type
            // casing setting.
            if ((decl.Type & DeclarationType.SystemDataTypes) != BitSet.Empty)
            {
                return (TextCase)this.formatter.Options.GetValue("TextCase_DataType");
            }
            if ((decl.Type & DeclarationType.ColumnAlias) != BitSet.Empty)
            {
                return (TextCase)this.formatter.Options.GetValue("TextCase_Alias");
            }
            // Every remaining declaration uses the identifier casing setting.
            return (TextCase)this.formatter.Options.GetValue("TextCase_Identifier");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        string GetEngine(Declaration declaration)
        {
            string engine = null;

            // The engine is read only when a property bag exists and supports "Engine"; an absent
            // or empty value yields null, leaving the popup without an engine line.
            if (declaration.Properties != null && declaration.Properties.IsPropertySupported("Engine"))
                engine = declaration.Properties.GetProperty<string>("Engine");

            if (string.IsNullOrEmpty(engine))
                return null;

            return string.Format("<b>{0}</b>", engine);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        string GetDeclarationDescription(IDeclaration declaration)
        {
            // The declaration's own description wins; a reference falls back to its target's
            // description only when its own is null or empty.
            string description = declaration.Description;
            if (string.IsNullOrEmpty(description))
            {
                IDeclarationReference reference = null;
                if ((reference = declaration as IDeclarationReference) != null)
                {
                    IDeclaration referenced = reference.ReferencedDeclaration;
                    // A reference with no target yields an empty string, while a non-reference
                    // with no description returns its null or empty value unchanged.
                    return referenced == null ? string.Empty : referenced.Description;
                }
            }
            return description;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        List<Row> GetQuickInfoPopupDeclarationTable(IDeclaration declaration)
        {
            List<Row> res = null;
            // Branches are tested in order and only the first applies; declarations matching none
            // return null, so the popup has no table.
            if (declaration.Type == DeclarationType.MacrosVariable)
            {
                // A macro variable shows its reference text as a single uncolored cell; the cast
                // assumes every macro variable is a reference.
                Cell cell1 = new Cell(((IDeclarationReference)declaration).ReferenceText, -1);
                res = new List<Row> { new Row { Cells = new List<Cell> { cell1 } } };
            }
            else if (((declaration.Type & DeclarationType.TableValuedFunction) == BitSet.Empty)
                      && (IsTablesource(declaration) || (declaration.Type == DeclarationType.MultiColumn)))
            {
                res = OnIndexedTable(declaration);
            }
            else if ((DeclarationType.StoredRoutine & declaration.Type) != BitSet.Empty)
            {
                res = OnProcedure(declaration);
            }
            else if (declaration.Type == DeclarationType.Column)
            {
                // A single column looks up its parent table's indexes and constraints so its row
                // gets the same key icon it would have in the table listing; without a composite
                // parent no table is built.
                ICompositeDeclaration table = declaration.Parent as ICompositeDeclaration;
                if (table != null)
                {
                    IList<IDeclaration> indexes = table.Members.GetMembersOfType(DeclarationType.Index);
                    IList<IDeclaration> constraints = table.Members.GetMembersOfType(DeclarationType.Constraint);
                    res = new List<Row> { GetQuickInfoPopupDeclarationTableRow(declaration, indexes, constraints) };
                }
            }
            else if (declaration.Type == DeclarationType.Parameter)
            {
                // A parameter gets one row from OnParameter, so its direction must be one
                // GetParameterDirection handles.
                res = new List<Row> { OnParameter((ParameterDeclaration)declaration) };
            }
            return res;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        List<Row> OnProcedure(IDeclaration declaration)
        {
            // Parameter rows come first; result-set columns follow after a separator.
            List<Row> res = OnParameters(declaration);
            IDeclaration procDeclaration = declaration;
            ITypedDeclaration typedDeclaration = declaration as ITypedDeclaration;
            // When the routine's type is a variable, that variable's own type declaration supplies
            // the result columns.
            if (typedDeclaration?.TypeDeclaration != null && typedDeclaration.TypeDeclaration.Type == DeclarationType.Variable)
            {
                procDeclaration = ((ITypedDeclaration)typedDeclaration.TypeDeclaration).TypeDeclaration;
            }
            List<Row> resultset = OnResultset(procDeclaration);
            foreach (var row in resultset)
            {
                // Result columns without a key icon get image index 1260.
                if (row.ImageIndex < 0)
                {
                    row.ImageIndex = 1260;
                }
            }
            // The separator is added only when there is at least one result column, so a routine
            // without one shows parameters alone.
            if (resultset != null && resultset.Count > 0)
            {
                res.Add(new Row { RowType = RowType.Separator });
                res.AddRange(resultset);
            }
            return res;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        List<Row> OnIndexedTable(IDeclaration declaration)
        {
            List<Row> res = new List<Row>();
            ICompositeDeclaration tableDeclaration = declaration as ICompositeDeclaration;
            // A table variable or table parameter is replaced by its type declaration when that
            // type is composite, so the columns of the declared table type are listed.
            if (tableDeclaration.Type == DeclarationType.Variable || tableDeclaration.Type == DeclarationType.Parameter)
            {
                ITypedDeclaration itd = tableDeclaration as ITypedDeclaration;
                if (itd?.TypeDeclaration != null)
                {
                    tableDeclaration = itd.TypeDeclaration as ICompositeDeclaration ?? tableDeclaration;
                }
            }
            var members = tableDeclaration.Members;
            // Indexes and constraints are collected once and shared by every column's icon lookup.
            IList<IDeclaration> columns = members.GetMembersOfType(DeclarationType.Column);
            IList<IDeclaration> indexes = members.GetMembersOfType(DeclarationType.Index);
            IList<IDeclaration> constraints = members.GetMembersOfType(DeclarationType.Constraint);
            foreach (IDeclaration idecl in columns)
            {
                res.Add(GetQuickInfoPopupDeclarationTableRow(idecl, indexes, constraints));
            }
            return res;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        List<Row> OnParameters(IDeclaration declaration)
        {
            List<Row> res = new List<Row>();
            ICompositeDeclaration tableDeclaration = declaration as ICompositeDeclaration;
            if (tableDeclaration != null)
            {
                // Each parameter row carries the parameter's own icon and overlay, copied after
                // OnParameter builds the cells.
                IEnumerable<ParameterDeclaration> parameters = tableDeclaration.GetParameters();
                foreach (ParameterDeclaration param in parameters)
                {
                    Row row = OnParameter(param);
                    row.ImageIndex = param.ImageIndex;
                    row.OverlayIndex = param.OverlayIndex;
                    res.Add(row);
                }
            }
            return res;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        List<Row> OnResultset(IDeclaration declaration)
        {
            List<Row> res = new List<Row>();
            ICompositeDeclaration tableDeclaration = declaration as ICompositeDeclaration;
            if (tableDeclaration != null)
            {
                // Unlike OnIndexedTable, a non-composite declaration yields an empty list, which
                // OnProcedure treats as having no result set.
                IList<IDeclaration> columns = tableDeclaration.Members.GetMembersOfType(DeclarationType.Column);
                IList<IDeclaration> indexes = tableDeclaration.Members.GetMembersOfType(DeclarationType.Index);
                IList<IDeclaration> constraints = tableDeclaration.Members.GetMembersOfType(DeclarationType.Constraint);
                // The loop variable is typed Declaration, so each column member is cast to that
                // class as it is enumerated.
                foreach (Declaration column in columns)
                {
                    Row row = GetRow(column);
                    row.ImageIndex = GetColumnImageIndex(column, indexes, constraints);
                    res.Add(row);
                }
            }
            return res;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        string GetParameterDirection(System.Data.ParameterDirection d)
        {
            // System.Data.ParameterDirection also has ReturnValue, which reaches the default case
            // and throws InvalidOperationException.
            switch (d)
            {
                case System.Data.ParameterDirection.Input: return "INPUT";
                case System.Data.ParameterDirection.InputOutput: return "IN OUT";
                case System.Data.ParameterDirection.Output: return "OUTPUT";
                default: throw new InvalidOperationException();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        Row OnParameter(ParameterDeclaration param)
        {
            // Three cells: parameter text in the code color with its icon, formatted type in the
            // keyword color, and direction in the keyword color.
            return new Row
            {
                Cells = new List<Cell>
                {
                    new Cell(param.Text, param.ImageIndex, codeForeColor),
                    new Cell(param.GetFormattedTypeString(this.formatter), -1, keywordForeColor),
                    new Cell(GetParameterDirection(param.Direction), -1, keywordForeColor)
                }
            };
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        Row GetQuickInfoPopupDeclarationTableRow(IDeclaration declaration, IList<IDeclaration> indexes, IList<IDeclaration> constraints)
        {
            // Combines the name and type cells from GetRow with the icon chosen by
            // GetColumnImageIndex.
            Row row = GetRow(declaration);
            row.ImageIndex = GetColumnImageIndex(declaration, indexes, constraints);
            return row;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        bool IsTablesource(IDeclaration decl)
        {
            // Subqueries always count as table sources.
            if (decl is SubqueryReferenceDeclaration)
            {
                return true;
            }
            if (decl is ICompositeDeclaration)
            {
                IDeclarationReference reference = decl as IDeclarationReference;
                // A reference, unless it is a constraint, is judged by the type it points to; any
                // other composite declaration is judged by its own type. Non-composite
                // declarations are never table sources.
                return ((reference != null && reference.Type != DeclarationType.Constraint ? reference.ReferencedType : decl.Type) & DeclarationType.TableSource) != BitSet.Empty;
            }
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        int GetColumnImageIndex(IDeclaration column, IList<IDeclaration> indexes, IList<IDeclaration> constraints)
        {
            int imageIndex = -1;
            // A column has a constraint when any constraint lists its name; foreign keys supply
            // their own column lists, and every other constraint is cast to IndexDeclaration.
            bool hasConstraint = Algorithms.Exists(constraints, declaration =>
            {
                ForeignKeyDeclaration fkDecl = declaration as ForeignKeyDeclaration;
                var columns = fkDecl != null ? fkDecl.Columns : ((IndexDeclaration)declaration).Columns;
                return columns.Exists(columnName => nameConverter.Compare(column.Name, columnName, ValidateOptions.SchemaObjectName) == 0);
            });
            // Finds the first index listing the column, using the same name comparison as the
            // constraint check.
            int index = Algorithms.FindFirstIndexWhere(indexes, declaration =>
            {
                ForeignKeyDeclaration fkDecl = declaration as ForeignKeyDeclaration;
                var columns = fkDecl != null ? fkDecl.Columns : ((IndexDeclaration)declaration).Columns;
                return columns.Exists(columnName => nameConverter.Compare(column.Name, columnName, ValidateOptions.SchemaObjectName) == 0);
            });
            // With an index and no constraint the index's own icon is used; with both, a primary
            // key gives 50005, a unique constraint 50006 and anything else 1218.
            if (index >= 0)
            {
                IndexDeclaration m = (IndexDeclaration)indexes[index];
                if (!hasConstraint)
                {
                    imageIndex = m.ImageIndex;
                }
                else if (m.IsPrimaryKey)
                {
                    imageIndex = 50005;
                }
                else if (m.IsUniqueConstraint)
                {
                    imageIndex = 50006;
                }
                else
                {
                    imageIndex = 1218;
                }
            }
            else if (hasConstraint)
            {
                imageIndex = 1218;
            }
            return imageIndex;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        Row GetRow(IDeclaration declaration)
        {
            Row res = new Row();
            // The first cell is always the name, cased as an identifier, in the code color.
            res.Cells = new List<Cell> { new Cell(this.formatter.FormatWord(declaration.Name, "TextCase_Identifier"), -1, codeForeColor) };
            ColumnDeclaration cd = declaration as ColumnDeclaration;
            IDeclarationReference reference = null;
            // A non-column declaration is described by its target when it is a resolved reference
            // to a column; otherwise only the name cell is produced.
            if (cd == null)
            {
                reference = declaration as IDeclarationReference;
                if (reference != null)
                {
                    if (reference.State == ReferenceState.Resolved)
                    {
                        cd = reference.ReferencedDeclaration as ColumnDeclaration;
                    }
                }
            }
            // Type and nullability cells are added only when the column has data-type information.
            if (cd != null && cd.DataTypeInfo != null)
            {
                string dataTypeString = cd.GetFormattedTypeString(this.formatter);
                res.Cells.Add(new Cell(dataTypeString, -1, dataTypeForeColor));
                string notNullSf = AppendNullValue(cd);
                if (!String.IsNullOrEmpty(notNullSf))
                {
                    res.Cells.Add(new Cell(notNullSf, -1, keywordForeColor));
                }
            }
            return res;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        string AppendNullValue(ColumnDeclaration cd)
        {
            string isNullable = string.Empty;
            // A column is treated as not nullable when the IsNullable property is unsupported, and
            // as not an identity column when IsIdentity is unsupported.
            bool notNullable = cd.Properties.IsPropertySupported("IsNullable") ? !cd.Properties.GetProperty<bool>("IsNullable") : true;
            bool isIdentity = cd.Properties.IsPropertySupported("IsIdentity") ? cd.Properties.GetProperty<bool>("IsIdentity") : false;
            // A non-nullable identity column shows "identity", another non-nullable column shows
            // "not null", and a nullable one returns an empty string, so GetRow adds no third
            // cell.
            if (notNullable)
            {
                isNullable = isIdentity ? this.formatter.FormatWord("identity", "TextCase_Keyword") : this.formatter.FormatWord("not null", "TextCase_Keyword");
            }
            return isNullable;
        }

        #endregion methods

        #region color

        [MethodImpl(MethodImplOptions.NoInlining)]
        void SetColors()
        {
            try
            {
                // Reads the "Text" category's "FontColorsOptions" value, a table of colored
                // elements keyed by name; all four entries must exist and be TextElement
                // instances.
                SortedList<string, ColoredElement> table = (SortedList<string, ColoredElement>)ServiceManager.Options.GetValue("Text", "FontColorsOptions");
                var value = (TextElement)table["Code"];
                this.codeForeColor = value.ForeColor;

                value = (TextElement)table["DataType"];
                this.dataTypeForeColor = value.ForeColor;

                value = (TextElement)table["Function"];
                this.functionForeColor = value.ForeColor;
                value = (TextElement)table["Keyword"];
                this.keywordForeColor = value.ForeColor;
            }
            catch (Exception exception)
            {
                // The failure is traced and rethrown, so BuildData never proceeds with partly
                // updated colors.
                Tracer.WriteException(exception);
                throw;
            }

        }

        #endregion color
    }
}
