/*
 * A completion declaration that holds a clause's text, the parts used to filter it and a list of
 * text colors for colorized display. It is never offered as a best match.
 */
using System.Collections.Generic;

using Devart.SytaTor.DeclarationRepository;
using Devart.Shell.Common;
using Devart.Shell;
using Devart.SytaTor;

namespace Devart.SytaTor.ZalbeLia
{
    public class ClauseCompleteItem : Declaration, IColorizedItem
    {
        private List<TextColor> textColors;
        /// <summary>
        /// The base declaration is created with a null location. filteringParts and textColors are
        /// stored exactly as passed.
        /// </summary>
        public ClauseCompleteItem(string clauseText, string[] filteringParts, List<TextColor> textColors,
           BitSet type, int imageId)
            : base(clauseText, type, imageId, (ILocation)null)
        {
            FilterParts = filteringParts;
            this.textColors = textColors;
        }

        public override bool CanSelectAsBestMatch
        {
            get { return false; }
        }

        public List<TextColor> TextColors
        {
            get { return textColors; }
        }
    }
}
