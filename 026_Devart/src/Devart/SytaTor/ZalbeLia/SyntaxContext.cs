/*
 * Holds the name parts to look up (search criteria) together with four editor points: display
 * start, range start, range end and caret position. Derived contexts widen the range from their
 * tokens. Contains tests a point against that range. SetDelta shifts all four points by one
 * offset. CopyTo gives a copy its own criteria list, and derived classes extend CopyTo and Clone
 * with their fields.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Devart.Shell.LanguageService;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.DeclarationRepository;
using System.Runtime.CompilerServices;

namespace Devart.SytaTor.ZalbeLia
{
    /// <summary>
    /// The base class for contexts.
    /// </summary>
    public class SyntaxContext : ISyntaxContext, ICloneable
    {
        /// <summary>
        /// Can stay null until the SearchCriteria getter creates it; IsEmpty reads the field
        /// directly, so checking emptiness allocates nothing.
        /// </summary>
        List<CriteriaInfo> searchCriteria;
        Point displayStart;
        Point start, end;
        Point position;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public SyntaxContext(List<CriteriaInfo> searchCriteria, Point position)
        {
            this.searchCriteria = searchCriteria;
            // All four points start at the caret, so the range is a single point until a derived
            // class sets Start and End.
            this.position = displayStart = start = end = position;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public SyntaxContext(Point position, List<string> searchCriteriaNames)
        {
            List<CriteriaInfo> searchInfo = new List<CriteriaInfo>();
            // Each name gets the default MemberModifier.
            foreach(string criteria in searchCriteriaNames)
                searchInfo.Add(new CriteriaInfo(criteria, default(MemberModifier)));

            this.searchCriteria = searchInfo;
            this.position = displayStart = start = end = position; 
        }

        public List<CriteriaInfo> SearchCriteria
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (searchCriteria == null)
                {
                    searchCriteria = new List<CriteriaInfo>();
                }
                return searchCriteria;
            }
        }

        public Point DisplayStart
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return displayStart; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            protected set { displayStart = value; }
        }

        public Point Start
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return start; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            protected set { start = value; }
        }

        public Point End
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return end; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            protected set { end = value; }
        }

        public Point Position
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return position; }
        }

        /// <summary>
        /// Checks whether the specified position is contained in the prompt range
        /// </summary>
        /// <returns>True if the specified position is contained in the prompt range, otherwise false.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Contains(Point position)
        {
            // Points are ordered by Y first and then X, and both bounds are inclusive; with start
            // (5,2) and end (3,4), the point (10,2) passes because X 10 >= 5 on the start line,
            // and (1,4) passes because X 1 <= 3 on the end line.
            bool ge = position.Y > start.Y || (position.Y == start.Y && position.X >= start.X);
            bool le = position.Y < end.Y || (position.Y == end.Y && position.X <= end.X);

            return ge && le;
        }


        /// <summary>
        /// Indicate is the context is empty.
        /// </summary>
        public virtual bool IsEmpty
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return searchCriteria == null || searchCriteria.Count == 0; }
        }

        /// <summary>
        /// Sets the delta between the initial and the cut buffers.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetDelta(Size delta)
        {
            // Point plus Size adds component-wise, so a delta of (2,1) turns (5,3) into (7,4) for
            // every stored point.
            displayStart += delta;
            start += delta;
            end += delta;
            position += delta;
        }

        /// <summary>
        /// Copies information from the specified initial context.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void StoreInitialData(ISyntaxContext initialContext)
        {
            // Appends to the existing criteria without removing duplicates.
            foreach (CriteriaInfo item in initialContext.SearchCriteria)
                SearchCriteria.Add(item);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void CopyTo(SyntaxContext syntaxContext)
        {
            // A new list, so adding criteria to the copy does not change the original's list.
            syntaxContext.searchCriteria = new List<CriteriaInfo>(SearchCriteria);
            syntaxContext.displayStart = displayStart;
            syntaxContext.start = start;
            syntaxContext.end = end;
            syntaxContext.position = position;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual object Clone()
        {
            // The criteria list passed here is replaced by CopyTo with a separate copy. Derived
            // classes override Clone so that the cast in their CopyTo succeeds.
            SyntaxContext result = new SyntaxContext(searchCriteria, position);
            CopyTo(result);
            return result;
        }
    }
}
