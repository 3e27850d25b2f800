/*
 * Builds an inline-rename snippet whose single literal, named after a declaration, is tied to the
 * text span of every refactor item, with the span under the caret added first. The same code also
 * defines a search-result address type that opens in the code view. It defines the refactor item
 * that links a reference or declaration to its text address.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Drawing;
using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.Lexer;
using Devart.Shell.Common.Text;

namespace Devart.SytaTor.ZalbeLia.Refactor
{
    public class CodeRefactoringSnippet : CodeSnippet
    {
        /// <summary>
        /// The item whose reference or declaration location contains the caret when the snippet is
        /// built; its address span becomes the snippet's primary match.
        /// </summary>
        CodeRefactorItem currentItem;
        IZalbeLiaWindowHost host;
        
        /// <summary>
        /// Offset and width of the current item's address span; Start and End convert it to line
        /// and column points through the host.
        /// </summary>
        SubstitutionMatch match;

        public CodeRefactoringSnippet(IZalbeLiaWindowHost host, IDeclaration declaration, IEnumerable<CodeRefactorItem> refactorItems)
            : base(string.Empty, string.Empty, string.Empty, string.Empty)
        {
            this.host = host;

            SnippetLiteral snippetLiteral = new SnippetLiteral(declaration.Name, declaration.Name, declaration.Name);
            this.substitutions.Add(snippetLiteral.Id, snippetLiteral);

            // IsCurrent takes the first item whose location span contains the caret; Contains
            // returns zero for a point inside the span.
            currentItem = refactorItems.FirstOrDefault(s => IsCurrent(s, host.CaretPosition));

            // A nonzero result means the caret lies inside the item's location but outside its
            // address span, so the caret is moved to the start of the address span.
            if (currentItem.Address.TextSpan.Contains(host.CaretPosition) != 0)
                host.CaretPosition = currentItem.Address.TextSpan.Start;

            // The current item's span is added to the literal before all others, so it is the
            // first entry in the literal's positions.
            this.match = new SubstitutionMatch() { Position = currentItem.Address.StartOffset, Length = currentItem.Address.TextSpan.Size.Width };
            snippetLiteral.Positions.Add(this.match);

            foreach (CodeRefactorItem refactorItem in refactorItems)
            {
                // Compared by reference, so the current item is skipped here and its span is not
                // registered a second time.
                if (refactorItem != currentItem)
                    snippetLiteral.Positions.Add(new SubstitutionMatch() { Position = refactorItem.Address.StartOffset, Length = refactorItem.Address.TextSpan.Size.Width });
            }
        }

        public Point Start
        {
            get { return host.OffsetToLineColumn(match.Position); }
        }

        public Point End
        {
            get { return host.OffsetToLineColumn(match.Position + match.Length); }
        }

        bool IsCurrent(CodeRefactorItem s, Point position)
        {
            // A reference item is located by its reference; a declaration item, whose Reference is
            // null, is located by its declaration.
            return (s.Reference == null ? s.Declaration.Location : s.Reference.Location).Span.Contains(position) == 0;
        }
    }

    public class RefactorAddress : global::Devart.Shell.Common.Text.TextAddress, global::Devart.Shell.ISearchResult
    {
        public RefactorAddress(string moniker, TextSpan span)
            : base(moniker, span, 0, 0)
        {
            // Only the view gets a default; the other search-result properties stay unset until a
            // caller assigns them.
            DocumentView = "Code";
        }

        public string Description { get; set; }

        public string DocumentView { get; set; }

        public Guid EditorFactoryId { get; set; }

        public string LocationInfo { get; set; }

        public string MatchTextLine { get; set; }

        public SearchResultState State { get; set; }

        public ISearchable Target
        {
            // Always null, so this address points to no searchable target.
            get { return null; }
        }

        public string TempFileName { get; set; }
    }
    public class CodeRefactorItem : IRefactorItem
    {
        public CodeRefactorItem(RefactorItemType type, ITextAddress address)
        {
            // Every item starts out marked for renaming; a caller clears PerformRenaming to leave
            // it out.
            PerformRenaming = true;

            Type = type;
            Address = address;
        }

        public CodeRefactorItem(IReference reference, ITextAddress address)
            : this(RefactorItemType.Reference, address)
        {
            Reference = reference;
            // Declaration is copied from the reference, so reference items and declaration items
            // both expose a declaration.
            Declaration = reference.Declaration;
        }

        public CodeRefactorItem(IDeclaration declaration, ITextAddress address)
            : this(RefactorItemType.Declaration, address)
        {
            Declaration = declaration;
        }

        public bool PerformRenaming { get; set; }

        public RefactorItemType Type { get; private set; }

        public IReference Reference { get; private set; }

        public IDeclaration Declaration { get; private set; }

        public ITextAddress Address { get; private set; }

        #region IRefactorItem Members


        public ITextMarker TextMarker { get; set; }



        public string OriginalText { get; set; }

        public string MatchTextLine { get; set; }

        public string RenameWithText { get; set; }

        #endregion
    }
}
