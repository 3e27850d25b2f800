using System;
using System.Collections.Generic;
using System.Drawing;
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia
{
    /// <summary>
    /// Represents a range in syntax context statement.
    /// </summary>
    public class SyntaxContext : ISyntaxContext, ICloneable
    {
        private List<CriteriaInfo> searchCriteria;
        private Point displayStart;
        private Point start;
        private Point end;
        private Point position;

        /// <summary>
        /// Initializes an instance of the <see cref="SyntaxContext"/> class.
        /// </summary>
        /// <param name="searchCriteria">List of search criteria.</param>
        /// <param name="position">Context position.</param>
        public SyntaxContext(List<CriteriaInfo> searchCriteria, Point position)
        {
            // The list is held by reference, not copied, so criteria added later through
            // SearchCriteria are visible to whoever passed it in.
            this.searchCriteria = searchCriteria;
            // All four points start collapsed onto the given position; derived types widen the
            // range through the protected setters.
            this.position = displayStart = start = end = position;
        }

        /// <summary>
        /// Initializes an instance of the <see cref="SyntaxContext"/> class.
        /// </summary>
        /// <param name="position">Context position.</param>
        /// <param name="searchCriteriaNames">List of search criteria names.</param>
        public SyntaxContext(Point position, List<string> searchCriteriaNames)
        {
            // Every name becomes a Public criterion; a null list throws here, an empty list yields
            // a context that reports IsEmpty.
            List<CriteriaInfo> list = new List<CriteriaInfo>();

            foreach (string name in searchCriteriaNames)
            {
                list.Add(new CriteriaInfo(name, MemberModifier.Public));
            }

            this.searchCriteria = list;
            this.position = displayStart = start = end = position;
        }

        /// <summary>
        /// Gets list of search criteria.
        /// </summary>
        public List<CriteriaInfo> SearchCriteria
        {
            get
            {
                // Created lazily so callers can always add to the list, even when the constructor
                // was given null.
                if (searchCriteria == null)
                    searchCriteria = new List<CriteriaInfo>();

                return searchCriteria;
            }
        }


        /// <summary>
        /// Gets a point in the text, starting from which the context is applicable.
        /// </summary>        
        public Point DisplayStart
        {
            get { return displayStart; }
            protected set { displayStart = value; }
        }

        /// <summary>
        /// Gets a point in the text, starting from which the context is computed.
        /// </summary>        
        public Point Start
        {
            get { return start; }
            protected set { start = value; }
        }

        /// <summary>
        /// Gets a point in the text, ending to which the context is computed.
        /// </summary>        
        public Point End
        {
            get { return end; }
            protected set { end = value; }

        }

        /// <summary>
        /// Gets a point in the text where a context is modified.
        /// </summary>        
        public Point Position
        {
            get { return position; }
        }

        /// <summary>
        /// Determines whether the specified point LIES WITHIN the syntax context.
        /// </summary>
        /// <param name="position">Specified point.</param>
        /// <returns>True if the specified point LIES WITHIN the syntax context; otherwise, false.</returns>
        public bool Contains(Point position)
        {
            // Points compare row first (Y), then column (X), so a later line is inside regardless
            // of its column.
            bool isStart = (position.Y > start.Y || (position.Y == start.Y && position.X >= start.X));
            // Both ends are inclusive: a point exactly at Start or End counts as contained.
            bool isEnd = (position.Y < end.Y || (position.Y == end.Y && position.X <= end.X));
            return isStart && isEnd;
        }

        /// <summary>
        /// Gets a value indicating whether the specified context has semantic significance or not.
        /// </summary>        
        public virtual bool IsEmpty
        {
            // Reads the field, not the property, so checking emptiness never allocates the list.
            get { return searchCriteria == null || searchCriteria.Count == 0; }
        }

        /// <summary>
        /// Shifts every point by the same offset, e.g. a delta of (0, 2) moves all four points two
        /// rows down while keeping their relative layout.
        /// </summary>
        public void SetDelta(System.Drawing.Size delta)
        {
            displayStart += delta;
            start += delta;
            end += delta;
            position += delta;
        }

        /// <summary>
        /// Appends rather than replaces, so criteria already present stay and duplicates are not
        /// filtered out.
        /// </summary>
        public virtual void StoreInitialData(ISyntaxContext initialContext)
        {
            foreach (CriteriaInfo item in initialContext.SearchCriteria)
            {
                this.SearchCriteria.Add(item);
            }
        }

        protected virtual void CopyTo(SyntaxContext syntaxContext)
        {
            // Copies the list so the clone and the source can add criteria independently; a null
            // list stays null.
            syntaxContext.searchCriteria = searchCriteria == null ? null : new List<CriteriaInfo>(searchCriteria);
            syntaxContext.displayStart = this.displayStart;
            syntaxContext.start = this.start;
            syntaxContext.end = this.end;
            syntaxContext.position = this.position;
        }

        #region ICloneable Members

        public virtual object Clone()
        {
            // The constructor shares the list; CopyTo then replaces it with a copy, so the clone
            // never aliases the original list.
            SyntaxContext clonedContext = new SyntaxContext(searchCriteria, position);
            // Virtual so derived contexts copy their own fields too; the object built above is
            // always a base SyntaxContext.
            CopyTo(clonedContext);

            return clonedContext;
        }
        #endregion

    }
}
