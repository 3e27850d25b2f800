/*
 * Handles only TabsUpdated tab events. ShouldHandleTabs filters by kind, and OnTabsUpdated posts
 * one TabItemMessage per tab to the TabManager supplied at construction.
 */
namespace nKgRDQZLZLqnX0Nh9RW {
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using System.Windows.Controls;

    internal sealed class TabListHandler: ITabChangeHandler, System.IDisposable {
        private TabManager tabManager;
        [MethodImpl(MethodImplOptions.NoInlining)]
        public TabListHandler(TabManager tabManager) {
            this.tabManager = tabManager;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Dispose() {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnTabsUpdated(TabChangeContext context, TabEventKind kind, object data) {
            if (kind == TabEventKind.TabsUpdated) {
                // For this kind, data must be a List<TabItem>. Another type throws
                // InvalidCastException, and null throws NullReferenceException when the foreach
                // starts.
                foreach (TabItem tab in (List <TabItem>) data) {
                    PostTab(tab);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ShouldHandleTabs(TabChangeContext context, TabEventKind kind, object data) {
            return kind == TabEventKind.TabsUpdated;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void PostTab(TabItem tab) {
            tabManager.mrUcPdfMcu(new TabItemMessage(tab));
        }
    }
}
