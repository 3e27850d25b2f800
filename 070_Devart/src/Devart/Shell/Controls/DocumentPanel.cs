/*
 * Shows a document as a child control that is filled by a DocumentViewManager. The constructor
 * binds the document to this panel and adds it to the document service. When focus enters the view
 * manager, the panel activates: it refreshes its caption and makes itself and its document the
 * active window and document. Commands are routed through a list made of the document, the active
 * view's control and a local CommandTargetHelper. Closing goes through the document service, which
 * is asked for Save As when the document is modified.
 */
using Devart.Shell.Controls;
using Devart.Shell.Common.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using Devart.Shell;
using Devart.Shell.Common;
using System.Threading;

namespace Devart.Shell.Controls
{
	 internal sealed class DocumentPanel: Control, IDocumentWindow, IWindow, IDisposable, ISelectedObjectsContainer, ICommandTarget
	{
		private DocumentViewManager _docManager;
		private IDocument _document;
		private IHelpContext _helpContext;
		private ArrayList _selection;
		private CommandTargetHelper targetHelper;
		private EventHandler docClosedDelegate;
		
		public DocumentPanel( IDocument document )
		{
			_document = document;
			// Binds the document to this panel; Dispose sets it back to null.
			document.Window = this;

			_docManager = new DocumentViewManager();
			_docManager.TabStop = true;
			_docManager.Dock = DockStyle.Fill;
			_docManager.InitDocument(document);
			Controls.Add( _docManager );

			targetHelper = new CommandTargetHelper();
			Shell.RegisterCommands(targetHelper);

			// Focus entering the views activates the panel. Leave is handled but does nothing.
			_docManager.Enter += new EventHandler(DocumentEnter);
			_docManager.Leave += new EventHandler(DocumentLeave);

			// Registers the document with the document service as soon as the panel exists.
			ServiceManager.Documents.Add(document);
		}

		protected override void Dispose( bool disposing )
		{
			if ( disposing )
			{
				_document.Window = null;

				if ( _docManager != null )
				{
					// Removing with new delegate instances works because .NET delegates compare
					// equal when their target and method match.
					_docManager.Enter -= new EventHandler( DocumentEnter );
					_docManager.Leave -= new EventHandler( DocumentLeave );

					_docManager.Dispose();
					_docManager = null;
				}
			}
			base.Dispose(disposing);
		}

		protected override void OnHelpRequested( HelpEventArgs e )
		{
			// F1 is handled only while focus is inside the document views. Otherwise the event is
			// left for the parent to handle.
			if ( _docManager.ContainsFocus )
			{
				ServiceManager.Commands.InvokeCommand( "F1Help", "Standard", null );
				e.Handled = true;
			}
		}

		private void SelectObjects(object value, bool multiple)
		{
            MiscUtils.SetSelectedObjects(ref _selection, value, multiple);

			IPropertyBrowserService pb = ServiceManager.TryGetService<IPropertyBrowserService>();
			if (pb != null)
				pb.UpdateSelectedObject(false);
		}

		private IList<ICommandTarget> GetCommandTargets()
		{
			// Targets are listed in this order: the document, then the active view's control, then
			// the local helper. Each of the first two is added only if it implements
			// ICommandTarget.
			List<ICommandTarget> targets = new List<ICommandTarget>();

			ICommandTarget target = _document as ICommandTarget;
			if ( target != null )
				targets.Add( target );

			if ( ActiveView != null )
			{
				target = ActiveView.Control as ICommandTarget;
				if ( target != null )
					targets.Add( target );
			}

			targets.Add(targetHelper);

			return targets;
		}

		private void DocumentEnter( object sender, EventArgs e )
		{
			Activate();
		}

		private void DocumentLeave( object sender, EventArgs e )
		{
		}

		#region IDocumentWindow Members

		public IDocument Document
		{
			get { return _document; }
		}

		public IDocumentView ActiveView
		{
			get { return _docManager == null ? null : _docManager.ActiveView; }
			set 
			{
				// Unlike the dialog, only a hidden view is opened through the document before it
				// becomes active. Assigning the current view again does nothing.
				if ( _docManager.ActiveView != value )
				{
					if ( value != null )
					{
						if ( !value.Visible )
							_document.OpenView( value );
					}
					_docManager.ActiveView = value;
				}
			}
		}

		public IHierarchy Hierarchy
		{
			get { return _document.Hierarchy; }
		}

		public INode Item
		{
			get { return _document.Item; }
		}

		public void SwapViews()
		{
            _docManager.SwapViews();
        }

		public void OpenView(IDocumentView view)
		{
			_docManager.OpenView(view);
		}

		public void CloseView(IDocumentView view)
		{
			_docManager.CloseView(view);
		}

        public void OnDocumentStateChanged()
        {
            // If the short caption is "Orders", a modified document shows "Orders*" before
            // DuplicateMnemonicChar is applied.
            string text = MiscUtils.GetShortCaption(_document.Name, this);
            if (_document.Modified)
                text += "*";
            Text = FileUtils.DuplicateMnemonicChar(text);
        }

		public void OnDocumentClosed()
		{
		}

		#endregion

		#region IWindow Members

		public string Caption
		{
			get { return Text; }
			set { Text = value; }
		}

		#endregion

		#region ISelectedObjectsContainer Members

		public object SelectedObject
		{
			// Returns the first selected item, or null when the selection is null or empty.
			get { return ( _selection == null || _selection.Count == 0 ) ? null : _selection[0]; }
			set { SelectObjects( value, false ); }
		}

		public ICollection SelectedObjects
		{
			get { return _selection; }
			set { SelectObjects( value, true ); }
		}

		#endregion

		#region IHelpContext Members

		public IHelpContext HelpContext
		{
			get { return _helpContext; }
			set { _helpContext = value; }
		}

		#endregion

		#region IWindow Members

		public void ShowNoActivate()
		{
		}

		/// <summary>
		/// Activate is reached from DocumentEnter, so focusing the views updates the caption and
		/// makes this panel and its document the active window and document.
		/// </summary>
		public void Activate()
		{
			OnDocumentStateChanged();
            ServiceManager.Windows.ActiveWindow = this;
            ServiceManager.Documents.ActiveDocument = _document;
        }

		bool IWindow.Visible
		{
			get { return this.Visible; }
			set { this.Visible = value; }
		}

		public bool Close()
		{
			// Returns the document service's result, so a close that does not complete reports
			// false.
			return ServiceManager.Documents.CloseDocument( _document, _document.Modified ? SaveOptions.SaveAs : SaveOptions.SaveNoChanges );
		}
		#endregion

		public event EventHandler DocumentClosed
		{
			// The handler is added without a lock. The loop builds a combined delegate from a
			// snapshot and stores it only if the field still holds that snapshot, retrying
			// otherwise, so a concurrent add or remove is not lost.
			add
			{
				EventHandler handler;
				EventHandler handlerAddon;
				do
				{
					handler = docClosedDelegate;
					handlerAddon = (EventHandler) ( Delegate.Combine( handler, value ) );
				}
				while ( Interlocked.CompareExchange( ref docClosedDelegate, handlerAddon, handler ) != handler );
			}
			// Removal uses the same compare-and-swap retry as add.
			remove
			{
				EventHandler handler;
				EventHandler handlerRemove;
				do
				{
					handler = docClosedDelegate;
					handlerRemove = (EventHandler) ( Delegate.Remove( handler, value ) );
				}
				while ( Interlocked.CompareExchange( ref docClosedDelegate, handlerRemove, handler ) != handler );
			}
		}

		#region ICommandTarget Members

		public string ShortcutContext
		{
			get
			{
				ICommandTarget target = ActiveView as ICommandTarget;
				if ( target != null )
					return target.ShortcutContext;
				return string.Empty;
			}
		}

		/// <summary>
		/// Registration requests are accepted and ignored.
		/// </summary>
		public void RegisterCommandHandlers( string command, string group, CommandHandler invoke, CommandHandler update )
		{
		}
		
		public CommandStatus UpdateCommand( ICommand command, object target )
		{
			return ServiceManager.Commands.UpdateCommand(command, target, GetCommandTargets() );
		}

		public CommandStatus InvokeCommand( ICommand command, object target )
		{
			IList<ICommandTarget> targets = GetCommandTargets();
			return ServiceManager.Commands.InvokeCommand(command, target, targets );
		}

		#endregion
	}
}
