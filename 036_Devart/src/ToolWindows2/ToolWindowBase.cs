/*
 * Base for add-in tool windows that implements the shell window interfaces over an EnvDTE Window.
 * The constructor stores only the DTE and the add-in. A derived class creates the window with
 * CreateToolWindow, hands it over through SetWindow and sets HostedControl; until then, most
 * members dereference a null window. Help context and selection are plain stored values, and
 * Dispose closes the window without saving and disposes the hosted control.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Resources;
using System.Runtime.InteropServices;

using Microsoft.Win32;

using EnvDTE;
using EnvDTE80;
using Microsoft.VisualStudio.CommandBars;

using Devart.Shell;
using Devart.Shell.Controls;
using Microsoft.VisualBasic.Compatibility.VB6;
using Microsoft.VisualStudio.Shell;
namespace ToolWindows2
{
    internal class ToolWindowBase : Devart.Shell.IWindowEx, Devart.Shell.IWindow, IDisposable
    {
        private Window window;
        private EnvDTE80.DTE2 dte;
        private global::EnvDTE.AddIn addIn;
        private global::System.Windows.Forms.Control hostedControl;
        private IHelpContext helpContext;
        private object selectedObject;
        private ICollection selectedObjects;

        internal ToolWindowBase(EnvDTE80.DTE2 dte, EnvDTE.AddIn addIn)
        {
            this.SetDte(dte);
            this.SetAddIn(addIn);
        }

        public Window GetWindow()
        {
            return this.window;
        }

        protected void SetWindow(Window value)
        {
            this.window = value;
        }

        protected EnvDTE80.DTE2 GetDte()
        {
            return this.dte;
        }

        private void SetDte(EnvDTE80.DTE2 value)
        {
            this.dte = value;
        }

        protected global::EnvDTE.AddIn GetAddIn()
        {
            return this.addIn;
        }

        private void SetAddIn(global::EnvDTE.AddIn value)
        {
            this.addIn = value;
        }

        public global::System.Windows.Forms.Control HostedControl
        {
            get
            {
                return this.hostedControl;
            }
            protected set
            {
                this.hostedControl = value;
            }
        }

        /// <summary>
        /// Activate goes through this virtual method so derived windows can change how activation
        /// happens.
        /// </summary>
        protected virtual void ActivateInternal()
        {
            GetWindow().Activate();
        }

        protected static Window CreateToolWindow(global::EnvDTE.AddIn addIn, EnvDTE80.DTE2 dte, string assemblyPath, string className, global::System.Drawing.Image tabImage, string caption, global::System.Guid guid, out global::System.Windows.Forms.Control control, bool isStandalone = true)
        {
            Window window = null;
            object controlObject = null;
            var windows = ((EnvDTE80.Windows2)dte.Windows);
            try
            {
                // The GUID is passed in B format, wrapped in braces, and the created control comes
                // back through controlObject.
                window = windows.CreateToolWindow2(addIn, assemblyPath, className, caption, guid.ToString("B"), ref controlObject);
            }
            catch (FileNotFoundException ex)
            {
                // A missing file surfaces as a MessageException naming the window's caption, with
                // the original exception kept inside.
                string text = string.Format("\"{0}\" window is available in IDE that supports .NET framework 4.0 or higher.", caption);
                throw new MessageException(text, ex);
            }
            if (tabImage != null)
            {
                // The image goes through Support.ImageToIPicture before it is set as the tab
                // picture.
                window.SetTabPicture(Support.ImageToIPicture(tabImage));
            }
            // Floating and maximizing may fail, and any failure is ignored; either way the window
            // is docked again right after.
            try
            {
                window.IsFloating = true;
                window.WindowState = vsWindowState.vsWindowStateMaximize;
            }
            catch (Exception)
            {
            }
            window.IsFloating = false;
            // Standalone windows are not linkable, so by default the window cannot be linked with
            // others.
            window.Linkable = !isStandalone;
            // The cast throws InvalidCastException if the created object is not a Windows Forms
            // control.
            control = (global::System.Windows.Forms.Control)controlObject;
            return window;
        }

        public string Id
        {
            get
            {
                return this.GetWindow().ObjectKind;
            }
        }

        public string Kind
        {
            get
            {
                return this.GetWindow().Kind;
            }
        }

        public string WindowState
        {
            get
            {
                // If reading the state throws, Normal is reported instead.
                vsWindowState state = vsWindowState.vsWindowStateNormal;
                try
                {
                    state = this.GetWindow().WindowState;
                }
                catch
                {
                }
                return state.ToString();
            }
        }

        public string WindowType
        {
            get
            {
                return this.GetWindow().Type.ToString();
            }
        }

        public void Activate()
        {
            ActivateInternal();
        }

        public string Caption
        {
            get
            {
                return this.GetWindow().Caption;
            }
            set
            {
                this.GetWindow().Caption = value;
            }
        }

        public bool Close()
        {
            this.GetWindow().Close(vsSaveChanges.vsSaveChangesNo);
            // Reports true only if the window is hidden after closing without saving.
            return !this.GetWindow().Visible;
        }

        public IHelpContext HelpContext
        {
            get
            {
                return this.helpContext;
            }
            set
            {
                this.helpContext = value;
            }
        }

        public object SelectedObject
        {
            get
            {
                return this.selectedObject;
            }
            set
            {
                this.selectedObject = value;
            }
        }

        public ICollection SelectedObjects
        {
            get
            {
                return this.selectedObjects;
            }
            set
            {
                this.selectedObjects = value;
            }
        }

        public void ShowNoActivate()
        {
        }

        public void Show()
        {
            this.Visible = true;
            this.Activate();
        }

        Guid IWindowEx.Id
        {
            // ObjectKind is parsed as a GUID, so a kind string not in GUID form throws
            // FormatException.
            get { return new Guid(this.GetWindow().ObjectKind); }
        }

        public bool Visible
        {
            get
            {
                // Unlike the other members, this getter tolerates a missing window and reports it
                // as hidden.
                return this.GetWindow() != null && this.GetWindow().Visible;
            }
            set
            {
                this.GetWindow().Visible = value;
            }
        }

        public void Dispose()
        {
            if (this.GetWindow() != null)
            {
                this.GetWindow().Close(vsSaveChanges.vsSaveChangesNo);
                // Clearing the reference means a second Dispose does not close the window again,
                // but the hosted control is disposed again.
                this.SetWindow(null);
            }
            if (this.HostedControl != null)
            {
                this.HostedControl.Dispose();
            }
        }
    }
}
