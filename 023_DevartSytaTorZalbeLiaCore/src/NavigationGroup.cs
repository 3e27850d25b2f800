/*
 * Holds a sequence of navigation items together with the text span they belong to, both set at
 * construction and exposed read-only.
 */
using System.Collections.Generic;
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia.Core
{
    internal class NavigationGroup
    {
        private readonly IEnumerable<NavigationItem> items;

        private readonly TextSpan span;

        public NavigationGroup(IEnumerable<NavigationItem> items, TextSpan span)
        {
            this.items = items;
            this.span = span;
        }

        public IEnumerable<NavigationItem> Items => this.items;

        public TextSpan Span => this.span;
    }
}
