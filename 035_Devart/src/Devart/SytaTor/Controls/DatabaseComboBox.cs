/*
 * Combo box that lists the databases of one connection. The names come from a presenter when one
 * is set, otherwise from the connection itself. When the list is requested while the connection is
 * closed, the combo box opens it in the background and cancels the load. During that wait it shows
 * a spinner and an "opening" label, and its drop-down button becomes a close button that cancels
 * the open. When the open completes, the list is filled and the popup is shown. Refreshing through
 * the active item reloads the names, keeps the old selection when it still exists and raises
 * Refreshed.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Devart.Shell;
using Devart.Shell.Controls;
using Devart.Shell.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.ViewInfo;

namespace Devart.SytaTor.Controls
{
    #region ComboBoxes

    public partial class DatabaseComboBox : ImageComboBoxWithActiveItem
    {
        #region Fields

        /// <summary>
        /// Connection whose databases are listed. It is replaced only through ConnectionSupport,
        /// which also resets the list.
        /// </summary>
        IDataConnectionSupport connectionSupport;
        /// <summary>
        /// Background open that is in flight. It is null, or already done, when nothing is pending.
        /// </summary>
        ConnectionOpenOperation connectionOpenOperation;
        LoadingCircle loadingCircle;
        /// <summary>
        /// Shown beside the spinner while the connection opens.
        /// </summary>
        LabelControl label;
        /// <summary>
        /// Holds the editor's prompt while loading clears it, so it can be put back afterwards.
        /// </summary>
        string nullValuePrompt;

        #endregion

        #region Constructors

        /// <summary>
        /// Sets up the spinner and label hidden, lets the value be empty, adds the refresh item as
        /// the active item, and hooks list initialization so a closed connection can be opened
        /// first.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DatabaseComboBox()
        {
            loadingCircle = new LoadingCircle();
            loadingCircle.BackColor = BackColor;
            loadingCircle.NumberSpoke = 10;
            loadingCircle.InnerCircleRadius = 3;
            loadingCircle.RotationSpeed = 50;
            loadingCircle.SpokeThickness = 1;
            loadingCircle.Active = false;
            loadingCircle.Visible = false;

            Controls.Add(loadingCircle);

            label = new LabelControl();
            label.AutoSizeMode = LabelAutoSizeMode.Horizontal;
            label.BackColor = BackColor;
            label.Visible = false;
            label.Text = DbStringsRes.OpeningConnection;

            Controls.Add(label);

            CanBeEmpty = true;

            Properties.ActiveItem = DbStringsRes.RefreshDatabasesItem;

            Properties.Initialize += Properties_Initialize;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The setter keeps the current state when given the same object whose Database still
        /// matches the shown text, compared with brackets and case. Otherwise it clears the items,
        /// shows the new Database (or null) and cancels any pending open. A null value replaces a
        /// non-null connection, but null over null does nothing.
        /// </summary>
        public IDataConnectionSupport ConnectionSupport
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return connectionSupport; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                bool areTheSame = ReferenceEquals(connectionSupport, value);

                if ((value != null))
                {
                    if (areTheSame)
                    {
                        var nameConverter = IocContainerExtentions.Resolve<ISchemaObjectNameConverter>(ServiceManager.GetContainer(connectionSupport.Provider), new object[0]);

                        areTheSame = nameConverter.Compare(Text, value.Database, ValidateOptions.AddBrackets | ValidateOptions.IsCaseSensitive) == 0;
                    }
                }

                if (!areTheSame)
                {
                    connectionSupport = value;
                    Clear();
                    SetValue((connectionSupport == null ? null : connectionSupport.Database));
                    DoCancelConnectionOpenOperation();
                }
            }
        }

        /// <summary>
        /// False when EditValue is null or its string form is empty, as after RestoreSchema finds
        /// nothing.
        /// </summary>
        public bool HasSelectedDatabase
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return (EditValue != null) && !string.Equals(EditValue.ToString(), string.Empty);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Clears the list first, so only the connection's current database or an empty value can
        /// be restored.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string TryRestoreSelectedDatabase(string databaseName)
        {
            Clear();

            return RestoreSchema(databaseName);
        }

        /// <summary>
        /// Reloads without forcing, trying to keep the current text selected.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string RefreshDatabases()
        {
            return DoRefresh(Text, false);
        }

        /// <summary>
        /// A presenter takes precedence and is given the current connection before being asked.
        /// With neither a presenter nor a connection, the list is empty.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual ICollection GetDatabaseNames(bool forceRefresh)
        {
            if (presenter != null) { presenter.ConnectionSupport = connectionSupport; return presenter.GetDatabaseNames(forceRefresh); }
            if (connectionSupport != null)
                return connectionSupport.GetDatabaseNames(forceRefresh);
            else
                return new ArrayList();
        }

        /// <summary>
        /// While an open is pending the button is a close button, so pressing it cancels instead of
        /// dropping down.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnPressButton(EditorButtonObjectInfoArgs buttonInfo)
        {
            if ((connectionOpenOperation != null) && (!connectionOpenOperation.IsDone))
                DoCancelConnectionOpenOperation();
            else
                base.OnPressButton(buttonInfo);
        }

        /// <summary>
        /// EditValueChanged is locked while the list reloads, so intermediate values raise nothing.
        /// For example, old "db1" and new "db2" raise EditValueChanged once after the unlock, then
        /// Refreshed with true.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnActiveItemPressed(object oldValue)
        {
            LockEditValueChanged();

            bool oldValueChanged;

            try
            {
                base.OnActiveItemPressed(oldValue);

                string oldValueString = (oldValue == null ? string.Empty : oldValue.ToString());

                string newValueString = DoRefresh(oldValueString, true);

                oldValueChanged = (oldValueString != newValueString);
            }
            finally
            {
                UnLockEditValueChanged();
            }

            if (oldValueChanged)
                OnEditValueChanged();

            OnRefreshed(oldValueChanged);
        }

        /// <summary>
        /// Reports whether the refresh changed the selection.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void OnRefreshed(bool selectedChanged)
        {
            if (refreshed != null)
                refreshed(this, new RefreshEventArgs(selectedChanged));
        }

        #endregion

        #region Implementation

        /// <summary>
        /// ForceRefresh is set before InitializeObjects so the reload can bypass cached names.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string DoRefresh(string oldValue, bool forceRefresh)
        {
            Properties.ForceRefresh = forceRefresh;
            Properties.InitializeObjects();

            return RestoreSchema(oldValue);
        }

        /// <summary>
        /// Picks the value to select: the given name if listed, else the connection's database
        /// (added to the list if absent), else an empty string. For example, "sales" not listed
        /// with Database "master" selects "master". A closed connection is opened here before
        /// Database is read.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string RestoreSchema(string schemaName)
        {
            string result = null;

            if (Properties.Items.Contains(schemaName))
                result = schemaName;

            if ((connectionSupport != null) && (!connectionSupport.IsOpen))
                connectionSupport.Open();

            if ((result == null) && (connectionSupport != null) && (!string.IsNullOrEmpty(connectionSupport.Database)))
            {
                result = connectionSupport.Database;

                if (!Properties.Items.Contains(result))
                    Properties.Items.Add(result);
            }

            if (result == null)
            {
                result = string.Empty;
                EditValue = string.Empty;
            }

            SelectedItem = result;

            return result;
        }

        /// <summary>
        /// Unhooks the handlers after cancelling, so a late completion cannot fill the list or show
        /// the popup.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DoCancelConnectionOpenOperation()
        {
            if ((connectionOpenOperation != null) && (!connectionOpenOperation.IsDone))
            {
                connectionOpenOperation.Cancel();
                connectionOpenOperation.Completed -= ConnectionOpenOperation_Completed;
                connectionOpenOperation.Failed -= ConnectionOpenOperation_Failed;
                connectionOpenOperation = null;
                SetCompletionState(false);
            }
        }

        /// <summary>
        /// While loading, the spinner is a square of the text area's height at its left edge, and
        /// the label fills the rest. For example, a 200x20 area gives a 20x20 spinner of radius 10
        /// and a 180x20 label.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetCompletionState(bool loading)
        {
            if (loading)
            {
                loadingCircle.Size = new Size(ViewInfo.MaskBoxRect.Height, ViewInfo.MaskBoxRect.Height);
                loadingCircle.Location = new Point(ViewInfo.MaskBoxRect.Left, ViewInfo.MaskBoxRect.Top);
                loadingCircle.OuterCircleRadius = loadingCircle.Height / 2;
                label.Size = new Size(ViewInfo.MaskBoxRect.Width - loadingCircle.Width, ViewInfo.MaskBoxRect.Height);
                label.Location = new Point(loadingCircle.Left + loadingCircle.Width, ViewInfo.MaskBoxRect.Top);
                // Saved before it is cleared, so the prompt does not draw under the spinner.
                nullValuePrompt = Properties.NullValuePrompt;

                // Batches the button and prompt changes into one update.
                Properties.BeginUpdate();
                Properties.Buttons[0].Kind = ButtonPredefines.Close;
                Properties.NullValuePrompt = null;
                Properties.EndUpdate();

                loadingCircle.Visible = loadingCircle.Active = label.Visible = true;
            }
            else
            {
                Properties.BeginUpdate();
                Properties.Buttons[0].Kind = ButtonPredefines.DropDown;
                Properties.NullValuePrompt = nullValuePrompt;
                Properties.EndUpdate();

                loadingCircle.Visible = loadingCircle.Active = label.Visible = false;
            }
        }

        /// <summary>
        /// Runs only when no ObjectsGetter is set. An open or absent connection loads names at
        /// once. A closed one starts a background open and cancels this initialization until that
        /// open completes.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void Properties_Initialize(object sender, CancelEventArgs e)
        {
            if (ObjectsGetter == null)
            {
                if ((connectionSupport == null) || connectionSupport.IsOpen)
                    e.Cancel = !Properties.InitializeObjects(GetDatabaseNames);
                else
                {
                    // Drops any earlier open so only one is pending.
                    DoCancelConnectionOpenOperation();
                    connectionOpenOperation = new ConnectionOpenOperation();
                    connectionOpenOperation.Connections = new IDataConnectionSupport[] { connectionSupport };
                    connectionOpenOperation.Target = this; // its events come on this control's thread
                    connectionOpenOperation.Completed += ConnectionOpenOperation_Completed;
                    connectionOpenOperation.Failed += ConnectionOpenOperation_Failed;
                    connectionOpenOperation.Start(false);

                    SetCompletionState(true);
                    // Stops the popup from opening with an empty list while the connection opens.
                    e.Cancel = true;
                }
            }
        }

        /// <summary>
        /// The finally block restores the button and prompt even if loading the names throws. The
        /// popup the user asked for is then shown.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void ConnectionOpenOperation_Completed(object sender, AsyncOperationEventArgs e)
        {
            try
            {
                Properties.InitializeObjects(GetDatabaseNames);
            }
            finally
            {
                SetCompletionState(false);
            }

            ShowPopup();
        }

        /// <summary>
        /// On failure the loading state is only cleared. The list stays unloaded and no popup is
        /// shown.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void ConnectionOpenOperation_Failed(object sender, AsyncExceptionEventArgs e)
        {
            SetCompletionState(false);
        }

        #endregion

        #region Events

        /// <summary>
        /// Backing delegate for Refreshed, which OnRefreshed invokes when it is not null.
        /// </summary>
        private EventHandler<RefreshEventArgs> refreshed;
        public event EventHandler<RefreshEventArgs> Refreshed
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            add { refreshed = (EventHandler<RefreshEventArgs>)Delegate.Combine(refreshed, value); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            remove { refreshed = (EventHandler<RefreshEventArgs>)Delegate.Remove(refreshed, value); }
        }
        #endregion
    }

    #endregion
}
