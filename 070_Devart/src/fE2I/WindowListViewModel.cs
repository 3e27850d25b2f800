/*
 * Lists the shell's open windows and tracks a selection from which windows are saved, closed or
 * activated. The list is filled once at construction; SetSelectedWindows replaces the selection
 * and raises change notifications for the three enabled flags, which read only the current
 * selection.
 */
using System;
using System.Windows.Forms;
using Devart;
using Devart.Shell.Common;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace fE2I
{
    using Devart.Shell;

    internal class WindowListViewModel : ViewModelBase
    {
        private List<WindowItemViewModel> selectedWindows = new List<WindowItemViewModel>();
        private readonly IList<WindowItemViewModel> windows = new BindingList<WindowItemViewModel>();

        public WindowListViewModel()
        {
            LoadWindows();
        }

        public IWindow FirstSelectedWindow
        {
            // First throws on an empty selection; ActivateEnabled is true only for exactly one
            // selected window.
            get { return selectedWindows.First().Window; }
        }

        public bool SaveEnabled
        {
            get
            {
                if (selectedWindows.Count() > 0)
                {
                    // Saving is allowed only when the selection holds at most one new file,
                    // contains no non-document windows and has at least one savable item; two new
                    // files selected give false.
                    if (selectedWindows.Where(w => w.IsNewFile).Count() <= 1)
                    {
                        if (selectedWindows.Where(w => !w.IsDocument).Count() == 0)
                        {
                            return selectedWindows.Where(w => w.CanSave).Count() > 0;
                        }
                    }
                }

                return false;
            }
        }

        public bool ActivateEnabled
        {
            get { return selectedWindows.Count == 1; }
        }

        public bool CloseWinodwsEnabled
        {
            get { return selectedWindows.Count > 0; }
        }

        public IList<WindowItemViewModel> Windows
        {
            get { return windows; }
        }

        public void SetSelectedWindows(IEnumerable<WindowItemViewModel> models)
        {
            Guard.ArgumentNotNull(models, "models");
            // Copies the sequence so later changes to it do not alter the selection.
            selectedWindows = models.ToList();


            OnPropertyChanged("SaveEnabled", "ActivateEnabled", "CloseWinodwsEnabled");
        }

        public void CloseSelected()
        {
            // Iterates the selection, not Windows, so removing from Windows inside the loop is
            // allowed; windows whose close returns false stay listed.
            foreach (WindowItemViewModel item in selectedWindows)
            {
                if (item.Close())
                    this.Windows.Remove(item);
            }
        }

        public void SaveSelected()
        {
            foreach (WindowItemViewModel item in selectedWindows)
            {
                item.Save();
            }

            OnPropertyChanged("Windows", "SaveEnabled");
        }

        private void LoadWindows()
        {
            if (null == ServiceManager.Windows)
                return;

            foreach (IWindow window in ServiceManager.Windows)
            {
                var toolWindow = window as IToolWindow;

                if ((window is IStandaloneWindow))
                    continue;

                // Standalone windows are left out, and tool windows are listed only when tabbed
                // and visible; every other window is listed.
                if (toolWindow == null || toolWindow.Tabbed && toolWindow.Visible)
                    Windows.Add(new WindowItemViewModel(window));
            }
        }
    }
}
