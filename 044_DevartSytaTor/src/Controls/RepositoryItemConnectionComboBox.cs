/*
 * Backs ConnectionComboBox with one image combo box item per data connection from the connection
 * service, filtered by Provider, each showing its category image. Images are cached in a private
 * 16x16 image list keyed by the category id's string form, so connections of one category share an
 * index. Service events either rebuild the whole list through InitializeConnections or patch a
 * single item, and add and remove events marshal their rebuild to the UI thread. The active item
 * opens the connection manager, raising ManagerShow before and after it, and then reselects the
 * result.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using DevExpress.XtraEditors.Controls;
using Devart.Shell.Controls;
using System.Windows.Forms.VisualStyles;
using DevExpress.XtraEditors;
using Devart.Shell;
using DevExpress.XtraEditors.Registrator;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.ViewInfo;
using DevExpress.Accessibility;

namespace Devart.SytaTor.Controls
{
    public class RepositoryItemConnectionComboBox : RepositoryItemImageComboBoxWithActiveItem
    {
        /// <summary>
        /// Key of the ManagerShow handlers in the component's Events list.
        /// </summary>
        private static readonly object managerShow = new object();
        /// <summary>
        /// Depth counter raised only during InitializeObjects. ConnectionComboBox cancels edit
        /// value changes while it is non-zero.
        /// </summary>
        private int innerChanging;
        private ImageList imageList;
        /// <summary>
        /// Source of connections. It is set by the creation callback or by Assign, or fetched on
        /// demand when still null.
        /// </summary>
        private IDataConnectionService dataConnectionService;
        /// <summary>
        /// Registration returned by DoWhenServiceCreated, released in Dispose.
        /// </summary>
        private IDisposable connectionServiceHandle;

        public RepositoryItemConnectionComboBox()
        {
            this.imageList = new ImageList();
            this.imageList.ImageSize = new Size(16, 16);
            this.imageList.ColorDepth = ColorDepth.Depth32Bit;

            this.ActiveItem = DbStringsRes.ManageConnectionsItem;
            this.InitDataConnectionService();
            this.NullValuePromptShowForEmptyValue = true;
            this.NullValuePrompt = UISR.ConnectionComboBox_ChooseConnection;
        }

        /// <summary>
        /// Reports inactive whenever the shell runs inside Visual Studio, whatever value is stored;
        /// with no shell, the base value decides.
        /// </summary>
        public override bool IsActive
        {
            get
            {
                return (ServiceManager.Shell == null || ServiceManager.Shell.IdeType != IdeType.VisualStudio) && base.IsActive;
            }
            set
            {
                base.IsActive = value;
            }
        }

        protected override EditorClassInfo EditorClassInfo
        {
            get { return ConnectionComboBox.ComboBoxClassInfo; }
        }

        public Guid Provider { get; set; }

        public int InnerChanging
        {
            get { return this.innerChanging; }
        }

        public event EventHandler<Shell.EventArgs<bool>> ManagerShow
        {
            add { this.Events.AddHandler(managerShow, value); }
            remove { this.Events.RemoveHandler(managerShow, value); }
        }

        private void InitDataConnectionService()
        {
            // The first callback stores the service and subscribes to its events. The second
            // unsubscribes and clears it, and does nothing if no service was stored.
            this.connectionServiceHandle = ServiceManager.DoWhenServiceCreated<IDataConnectionService>(service =>
                {
                    this.dataConnectionService = service;
                    this.SubscribeOnDataConnectionServiceEvents(true);
                },
                service =>
                {
                    if (this.dataConnectionService != null)
                    {
                        this.SubscribeOnDataConnectionServiceEvents(false);
                        this.dataConnectionService = null;
                    }
                });
        }

        private void SubscribeOnDataConnectionServiceEvents(bool isSubscribe)
        {
            // With no service there is nothing to attach to or detach from.
            if (this.dataConnectionService == null)
                return;

            if (isSubscribe)
            {
                dataConnectionService.ConnectionAdded += dataConnectionService_ConnectionAdded;
                dataConnectionService.ConnectionRemoved += dataConnectionService_ConnectionRemoved;
                dataConnectionService.NodeMoved += dataConnectionService_NodeMoved;
                dataConnectionService.NodeChanged += dataConnectionService_NodeChanged;
            }
            else
            {
                dataConnectionService.ConnectionAdded -= dataConnectionService_ConnectionAdded;
                dataConnectionService.ConnectionRemoved -= dataConnectionService_ConnectionRemoved;
                dataConnectionService.NodeMoved -= dataConnectionService_NodeMoved;
                dataConnectionService.NodeChanged -= dataConnectionService_NodeChanged;
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            this.connectionServiceHandle.TryDispose();
            if (this.imageList != null)
            {
                this.imageList.Dispose();
                this.imageList = null;
            }
        }

        /// <summary>
        /// Values that are not connections get the base item. For a connection, the key is checked
        /// before the provider is asked, so each category's image is fetched at most once.
        /// IndexOfKey gives -1 when nothing was stored under the key, for example with no category
        /// service or a null image, and the item then has no image. Example: two connections of one
        /// category both get index 0 if theirs was the first image added.
        /// </summary>
        protected override object CreateComboBoxItem(object item)
        {
            var connection = item as IDataConnection;
            if (connection == null)
            {
                return base.CreateComboBoxItem(item);
            }

            var categoryId = connection.CategoryId;
            var key = connection.CategoryId.ToString();
            if (categoryId != Guid.Empty)
            {
                var categoryService = Shell.ServiceManager.TryGetService<Shell.ICategoryService>();
                if (categoryService != null)
                {
                    var imageProvider = categoryService.GetCategoryImageProvider(connection.Provider);
                    if (!this.imageList.Images.ContainsKey(key))
                    {
                        var image = imageProvider.GetImage(categoryId);
                        if (image != null)
                        {
                            this.imageList.Images.Add(key, image);
                        }
                    }
                }
            }

            return new ImageComboBoxItem(connection.Name, connection, this.imageList.Images.IndexOfKey(key));
        }

        /// <summary>
        /// Builds the items lazily before the first value is set. A raw connection is swapped for
        /// its list item, or for null when it is not listed.
        /// </summary>
        public override void SetValue(object value)
        {
            if (!this.Initialized)
            {
                this.InitializeObjects();
            }

            if (value is IDataConnection)
            {
                value = this.GetComboBoxItem(value);
            }

            base.SetValue(value);
            this.UpdateComboboxImageList();
        }

        /// <summary>
        /// Copies another repository item's state inside BeginUpdate/EndUpdate so the editor
        /// refreshes once; the cast throws if item is of another type.
        /// </summary>
        public override void Assign(RepositoryItem item)
        {
            this.BeginUpdate();
            try
            {
                base.Assign(item);
                var source = (RepositoryItemConnectionComboBox)item;
                // The images are copied into this item's own list; the service is shared with the source.
                this.imageList.Images.Clear();
                for (int i = 0; i < source.imageList.Images.Count; i++)
                {
                    this.imageList.Images.Add(source.imageList.Images.Keys[i], source.imageList.Images[i]);
                }
                this.UpdateComboboxImageList();
                this.dataConnectionService = source.dataConnectionService;
                this.Provider = source.Provider;
            }
            finally
            {
                this.EndUpdate();

            }

        }

        /// <summary>
        /// When the event arrives off the UI thread, BeginInvoke queues the rebuild without waiting
        /// for it.
        /// </summary>
        void dataConnectionService_ConnectionAdded(object sender, IDataConnection dataConnection)
        {
            if (ServiceManager.SyncInvoke.InvokeRequired)
            {
                ServiceManager.SyncInvoke.BeginInvoke(new MethodInvoker(this.UpdateConnections), null);
            }
            else
            {
                this.UpdateConnections();
            }
        }

        void dataConnectionService_ConnectionRemoved(object sender, IDataConnection dataConnection)
        {
            // After the rebuild, an edit value that is the removed connection, compared by
            // reference, is cleared so the editor does not keep a connection that is no longer
            // listed.
            Action action = () =>
            {
                this.UpdateConnections();
                if (this.OwnerEdit != null && this.OwnerEdit.EditValue == dataConnection)
                {
                    this.OwnerEdit.EditValue = null;
                }
            };

            if (ServiceManager.SyncInvoke.InvokeRequired)
            {
                ServiceManager.SyncInvoke.BeginInvoke(action, null);
            }
            else
            {
                action();
            }
        }

        /// <summary>
        /// Rebuilds at once on the calling thread.
        /// </summary>
        void dataConnectionService_NodeMoved(object sender, NodeAddedEventArgs e)
        {
            this.UpdateConnections();
        }

        /// <summary>
        /// Patches one item in place instead of rebuilding, and is skipped when the item is
        /// disposed or the node is not listed.
        /// </summary>
        void dataConnectionService_NodeChanged(object sender, NodeEventArgs e)
        {
            var item = this.IsDisposed ? null : this.GetComboBoxItem(e.Node);
            if (item == null)
            {
                return;
            }

            var connection = (IDataConnection)e.Node;
            item.Description = connection.Name;

            var key = connection.CategoryId.ToString();
            var categoryService = Shell.ServiceManager.TryGetService<Shell.ICategoryService>();
            if (categoryService != null && connection.CategoryId != Guid.Empty)
            {
                var image = categoryService.GetCategoryImageProvider(connection.Provider).GetImage(connection.CategoryId);
                if (image != null)
                {
                    // An item that already uses its category's image has it replaced in place, which
                    // also changes it for every other item of that category.
                    if (item.ImageIndex >= 0 && this.imageList.Images.Count > 0 && item.ImageIndex == this.imageList.Images.IndexOfKey(key))
                    {
                        this.imageList.Images[item.ImageIndex] = image;
                    }
                    else
                    {
                        // A category not yet cached is added first, then the item points at it; a
                        // category already cached reuses its image.
                        if (!this.imageList.Images.ContainsKey(key))
                        {
                            this.imageList.Images.Add(key, image);
                        }

                        item.ImageIndex = this.imageList.Images.IndexOfKey(key);
                    }
                }
            }
            else
            {
                // With no category service or no category, the item loses its image. A null image
                // from the provider leaves the current index unchanged.
                item.ImageIndex = -1;
            }

            this.UpdateComboboxImageList();
        }

        /// <summary>
        /// Linear scan comparing with == on object, so matching is by reference; returns the first
        /// match or null.
        /// </summary>
        public ImageComboBoxItem GetComboBoxItem(object value)
        {
            foreach (ImageComboBoxItem item in this.Items)
            {
                if (item.Value == value)
                {
                    return item;
                }
            }
            return null;
        }

        private void UpdateComboboxImageList()
        {
            // hasImages stays true only when no item has an image index, and the image list is
            // then detached.
            bool hasImages = true;
            foreach (ImageComboBoxItem item in this.Items)
            {
                if (item.ImageIndex >= 0)
                {
                    hasImages = false;
                    break;
                }
            }

            if (hasImages)
            {
                this.SmallImages = null;

            }
            else if (this.SmallImages != this.imageList && this.imageList.Images.Count > 0)
            {
                // Attaches the cache only when some item has an index and the cache is not empty,
                // and skips the assignment if it is already attached.
                this.SmallImages = this.imageList;
            }
        }

        /// <summary>
        /// BeginUpdate/EndUpdate batch the clear and refill so the editor redraws once, and the
        /// finally ends the update even if the rebuild throws.
        /// </summary>
        private void UpdateConnections()
        {
            this.BeginUpdate();
            try
            {
                this.InitializeConnections();
            }
            finally
            {

                this.EndUpdate();
            }
        }

        public bool Contains(IDataConnection connection)
        {
            return this.GetComboBoxItem(connection) != null;
        }

        /// <summary>
        /// A null connection throws through Guard, and one that is already listed is ignored.
        /// Example: with Provider p1, adding a p2 connection throws, while with Guid.Empty any
        /// provider is accepted.
        /// </summary>
        public void AddValue(IDataConnection connection)
        {
            Guard.ArgumentNotNull(connection, "connection");
            if (this.Contains(connection))
            {
                return;
            }
            if (Provider == Guid.Empty || Provider == connection.Provider)
            {
                this.Items.Add(CreateComboBoxItem(connection));
            }
            else
            {
                throw new InvalidOperationException("Could not add data connection. Provider is not empty or the provider doesn't match a provider of data connection.");
            }
        }

        /// <summary>
        /// innerChanging is raised around the rebuild so ConnectionComboBox cancels the value
        /// changes it causes. The previous selection is kept only if it is a connection that is
        /// still listed, and otherwise cleared. The finally keeps the counter balanced if the
        /// rebuild throws.
        /// </summary>
        public override bool InitializeObjects()
        {
            this.innerChanging++;
            try
            {
                this.InitializeConnections();
                var conn = this.SelectedItem as IDataConnection;
                if (conn != null && this.GetComboBoxItem(conn) == null)
                {
                    conn = null;
                }
                this.SelectedItem = conn;
            }
            finally
            {
                this.innerChanging--;
            }

            return base.InitializeObjects();
        }

        /// <summary>
        /// Clears both the items and the cached images first, so image indexes restart from zero. A
        /// missing service gives an empty list. Items are added in one AddRange, and Initialized is
        /// set so SetValue does not rebuild again.
        /// </summary>
        public void InitializeConnections()
        {
            if (this.IsDisposed)
                return;

            this.Clear();
            this.imageList.Images.Clear();
            this.SmallImages = null;

            if (this.dataConnectionService == null)
            {
                this.dataConnectionService = ServiceManager.GetService<IDataConnectionService>();
            }

            int connectionsCount = this.dataConnectionService == null ? 0 : this.dataConnectionService.Count;
            if (connectionsCount > 0)
            {
                var items = new ArrayList(connectionsCount);
                for (int i = 0; i < connectionsCount; i++)
                {
                    var conn = this.dataConnectionService[i];
                    if (this.Provider == Guid.Empty || this.Provider == conn.Provider)
                    {
                        items.Add(CreateComboBoxItem(conn));
                    }
                }

                this.Items.AddRange(items);
            }

            this.UpdateComboboxImageList();
            this.Initialized = true;
        }

        /// <summary>
        /// ManagerShow fires with true before the manager opens and with false afterwards, even if
        /// it throws. A null result keeps the previous connection. The list is rebuilt before
        /// selecting, so the selection is made against the service's current connections.
        /// </summary>
        public void ShowManageConnections(object oldValue)
        {
            if (this.dataConnectionService == null)
            {
                this.dataConnectionService = ServiceManager.GetService<IDataConnectionService>();
            }

            var connection = oldValue as IDataConnection;
            IDataConnection newConnection = null;
            this.RaiseManagerShow(true);
            try
            {
                newConnection = this.dataConnectionService.ManageConnections(this.Provider, connection, this.GetParentForm(this.OwnerEdit));
            }
            finally
            {
                this.RaiseManagerShow(false);
            }

            if (newConnection == null)
            {
                newConnection = connection;
            }

            this.InitializeConnections();
            this.SelectedItem = newConnection;
        }

        /// <summary>
        /// Walks the Parent chain recursively and returns null when the control is null or no
        /// ancestor is a Form.
        /// </summary>
        private Form GetParentForm(Control control)
        {
            var form = control as Form;
            if (form != null || control == null)
            {
                return form;
            }
            return this.GetParentForm(control.Parent);
        }

        private void RaiseManagerShow(bool shown)
        {
            // Handlers are stored in Events under managerShow, and the sender passed is the editor
            // from GetEventSender.
            EventHandler<Shell.EventArgs<bool>> handler = (EventHandler<Shell.EventArgs<bool>>)this.Events[managerShow];
            if (handler != null)
            {
                handler(this.GetEventSender(), new Shell.EventArgs<bool>(shown));
            }
        }
    }
}
