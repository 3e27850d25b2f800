/*
 * Holds the outcome of a rename search: the target declaration plus editor addresses for it and
 * every reference. Items are built once, on first access, and cached. The declaration's own entry
 * comes first, followed by one entry per reference. CreateAddress narrows spans for macro
 * variables and for @-prefixed variables and parameters. It also adds character offsets when the
 * document is open in a text editor. The comparers order items by document moniker, ignoring case,
 * then by start point. PreviewRefactorItem wraps an item for preview and shares its renaming flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DR = Devart.SytaTor.DeclarationRepository;
using Devart.Shell;
using DA = Devart.Shell.ApplicationResources.DebugAssert;
using Devart.SytaTor;
using Diag = Devart.Shell.Diagnostics;
using Devart.SytaTor.Utils;
using System.Drawing.Printing;
using Devart.SytaTor.LanguageService;

namespace Devart.SytaTor.ZalbeLia.Refactor
{
    #region RefactorItemsComparer
    class RefactorItemsComparer : IComparer<CodeRefactorItem>
    {
        static PointComparer pointComparer = new PointComparer();
        public int Compare(CodeRefactorItem x, CodeRefactorItem y)
        {
            // Items in different documents are ordered by moniker alone; positions are compared
            // only within one document.
            int result = String.Compare(x.Address.Moniker, y.Address.Moniker, StringComparison.InvariantCultureIgnoreCase);
            if (result != 0)
                return result;

            return pointComparer.Compare(x.Address.TextSpan.Start, y.Address.TextSpan.Start);
        }
    }
    #endregion

    class PreviewItemsComparer : IComparer<PreviewRefactorItem>
    {
        static RefactorItemsComparer itemsComparer = new RefactorItemsComparer();
        public int Compare(PreviewRefactorItem x, PreviewRefactorItem y)
        {
            return itemsComparer.Compare(x.RealItem, y.RealItem);
        }
    }

    class PreviewRefactorItem : IRefactorItem
    {
        public PreviewRefactorItem(CodeRefactorItem realItem) { this.RealItem = realItem; }
        public CodeRefactorItem RealItem { get; private set; }
        public Shell.ITextMarker TextMarker { get; set; }
        public string OriginalText { get; set; }

        /// <summary>
        /// Forwards to the wrapped item, so unchecking a row in the preview also excludes that item
        /// from the rename.
        /// </summary>
        public bool PerformRenaming
        {
            get { return RealItem.PerformRenaming; }
            set { RealItem.PerformRenaming = value; }
        }

        public string MatchTextLine { get; set; }
        public string RenameWithText { get; set; }
        public Shell.ITextAddress Address { get { return RealItem.Address; } }
    }

    #region RefactoringResult
    public class RefactoringResult
    {
        IEnumerable<CodeRefactorItem> items;
        IEnumerable<DR.IReference> references;
        RenameOptions options;

        public RefactoringResult(DR.IDeclaration declaration, RenameOptions options, IEnumerable<DR.IReference> references)
        {
            this.Declaration = declaration;
            this.references = references;
            this.options = options;
        }

        public IEnumerable<CodeRefactorItem> Items
        {
            get
            {
                if (items == null)
                {
                    var items = new List<CodeRefactorItem>();
                    // The first element is always the declaration's own entry, which is null when
                    // AddDeclaration declines it.
                    items.Add(AddDeclaration());
                    items.AddRange(FillReferences());
                    this.items = items;
                }
                // Later reads return the same cached list, so the references are enumerated only
                // once.
                return items;

            }
        }
        public DR.IDeclaration Declaration { get; private set; }

        RefactorAddress CreateAddress(IScriptLocation location)
        {
            TextSpan span = new TextSpan(location.Span.Start, location.Span.End);
            // Every location except the declaration itself loses two columns on the left and one
            // on the right; for example, columns 5..12 become 7..11.
            if (Declaration.Type == DR.DeclarationType.MacrosVariable)
            {
                if (!Object.ReferenceEquals(location, Declaration.Location))
                {
                    span.Left += 2;
                    span.Right -= 1;
                }
            }
            else if (DR.DeclarationType.UserVariable.Contains(Declaration.Type) ||
                     DR.DeclarationType.Parameters.Contains(Declaration.Type))
            {
                // For an @-prefixed variable or parameter, every span starts one column later, so
                // the @ is left out of the replaced text.
                if (Declaration.Name.StartsWith("@"))
                    span.Left++;
            }
            var address = new RefactorAddress(location.Moniker, span);
            // Character offsets are added only when the document is open and its active view is,
            // or exposes, a text editor. Otherwise the address keeps just moniker and span.
            var document = Shell.ServiceManager.Documents.FindDocument(location.Moniker);
            if (document != null)
            {
                address.EditorFactoryId = document.EditorFactoryId;
                address.DocumentView = document.Window.ActiveView.Name;
                var editor = document.Window.ActiveView.Control as ITextEditor;
                if (editor == null)
                {
                    var support = document.Window.ActiveView.Control as ITextEditSupport;
                    editor = support != null ? support.Editor : null;
                }
                if (editor != null)
                {
                    var start = span.Start;
                    address.StartOffset = editor.LineColumnToOffset(start.Y, start.X);
                    var end = span.End;
                    address.EndOffset = editor.LineColumnToOffset(end.Y, end.X);
                }
            }
            return address;
        }

        CodeRefactorItem AddDeclaration()
        {
            // Only declarations located in a script, other than virtual owners, get an entry of
            // their own.
            if (Declaration.Location.Type == LocationType.Script && !(Declaration is DR.ScriptVirtualOwner))
            {
                var address = CreateAddress((IScriptLocation)Declaration.Location);
                return new CodeRefactorItem(Declaration, address);
            }
            return null;
        }

        System.Collections.Generic.IEnumerable<CodeRefactorItem> FillReferences()
        {
            // Each reference's location is taken to be a script location, and an address is
            // created for it as the sequence is enumerated.
            foreach (var reference in references)
            {
                var address = CreateAddress((IScriptLocation)reference.Location);
                var item = new CodeRefactorItem(reference, address);
                yield return item;
            }
        }
    }
    #endregion
}
