/*
 * Hosts one document inside a plain control and acts as its document window and command target.
 * The constructor points the document back at this control, fills the control with a DocumentHost
 * that opens the document, registers standard command handlers and adds the document to the shared
 * document list. Focus entering the content calls Activate, which refreshes the caption and makes
 * this window and its document the active ones in the services. Command updates and invocations go
 * to the command service with a target chain rebuilt on every call. Dispose detaches the document
 * and the host events before disposing the host.
 */
using System;
using System.Data.Common;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Devart.Shell;
using Devart.Shell.Controls;
using Devart.Shell.Utils;

internal sealed class DocumentEditorControl2 : Control, IDocumentWindow, ICommandTarget
{
	/// <summary>
	/// Owns the document's views; set to null in Dispose, which is why the ActiveView getter checks
	/// it.
	/// </summary>
	private DocumentHost flContent;
	private IDocument doc;
	private IHelpContext helpContext;
	/// <summary>
	/// Selection storage managed by WindowService.SetSelectedObject; stays null until a selection
	/// is first set.
	/// </summary>
	private ArrayList selObjects;
	/// <summary>
	/// Holds the standard handlers and is always the last target in the chain, so it only handles
	/// commands that earlier targets don't.
	/// </summary>
	private CommandTargetHelper targetHelper;

	public DocumentEditorControl2(IDocument doc)
	{
		this.doc = doc;
		// Back-reference from the document to its window; Dispose resets it to null.
		doc.Window = this;

		this.flContent = new DocumentHost();
		flContent.TabStop = true;
		flContent.Dock = DockStyle.Fill;
		flContent.OpenDocument(doc);
		Controls.Add(this.flContent);

		targetHelper = new CommandTargetHelper();
		Shell.RegisterStandardHandlers(targetHelper);

		// Entering the content activates this window, so clicking or tabbing into a view makes its
		// document the active one.
		flContent.Enter += new EventHandler(OnDocumentContentEnter);
		flContent.Leave += new EventHandler(OnDocumentContentLeave);

		((IList)ServiceManager.Documents).Add(doc);
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			// The document's window reference is cleared first, so the document does not keep
			// pointing at a control being torn down.
			doc.Window = null;

			if (flContent != null)
			{
				// Handlers are removed before the host is disposed so no Enter or Leave reaches
				// this control afterwards.
				flContent.Enter -= new EventHandler(OnDocumentContentEnter);
				flContent.Leave -= new EventHandler(OnDocumentContentLeave);
				((Component)flContent).Dispose();
				flContent = null;
			}
		}
		base.Dispose(disposing);
	}

	protected override void OnHelpRequested(HelpEventArgs e)
	{
		// Only handled when focus is inside the content; otherwise the event is left unhandled and
		// default help processing continues.
		if (this.flContent.ContainsFocus)
		{
			ServiceManager.Commands.InvokeCommand("F1Help", "Standard", null);
			e.Handled = true;
		}
	}

	private void SetSelectedObject(object obj, bool isCollection)
	{
		// After the selection is stored the property browser is refreshed; if no such service is
		// registered the refresh is skipped.
		WindowService.SetSelectedObject(ref this.selObjects, obj, isCollection);
		IPropertyBrowserService service = ServiceManager.TryGetService<IPropertyBrowserService>();
		if (service != null)
			service.UpdateSelectedObject(false);
	}

	/// <summary>
	/// Order is document, then the active view's control, then the helper; for example, a document
	/// that is not a command target with a view control that is gives [view control, helper].
	/// </summary>
	private IList<ICommandTarget> GetDocumentTargetsChain()
	{
		List<ICommandTarget> targetsChain = new List<ICommandTarget>();

		ICommandTarget target = doc as ICommandTarget;
		if (target != null)
			targetsChain.Add(target);

		if (this.ActiveView != null)
		{
			target = this.ActiveView.Control as ICommandTarget;
			if (target != null)
				targetsChain.Add(target);
		}

		targetsChain.Add(this.targetHelper);

		return targetsChain;
	}

	private void OnDocumentContentEnter(object sender, EventArgs e)
	{
		this.Activate();
	}

	/// <summary>
	/// Intentionally empty; leaving the content does not change activation.
	/// </summary>
	private void OnDocumentContentLeave(object sender, EventArgs e) { }

	#region IDocumentWindow Members

	public IDocument Document
	{
		get { return doc; }
	}

	public IDocumentView ActiveView
	{
		get
		{
			if (flContent != null)
				return this.flContent.ActiveView;
			return null;
		}
		set
		{
			// Only a real change does anything; a view that is not visible is opened through the
			// document before the host shows it.
			if (flContent.ActiveView != value)
			{
				if (value != null && !value.Visible)
					doc.OpenView(value);
				flContent.ActiveView = value;
			}
		}
	}

	public IHierarchy Hierarchy
	{
		get { return doc.Hierarchy; }
	}

	public INode Item
	{
		get { return doc.Item; }
	}

	public void SwapViews()
	{
		this.flContent.SwapViews();
	}

	public void OpenView(IDocumentView view)
	{
		this.flContent.OpenView2(view);
	}

	public void CloseView(IDocumentView view)
	{
		this.flContent.CloseView(view);
	}

	public void OnDocumentStateChanged()
	{
		// The short caption gets a trailing "*" while the document has unsaved changes, e.g.
		// "Query1" becomes "Query1*".
		string caption = MiscUtils.GetShortCaption(doc.Name, this);
		if (doc.Modified)
			caption += "*";
		this.Text = FileUtils.DuplicateMnemonicChar(caption);
	}

	public void OnDocumentClosed() { }

	#endregion

	#region IWindow Members

	public string Caption
	{
		get { return this.Text; }
	}

	public void SetCaption(string value)
	{
		this.Text = value;
	}

	public object SelectedObject
	{
		get
		{
			if (selObjects != null && selObjects.Count > 0)
				return selObjects[0];
			return null;
		}
		set { SetSelectedObject(value, false); }
	}

	public ICollection SelectedObjects
	{
		get { return selObjects; }
		set { SetSelectedObject(value, true); }
	}

	public IHelpContext HelpContext
	{
		get { return this.helpContext; }
		set { this.helpContext = value; }
	}

	bool IWindow.Visible
	{
		get { return this.Visible; }
	}

	public void Activate()
	{
		this.OnDocumentStateChanged();
		ServiceManager.Windows.ActiveWindow = this;
		ServiceManager.Documents.ActiveDocument = doc;
	}

	/// <summary>
	/// Has no effect for this window.
	/// </summary>
	public void ShowNoActivate()
	{
	}

	public bool Close()
	{
		// A modified document is closed with AlwaysSave, an unmodified one with
		// DocumentWillBeClosed; the result is whatever CloseDocument returns.
		return ServiceManager.Documents.CloseDocument(doc,
			doc.Modified ? SaveOptions.AlwaysSave : SaveOptions.DocumentWillBeClosed);
	}

	#endregion

	#region ICommandTarget Members

	public string ShortcutContext
	{
		get
		{
			// Empty when there is no active view or the view itself is not a command target.
			ICommandTarget target = this.ActiveView as ICommandTarget;
			if (target == null)
				return string.Empty;
			else
				return target.ShortcutContext;
		}
	}

	public void RegisterCommandHandlers(string commandName, string commandGroup,
		CommandHandler invoke, CommandHandler update)
	{
		// Handlers cannot be registered here; commands reach handlers through the target chain
		// instead.
		throw new InvalidOperationException();
	}

	public CommandStatus UpdateCommand(ICommand command, object instance)
	{
		// Update and invoke both delegate to the command service with a freshly built chain, so
		// the current active view is used.
		return ServiceManager.Commands.UpdateCommand(command, instance, GetDocumentTargetsChain());
	}

	public CommandStatus InvokeCommand(ICommand command, object instance)
	{
		return ServiceManager.Commands.InvokeCommand(command, instance, GetDocumentTargetsChain());
	}

	#endregion
}
