/*
 * A named snippet placeholder with a tooltip and a list of match positions. Each Clone override
 * builds a new instance of its own type and then calls CopyTo, so the copy gets its own positions
 * list.
 */
using System;
using System.Collections.Generic;

namespace Devart.SytaTor.ZalbeLia.Core.Features.CodeSnippets
{
    public class SnippetSubstitution : ICloneable
    {
        private readonly string id;
        private readonly string tooltip;
        /// <summary>
        /// The list is handed out by reference through Positions, so callers change it in place.
        /// Within this class only CopyTo replaces it.
        /// </summary>
        private List<SubstitutionMatch> positions = new List<SubstitutionMatch>();

        public SnippetSubstitution(string id, string tooltip)
        {
            this.id = id;
            this.tooltip = tooltip;
        }

        public string Id
        {
            get { return this.id; }
        }

        public List<SubstitutionMatch> Positions
        {
            get { return this.positions; }
            private set { this.positions = value; }
        }

        public int Length
        {
            get
            {
                // This is the id length plus two; for example, id "name" gives 6.
                return this.Id.Length + 2;
            }
        }

        public string Tooltip
        {
            get { return this.tooltip; }
        }

        public virtual object Clone()
        {
            SnippetSubstitution result = new SnippetSubstitution(this.Id, this.Tooltip);
            this.CopyTo(result);
            return result;
        }

        public virtual void CopyTo(SnippetSubstitution substitution)
        {
            // This copies the list, not a reference to it. SubstitutionMatch is a struct, so the
            // clone shares no match state with the source.
            substitution.Positions = new List<SubstitutionMatch>(this.Positions);
        }
    }
}
