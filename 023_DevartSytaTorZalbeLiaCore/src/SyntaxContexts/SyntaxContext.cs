/*
 * Describes the text range at a caret and the criteria used to search for items to offer there.
 * Both constructors collapse display start, start and end onto the caret position; subclasses move
 * them through the protected setters. Clone copies every field and gives the copy its own criteria
 * list.
 */
using System.Collections.Generic;
using System.Drawing;

namespace Devart.SytaTor.ZalbeLia.Core.SyntaxContexts
{
    public class SyntaxContext : ISyntaxContext, System.ICloneable
    {
        #region Private Fields

        private Point displayStart;
        private Point start;
        private Point end;
        private List<CriteriaInfo> searchCriteria;
        private Point position;

        #endregion


        #region Constructors

        public SyntaxContext(List<CriteriaInfo> searchCriteria, Point position)
        {
            this.searchCriteria = searchCriteria;
            // A null list is allowed; SearchCriteria creates an empty list on first read.
            this.position = displayStart = start = end = position;
        }


        public SyntaxContext(Point position, List<string> searchCriteriaNames)
        {
            List<CriteriaInfo> searchCriteria = new List<CriteriaInfo>();
            foreach (string searchCriterion in searchCriteriaNames)
            {
                // Criteria built from plain names carry no member access and null for the third
                // value.
                searchCriteria.Add(new CriteriaInfo(searchCriterion, Devart.Shell.MemberModifier.None, null));   
            }
            this.searchCriteria = searchCriteria;
            this.position = displayStart = start = end = position;
        }

        #endregion


        #region ISyntaxContext Members

        public List<CriteriaInfo> SearchCriteria
        {
            get
            {
                if (searchCriteria == null)
                    searchCriteria = new List<CriteriaInfo>();

                return this.searchCriteria;
            }
        }


        public Point DisplayStart
        {
            get { return displayStart; }
            protected set { displayStart = value; }
        }


        public Point Start
        {
            get { return start; }
            protected set { start = value; }
        }


        public Point End
        {
            get { return end; }
            protected set { end = value; }
        }


        public Point Position
        {
            get { return position; }
        }

        #endregion


        #region Public Methods

        public bool Contains(Point position)
        {
            bool afterStart = position.Y > this.start.Y || (position.Y == this.start.Y && position.X >= this.start.X);
            bool beforeEnd = position.Y < this.end.Y || (position.Y == this.end.Y && position.X <= this.end.X);

            return afterStart && beforeEnd;
        }

        /// <summary>
        /// Appends the other context's criteria to this one's and keeps any already present.
        /// </summary>
        public virtual void StoreInitialData(ISyntaxContext initialContext)
        {
            foreach (CriteriaInfo info in initialContext.SearchCriteria)
            {
                SearchCriteria.Add(info);
            }
        }

        protected virtual void CopyTo(SyntaxContext syntaxContext)
        {
            // The clone gets its own list, so criteria added to it leave this context as it is.
            syntaxContext.searchCriteria = new List<CriteriaInfo>(SearchCriteria);
            syntaxContext.displayStart = displayStart;
            syntaxContext.start = start;
            syntaxContext.end = end;
            syntaxContext.position = position;
        }

        public virtual object Clone()
        {
            // The list passed here is replaced with a copy by CopyTo.
            SyntaxContext result = new SyntaxContext(searchCriteria, position);
            CopyTo(result);
            return result;
        }

        #endregion
    }
}
