/*
 * A destination picker that lets the user choose existing database objects from a list or type a
 * name for a new table. A change to the Connection or Database property reaches LoadDatabase,
 * which waits while the control is suspended and resumes in EndSuspend. It then starts an
 * asynchronous list operation whose completion fills the list and applies any target set during
 * loading. The new-table object is built lazily when the Object property is read, and rebuilt only
 * after a property or name change marks it stale.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using Devart.SytaTor;
using Devart.SytaTor.Controls;
using Devart.SytaTor.Data;
using Devart.Shell;
using Wintellect.PowerCollections;
using CodeEditorUi;

public class TableDestinationControl : DatabaseDestination, ISupportInitialize
{
	private const ValidateOptions NameValidateOptions = (ValidateOptions)40;
	private const CheckStyles RadioCheckStyle = (CheckStyles)(-1);

	private CheckEdit rbTable;
	private CheckEdit rbNewTable;
	private ObjectListBox lbxTables;
	private TextEdit edNewTableName;
	private LabelControl lbListCaption;
	private WaitControl waitControl;
	private Timer waitTimer;

	private Guid controlId;
	private IDbObject newTable;
	private ISchemaObjectNameConverter nameConverter;
	private ListContentType contentType;
	private bool existingMode;
	/// <summary>
	/// True only while SetNewTableName writes the text box, so the text-change handler marks the
	/// table stale instead of raising an ObjectName change.
	/// </summary>
	private bool settingName;
	/// <summary>
	/// Updated only when a database name is set, so an empty name keeps the previous value;
	/// RefreshServerInfo enables or disables the controls from it.
	/// </summary>
	private bool databaseFound;
	/// <summary>
	/// Set when LoadDatabase is called while suspended; EndSuspend runs the load once suspension
	/// ends.
	/// </summary>
	private bool loadPending;
	/// <summary>
	/// An Object target that arrived while a load was pending or running; FillList reapplies it
	/// after filling and then clears it.
	/// </summary>
	private object pendingTarget;
	/// <summary>
	/// Marks newTable as stale, so the next read of the Object property rebuilds it.
	/// </summary>
	private bool newTableChanged;
	private ObjectListOperation listOperation;
	private ListBase<IndexedObjectItem> items;
	/// <summary>
	/// Maps each single content type to the type key and image index that CreateListOperation
	/// passes to the list operation.
	/// </summary>
	private Dictionary<ListContentType, KeyValuePair<string, int>> contentTypes;
	private EventHandler nodeListener;

	public TableDestinationControl(Guid id)
	{
		contentType = ListContentType.Table;
		databaseFound = false;
		existingMode = true;
		controlId = id;
		InitializeComponent();
		LocalizeComponent();
		SetVisible(false);
		if (VisualStyleHelper.e())
			waitControl.Height = waitControl.Height - 10;

		contentTypes = new Dictionary<ListContentType, KeyValuePair<string, int>>();
		lbxTables.a((object)ServiceManager.Images.ImageList);
		contentTypes.Add(ListContentType.Table, new KeyValuePair<string, int>("Table", ServiceManager.Images.GetImageIndex(1211)));
		contentTypes.Add(ListContentType.View, new KeyValuePair<string, int>("View", ServiceManager.Images.GetImageIndex(1226)));
		contentTypes.Add(ListContentType.Procedure, new KeyValuePair<string, int>("Procedure", ServiceManager.Images.GetImageIndex(1235)));
		contentTypes.Add(ListContentType.Function, new KeyValuePair<string, int>("Function", ServiceManager.Images.GetImageIndex(1237)));
		// The dictionary must have exactly as many entries as ListContentType has values; adding
		// an enum value without an entry throws here.
		if (contentTypes.Count != Enum.GetValues(typeof(ListContentType)).Length)
			throw new NotImplementedException("New ListContentType wasn't implemented");
	}

	protected override void Dispose(bool disposing)
	{
		// A running list operation is unsubscribed and disposed here, so its completion handler
		// cannot reach a disposed control.
		if (disposing)
		{
			newTable = null;
			if (listOperation != null)
			{
				listOperation.a2();
				SubscribeOperation(listOperation, false);
				((IDisposable)listOperation).Dispose();
				listOperation = null;
			}
			waitTimer.Dispose();
		}
		base.Dispose(disposing);
	}

	public ListContentType GetContentType()
	{
		return contentType;
	}

	/// <summary>
	/// Accepts only Table, View, Table|View or Procedure|Function; any other value, such as
	/// Procedure alone, throws NotImplementedException.
	/// </summary>
	public void SetContentType(ListContentType value)
	{
		contentType = value;
		if (contentType == ListContentType.Table)
		{
			rbTable.Text = CommonRes.TableDestinationControl_rbTable_Text;
			lbListCaption.Text = DataImportExportSR.TableDestinationControl_Tables;
		}
		else if (contentType == ListContentType.View)
		{
			rbTable.Text = DataImportExportSR.TableDestinationControl_ExistingViews;
			lbListCaption.Text = DataImportExportSR.TableDestinationControl_Views;
		}
		else if (contentType == (ListContentType.Table | ListContentType.View))
		{
			rbTable.Text = DataImportExportSR.TableDestinationControl_ExistingTablesAndViews;
			lbListCaption.Text = DataImportExportSR.TableDestinationControl_TablesAndViews;
		}
		else if (contentType == (ListContentType.Procedure | ListContentType.Function))
		{
			rbTable.Text = string.Empty;
			lbListCaption.Text = DataImportExportSR.TableDestinationControl_ProceduresAndFunctions;
		}
		else
		{
			throw new NotImplementedException("New ListContentType wasn't implemented");
		}
	}

	public bool IsExistingMode()
	{
		return existingMode;
	}

	public void SetExistingMode(bool value)
	{
		if (existingMode == value)
			return;
		existingMode = value;
		// Existing mode shows the radio buttons and name box and hides the caption, and the
		// reverse otherwise; OnResize lays the list out differently for each mode.
		edNewTableName.Visible = rbTable.Visible = rbNewTable.Visible = existingMode;
		lbListCaption.Visible = !existingMode;
		RefreshServerInfo();
	}

	public bool IsTargetSpecified()
	{
		if (rbTable.Checked)
			return GetSelectedObject() != null;
		return edNewTableName.Text.Length > 0;
	}

	public bool IsMultiSelect()
	{
		return lbxTables.e() == SelectionMode.MultiExtended;
	}

	public void SetMultiSelect(bool value)
	{
		if (value)
			lbxTables.a(SelectionMode.MultiExtended);
		else
			lbxTables.a(SelectionMode.One);
	}

	internal void AddNodeListener(EventHandler value)
	{
		nodeListener += value;
	}

	internal void RemoveNodeListener(EventHandler value)
	{
		nodeListener -= value;
	}

	/// <summary>
	/// Created lazily from the connection support factory; setting the Connection property clears
	/// it, so the next call builds one for the new connection.
	/// </summary>
	protected ISchemaObjectNameConverter NameConverter()
	{
		if (nameConverter == null)
			nameConverter = (ISchemaObjectNameConverter)((IFactory)GetConnectionSupport().Factory).CreateObject("SchemaObjectNameConverter");
		return nameConverter;
	}

	private IDbObject GetSelectedObject()
	{
		return GetObjectAt(lbxTables.g());
	}

	public void BeginInit()
	{
		BeginSuspend();
	}

	public void EndInit()
	{
		EndSuspend();
	}

	protected override void EndSuspend()
	{
		base.EndSuspend();
		if (!IsSuspended() && loadPending)
			LoadDatabase();
	}

	public override object GetProperty2(DestinationProperty property)
	{
		// Schema is always reported as null; only Object is handled here, and every other property
		// goes to the base.
		if (property == DestinationProperty.Schema)
			return null;
		if (property != DestinationProperty.Object)
			return base.GetProperty2(property);

		if (rbTable.Checked)
		{
			if (IsMultiSelect())
			{
				List<IDbObject> objects = new List<IDbObject>();
				foreach (int index in lbxTables.q())
					objects.Add(GetObjectAt(index));
				return objects;
			}
			return GetSelectedObject();
		}

		if (newTableChanged)
		{
			// A typed name that the converter matches to a listed object throws MessageException
			// instead of creating a duplicate.
			if (FindObjectIndex(edNewTableName.Text) >= 0)
				throw new MessageException(string.Format(CultureInfo.CurrentCulture, DbErrorsRes.ObjectExists, GlossaryRes.Table, edNewTableName.Text));
			// The created table is cached and returned on later reads until newTableChanged is set
			// again.
			newTable = CreateNewTable();
			newTableChanged = false;
		}
		return newTable;
	}

	public override void SetProperty2(DestinationProperty property, object value)
	{
		bool selectionChanged = false;
		switch (property)
		{
			case DestinationProperty.Object:
				// While a load is pending or running, the target is parked, and FillList applies
				// it once the list exists.
				if (loadPending || listOperation != null)
				{
					pendingTarget = value;
					return;
				}
				if (value == null)
					return;
				if (value is string)
				{
					string name = value.ToString();
					int index = FindObjectIndex(name);
					if (index >= 0)
					{
						rbTable.Checked = true;
						lbxTables.a(index);
						selectionChanged = true;
						lbxTables.i();
					}
					else if (IsExistingMode())
					{
						rbNewTable.Checked = true;
					}
					// The name box goes through GetUniqueName, so a name found in the list gets a
					// numeric suffix, for example Orders becomes Orders1.
					SetNewTableName(name);
					return;
				}
				ICollection objects = value as ICollection;
				if (objects != null)
				{
					if (!IsMultiSelect())
						throw new InvalidOperationException("Cannot select several objects in Single Select mode");
					newTableChanged = false;
					lbxTables.o();
					// A null items value means no list has been loaded yet, so there is nothing to
					// match against.
					if (items == null)
						return;
					foreach (IDbObject dbObject in objects)
					{
						int index = items.IndexOf(new IndexedObjectItem(GetObjectName(dbObject), -1, dbObject));
						if (index > -1)
						{
							rbTable.Checked = true;
							lbxTables.a(index, true);
							selectionChanged = true;
						}
					}
					lbxTables.i();
					return;
				}
				IDbObject target = (IDbObject)value;
				// An unsaved object becomes the cached new table, with the stale flag cleared so
				// GetProperty2 returns it as given.
				if (target.ObjectState == DbObjectState.New)
				{
					rbNewTable.Checked = true;
					SetNewTableName(target.Name);
					newTable = target;
					newTableChanged = false;
					return;
				}
				// Existing objects are matched by reference, not by name.
				for (int index = 0; index < lbxTables.m(); index++)
				{
					if (GetObjectAt(index) == target)
					{
						rbTable.Checked = true;
						lbxTables.a(index);
						selectionChanged = true;
						break;
					}
				}
				lbxTables.i();
				break;
			case DestinationProperty.ObjectName:
				SetNewTableName(value as string);
				break;
			case DestinationProperty.Connection:
				nameConverter = null;
				base.SetProperty2(property, value);
				break;
			case DestinationProperty.Schema:
				break;
			default:
				base.SetProperty2(property, value);
				break;
		}
		// Only the IDbObject path reaches this point after a selection; the string and collection
		// paths return earlier.
		if (selectionChanged)
			OnPropertyChanged(new DestinationPropertyEventArgs(property));
	}

	public override bool IsComplete()
	{
		if (rbTable.Checked)
			return base.IsComplete() && lbxTables.g() >= 0;
		return base.IsComplete() && !string.IsNullOrEmpty(edNewTableName.Text);
	}

	protected override void OnHandleCreated(EventArgs e)
	{
		base.OnHandleCreated(e);
		OnResize(EventArgs.Empty);
	}

	protected override void OnResize(EventArgs e)
	{
		base.OnResize(e);
		if (lbxTables == null)
			return;
		// Existing mode fits the list between the two radio buttons, for example rbTable.Bottom
		// 140 and rbNewTable.Top 300 give top 144 and height 152. Otherwise it sits under the
		// caption and extends 8 pixels below the name box.
		if (IsExistingMode())
		{
			lbxTables.Location = new Point(edNewTableName.Left, rbTable.Bottom + 4);
			lbxTables.Size = new Size(edNewTableName.Width, rbNewTable.Top - rbTable.Bottom - 8);
		}
		else
		{
			lbxTables.Location = new Point(GetConnectionCombo().Left, lbListCaption.Bottom);
			lbxTables.Size = new Size(GetConnectionCombo().Width, edNewTableName.Bottom - lbListCaption.Bottom + 8);
		}
		UpdateWaitControlLocation();
	}

	protected internal override void OnPropertyChanged(DestinationPropertyEventArgs e)
	{
		// Suspending around the base notification makes a triggered LoadDatabase wait, and
		// EndSuspend in finally then runs it once.
		BeginSuspend();
		try
		{
			base.OnPropertyChanged(e);
			// Any property change marks the cached new table as stale.
			newTableChanged = true;
			if (e.DestinationProperty == DestinationProperty.Database || e.DestinationProperty == DestinationProperty.Connection)
				LoadDatabase();
		}
		finally
		{
			EndSuspend();
		}
	}

	protected void LoadDatabase()
	{
		if (IsSuspended())
		{
			loadPending = true;
			return;
		}
		loadPending = false;
		IDataConnection connection = (IDataConnection)GetProperty(DestinationProperty.Connection);
		string databaseName = (string)GetProperty(DestinationProperty.Database);
		IDatabase database = null;
		if (!string.IsNullOrEmpty(databaseName))
		{
			if (connection != null)
			{
				// OperationAbortedException from the lookup is swallowed, which leaves database
				// null and databaseFound false.
				try
				{
					database = (IDatabase)connection.ConnectionSupport.FindDatabase(databaseName, (IDbCommandExtension)null);
				}
				catch (OperationAbortedException)
				{
				}
			}
			databaseFound = database != null;
		}
		// With a null database StartLoading only drops the current operation, and
		// RefreshServerInfo then clears the list because databaseFound is false.
		StartLoading(database);
		RefreshServerInfo();
	}

	protected virtual string GetObjectName(IDbObject dbObject)
	{
		return dbObject.ToString();
	}

	protected virtual string BuildFullName(string name)
	{
		ISchemaObjectNameConverter converter = NameConverter();
		string[] parts = new string[2];
		// Both the database name and the object name are validated by the converter before being
		// joined into a two-part name.
		parts[0] = NameConverter().Validate(GetDatabaseName(), NameValidateOptions);
		parts[1] = NameConverter().Validate(name, NameValidateOptions);
		return converter.Build(parts);
	}

	private IDbTable CreateNewTable()
	{
		string name = edNewTableName.Text;
		IDbTable table = null;
		// Returns null when connection support, the database name or the typed name is missing.
		if (GetConnectionSupport() != null && !string.IsNullOrEmpty(GetDatabaseName()) && !string.IsNullOrEmpty(name))
		{
			string fullName = BuildFullName(name);
			table = (IDbTable)GetConnectionSupport().CreateObjectByType(fullName, false, false, null, new string[] { "Table" });
			if (table.ObjectState != DbObjectState.New)
			{
				try
				{
					table.CheckObjectValid();
				}
				catch (MessageException)
				{
				}
			}
			// A table still in New state is removed from the connection's object manager, and the
			// caller still receives the reference.
			if (table.ObjectState == DbObjectState.New)
				GetConnectionSupport().DbObjectManager.RemoveObject(table);
		}
		return table;
	}

	private IDbObject GetObjectAt(int index)
	{
		if (index != -1)
			return ((ListBoxItem)lbxTables.b(index)).Value as IDbObject;
		return null;
	}

	/// <summary>
	/// A linear scan using the converter's name comparison; it returns -1 when no listed object
	/// matches.
	/// </summary>
	private int FindObjectIndex(string name)
	{
		for (int index = 0; index < lbxTables.m(); index++)
		{
			if (NameConverter().Compare(GetObjectAt(index).Name, name, NameValidateOptions) == 0)
				return index;
		}
		return -1;
	}

	/// <summary>
	/// Appends 1, 2 and so on until no listed name matches: if Orders and Orders1 exist, the result
	/// is Orders2. An empty list returns the name unchanged.
	/// </summary>
	private string GetUniqueName(string name)
	{
		int counter = 1;
		string result = name;
		while (FindObjectIndex(result) >= 0)
		{
			result = string.Concat(name, counter.ToString(CultureInfo.CurrentCulture));
			counter++;
		}
		return result;
	}

	private void SetNewTableName(string name)
	{
		settingName = true;
		try
		{
			edNewTableName.Text = GetUniqueName(name);
		}
		finally
		{
			settingName = false;
		}
	}

	private ObjectListOperation CreateListOperation(IDatabase database)
	{
		Dictionary<string, int> types = new Dictionary<string, int>();
		// Adds every enum value whose bits are all set in contentType, so Table|View yields the
		// Table and View entries.
		foreach (ListContentType type in Enum.GetValues(typeof(ListContentType)))
		{
			if ((contentType & type) == type)
				types.Add(contentTypes[type].Key, contentTypes[type].Value);
		}
		return new ObjectListOperation(database, types, new ItemCallback(GetObjectName));
	}

	private void StartLoading(IDatabase database)
	{
		if (listOperation != null)
		{
			listOperation.a2();
			listOperation = null;
		}
		if (database == null)
			return;
		// The list and items are cleared before the new operation starts, so entries from the
		// previous database are not shown.
		lbxTables.a((IList<ListItem>)null);
		items = null;
		listOperation = CreateListOperation(database);
		lbxTables.b(false);
		SubscribeOperation(listOperation, true);
		listOperation.l(false);
	}

	/// <summary>
	/// Removal works with new delegate instances because delegates compare equal by target and
	/// method.
	/// </summary>
	private void SubscribeOperation(IAsyncOperation operation, bool subscribe)
	{
		if (subscribe)
		{
			operation.Done += new EventHandler<AsyncOperationEventArgs>(OnOperationDone);
			operation.Failed += new EventHandler<AsyncExceptionEventArgs>(OnOperationFailed);
		}
		else
		{
			operation.Done -= new EventHandler<AsyncOperationEventArgs>(OnOperationDone);
			operation.Failed -= new EventHandler<AsyncExceptionEventArgs>(OnOperationFailed);
		}
	}

	private void FillList()
	{
		lbxTables.k();
		try
		{
			lbxTables.a((IList<ListItem>)items.ToArray());
		}
		finally
		{
			lbxTables.f();
		}
		// The first item is preselected whenever the list is non-empty, before any pending target
		// overrides it.
		if (lbxTables.m() > 0)
			lbxTables.a(0);
		if (pendingTarget != null)
			SetProperty(DestinationProperty.Object, pendingTarget);
		// Cleared after the call whether or not the target matched anything.
		pendingTarget = null;
	}

	protected override void RefreshServerInfo()
	{
		base.RefreshServerInfo();
		if (!databaseFound)
		{
			// Without a found database every input is disabled and the list and items are cleared.
			rbTable.Enabled = rbNewTable.Enabled = lbListCaption.Enabled = lbxTables.Enabled = edNewTableName.Enabled = false;
			lbxTables.a((IList<ListItem>)null);
			items = null;
		}
		else
		{
			rbTable.Enabled = rbNewTable.Enabled = lbListCaption.Enabled = true;
			// The list is enabled only with the existing-object radio checked, and the name box
			// only with the new-table radio checked.
			lbxTables.Enabled = rbTable.Checked;
			edNewTableName.Enabled = rbNewTable.Checked;
		}
		lbxTables.s();
		// While listOperation is set and its status check returns false, the 300 ms timer starts.
		// OnWaitTimerTick repeats the check before showing waitControl; otherwise the control is
		// hidden at once.
		if (listOperation != null && !listOperation.a3())
		{
			waitTimer.Start();
		}
		else
		{
			waitTimer.Stop();
			waitControl.Visible = false;
		}
	}

	private void UpdateWaitControlLocation()
	{
		if (waitControl.Visible)
		{
			// Centred horizontally and placed about a third of the way down: a list at Left 14 and
			// Width 200 with a wait control 100 wide gives Left 64.
			waitControl.Left = lbxTables.Left + lbxTables.Width / 2 - waitControl.Width / 2;
			waitControl.Top = lbxTables.Top + lbxTables.Height / 3 - waitControl.Height / 3 - 6;
		}
	}

	/// <summary>
	/// The two CheckEdits share RadioGroupIndex 0 so they act as one radio pair, and both
	/// re-evaluate enabling through OnRadioCheckedChanged.
	/// </summary>
	private void InitializeComponent()
	{
		rbTable = new CheckEdit();
		lbxTables = new ObjectListBox();
		rbNewTable = new CheckEdit();
		edNewTableName = new TextEdit();
		lbListCaption = new LabelControl();
		waitControl = new WaitControl();
		waitTimer = new Timer();
		SuspendLayout();
		//
		// rbTable
		//
		rbTable.Properties.AutoWidth = true;
		rbTable.Properties.CheckStyle = RadioCheckStyle;
		rbTable.Properties.RadioGroupIndex = 0;
		rbTable.Enabled = false;
		rbTable.Location = new Point(0, 124);
		rbTable.Checked = true;
		rbTable.Name = "rbTable";
		rbTable.TabIndex = 11;
		rbTable.TabStop = true;
		rbTable.CheckedChanged += new EventHandler(OnRadioCheckedChanged);
		rbTable.Text = "E&xisting table";
		//
		// rbNewTable
		//
		rbNewTable.Properties.AutoWidth = true;
		rbNewTable.Properties.CheckStyle = RadioCheckStyle;
		rbNewTable.Properties.RadioGroupIndex = 0;
		rbNewTable.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
		rbNewTable.Enabled = false;
		rbNewTable.Location = new Point(0, 80);
		rbNewTable.Name = "rbNewTable";
		rbNewTable.TabIndex = 12;
		rbNewTable.TabStop = true;
		rbNewTable.CheckedChanged += new EventHandler(OnRadioCheckedChanged);
		rbNewTable.Text = "New &table";
		//
		// lbListCaption
		//
		lbListCaption.Name = "lbListCaption";
		lbListCaption.Location = new Point(0, 124);
		lbListCaption.Visible = false;
		lbListCaption.TabIndex = 13;
		//
		// lbxTables
		//
		lbxTables.Enabled = false;
		lbxTables.Location = new Point(14, 146);
		lbxTables.Name = "lbxTables";
		lbxTables.Size = new Size(200, 300);
		lbxTables.TabIndex = 14;
		lbxTables.b(true);
		lbxTables.a(false);
		//
		// edNewTableName
		//
		edNewTableName.Location = new Point(14, 101);
		edNewTableName.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
		edNewTableName.Name = "edNewTableName";
		edNewTableName.Size = new Size(200, 20);
		edNewTableName.TabIndex = 15;
		edNewTableName.Enabled = false;
		edNewTableName.TextChanged += new EventHandler(OnNewTableNameChanged);
		//
		// waitControl
		//
		waitControl.Name = "waitControl";
		waitControl.Location = new Point(0, 0);
		waitControl.Visible = false;
		waitControl.BackColor = SystemColors.Window;
		waitControl.BorderStyle = BorderStyle.None;
		waitControl.Visible = false;
		waitControl.Text = "Getting objects list...";
		waitControl.VisibleChanged += new EventHandler(OnWaitControlVisibleChanged);
		//
		// waitTimer
		//
		waitTimer.Enabled = false;
		waitTimer.Interval = 300;
		waitTimer.Tick += new EventHandler(OnWaitTimerTick);
		//
		// TableDestinationControl
		//
		Controls.Add(rbTable);
		Controls.Add(lbListCaption);
		Controls.Add(waitControl);
		Controls.Add(lbxTables);
		Controls.Add(rbNewTable);
		Controls.Add(edNewTableName);
		ResumeLayout(false);
	}

	private void LocalizeComponent()
	{
		// Replaces the designer's literal captions with resource strings.
		rbTable.Text = CommonRes.TableDestinationControl_rbTable_Text;
		rbNewTable.Text = CommonRes.TableDestinationControl_rbNewTable_Text;
		waitControl.Text = CommonRes.TableDestinationControl_waitControl_Text;
	}

	private void OnOperationFailed(object sender, AsyncExceptionEventArgs e)
	{
		ServiceManager.HandleException(sender, e.Exception);
	}

	private void OnWaitTimerTick(object sender, EventArgs e)
	{
		waitTimer.Stop();
		if (listOperation != null && !listOperation.a3())
			waitControl.Visible = true;
	}

	private void OnWaitControlVisibleChanged(object sender, EventArgs e)
	{
		UpdateWaitControlLocation();
	}

	private void OnRadioCheckedChanged(object sender, EventArgs e)
	{
		RefreshServerInfo();
	}

	private void OnNewTableNameChanged(object sender, EventArgs e)
	{
		// A user edit raises an ObjectName change, which also marks the table stale through
		// OnPropertyChanged; a programmatic set only marks it stale.
		if (!settingName)
			OnPropertyChanged(new DestinationPropertyEventArgs(DestinationProperty.ObjectName));
		else
			newTableChanged = true;
	}

	private void OnOperationDone(object sender, AsyncOperationEventArgs e)
	{
		// Handlers are removed first, whether or not this is still the current operation.
		SubscribeOperation(e.AsyncOperation, false);
		bool completed = false;
		// A completion from a replaced operation is only disposed; its results are ignored and the
		// list is not refreshed.
		bool isCurrent = e.AsyncOperation == listOperation;
		if (isCurrent)
		{
			// Results are used only when the operation completed without a cancellation request.
			completed = e.AsyncOperation.HasCompleted && !e.AsyncOperation.CancelRequested;
			listOperation = null;
		}
		if (completed)
			items = ((ObjectListOperation)e.AsyncOperation).e();
		((IDisposable)e.AsyncOperation).Dispose();
		if (completed)
		{
			lbxTables.b(false);
			FillList();
		}
		if (isCurrent)
			RefreshServerInfo();
	}
}
