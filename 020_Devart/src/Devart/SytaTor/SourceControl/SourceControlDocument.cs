/*
 * Hosts the source control designer document. The constructor builds a SourceControlModel and one
 * Design view wrapping DocumentView, and starts watching the document's category. SetLink fills
 * the model with the link and its options, resolves the provider's container, attaches a
 * DocumentViewPresenter and takes the category from the link's data connection. The listed source
 * control commands are routed to the activity view and all others to the active view. Errors go to
 * the shell error list and are removed when the document closes.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using Devart.SytaTor.SourceControl;
using Devart.SytaTor.SourceControl.Presenters;
using Devart.SytaTor.SourceControl.Views;
using Devart.SytaTor.UI;
using Devart.SytaTor.Utils;
using Devart.SytaTor.VersionControl;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Common.Document;
using DevExpress.XtraSplashScreen;
using DocumentView = Devart.SytaTor.SourceControl.Views.DocumentView;
using ShellDocumentView = Devart.Shell.Common.Document.DocumentView;

namespace Devart.SytaTor.SourceControl
{
	internal class SourceControlDocument : Document, IErrorProvider, ICommandTarget, IAboutInfo
	{
		#region Instance Initialization

		/// <summary>
		/// Initializes a new instance of the <see cref="SourceControlDocument"/> class.
		/// </summary>
		/// <param name="moniker">The moniker.</param>
		public SourceControlDocument(string moniker)
			: base(null, null, "Design")
		{
			_moniker = moniker;

			// Create Documents Model and View
			m_Model = new SourceControlModel();

			// The view receives the document before any presenter exists; the presenter is
			// attached only in SetLink.
			m_View = new DocumentView();
			m_View.Document = this;

			ShellDocumentView view = new ShellDocumentView("Design", GlossaryRes.Design, "SourceControl", "SourceControl", -1);
			view.Control = m_View;
			view.Visible = true;
			RegisterView(view);
			ImageId = 2713;
			// The observer keeps CategoryId in step with the data connection subscribed in
			// SetLink.
			_docCategoryObserver = new DocumentCategoryObserver(this);
			_docCategoryObserver.CategoryChanged += DocCategoryObserverOnCategoryChanged;
		}

		#endregion

		#region Methods

		public override void OnClose()
		{
			base.OnClose();
			ServiceManager.ErrorList.RemoveErrors(this);
		}

		public override void OnClosing(ref SaveOptions saveOptions)
		{
			// Before SetLink there is no presenter. Otherwise a running source control operation
			// is cancelled before base closing proceeds.
			if (m_View != null && m_View.Presenter != null)
			{
				m_View.Presenter.SourceControl.CancelIfRunning();
			}
			base.OnClosing(ref saveOptions);
		}

		public void SetLink(IDatabaseToVersionControlLink link)
		{
			// Compares by reference, so passing the same link again keeps the current presenter
			// and options rather than rebuilding them.
			if (m_Model.Link == link)
			{
				return;
			}

			DatabaseToVersionControlLink vcLink = (DatabaseToVersionControlLink)link;

			// Reading Provider may resolve a connection through GetConnection when the link has no
			// provider id yet.
			_container = ServiceManager.GetContainer(link.Provider);
		
			m_Model.Link = vcLink;
			m_Model.Options = ((SourceControlService)ServiceManager.Container.Resolve<ISourceControlService>()).GetSourceControlOptions(link);
			m_View.Presenter = new DocumentViewPresenter(this, m_View);
		
			IDataConnection dataConnection = vcLink.GetConnection().DataConnection;
			if (dataConnection != null)
			{
				_docCategoryObserver.Subscribe(dataConnection);
			}
			// With no data connection, the category falls back to Guid.Empty and no category
			// changes are observed.
			CategoryId = dataConnection != null ? dataConnection.CategoryId : Guid.Empty;
			Window.OnDocumentStateChanged();
		}

		public override void Load(string moniker)
		{
			base.Load(moniker);
		}

		public void SetMoniker(string newMoniker)
		{
			_moniker = newMoniker;
		}

		#region IDisposable

		/// <summary>
		/// Releases resources before the object is reclaimed by GC.
		/// </summary>
		/// <param name="disposing">Whether unmanaged resources are being disposed.</param>
		protected override void Dispose(bool disposing)
		{
			// The presenter releases its source control only on explicit disposal.
			if (disposing && m_View != null && m_View.Presenter != null)
			{
				m_View.Presenter.DisposeSourceControl();				
			}
			base.Dispose(disposing);
		}

		#endregion

		private void DocCategoryObserverOnCategoryChanged(object sender, Shell.EventArgs<Guid> e)
		{
			CategoryId = e.Value;
		}

		#endregion

		#region IErrorProvider

		public IError AddError(ErrorCategory category, string description, string moniker, object value)
		{
			if (Disposed)
				return null;

			// The moniker argument is not used; the error carries this document's Moniker, and
			// value is cast to TextSpan.
			Error error = new Error(this, category, description, Moniker, (TextSpan)value);
			ServiceManager.ErrorList.Add(error);

			ISynchronizeInvoke syncInvoke = ServiceManager.SyncInvoke;
			Action activate = () => ServiceManager.ErrorList.Window.Activate();
			// From another thread, the error list window is activated on the UI thread, and
			// EndInvoke blocks the caller until that has run.
			if (syncInvoke.InvokeRequired)
			{
				IAsyncResult asyncResult = syncInvoke.BeginInvoke(activate, null);
				syncInvoke.EndInvoke(asyncResult);
			}
			else
			{
				activate();
			}

			return error;
		}

		public bool CanNavigate(IError error)
		{
			return false;
		}

		public void NavigateToError(IError error)
		{
			throw new NotSupportedException();
		}

		public void OnRemoveError(IError error)
		{
		}
		#endregion

		#region ICommandTarget Members
		public void RegisterCommandHandlers(string commandName, string commandGroup, CommandHandler invoke, CommandHandler update)
		{
			throw new NotSupportedException();
		}

		public CommandStatus UpdateCommand(ICommand command, object instance)
		{
			switch (command.Name)
			{
				case "Refresh":
				case "CommitChanges":
				case "GetLatestChanges":
				case "ObjectCommitChanges":
				case "ObjectGetLatestChanges":
					// Without a link, the activity view is neither consulted nor created, and
					// these commands report only Supported.
					if (Model.Link != null)
					{
						return this.ActivityView.UpdateCommand(command, instance);
					}
					else
					{
						return CommandStatus.Supported;
					}
			}

			// Other commands go to the active view when it handles commands; otherwise Supported
			// is returned.
			ICommandTarget target = m_View.ActiveView as ICommandTarget;
			if (target != null)
			{
				return target.UpdateCommand(command, instance);
			}
			return CommandStatus.Supported;
		}

		public CommandStatus InvokeCommand(ICommand command, object instance)
		{
			switch (command.Name)
			{
				case "Refresh":
				case "CommitChanges":
				case "GetLatestChanges":
				case "ObjectCommitChanges":
				case "ObjectGetLatestChanges":
					// Switches to the activity view, creating it if needed, so the command below
					// runs there even if another view was active.
					m_View.ActiveView = this.ActivityView;
					break;
			}

			ICommandTarget target = m_View.ActiveView as ICommandTarget;
			if (target != null)
			{
				return target.InvokeCommand(command, instance);
			}
			return CommandStatus.Supported;
		}

		#endregion
		#region IAboutInfo

		public string GetAboutInfo()
		{
			if (Model == null)
				return @"SourceControl Model is not set.";

			if (Model.Link == null)
				return @"SourceControl Link is not set.";

			// Returns three lines: connection info, the link text and the repository info.
			// GetConnection may resolve and cache a connection here.
			return string.Format(CultureInfo.InvariantCulture, "{0}\r\n{1}\r\n{2}", SytaTorUtils.GetConnectionAboutInfo(Model.Link.GetConnection()), Model.Link.ToString(), Model.Link.RepositoryInfo.ToString());
		}
		#endregion Implementation of IAboutInfo
		#region Properties

		public override string Moniker
		{
			get { return _moniker; }
		}

		public IIocContainer Container
		{
			get { return _container; }
			private set { _container = value; }
		}

		public SourceControlModel Model
		{
			get { return m_Model; }
		}

		private ActivityView ActivityView
		{
			// Created on first access, so reading this property can add the activity view.
			get { return (ActivityView)m_View.FindOrCreateView(typeof(ActivityView)); }
		}

		public string ShortcutContext { get { return m_View.ShortcutContext; } }

		#endregion

		#region Fields

		private SourceControlModel m_Model;
		private DocumentView m_View;
		private string _moniker;
		private DocumentCategoryObserver _docCategoryObserver;
		private IIocContainer _container;

		#endregion
	}
}
