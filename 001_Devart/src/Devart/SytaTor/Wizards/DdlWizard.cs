/*
 * Generates a DDL script for the selected database objects and writes it into a SQL document. The
 * constructor and the ConnectionSupport setter capture the option settings and the schema type.
 * ObjectsHierarchyType sorts the initial selection into security, feature or mixed, and that
 * result picks the hierarchy that pages get through GetProperty. CanShowPage and GetUISequenceStep
 * use m_showOptions and SingleObjectSelected to decide which of the three pages appear.
 * DoExecuteInternal builds an IDdlGenerator, adds the selected objects to it and runs it either on
 * a BackgroundWorker or inline; both paths set lastScriptGenerated, and AfterWork appends that
 * script to the active document or to a new one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using Devart.SytaTor.DbObjects;
using Devart.SytaTor.Utils;
using Devart.Shell;
using Devart.Shell.Utils;
using Devart.Shell.Wizards;
using System.ComponentModel;
using System.Globalization;

namespace Devart.SytaTor.Wizards
{
	public class DdlWizard : SytaTorWizard
	{
		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		public DdlWizard()
		{
			HeaderImage = MiscUtils.GetImage(Assembly.GetExecutingAssembly(), "GenerateScript.png");
			Name = "DdlWizard";
			Caption = ProviderSR.DdlWizard_Caption;
			IsModal = false;

			m_ddlGroupName = StdOptionGroups.DdlGlobal;
			actionText = ProviderSR.DdlWizard_StartText;
			// m_showOptions holds the negation of the stored ShowDdlOptions value, and
			// NeedShowWizard, CanShowPage and GetUISequenceStep all test this inverted value.
			m_showOptions = !(bool) ServiceManager.Options.GetValue(StdOptionGroups.DdlGlobal, "ShowDdlOptions");
			MinimalSizeCorrection = new Point(75, 75);
		}

		private const string ObjectSelectPageId = "PageObjectSelect";
		private const string DdlOptionsPageId = "PageDdlOptions";
		private const string ProgressPageId = "PageProgress";

		/// <summary>
		/// Null means there is nothing to output, and AfterWork then returns early; it is reset to
		/// null at the start of every execution.
		/// </summary>
		private string lastScriptGenerated;
		private IDdlGenerator ddlGenerator;
		private SchemaType schemaType;
		private string m_ddlGroupName;
		private IOptionGroup m_ddlGroup;
		private bool m_showOptions;

		/// <summary>
		/// Counts objects whose DDL event carried an object and no exception; AfterWork reports it
		/// only when it is above zero.
		/// </summary>
		private int generatedCount = 0;
		/// <summary>
		/// Keeps the last non-empty owner.name pair, so progress events that carry no owner still
		/// show the previous object's name.
		/// </summary>
		private string lastDescribedObject = String.Empty;
		/// <summary>
		/// Created only when the wizard is shown, and released in Dispose.
		/// </summary>
		private BackgroundWorker worker;

		private Icon icon = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (worker != null)
				{
					worker.Dispose();
					worker = null;
				}
			}

			base.Dispose(disposing);
		}

		public override Devart.SytaTor.IDataConnectionSupport ConnectionSupport
		{
			get
			{
				return base.ConnectionSupport;
			}
			set
			{
				base.ConnectionSupport = value;
				// The base property must be assigned first because the next lines read it back
				// through the getter; setting a connection also opens it.
				this.schemaType = ConnectionSupport.SchemaType;
				ConnectionSupport.Open();
				Provider = ConnectionSupport.Provider;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the wizard should be shown.
		/// </summary>
		protected override bool NeedShowWizard
		{
			// A single selected object with m_showOptions true gives false here, which skips the
			// wizard UI; several objects always give true.
			get { return !SingleObjectSelected || !m_showOptions; }
		}

		/// <summary>
		/// Gets the icon for the form.
		/// </summary>
		protected override System.Drawing.Icon Icon
		{
			get
			{
				if (icon == null)
				{
					icon = Devart.Shell.Utils.MiscUtils.GetIcon(Assembly.GetExecutingAssembly(), "generate-script.ico");
				}
				return icon;
			}
		}

		/// <summary>
		/// Gets a copy of the options group used for DDL generation.
		/// </summary>
		private IOptionGroup OptionGroup
		{
			get
			{
				// Works on a clone of the group named by m_ddlGroupName rather than the shared
				// instance; once cached, a later name change through SetProperty does not replace
				// this copy.
				if (m_ddlGroup == null)
				{
					m_ddlGroup = (IOptionGroup) ((ICloneable) ServiceManager.Options.GetOptionGroup(m_ddlGroupName)).Clone();
				}
				return m_ddlGroup;
			}
		}

		protected virtual SchemaType SchemaType
		{
			get { return schemaType; }
			set { schemaType = value; }
		}

		protected ObjectsHierarchyType ObjectsHierarchyType
		{
			get
			{
                INode node = null;
				object o = InitialObject;
				IList nodes = null;
				// A DB object collection is not walked as a list even if it implements IList, so
				// it is classified only through the single-object checks.
				if (!(o is IDbObjectCollection))
					nodes = o as IList;
				// With a non-empty list the first element stands for the whole selection in the
				// node check; otherwise the object itself is tried as a node.
				if (nodes != null && nodes.Count > 0)
					node = nodes[0] as INode;
				else
					node = o as INode;
				if (node != null && node.ParentHierarchy is ISecurityDataConnectionHierarchy)
					return ObjectsHierarchyType.Security;
                IDbObject obj = o as IDbObject;
                if (obj != null)
                {
                    // One object of type User, Profile or DatabaseRole counts as security.
                    if (obj.ObjectType == "User" || obj.ObjectType == "Profile" || obj.ObjectType == "DatabaseRole")
                        return ObjectsHierarchyType.Security;
                }

				// Scans every list item: a mix of security and other objects gives Static, only
				// other objects gives Feature, and only security objects gives Security. For
				// example, a User and a Table together give Static.
				if (nodes != null)
				{
					bool isFeature = false;
					bool isSecurity = false;
					for (int i = 0; i < nodes.Count; i++)
					{
                        obj = nodes[i] as IDbObject;
						if (obj == null)
						{
							INode safeNode = (nodes[i] as INode);
							if (safeNode != null)
								obj = safeNode.NodeObject as IDbObject;
						}
						
						// An item that is neither an IDbObject nor a node wrapping one has a null
						// type and counts as a feature object.
						string objectType = obj == null ? null : obj.ObjectType;
						if (objectType == "User" || objectType == "Profile" || objectType == "DatabaseRole")
						{
							if (!isSecurity)
								isSecurity = true;
						}
						else
							isFeature = true;
						// Once both kinds have been seen the answer cannot change, so the loop
						// stops early.
						if (isFeature)
						{
							if (isSecurity)
								break;
						}
					}
					if (isFeature)
					{
						if (isSecurity)
							return ObjectsHierarchyType.Static;
					}
					if (isFeature)
						return ObjectsHierarchyType.Feature;
					if (isSecurity)
						return ObjectsHierarchyType.Security;
				}

				// Null, an empty list and any other unmatched input fall back to Feature.
				return ObjectsHierarchyType.Feature;
			}
		}

		protected override bool AllowShowAll
		{
			get { return ObjectsHierarchyType == ObjectsHierarchyType.Feature || ObjectsHierarchyType == ObjectsHierarchyType.Static; }
		}

		protected override object InitialObject
		{
			set
			{
				// Only a node value under the default schema type is checked. For a Database or
				// Schema object its name is compared with the connection's database, and for other
				// objects its owner is; a mismatch (for example owner "hr" on database "sales")
				// switches to OtherSchema.
				base.InitialObject = value;
				if (value == null)
					return;
				if (!(schemaType == SchemaType.Default))
					return;
				if (!(value is IDbObjectNode))
					return;
				IDbObject obj = this.InitialDbObject;
				string name = String.Empty;
				if (obj.ObjectType == "Database" || obj.ObjectType == "Schema")
					name = obj.Name;
				else
					name = obj.Owner;
				if (ConnectionSupport.Database != name)
					schemaType = SchemaType.OtherSchema;
			}
		}

		/// <summary>
		/// Checks if wizard can be executed.
		/// </summary>
		/// <returns>True, if wizard can be started.</returns>
		protected override bool CanExecuteNow()
		{
			// On the object selection page, execution is allowed without the base checks.
			if (CurrentPageId == ObjectSelectPageId)
				return true;
			return base.CanExecuteNow();
		}

		protected override void RegisterPages()
		{
			RegisterPage(typeof(ObjectSelectPage),
				ObjectSelectPageId,
				ProviderSR.DdlObjectPage_Caption,
				ProviderSR.DdlObjectPage_Description,
				DbHelpKeywords.DdlObjectPage);
			RegisterPage(typeof(DdlOptionsPage),
				DdlOptionsPageId,
				ProviderSR.DdlOptionsPage_Caption,
				ProviderSR.DdlOptionsPage_Description,
				DbHelpKeywords.DdlOptionsPage);
			RegisterPage(typeof(ProgressPage),
				ProgressPageId,
				ProviderSR.DdlWizard_ProgressPageCaption,
				ProviderSR.DdlWizard_ProgressPageDescription,
				DbHelpKeywords.DdlProgressPage);
		}

		protected override bool CanShowPage(bool forward, string currentPageId, string candidateId)
		{
			if (forward)
			{
				// Immediate execution goes straight to the progress page.
				if (ImmediateExecution)
				{
					return candidateId == ProgressPageId;
				}
				// At the start, the selection page appears when several objects are selected or
				// m_showOptions is true. The options page is always allowed, and the progress page
				// is not.
				if (string.IsNullOrEmpty(currentPageId))
				{
					if (candidateId == ObjectSelectPageId)
					{
						return !SingleObjectSelected || m_showOptions;
					}
					if (candidateId == DdlOptionsPageId)
					{
						return true;
					}
					return false;
				}
				// Leaving the selection page skips the options page when m_showOptions is true.
				if (currentPageId == ObjectSelectPageId &&
				    candidateId == DdlOptionsPageId && m_showOptions)
				{
					return false;
				}
				return true;
			}
			return base.CanShowPage(false, currentPageId, candidateId);
		}

		/// <summary>
		/// Aborts the wizard.
		/// </summary>
		public override void Abort()
		{
			IHierarchy hierarchy = null;
			// The selection page's hierarchy is captured so that a refresh still running there can
			// be stopped on abort.
			if (CurrentPageId == ObjectSelectPageId)
			{
				ObjectSelectPage page = (ObjectSelectPage) CurrentPage;
				hierarchy = page.Hierarchy;
			}

			// Confirmation is asked only when execution has started, the hierarchy is refreshing
			// or settings were modified; if the user declines, nothing is aborted.
			if ((!ExecutionStarted && (hierarchy == null || !hierarchy.IsRefreshing) && !Modified)
			    || ServiceManager.Messages.AskQuestionFormatted(null, String.Format(null, DbStringsRes.AbortWizard)))
			{
				base.Abort();
				if (ddlGenerator != null)
					ddlGenerator.Abort();
				if (hierarchy != null && hierarchy.IsRefreshing)
					hierarchy.StopRefresh();
			}
		}

		protected override UISequenceSteps GetUISequenceStep(string pageId)
		{
			// Immediate execution skips every page.
			if (ImmediateExecution)
				return UISequenceSteps.Skip;
			if (pageId == ProgressPageId)
				return UISequenceSteps.Skip;

			if (pageId == ObjectSelectPageId)
			{
				// The selection page leads to Next when m_showOptions is false, and to Start
				// otherwise.
				if (!m_showOptions)
					return UISequenceSteps.Next;
				return UISequenceSteps.Start;
			}
			if (pageId == DdlOptionsPageId)
			{
				// Reaching the options page marks the wizard modified, so a later Abort asks for
				// confirmation.
				SetModified();
				return UISequenceSteps.Next;
			}
			return base.GetUISequenceStep(pageId);
		}

		protected override bool IsAsynchronous
		{
			get { return true; }
		}

		protected override void DoExecuteInternal()
		{
			// Captured before SelectedObjects changes, because the value decides below whether a
			// background worker is used.
			bool showWizard = NeedShowWizard;

			StartDdlProcess();

			// A single selection is added to SelectedObjects so both cases share the loop below.
			if (SingleObjectSelected)
				SelectedObjects.Add(InitialDbObject);

			//Load DDL
			for (int i = 0; i < SelectedObjects.Count; i++)
			{
				IDbObject dbObject = SelectedObjects[i];
				DbDependency dependency = dbObject as DbDependency;
				// A dependency entry is replaced by the object it references, so DDL is generated
				// for the real object.
				if (dependency != null)
					dbObject = dependency.ReferencedObject;
				ddlGenerator.AddObjectInfo(dbObject.Owner, dbObject.ObjectType, dbObject);
			}

			if (showWizard)
			{
				worker = new BackgroundWorker();
				worker.DoWork += new DoWorkEventHandler(OnBackgroundDdlExecution);
				worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(OnAsyncDdlExecutionComplete);
			}

			lastScriptGenerated = null;
			ddlGenerator.Options = OptionGroup;
			ServiceManager.Output.StartGroup(StdOutputGroups.General, ProviderSR.DdlStartedOutput, true);
			// The shown wizard runs the generator on a worker thread and finishes in
			// OnAsyncDdlExecutionComplete; otherwise it runs inline and reports completion right
			// away.
			if (showWizard)
			{
				worker.RunWorkerAsync(ddlGenerator);
			}
			else
			{
				IDdlCollection ddlCollection = ddlGenerator.GetDdlCollection();
				if (ddlCollection != null)
					lastScriptGenerated = ddlCollection.Script;

				ServiceManager.Output.EndGroup(StdOutputGroups.General, ProviderSR.DdlFinishedOutput, true);

				//after work
				OnExecutionDone(new WizardExecutionDoneEventArgs(null, true));
			}
		}

		protected override void AfterWork(bool success)
		{
			base.AfterWork(success);

			// Nothing is written when no script was produced or the run failed.
			if (lastScriptGenerated == null || !success)
				return;
			IDocument document = null;
			// The active document is reused only if the option is set and that document is an
			// ISqlDocument; otherwise a new SQL document is created.
			if ((bool) ServiceManager.Options.GetValue(StdOptionGroups.DdlGlobal, "AppendDdlToActiveDocument"))
				document = ServiceManager.Documents.ActiveDocument as ISqlDocument;
			if (document != null)
			{
				document.Window.ActiveView = document.Views[StdViews.Code];
				// Two line breaks separate the new script from existing text, but only when both
				// are non-empty.
				if (!((ITextEditor) document.Window.ActiveView.Control).IsEmpty && lastScriptGenerated.Length > 0)
					lastScriptGenerated = Environment.NewLine + Environment.NewLine + lastScriptGenerated;
			}
			else
			{
				document = CreateDocument();
			}
			if (generatedCount > 0)
				ServiceManager.Output.OutputString(StdOutputGroups.General, string.Format(CultureInfo.CurrentCulture, ProviderSR.DdlReportOutput, generatedCount, document.Moniker), true);
			OutputScript(document, lastScriptGenerated);
		}

		public override bool IsPropertySupported(string propertyName)
		{
			return base.IsPropertySupported(propertyName)
			       || propertyName == "OptionGroupName" || propertyName == "OptionGroup"
			       || propertyName == "StructureHierarchy" || propertyName == "ShowSecurity" || propertyName == "SchemaType"
			       || propertyName == "AllowShowAll";
		}

		public override object GetProperty(string propertyName)
		{
			if (propertyName == "OptionGroupName")
			{
				// Asking for the name also creates the cloned option group.
				m_ddlGroup = OptionGroup;
				return m_ddlGroupName;
			}
			if (propertyName == "OptionGroup")
				return OptionGroup;
			if (propertyName == "StructureHierarchy")
				return Container.Resolve<IDataConnectionHierarchy>("ObjectsHierarchy", ConnectionSupport, ObjectsHierarchyType);
            if (propertyName == "ShowSecurity")
                return this.ObjectsHierarchyType;
            if (propertyName == "SchemaType")
                return this.SchemaType;
            if (propertyName == "AllowShowAll")
                return this.AllowShowAll;
			return base.GetProperty(propertyName);
		}

		public override void SetProperty(string propertyName, object value)
		{
			if (propertyName == "SchemaType")
			{
				// A value of the wrong type throws InvalidCastException here.
				this.SchemaType = (Devart.SytaTor.SchemaType)value;
				return;
			}
			if (propertyName == "OptionGroupName")
			{
				m_ddlGroupName = (string)value;
				return;
			}
			base.SetProperty(propertyName, value);
		}

		private void StartDdlProcess()
		{
			// A new generator is resolved for each execution. Its two events go to the two
			// Ddl_Describing overloads: one for progress, one for counting.
			ddlGenerator = Container.Resolve<IDdlGenerator>();
			ddlGenerator.ConnectionSupport = ConnectionSupport;
			ddlGenerator.AnalyseDependencies = true;

			ddlGenerator.Progress += Ddl_Describing;
			ddlGenerator.ObjectDdlGenerated += Ddl_Describing;
		}

		private IDocument CreateDocument()
		{
			// The new document is bound to the wizard's connection and gets its own window before
			// it is returned.
			IDocument document = (ISqlDocument) ServiceManager.Documents.CreateDocument(
			                                                 	DocumentUtils.GenerateSqlMoniker(String.Empty,
			                                                 	                                 StdViews.Code), StdViews.Code,
			                                                 	ConnectionSupport.Factory.EditorFactoryId, true, null, null, null);
			((IConnectable) document).ConnectionSupport = ConnectionSupport;
			ServiceManager.Windows.CreateDocumentWindow(document);
			return document;
		}

		private static void OutputScript(IDocument document, string buf)
		{
			ITextEditor view = document.Window.ActiveView.Control as ITextEditor;
			// The line count is taken before appending, so the caret lands where the new text
			// begins.
			int linesCount = view.LinesCount;
			view.AppendText(buf);
			// With one line the editor is taken as empty, and the caret goes to Y 0 instead of 1;
			// for a 10-line editor the caret gets X 0, Y 10.
			if (linesCount == 1)
				linesCount--;
			view.CaretPosition = new Point(0, linesCount);
			((IWindow) document.Window).Activate();
		}

		private void Ddl_Describing(object sender, DescribeProgressEventArgs e)
		{
			EventHandler<DescribeProgressEventArgs> d = null;
			// Generator events may arrive on the worker thread, so the handler re-invokes itself
			// through SyncInvoke before it touches the UI.
			if (ServiceManager.SyncInvoke.InvokeRequired)
				ServiceManager.SyncInvoke.Invoke(d ??
				                                 (d = delegate(object s, DescribeProgressEventArgs arg) { Ddl_Describing(s, arg); }),
				                                 new object[] {sender, e});
			else
			{
				// The name is built only when an owner is present; otherwise the previous name is
				// kept for the status text.
				string str = String.IsNullOrEmpty(e.OwnerName) ? String.Empty : e.OwnerName + "." + e.ObjectName;
				if (str.Length > 0)
					lastDescribedObject = str;

				OnProgress(new WizardProgressEventArgs(e.Position, ProviderSR.DdlProgress_Status + " " + lastDescribedObject));
			}
		}

		private void Ddl_Describing(object sender, ObjectDdlGeneratedEventArgs e)
		{
			EventHandler<ObjectDdlGeneratedEventArgs> d = null;
			if (ServiceManager.SyncInvoke.InvokeRequired)
				ServiceManager.SyncInvoke.Invoke(d ??
				                                 (d = delegate(object s, ObjectDdlGeneratedEventArgs arg) { Ddl_Describing(s, arg); }),
				                                 new object[] {sender, e});
			else
			{
				// Only objects reported without an exception are counted.
				if (e.DbObject != null && e.Exception == null)
					generatedCount++;
			}
		}

		private void OnBackgroundDdlExecution(object sender, DoWorkEventArgs e)
		{
			IDdlGenerator ddlGenerator = (IDdlGenerator) e.Argument;
			// Runs on the worker thread and uses the generator passed as the argument.
			e.Result = ddlGenerator.GetDdlCollection();
		}

		private void OnAsyncDdlExecutionComplete(object sender, RunWorkerCompletedEventArgs e)
		{
			BackgroundWorker worker = (BackgroundWorker) sender;
			// Handlers are detached so the worker does not keep the wizard referenced.
			worker.DoWork -= OnBackgroundDdlExecution;
			worker.RunWorkerCompleted -= OnAsyncDdlExecutionComplete;
			//Finish ddl generation
			ServiceManager.Output.EndGroup(StdOutputGroups.General, ProviderSR.DdlFinishedOutput, true);

			// A null result without an error is treated as cancellation.
			Exception error = e.Error ?? (e.Result == null ? new OperationCanceledException() : null);
			// Errors are shown only if the run was neither aborted nor cancelled, but
			// OnExecutionDone always receives the error.
			if (!Aborted && !e.Cancelled)
			{
				if (error == null)
				{
					IDdlCollection ddlCollection = (IDdlCollection) e.Result;
					if (ddlCollection != null)
						lastScriptGenerated = ddlCollection.Script;
				}
				else
					ServiceManager.Messages.ShowError(Window, error);
			}
			OnExecutionDone(new WizardExecutionDoneEventArgs(error, true));
		}
	}
}
