/*
 * Hosts a document in a control filled by a view manager. On construction it links itself to the
 * document as its window and adds the document to the shell's document list. When focus enters the
 * view manager, the window refreshes its caption and becomes the active window, with its document
 * as the active document. Commands go to a target list built in a fixed order: the document, then
 * the active view's control, then a helper registered with the shell. Disposal clears the
 * document's back-link and disposes the view manager.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Generic;
using Devart.Shell;
using Devart.Shell.Utils;

namespace YX
{
	internal sealed class DocumentWindow : Control, IDocumentWindow, IWindow, IDisposable, ISelectedObjectsContainer, ICommandTarget
	{
		private DocumentViewManager _viewManager;
		private IDocument _document;
		private IHelpContext _helpContext;
		private ArrayList _selObjects;
		private CommandTargetHelper _commandTargetHelper;

#region Constructor, destructor and event handlers

		#region Constructor, destructor and public methods

		
		public DocumentWindow(IDocument document)
		{
			_document		= document;
			// This back-link is cleared again in Dispose.
			document.Window = this;

			_viewManager		=	new DocumentViewManager();

			_viewManager.TabStop	= true;
			_viewManager.Dock		= DockStyle.Fill;
			_viewManager.SetDocument(document);
			Controls.Add(_viewManager);

			_commandTargetHelper	= new CommandTargetHelper();
			// The same helper is registered with the shell and is always the last entry of the
			// list built by ObtainCommandTargets.
			Shell.RegisterCommandTarget(_commandTargetHelper);

			_viewManager.Enter	+= new EventHandler(ViewManager_Enter);
			_viewManager.Leave	+= new EventHandler(ViewManager_Leave);

			((IList)ServiceManager.Documents).Add(document);
		}
		#endregion

		#region Destructor and event handlers
		/// <summary> 
		/// Освободить все используемые ресурсы.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				Document.Window = null;			
				if (_viewManager != null)
				{
					_viewManager.Enter	-= new EventHandler(ViewManager_Enter);
					_viewManager.Leave	-= new EventHandler(ViewManager_Leave);
					
					_viewManager.Dispose();
					
					_viewManager		= null;
				}
			}

			base.Dispose( disposing );
		}

		/// <summary>
		/// When F1 is pressed inside the view manager, the shell's standard F1Help command runs and
		/// the event is marked handled so base handling is skipped; elsewhere, base handling
		/// applies.
		/// </summary>
		protected override void OnHelpRequested(HelpEventArgs e)
		{
			if (_viewManager.ContainsFocus)
			{
				ServiceManager.Commands.InvokeCommand("F1Help", "Standard", null);
				e.Handled = true;
			}
			else
				base.OnHelpRequested(e);
		}
		#endregion

		/// <summary>
		/// WindowService rewrites _selObjects by reference; isCollection says whether value is one
		/// object or a collection. The property browser is refreshed only if that service is
		/// available.
		/// </summary>
		private void SetSelObjects(object value, bool isCollection)
		{
			WindowService.SetSelObjects(ref _selObjects, value, isCollection);

			IPropertyBrowserService svc		= ServiceManager.TryGetService<IPropertyBrowserService>();
			if(svc != null) svc.UpdateSelectedObject(false);
		}

		/// <summary>
		/// Order sets priority: the document first, then the active view's control, then the
		/// helper. Objects that do not implement ICommandTarget are left out.
		/// </summary>
		private IList<ICommandTarget> ObtainCommandTargets()
		{
			List<ICommandTarget> targets = new List<ICommandTarget>();

			ICommandTarget target	= Document as ICommandTarget;
			if(target != null) targets.Add(target);

			if (ActiveView != null)
			{
				target				= ActiveView.Control as ICommandTarget;
				if(target != null) targets.Add(target);
			}

			targets.Add(_commandTargetHelper);
			return targets;
		}
		#endregion

		#region Events handler
		private void ViewManager_Enter(object sender, EventArgs e)
		{
			Activate();
		}

		private void ViewManager_Leave(object sender, EventArgs e)
		{

		}
		#endregion



		#region IDocumentWindow Members

		public IDocument Document
		{
			get
			{
				return _document;
			}
		}

		public IDocumentView ActiveView
		{
			get
			{
				// After Dispose the view manager is null, so this returns null instead of
				// throwing.
				if(_viewManager != null) return _viewManager.ActiveView;
				return null;
			}
			set
			{
				if(_viewManager.ActiveView != value)
				{
					// A hidden view is first opened through the document, and only then made the
					// active view.
					if (value != null && !value.Visible)
						_document.OpenView(value);
					
					_viewManager.ActiveView = value;
				}
			}
		}

		public IHierarchy Hierarchy
		{
			get
			{
				return _document.Hierarchy;
			}
		}

		public INode Item
		{
			get
			{
				return _document.Item;
			}
		}

		public void SwapViews()
		{
			_viewManager.SwapViews();
		}

		public void OpenView(IDocumentView view)
		{
			_viewManager.OpenView(view);
		}

		public void CloseView(IDocumentView view)
		{
			_viewManager.CloseView(view);
		}

		public void OnDocumentStateChanged()
		{
			// For a modified document whose short caption is Query1, the text becomes Query1*
			// before mnemonic characters are doubled.
			string caption	= MiscUtils.GetShortCaption(Document.Name, this);
			if(Document.Modified)
				caption		+= "*";
			
			Text			= FileUtils.DuplicateMnemonicChar(caption);
		}

		public void OnDocumentClosed()
		{
		}

		#endregion

		#region IWindow Members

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
			get
			{ 
				// Returns the first selected entry, or null when nothing is selected.
				if (_selObjects != null && _selObjects.Count > 0)
					return _selObjects[0];
				else
					return null;
			}
			set
			{ 
				SetSelObjects(value, false);
			}
		}

		public ICollection SelectedObjects
		{
			get { return _selObjects; }
			set { SetSelObjects(value, true); }
		}

		public IHelpContext HelpContext
		{
			get
			{
				return _helpContext;
			}
			set
			{
				_helpContext = value;
			}
		}

		public void ShowNoActivate()
		{
		}

		/// <summary>
		/// The caption is refreshed first; the window is then made active, and only after that its
		/// document.
		/// </summary>
		public void Activate()
		{
			OnDocumentStateChanged();
			ServiceManager.Windows.ActiveWindow = this;
			ServiceManager.Documents.ActiveDocument = Document;
		}

		public bool Close()
		{
			// A modified document is closed with a save prompt and an unmodified one without
			// saving; the result of CloseDocument is returned.
			return ServiceManager.Documents.CloseDocument(Document, (Document.Modified) ? SaveOptions.PromptToSave : SaveOptions.NoSave);
		}

		bool IWindow.Visible
		{
			get
			{
				return Visible;
			}
		}
		#endregion

		#region ICommandTarget members
		public string ShortcutContext
		{
			get
			{
				// Returns an empty string when there is no active view or its control is not a
				// command target.
				ICommandTarget target	= (ActiveView != null) ? ActiveView.Control as ICommandTarget : null;
				if (target == null)
					return string.Empty;
				else
					return target.ShortcutContext; 
			}
		}

		public void RegisterCommandHandlers(string categories, string command, CommandHandler onExec, CommandHandler onUpdate)
		{
			// Handlers cannot be registered on this window, so this always throws.
			throw new InvalidOperationException();
		}

		public CommandStatus UpdateCommand(ICommand command, object param)
		{
			return ServiceManager.Commands.UpdateCommand(command, param, ObtainCommandTargets());
		}

		public CommandStatus InvokeCommand(ICommand command, object param)
		{
			return ServiceManager.Commands.InvokeCommand(command, param, ObtainCommandTargets());
		}
		#endregion
	}
}
