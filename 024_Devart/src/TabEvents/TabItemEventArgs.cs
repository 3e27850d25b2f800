/*
 * Event arguments that carry a single WPF TabItem, fixed at construction and returned by the Tab
 * method.
 */
namespace TabEvents {
    using System;
    using System.Runtime.CompilerServices;
    using System.Windows.Controls;

    internal class TabItemEventArgs: EventArgs {
        private readonly TabItem tab;
        [MethodImpl(MethodImplOptions.NoInlining)]
        public TabItemEventArgs(TabItem tab) {
            this.tab = tab;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public TabItem Tab() {
            return tab;
        }
    }
}
