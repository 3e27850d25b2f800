using TreeTableControl = Devart.SytaTor.ZalbeLia.TreeTableControl;
using Devart.SytaTor.ZalbeLia.Core.Features.Common;
namespace Identifiers
{
    using System;
    using System.Linq;

    internal static class ProjectGuids

    {
        public static readonly System.Guid SolutionGuid = new System.Guid("84F96DFF-6A15-4A59-89E5-4C5A184479FE");
        public static readonly System.Guid ProjectGuid = new System.Guid("D99C37A0-46DA-4897-B4F0-36C0C02AB2B0");
        public static readonly System.Guid TemplateGuid = new System.Guid("28FA5BC3-03B5-4A74-91D8-F5F6218EC19B");
    }
}

namespace Completion
{
    using System.Collections.Generic;
    using System.Diagnostics.Contracts;
    using System.Linq;

    using Devart.SytaTor.ZalbeLia;

    internal class KeywordSuggestionList : List<KeywordItem>
    {
        /// <summary>
        /// A sorted set of the tokens of every keyword added through AddKeyword, so ContainsToken
        /// can look one up without scanning the list.
        /// </summary>
        private SortedSet<int> tokens = new SortedSet<int>();
        private IComparer<int> tokensPriorityComparer;
        private KeywordComparer keywordComparer;
        private bool declarationExpected;
        private bool sortingEnabled;

        public KeywordSuggestionList(IZalbeLiaFactory factory, IComparer<int> tokensPriorityComparer)
        {
            this.tokensPriorityComparer = tokensPriorityComparer;
            this.keywordComparer = factory.CreateObject(ZalbeLiaObjectType.KeywordComparer) as KeywordComparer;
        }

        public bool DeclarationExpected
        {
            get
            {
                return declarationExpected;
            }
            set
            {
                declarationExpected = value;
            }
        }

        public bool GetSortingEnabled()
        {
            return sortingEnabled;
        }

        public void SetSortingEnabled(bool value)
        {
            sortingEnabled = value;
        }

        public bool ContainsToken(int token)
        {
            return tokens.Contains(token);
        }

        /// <summary>
        /// Use this method instead of Add so that ContainsToken sees the keyword's token. The token
        /// set ignores duplicates, while the list keeps every item.
        /// </summary>
        public void AddKeyword(KeywordItem keyword)
        {
            Add(keyword);
            tokens.Add(keyword.Token);
        }

        public void BeginUpdate()
        {
        }

        public void EndUpdate()
        {
        }

        public void SortKeywords()
        {
            // When the factory does not return a KeywordComparer, keywordComparer is null, and
            // Sort then falls back to the default comparer for KeywordItem.
            Sort(this.keywordComparer);
        }
    }
}

namespace Xc8evw5opBPI0vvD1T
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Devart.SytaTor.ZalbeLia.Refactor;

    internal class CodeRefactorItemComparer : IComparer<CodeRefactorItem>
    {
        private static readonly Devart.SytaTor.PointComparer pointComparer = new Devart.SytaTor.PointComparer();

        /// <summary>
        /// Orders items by moniker, ignoring case with the invariant culture, and then by the start
        /// point of the span, so items in the same document come out in text position order.
        /// </summary>
        public int Compare(CodeRefactorItem x, CodeRefactorItem y)
        {
            int result = string.Compare(x.Address.Moniker, y.Address.Moniker, StringComparison.InvariantCultureIgnoreCase);
            if (result != 0)
            {
                return result;
            }
            return pointComparer.Compare(x.Address.TextSpan.Start, y.Address.TextSpan.Start);
        }
    }
}

namespace RefactorAdapters
{
    using System.Diagnostics.Contracts;

    using Devart.SytaTor;
    using Devart.SytaTor.ZalbeLia;
    using Devart.SytaTor.ZalbeLia.Refactor;
    using Devart.Shell;

    internal class RefactorItemAdapter : IRefactorItem
    {
        private CodeRefactorItem codeRefactorItem;
        private ITextMarker textMarker;
        private string originalText;
        private string matchTextLine;
        private string renameWithText;

        public RefactorItemAdapter(CodeRefactorItem item)
        {
            SetCodeRefactorItem(item);
        }

        public CodeRefactorItem GetCodeRefactorItem()
        {
            return codeRefactorItem;
        }

        private void SetCodeRefactorItem(CodeRefactorItem item)
        {
            codeRefactorItem = item;
        }

        public ITextMarker TextMarker
        {
            get
            {
                return textMarker;
            }
            set
            {
                textMarker = value;
            }
        }

        public string OriginalText
        {
            get
            {
                return originalText;
            }
            set
            {
                originalText = value;
            }
        }

        public bool PerformRenaming
        {
            get
            {
                // This reads and writes the wrapped item directly, so a change made through the
                // adapter shows up on the CodeRefactorItem too.
                return GetCodeRefactorItem().PerformRenaming;
            }
            set
            {
                GetCodeRefactorItem().PerformRenaming = value;
            }
        }

        public string MatchTextLine
        {
            get
            {
                return matchTextLine;
            }
            set
            {
                matchTextLine = value;
            }
        }

        public string RenameWithText
        {
            get
            {
                return renameWithText;
            }
            set
            {
                renameWithText = value;
            }
        }

        public ITextAddress Address
        {
            get
            {
                return GetCodeRefactorItem().Address;
            }
        }
    }
}

namespace juqcWkbBXweoQPLKJn
{
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;

    using Devart;
    using Devart.SytaTor;
    using Devart.SytaTor.DeclarationRepository;
    using Devart.SytaTor.ZalbeLia;

    internal class NameConflictSearchStrategy : IDeclarationSearchStrategy<IDeclaration>
    {
        private string newName;
        private IDeclaration declaration;
        private List<IDeclaration> parentChain;

        public NameConflictSearchStrategy(string newName, IDeclaration declaration)
        {
            Guard.ArgumentNotNullOrEmpty(newName, "newName");
            Guard.ArgumentNotNull(declaration, "declaration");

            this.newName = newName;
            this.declaration = declaration;
            parentChain = new List<IDeclaration>();
            // Walks outward from the declaration's parent and stops before the first parent for
            // which IsFLI() is true. Each parent is inserted at index 0, so the list ends up
            // outermost first: for a chain A > B > C above the declaration, parentChain becomes
            // [A, B, C]. SearchScope matches index 0 and SearchMembers follows indexes 1, 2 and so
            // on.
            for (IDeclaration parent = declaration.Parent; parent != null && !parent.IsFLI(); parent = parent.Parent)
            {
                parentChain.Insert(0, parent);
            }
        }

        public IDeclaration Search(IList<IScope> scopes, IIncompletesStorage incompletesStorage)
        {
            // Only a script location has a span start. For any other location the point stays
            // invalid, and each scope is then searched as given rather than narrowed by FindScope
            // to the scope that encloses the declaration.
            Point start = declaration.Location.Type == LocationType.Script ? ((IScriptLocation)declaration.Location).Span.Start : PointExtensions.InvalidPoint;
            IDeclaration found = null;
            // Scopes are tried in list order, and the loop stops at the first conflict found, so
            // the result depends on the order of the list. An empty list returns null.
            for (int index = 0; index < scopes.Count && found == null; index++)
            {
                IScope scope = start.IsInvalidPoint() ? scopes[index] : OwnersBasedSearchStrategy.FindScope(scopes[index], start);
                IScriptScope scriptScope = scope as IScriptScope;
                if (scriptScope != null)
                {
                    found = SearchScopeTree(scriptScope);
                    // A correlated scope also sees the query statements that follow it. These
                    // sibling scopes are checked one at a time, each with SearchScope only and not
                    // their children, until a conflict turns up, the next scope is not a query
                    // statement, or there is no next scope.
                    if (OwnersBasedSearchStrategy.IsCorrelatedScope(scriptScope))
                    {
                        // All of the work happens in the for header, so the body is left empty.
                        // The search step runs before the next scope is taken, and found is
                        // checked again before each new scope.
                        for (scriptScope = OwnersBasedSearchStrategy.NextScope(scriptScope); found == null && scriptScope != null && OwnersBasedSearchStrategy.IsQueryStatement(scriptScope); found = SearchScope(scriptScope), scriptScope = OwnersBasedSearchStrategy.NextScope(scriptScope))
                        {
                            ;
                        }
                    }
                }
            }

            return found;
        }

        /// <summary>
        /// Depth first and pre-order: the scope's own declarations come before any child scope, and
        /// the first hit ends the walk.
        /// </summary>
        private IDeclaration SearchScopeTree(IScriptScope scope)
        {
            IDeclaration found = SearchScope(scope);
            if (found == null)
            {
                foreach (IScriptScope child in scope.Scopes)
                {
                    found = SearchScopeTree(child);
                    if (found != null)
                    {
                        break;
                    }
                }
            }

            return found;
        }

        private IDeclaration SearchScope(IScope scope)
        {
            IDeclaration found = null;
            foreach (IDeclaration candidate in scope.GetAllDeclarations())
            {
                // When the declaration has parents, a name match at this level is not a conflict.
                // The only way in is the candidate that is the same object as the outermost
                // parent, and its members are searched from there.
                if (parentChain.Count > 0)
                {
                    if (object.ReferenceEquals(candidate, parentChain[0]))
                    {
                        found = SearchMembers(candidate, 1);
                    }
                }
                else if (string.Equals(candidate.Name, newName, System.StringComparison.InvariantCultureIgnoreCase) && !IsSameDeclaration(candidate))
                {
                    found = candidate;
                }

                if (found != null)
                {
                    break;
                }
            }

            return found;
        }

        /// <summary>
        /// Two declarations count as the same when both have script locations with an equal Moniker
        /// and an equal span start. Anything without a script location never counts as the same, so
        /// it can be reported.
        /// </summary>
        private bool IsSameDeclaration(IDeclaration candidate)
        {
            IScriptLocation candidateLocation = candidate.Location as IScriptLocation;
            IScriptLocation ownLocation = declaration.Location as IScriptLocation;
            return candidateLocation != null && ownLocation != null && candidateLocation.Moniker == ownLocation.Moniker && candidateLocation.Span.Start == ownLocation.Span.Start;
        }

        /// <summary>
        /// level is the index in parentChain to match next. Once level reaches the chain's length,
        /// the members here are siblings of the declaration and are compared by name. A parent that
        /// is not an ICompositeDeclaration gives null.
        /// </summary>
        private IDeclaration SearchMembers(IDeclaration parent, int level)
        {
            IDeclaration found = null;
            ICompositeDeclaration composite = parent as ICompositeDeclaration;
            if (composite != null)
            {
                foreach (var group in composite.Members)
                {
                    foreach (IDeclaration member in group.Value)
                    {
                        if (parentChain.Count > level)
                        {
                            if (object.ReferenceEquals(member, parentChain[level]))
                            {
                                found = SearchMembers(member, level + 1);
                            }
                        }
                        else if (string.Equals(member.Name, newName, System.StringComparison.InvariantCultureIgnoreCase) && !IsSameDeclaration(member))
                        {
                            found = member;
                        }

                        if (found != null)
                        {
                            break;
                        }
                    }

                    // This second break is needed because the inner break only leaves the current
                    // member group.
                    if (found != null)
                    {
                        break;
                    }
                }
            }

            return found;
        }
    }
}

namespace Rendering
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    using DZheUhXS4e7ZkaFxcyo;
    using App.TreeGrid;
    using O3oRZiXpyQOuWFaerhS;
    using pv5aQRXEEYS50X8U1jI;

    internal abstract class GridCellRenderer
    {
        public abstract int GetWidth(System.Drawing.Graphics graphics, CellContext context);

        public abstract void Paint(CellPaintContext context);

        protected System.Drawing.Point CenterPoint(System.Drawing.Rectangle bounds, int width, int height)
        {
            // Adding 1 before halving rounds an odd leftover up. A 21-wide cell with a 16-wide
            // image gives (21-16+1)/2 = 3. When the image is larger than the bounds, the offset is
            // negative and the image reaches past the left and top edges.
            int offsetX = (bounds.Width - width + 1) / 2;
            int offsetY = (bounds.Height - height + 1) / 2;
            return new System.Drawing.Point(bounds.X + offsetX, bounds.Y + offsetY);
        }

        public virtual bool HandleKey(System.Windows.Forms.Keys key, CellContext context)
        {
            return false;
        }

        public virtual bool HandleMouseDown(CellMouseContext context)
        {
            return false;
        }

        public virtual bool HandleMouseUp(CellMouseContext context)
        {
            return false;
        }
    }
}

namespace Events
{
    using System;

    internal class ObjectEventArgs : EventArgs
    {
        private object value;
        private bool handled;

        /// <summary>
        /// handled is fixed when the args are created and cannot be changed afterwards.
        /// </summary>
        public ObjectEventArgs(object value, bool handled)
        {
            this.value = value;
            this.handled = handled;
        }

        public object GetValue()
        {
            return value;
        }

        public bool IsHandled()
        {
            return handled;
        }
    }
}

namespace Columns
{
    using App.TreeGrid;
    using DZheUhXS4e7ZkaFxcyo;
    using O3oRZiXpyQOuWFaerhS;

    using System.Drawing;

    using Devart.SytaTor.ZalbeLia;

    internal class TreeColumnImageRenderer : Rendering.GridCellRenderer
    {
        private Image GetImage(TreeTableControl control, TreeTableColumn column, object item)
        {
            return control.View.ysTNySjgQj(item, column);
        }

        public override int GetWidth(Graphics graphics, CellContext context)
        {
            // A cell with no image takes up no width, and Paint draws nothing for it.
            Image image = GetImage(context.PmmbC7rUBu(), context.tlqbnbVfSN, context.wk1bXLSbnr.Item);
            if (image == null)
            {
                return 0;
            }

            return image.Width;
        }

        public override void Paint(CellPaintContext context)
        {
            Image image = GetImage(context.PmmbC7rUBu(), context.tlqbnbVfSN, context.wk1bXLSbnr.Item);
            if (image == null)
            {
                return;
            }

            Point location = CenterPoint(context.TFsb4Nq8DE, image.Width, image.Height);
            // The image is drawn at its own size and is not scaled to fit the cell.
            context.wllb8CBtd8.DrawImage(image, location.X, location.Y, image.Width, image.Height);
        }
    }
}
