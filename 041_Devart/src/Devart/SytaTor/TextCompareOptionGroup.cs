using Devart.Shell;
using Devart.Shell.Common.OptionGroup;
using System.Collections.Generic;

namespace Devart.SytaTor
{
    [OptionGroup(Name = "TextCompare")]
    public class TextCompareOptionGroup : SimpleOptionGroup
    {
        /// <summary>
        /// The base starts empty, so these three switched-off options are the group's only
        /// settings.
        /// </summary>
        public TextCompareOptionGroup()
            : base(new KeyValuePair<string, object>[0])
        {
            base.AddOption("WordWrap", false);
            base.AddOption("ShowLineNumbers", false);
            base.AddOption("ViewWhiteSpaces", false);
        }
    }
}
