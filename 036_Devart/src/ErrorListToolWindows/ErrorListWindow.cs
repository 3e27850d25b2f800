/*
 * Exposes an ErrorList through the shell IWindow interface by forwarding visibility, activation
 * and closing to the list's parent window. Caption, help context and selection are not kept:
 * getters return empty or null, and setters do nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Resources;

using Microsoft.Win32;

using EnvDTE;
using EnvDTE80;
using Microsoft.VisualStudio.CommandBars;

using Devart.Shell;
using Devart.Shell.Controls;
namespace ErrorListToolWindows
{
    internal class ErrorListWindow : Devart.Shell.IWindow, IDisposable
    {
        private ErrorList errorList;

        public ErrorListWindow(ErrorList errorList)
        {
            // The list must have a parent, since every forwarding member dereferences Parent.
            this.errorList = errorList;
        }

        public ErrorList GetErrorList()
        {
            return this.errorList;
        }

        public void Activate()
        {
            this.errorList.Parent.Activate();
        }

        public string Caption
        {
            get
            {
                return string.Empty;
            }
            set
            {
            }
        }

        public bool Close()
        {
            // Closes without saving, and reports success only if the parent window is no longer
            // visible afterwards.
            this.errorList.Parent.Close(vsSaveChanges.vsSaveChangesNo);
            return !this.errorList.Parent.Visible;
        }

        public IHelpContext HelpContext
        {
            get
            {
                return null;
            }
            set
            {
            }
        }

        public object GetSelectedObject()
        {
            return null;
        }

        public void SetSelectedObject(object value)
        {
        }

        public ICollection GetSelectedObjects()
        {
            return null;
        }

        public void SetSelectedObjects(ICollection value)
        {
        }

        public void ShowNoActivate()
        {
            // Makes the parent visible without activating it, unlike Show, which also activates.
            this.errorList.Parent.Visible = true;
        }

        public void Show()
        {
            this.errorList.Parent.Visible = true;
            this.errorList.Parent.Activate();
        }

        public bool Visible
        {
            get
            {
                return this.errorList.Parent.Visible;
            }
            set
            {
                this.errorList.Parent.Visible = value;
            }
        }

        /// <summary>
        /// Nothing is released here; the wrapped ErrorList and its parent window are left open.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
