/*
 * Keeps the tabbed document manager's activation order stable across a layout switch, so the order
 * in which documents were last activated survives rebuilding the layout. BeginSwitchLayout and
 * EndSwitchLayout nest through a shared counter. Only the outermost Begin records document names,
 * and only the matching outermost End puts the live activation list back into that recorded order.
 * The manager also cancels an active drag on request and registers the shell's own tabbed-view
 * registrator.
 */
using DevExpress.XtraBars.Docking2010;
using System.Collections.Generic;
using System.Linq;

namespace Devart.Shell.Studio.XtraBars.Docking2010 {
    public class DDocumentManager : DocumentManager {
        /// <summary>
        /// Nesting depth of Begin/EndSwitchLayout calls. The snapshot is taken on the 0→1
        /// transition and applied on the 1→0 transition.
        /// </summary>
        private int switchLayoutCount;
        /// <summary>
        /// Document names in activation order, captured by the outermost BeginSwitchLayout. It is
        /// null outside a switch.
        /// </summary>
        private System.Collections.Generic.List<string> savedActivationOrder;
        public DDocumentManager() {
        }

        public DDocumentManager(System.ComponentModel.IContainer container) : base(container) {
        }

        public void BeginSwitchLayout() {
            if (++switchLayoutCount == 1) {
                savedActivationOrder = new List<string>();
                // Every entry is cast to ShellDocument, so the list must hold only shell
                // documents.
                foreach (RP.ShellDocument document in ActivationInfo.DocumentActivationList) {
                    savedActivationOrder.Add(document.GetDocumentName());
                }
            }
        }

        public void EndSwitchLayout() {
            if (--switchLayoutCount == 0) {
                // The activation list is changed in place, which requires its runtime type to be
                // List<BaseDocument>.
                var activationList = (System.Collections.Generic.List<DevExpress.XtraBars.Docking2010.Views.BaseDocument>)ActivationInfo.DocumentActivationList;
                var ordered = new System.Collections.Generic.List<DevExpress.XtraBars.Docking2010.Views.BaseDocument>();
                // Names act as keys, so they must be unique. ToDictionary throws ArgumentException
                // on a duplicate name.
                var documentsByName = activationList.ToDictionary(doc => ((RP.ShellDocument)doc).GetDocumentName(), doc => doc);

                // Example: saved order [A,B,C] and current list [C,D,A]. A and C are taken in
                // saved order, B is skipped because it no longer exists, and D is left in the
                // dictionary.
                foreach (string name in savedActivationOrder) {
                    DevExpress.XtraBars.Docking2010.Views.BaseDocument document;
                    if (documentsByName.TryGetValue(name, out document)) {
                        ordered.Add(document);
                        documentsByName.Remove(name);
                    }
                }
                // Documents that were not in the snapshot are added after it, in their current
                // relative order. The example above ends as [A,C,D].
                foreach (RP.ShellDocument document in activationList) {
                    if (documentsByName.ContainsKey(document.GetDocumentName())) {
                        ordered.Add(document);
                    }
                }

                activationList.Clear();
                activationList.AddRange(ordered);
                savedActivationOrder = null;
            }
        }

        /// <summary>
        /// Each level is null-checked. The drag is cancelled only when a drag item is actually in
        /// progress.
        /// </summary>
        internal void CancelDrag() {
            if (UIViewAdapter != null) {
                if (UIViewAdapter.DragService != null) {
                    if (UIViewAdapter.DragService.DragItem != null) {
                        UIViewAdapter.DragService.CancelDragOperation();
                    }
                }
            }
        }

        /// <summary>
        /// ShellTabbedViewRegistrator is registered for the Tabbed view type after the base
        /// registrations. It makes tabbed views produce ShellDocument instances.
        /// </summary>
        protected override void RegisterViews() {
            base.RegisterViews();
            RegisterView<RP.ShellTabbedViewRegistrator>(DevExpress.XtraBars.Docking2010.Views.ViewType.Tabbed);
        }
    }
}
