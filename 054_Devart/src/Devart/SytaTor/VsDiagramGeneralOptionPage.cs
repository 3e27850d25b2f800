using System;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.VisualStudio.Shell;
using Devart.Shell.Controls;


namespace Devart.SytaTor
{
    /// <summary>
    /// Base class for option pages shown in the Visual Studio Options dialog.
    /// </summary>
    /// <remarks>
    /// The page creates the options control named by its OptionsPageControlAttribute
    /// and forwards activation, apply and close notifications to that control.
    /// </remarks>
    public class VsDialogPage : DialogPage
    {
        /// <summary>
        /// Guards against reloading the control on each activation, which would restart the edit
        /// session and drop pending edits.
        /// </summary>
        private bool active = false; // Indicates, that dialog page is activated
        /// <summary>
        /// Cleared on close, so each opening of the page discards its changes on close unless Apply
        /// is pressed.
        /// </summary>
        private bool applied = false; // Indicates, whether the Apply has been performed

        /// <summary>
        /// The control that displays and edits the options.
        /// </summary>
        protected BaseOptionsControl control; // Optins map to the UI control

        /// <summary>
        /// The control is loaded on the first activation after creation or after a close only; font
        /// scaling runs every time.
        /// </summary>
        protected override void OnActivate(CancelEventArgs e)
        {
            if (!active)
            {
                control.LoadToControls();
                active = true;
            }
            control.PerformFontScaling();
        }


        /// <summary>
        /// Closing without Apply ends the edit session without saving; active is reset so the next
        /// opening reloads fresh values.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            if (!applied && control != null)
                control.DiscardChanges();
            active = false;
            applied = false;
        }

        protected override void OnDeactivate(CancelEventArgs e)
        {
        }


        protected override void OnApply(PageApplyEventArgs e)
        {
            applied = true; // The Apply button was pressed
            control.ApplyChanges();
            base.OnApply(e);
        }

        protected override IWin32Window Window
        {
            get { return control; }
        }

        /// <summary>
        /// Creates the page and its options control.
        /// </summary>
        /// <seealso cref="Microsoft.VisualStudio.Shell.DialogPage"/>
        public VsDialogPage()
        {
            Type pageType = GetType();
            // Only the first attribute is used; with none, or no public parameterless constructor,
            // control stays null and activation or apply would fail.
            OptionsPageControlAttribute[] attrs = (OptionsPageControlAttribute[])pageType.GetCustomAttributes(typeof(OptionsPageControlAttribute), true);
            if (attrs.Length > 0)
            {
                Type controlType = attrs[0].ControlType;
                if (controlType != null)
                {
                    System.Reflection.ConstructorInfo ctor = controlType.GetConstructor(Type.EmptyTypes);
                    if (ctor != null)
                        control = (BaseOptionsControl)ctor.Invoke(null);
                }
                else if (attrs[0].ModuleId != null)
                    // The page of a module, named by the module's id and the page's: the module makes it.
                    control = (BaseOptionsControl)((Devart.Shell.IOptionProvider)Devart.Shell.ServiceManager.Modules.LoadModule(new Guid(attrs[0].ModuleId))).CreateOptionPage(attrs[0].PageId);
            }
        }
    }
    /// <summary>
    /// Names the options control type that an option page displays.
    /// </summary>
    public class OptionsPageControlAttribute : Attribute
    {
        /// <summary>
        /// Type of the options control.
        /// </summary>
        public Type ControlType;

        /// <summary>
        /// Creates the attribute for the given options control type.
        /// </summary>
        /// <param name="controlType">Type of the options control.</param>
        public OptionsPageControlAttribute(Type controlType)
        {
            ControlType = controlType;
        }

        /// <summary>
        /// The module that makes the page's control, and the page's id in that module.
        /// </summary>
        public string ModuleId, PageId;

        public OptionsPageControlAttribute(string moduleId, string pageId)
        {
            ModuleId = moduleId;
            PageId = pageId;
        }
    }
}
