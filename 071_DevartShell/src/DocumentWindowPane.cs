/*
 * Hosts a document's views in a control that acts as the document's window outside a dialog. The
 * constructor binds the document to the pane, builds the view host and registers the document with
 * the documents service. Entering the view host activates the pane: it refreshes the caption and
 * makes this pane and its document the shell's active ones. Commands run through the document, the
 * active view's control, then a helper with the standard document handlers. Closing goes through
 * the documents service, asking to save when the document is modified.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.ComponentModel.Design;
using System.Data.Common;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Docking;

using Devart.Shell.Common;
using Devart.Shell.Common.Controls;
using Devart.Shell.Common.Utils;
using Devart.Shell.Controls;
using Devart.Shell.Resources;
using MessageBoxButtons = System.Windows.Forms.MessageBoxButtons;
using MessageBoxIcon = System.Windows.Forms.MessageBoxIcon;

namespace Devart.Shell
{
	#region DocumentWindowPane class

	internal sealed class DocumentWindowPane : Control, IDocumentWindow, ISelectedObjectsContainer, ICommandTarget
	{
		private DocumentHostControl documentHostControl;
		private IDocument document;
		private IHelpContext helpContext;
		private ArrayList selectedObjects;
	
		private Common.CommandTargetHelper commandTargetHelper;

		public DocumentWindowPane(IDocument document)
		{
			this.document = document;
			// Dispose sets this back to null, ending the link along with the pane.
			document.Window = this;

			documentHostControl = new DocumentHostControl();
			documentHostControl.TabStop = true;
			documentHostControl.Dock = DockStyle.Fill;
			documentHostControl.Initialize(document);
			Controls.Add(documentHostControl);

			commandTargetHelper = new Common.CommandTargetHelper();
			Shell.RegisterDocumentCommandHandlers(commandTargetHelper);

			// Enter drives activation; the Leave handler does nothing.
			documentHostControl.Enter += new EventHandler(DocumentHostControlEnter);
			documentHostControl.Leave += new EventHandler(DocumentHostControlLeave);

			// Registered last, once the window link and view host exist.
			ServiceManager.Documents.Add(document);
		}

		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				document.Window = null;

				if (documentHostControl != null)
				{
					// Handlers are removed before the host is disposed and the field cleared.
					documentHostControl.Enter -= new EventHandler(DocumentHostControlEnter);
					documentHostControl.Leave -= new EventHandler(DocumentHostControlLeave);

					documentHostControl.Dispose();
					documentHostControl = null;
				}
			}
			base.Dispose (disposing);
		}
				
		protected override void OnHelpRequested(HelpEventArgs e)
		{					
			// F1 inside the document area goes to the F1Help command; otherwise normal control
			// help processing applies.
			if (documentHostControl.ContainsFocus)
			{
				ServiceManager.Commands.InvokeCommand("F1Help", "Standard", null);
				e.Handled = true;
			}
			else
				base.OnHelpRequested(e);
		}

		#region ISelectedObjectsContainer Members
		private void SetSelectedObjects(object selection, bool addAsCollection)
		{
			MiscUtils.SetSelectedObjects(ref selectedObjects, selection, addAsCollection);
			IPropertyBrowserService browser = ServiceManager.TryGetService<IPropertyBrowserService>(this);
			if (browser != null)
				browser.UpdateSelectedObject(false);
		}
		#endregion //ISelectedObjectsContainer Members

		#region ICommandTarget Members
		/// <summary>
		/// Same order as in the dialog: document, active view's control, helper last; non-targets
		/// are skipped.
		/// </summary>
		private IList<ICommandTarget> GetCommandTargetChain()
		{
			List<ICommandTarget> commandTargets = new List<ICommandTarget>();
			ICommandTarget commandTarget = document as ICommandTarget;
			if (commandTarget != null)
				commandTargets.Add(commandTarget);

			if(ActiveView != null)
			{
				commandTarget = ActiveView.Control as ICommandTarget;
				if(commandTarget != null)
					commandTargets.Add(commandTarget);
			}
			
			commandTargets.Add(commandTargetHelper);
			return commandTargets;
		}
		#endregion

		#region Event Handlers
		private void DocumentHostControlEnter(object sender, EventArgs e)
		{
			// Focus entering any view makes this pane and its document current.
			Activate();
		}

		private void DocumentHostControlLeave(object sender, EventArgs e)
		{
		}
		#endregion // Event Handlers

		#region IDocumentWindow Members

		public IDocument Document
		{
			get
			{
				return document;
			}
		}


		public IDocumentView ActiveView
		{
			get
			{
				// Null once Dispose has released the host.
				return documentHostControl == null ? null : documentHostControl.ActiveView;
			}
			set
			{
				if (documentHostControl.ActiveView != value)
				{
					// Only a hidden view is opened first; a visible view is shown directly.
					if ((value != null) && (!value.Visible))
						document.OpenView(value);
					documentHostControl.ActiveView = value;
				}
			}
		}

		public IHierarchy Hierarchy
		{
			get
			{
				return document.Hierarchy;
			}
		}


		public INode Item
		{
			get { return document.Item; }
		}

		public void SwapViews()
		{
			// The host control swaps its main and sub views.
			documentHostControl.SwapMainAndSubView();
		}

		public void OpenView(IDocumentView view)
		{
			documentHostControl.OpenView(view);
		}

		public void CloseView(IDocumentView view)
		{
			documentHostControl.CloseView(view);
		}
		
		public void OnDocumentStateChanged()
		{
			// Example: a modified document gets "*" appended to its short caption.
			string s = MiscUtils.GetShortCaption(document.Name, this);

			if(document.Modified)
				s += "*";

			this.Text = FileUtils.DuplicateMnemonicChar(s);
		}

		public void OnDocumentClosed()
		{
		}

		public string Caption
		{
			get
			{ 
				return Text;
			}
			set
			{
				Text = value;
			}
		}

		public object SelectedObject
		{
			// Null when nothing is selected, otherwise the first selected object.
			get{ return ((selectedObjects != null) && (selectedObjects.Count > 0)) ? selectedObjects[0] : null; }
			set
			{
				this.SetSelectedObjects(value, false);
			}
		}

		public ICollection SelectedObjects
		{
			get { return this.selectedObjects; }
			set { this.SetSelectedObjects(value, true); }
		}

		public IHelpContext HelpContext
		{
			get { return helpContext; }
			set { helpContext = value; }
		}

		public void ShowNoActivate()
		{
		}

		public void Activate()
		{
			// The caption is refreshed before the pane and document are made active.
			OnDocumentStateChanged();
			ServiceManager.Windows.ActiveWindow = this;
			ServiceManager.Documents.ActiveDocument = document;	
		}

		public new bool Close()
		{
			// The service's result is returned; a modified document is passed SaveChanges,
			// otherwise no save request is made.
			return ServiceManager.Documents.CloseDocument(document, document.Modified ? SaveOptions.SaveChanges : SaveOptions.DontRequestToSaveChanges);			
		}

		#endregion
		#region ICommandTarget Members

		public new event EventHandler Activated;

		public string ShortcutContext
		{
			get 
			{ 
				ICommandTarget commandTarget = ActiveView != null ? ActiveView.Control as ICommandTarget : null;
				// Empty when there is no active view or its control is not a command target.
				return commandTarget == null ? string.Empty : commandTarget.ShortcutContext; 
			}
		}

		/// <summary>
		/// Does nothing; the helper's handlers are registered in the constructor.
		/// </summary>
		public void RegisterCommandHandlers(string commandName, string commandGroup, CommandHandler invoke, CommandHandler update)
		{
		}

		public CommandStatus UpdateCommand(ICommand command, object instance)
		{  
			return ServiceManager.Commands.UpdateCommand(command, instance, GetCommandTargetChain()); 
		}

		public CommandStatus InvokeCommand(ICommand command, object instance)
		{  
			// Unlike the dialog, no button state is refreshed after a command.
			return ServiceManager.Commands.InvokeCommand(command, instance, GetCommandTargetChain()); 
		}

		#endregion

        #region IWindow Members

        bool IWindow.Visible
        {
            get { return this.Visible; }
            set { this.Visible = value; }
        }

        #endregion
		
    }
	#endregion //DocumentWindowPane class

}
