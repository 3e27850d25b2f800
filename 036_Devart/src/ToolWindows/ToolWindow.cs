/*
 * Wraps a registered tool window so the add-in can create it and query it. Creation waits until
 * the first activation, which builds the shell window from the registration's assembly, class
 * name, icon, caption and tabbed flag, then drops the registration. Each activation hands this
 * wrapper to a hosted control that implements IToolWindowControl. The remaining properties read
 * and write the shell window directly.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.OLE.Interop;
using EnvDTE;
using EnvDTE80;
using Devart.Shell;
using System.Runtime.InteropServices;
using Devart.SytaTor.SqlServer.Addin.Shell;

namespace AddInToolWindows
{
    class ToolWindow : ToolWindows2.ToolWindowBase, IToolWindow
    {
        ToolWindowRegistry.ToolWindowRegistration registration;
        Guid id;

        public ToolWindow(DTE2 dte, AddIn addIn, Guid id, ToolWindowRegistry.ToolWindowRegistration registration)
            : base(dte, addIn)
        {
            Id = id;
            this.registration = registration;
        }

        protected override void ActivateInternal()
        {
            // A non-null HostedControl marks the window as created, so it is built once per
            // instance.
            if (!IsControlCreated)
            {
                Control cNode;
                SetWindow(
                    ToolWindows2.ToolWindowBase.CreateToolWindow(
                    GetAddIn(),
                    GetDte(),
                    registration.Assembly,
                    registration.ClassName,
                    Addin.Placeholders.ImageHelper.GetImage(registration.IconId),
                    registration.Caption,
                    Id, 
                    out cNode,
                    registration.Tabbed));
                HostedControl = cNode;
                // The registration is needed only to create the window, so it is released
                // afterwards.
                registration = null;
            }
            // This runs on every activation, so the hosted control is told about each one, not
            // just the first.
            IToolWindowControl cHost = HostedControl as IToolWindowControl;
            if (cHost != null)
            {
                cHost.Window = this;
                cHost.OnToolWindowActivated();
            }

            base.ActivateInternal();
        }


        #region IToolWindow Members

        public bool AutoHides
        {
            get
            {
                // This and the other window properties go through GetWindow(), so they rely on
                // ActivateInternal having created the window.
                return GetWindow().AutoHides;
            }
            set
            {
                GetWindow().AutoHides = value;
            }
        }

        public Guid Id
        {
            get { return id; }
            private set { id = value; }
        }

        public string FullCaption
        {
            get { return Caption; }
            set { Caption = value; }
        }

        public bool IsControlCreated
        {
            get { return HostedControl != null;}
        }

        public bool IsFloating
        {
            get
            {
                return GetWindow().IsFloating;
            }
            set
            {
                GetWindow().IsFloating = value;
            }
        }

        public bool Tabbed
        {
            get
            {
                // Tabbed is the inverse of the shell window's Linkable flag.
                return !GetWindow().Linkable;
            }
            set
            {
                GetWindow().Linkable = !value;
            }
        }

        public WindowVisibility Visibility
        {
            get
            {
                if (!GetWindow().Visible)
                {
                    return WindowVisibility.Hidden;
                }
                else
                {
                    return WindowVisibility.Visible;
                }
            }
            set
            {
                // Any value other than Visible hides the window.
                GetWindow().Visible = value == WindowVisibility.Visible;
            }
        }

        #endregion
    }
}
