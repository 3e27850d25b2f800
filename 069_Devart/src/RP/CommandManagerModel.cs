/*
 * Collects the objects that should receive a command by asking a list of providers in turn.
 * CommandTargetManager keeps the providers in the order they were added and hands the same list to
 * each one. Targets therefore come out in provider order, and an object can appear twice if two
 * providers add it. The main-window and tool-window providers add targets only when the focused
 * control sits on the main window or on a floating dock or document form. The tool-window provider
 * reuses the main-window provider's document logic, while the form provider looks only at the
 * active form.
 */
using System;

using Devart.Shell;
using System.Collections.Generic;

namespace RP {
    internal class CommandTargetManager {
        public void Add(ICommandTargetProvider provider) {
            commandTargetProviders.Add(provider);
        }

        public IList<ICommandTargetItem> GetCommandTargets(ICommand command, bool checkProvider) {
            // The capacity is only a first guess; each provider may add no targets or several.
            var list = new List<ICommandTargetItem>(commandTargetProviders.Count);

            foreach (var provider in commandTargetProviders) {
                provider.PopulateTargets(command, checkProvider, list);
            }

            return list;
        }

        private readonly List<ICommandTargetProvider> commandTargetProviders = new List<ICommandTargetProvider>();
    }

    internal class MainWindowCommandTargetProvider : ICommandTargetProvider {
        public static bool IsMenuAcceptableAsTarget {
            get {
                var form = Devart.Shell.Common.Utils.WinUtils.GetFocusedControl()?.FindForm();
                return form == Devart.Shell.ServiceManager.MainWindow || form is DevExpress.XtraBars.Docking.FloatForm || form is DevExpress.XtraBars.Docking2010.FloatDocumentForm;
            }
        }
        
        public void PopulateTargets(ICommand command, bool checkProvider, IList<ICommandTargetItem> targets) {
            if (IsMenuAcceptableAsTarget)
                AddDocumentTargets(targets, Devart.Shell.ServiceManager.Windows.ActiveWindow as IDocumentWindow);
        }

        /// <summary>
        /// Adds the document first and then its active view's control, each only if it implements
        /// ICommandTarget, so one document window yields zero, one or two targets; a null window
        /// adds nothing.
        /// </summary>
        public static void AddDocumentTargets(IList<ICommandTargetItem> targets, IDocumentWindow id) {
            if (id == null)
                return;

            ICommandTarget ict;
            if ((ict = id.Document as ICommandTarget) != null)
                targets.Add(new CommandTargetItem(ict, default(CommandTargetType)));

            var v = id.ActiveView;

            if (v != null) {
                if ((ict = v.Control as ICommandTarget) != null) {
                    targets.Add(new CommandTargetItem(ict, default(CommandTargetType)));
                }
            }
        }
    }

    internal class FormCommandTargetProvider : ICommandTargetProvider
    {
        public void PopulateTargets(ICommand command, bool checkProvider, IList<ICommandTargetItem> targets) {
            var f = System.Windows.Forms.Form.ActiveForm;
            // Only an active form other than the main window, such as a dialog, is considered; a
            // null ActiveForm fails the cast below and adds nothing.
            if (f != Devart.Shell.ServiceManager.MainWindow) {
                var ict = f as ICommandTarget;
                if (ict != null)
                    targets.Add(new CommandTargetItem(ict, default(CommandTargetType)));
            }
        }
    }

    internal class ToolWindowCommandTargetProvider : ICommandTargetProvider {
        public void PopulateTargets(ICommand command, bool checkProvider, IList<ICommandTargetItem> targets) {
            if (!MainWindowCommandTargetProvider.IsMenuAcceptableAsTarget)
                return;
            IToolWindow tw = Devart.Shell.ServiceManager.Windows.ActiveWindow as IToolWindow;

            if (tw?.HostedControl != null) {
                var ict = tw.HostedControl as ICommandTarget;
                if (ict != null)
                    targets.Add(new CommandTargetItem(ict, default(CommandTargetType)));

                // Commands outside the "Standard" group also get the active document window's
                // targets after the tool window's own control, but only when the tool window hosts
                // a control.
                if (command.Group != "Standard") {
                    MainWindowCommandTargetProvider.AddDocumentTargets(targets, Devart.Shell.ServiceManager.Windows.ActiveDocumentWindow as IDocumentWindow);
                }
            }
        }
    }
}
