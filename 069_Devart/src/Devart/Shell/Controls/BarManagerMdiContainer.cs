/*
 * A bar manager for an MDI parent form that lets control mnemonics take priority over bar
 * accelerators while MDI child forms are open. A one-character key is matched against the
 * mnemonics of selectable controls in the form's control tree, and in any owned form that has
 * focus. The bar handles the key only when no control claims it. When the form is not an MDI
 * container, or has no children, the base behaviour applies unchanged.
 */
using System;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Docking;
using System.Collections.Generic;
using DevExpress.XtraBars.Docking2010;
using DevExpress.XtraEditors;
using DevExpress.XtraBars.Docking2010.Views;
using DevExpress.XtraBars.Docking2010.Base;

namespace Devart.Shell.Controls
{
    class BarManagerMdiContainer : BarManager
    {
	    public BarManagerMdiContainer(System.ComponentModel.IContainer container)
            : base(container)
	    {
	    }
	    public BarManagerMdiContainer()
	    {
	    }

	    protected override bool ProcessLinkAccelerator(Keys keyData)
	    {
	        if (!IsMdiContainerManager || ((Form) Form).MdiChildren.Length == 0)
	            return base.ProcessLinkAccelerator(keyData);

	        string keyString = keyData.ToString();
	        // Only keys whose Keys name is one character are considered: Keys.A gives "A", but
	        // Keys.F1 gives "F1" and combinations give names like "A, Control", so those return
	        // false.
	        if (keyString.Length == 0 || keyString.Length > 1)
	            return false;

	        List<Control> foundItems = FindViewableControls(Form, keyString[0]);

	        // check for accelerator on the main and child forms and on all owned forms
	        foreach (Form ownedForm in ((Form) Form).OwnedForms)
	        {
	            if (ownedForm.ContainsFocus)
	                foundItems.AddRange(FindViewableControls(ownedForm, keyString[0]));
	        }
            

	        // Any matching control makes this false, so the bar does not consume a key a form
	        // control already answers to.
	        return foundItems.Count < 1 && base.ProcessLinkAccelerator(keyData);
	    }

	    List<Control> FindViewableControls(Control root, char key)
	    {
	        List<Control> result = new List<Control>();

	        if (root == null || key == '\'')
	            return result;

            
	        // Control.IsMnemonic matches the key against an ampersand-marked character in the
	        // text, ignoring case; children are still searched when the parent itself does not
	        // match.
	        if (root.CanSelect && root.Visible && root.Enabled && Control.IsMnemonic(key, root.Text))
	        {
	            result.Add(root);
	        }

	        foreach (Control childControl in root.Controls)
	        {
	            result.AddRange(FindViewableControls(childControl, key));
	        }
            
	        return result;
	    }
    }
}
