/*
 * Edits the settings of one SQL Server connection in two tabs, General and Advanced, keeping a
 * working SqlConnectionStringBuilder in step with the controls. LoadProperties copies a
 * connection's string into that builder and fills the controls from it. User edits flow back into
 * the builder through UpdateConnectionString and several change handlers, which mark
 * connectionModified or propertiesModified and raise Change. SaveProperties writes the name,
 * execution timeout, category, display connection string, password and the server and user MRU
 * lists back. Code that fills controls sets the updating flag first, so that the change handlers
 * ignore those programmatic edits.
 */
namespace SqlDataConnectionEditors {
    using System;
    using Devart.SytaTor;
    using Devart.Shell;
    using System.Runtime.CompilerServices;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Windows.Forms;
    using DevExpress.XtraBars;
    using Devart.Data.SqlServer;
    using Devart.SytaTor.SqlServer;
    using Microsoft.Win32;
    using DevExpress.XtraEditors;
    using DevExpress.XtraEditors.Controls;
    using Devart.SytaTor.Utils;
    using Devart.Shell.Utils;
    
    /// <summary>
    /// SQL Server дополнения к свойствам подключения к БД.
    /// </summary>
    internal class SqlDataConnectionEditor : Devart.Shell.Controls.ScalableControl, Devart.SytaTor.IDataConnectionEditor {
        /// <summary>
        /// Обязательная переменная конструктора.
        /// </summary>
        private System.ComponentModel.IContainer components;
        
        /// <summary>
        /// Страницы для вкладок свойств подключения.
        /// </summary>
        private DevExpress.XtraTab.XtraTabControl tcConnectionProps;
        
        /// <summary>
        /// Основная страница свойств соединения.
        /// </summary>
        private DevExpress.XtraTab.XtraTabPage tpGeneral;
        
        /// <summary>
        /// Страница дополнительных свойств соединения
        /// </summary>
        private DevExpress.XtraTab.XtraTabPage tpAdvanced;
        
        /// <summary>
        /// Метка: "База Данных".
        /// </summary>
        private DevExpress.XtraEditors.LabelControl lbDatabase;
        
        /// <summary>
        /// Метка: "Сервер".
        /// </summary>
        private DevExpress.XtraEditors.LabelControl lbServerName;
        
        /// <summary>
        /// Метка: "Тип Аутентификации".
        /// </summary>
        private DevExpress.XtraEditors.LabelControl lbAuthentication;
        
        /// <summary>
        /// Пароль.
        /// </summary>
        private DevExpress.XtraEditors.TextEdit edPassword;
        
        /// <summary>
        /// Метка: "Пароль".
        /// </summary>
        private DevExpress.XtraEditors.LabelControl lbPassword;
        
        /// <summary>
        /// Выбор типа аутентификации.
        /// </summary>
        private DevExpress.XtraEditors.ComboBoxEdit cbAuthentication;
        
        /// <summary>
        /// Пользователь.
        /// </summary>
        private DevExpress.XtraEditors.ComboBoxEdit edUser;
        
        /// <summary>
        /// Метка: "Пользователь".
        /// </summary>
        private DevExpress.XtraEditors.LabelControl lbUser;
        
        /// <summary>
        /// Заголовок.
        /// </summary>
        private DevExpress.XtraEditors.LabelControl lbCaption;
        
        /// <summary>
        /// Сохранять Пароль.
        /// </summary>
        private DevExpress.XtraEditors.CheckEdit chkSavePassword;
        
        /// <summary>
        /// Метка: "имя подключения".
        /// </summary>
        private DevExpress.XtraEditors.LabelControl lbConnectionName;
        
        /// <summary>
        /// Имя соединения.
        /// </summary>
        private DevExpress.XtraEditors.TextEdit edConnectionName;
        
        /// <summary>
        /// Имя сервера.
        /// </summary>
        private Devart.SytaTor.Controls.ComboBoxGroupEdit cbServerName;
        
        /// <summary>
        /// Свойство «База данных».
        /// </summary>
        private Devart.SytaTor.Controls.DatabaseComboBox cbDatabase;
        
        /// <summary>
        /// Отображать все Базы данных.
        /// </summary>
        private DevExpress.XtraEditors.CheckEdit chkShowAllDatabases;
        
        /// <summary>
        /// Выбор категории подключения.
        /// </summary>
        private Devart.SytaTor.Controls.CategorySelectorControl categorySelectorControl;
        
        /// <summary>
        /// Метка: "Timeout для операций".
        /// </summary>
        private DevExpress.XtraEditors.LabelControl lbExecTimeout;
        
        /// <summary>
        /// метка: "секунд".
        /// </summary>
        private DevExpress.XtraEditors.LabelControl lbExecSeconds;
        
        /// <summary>
        /// Метка: "Timeout для подключений".
        /// </summary>
        private DevExpress.XtraEditors.LabelControl lbConnectTimeout;
        
        /// <summary>
        /// метка: "секунд".
        /// </summary>
        private DevExpress.XtraEditors.LabelControl lbConnectSeconds;
        
        /// <summary>
        /// Timeout для выполнения.
        /// </summary>
        private DevExpress.XtraEditors.SpinEdit udExecTimeout;
        
        /// <summary>
        /// Timeout для подключений.
        /// </summary>
        private DevExpress.XtraEditors.SpinEdit udConnectTimeout;
        
        /// <summary>
        /// Шифровать соединение.
        /// </summary>
        private DevExpress.XtraEditors.CheckEdit cbEncryptConnection;
        
        /// <summary>
        /// Метка(подсказка) на поле с дополнительной строкой соединения.
        /// </summary>
        private DevExpress.XtraEditors.LabelControl lbAdditionalConnectionParams;
        
        /// <summary>
        /// textAdditionalConnectionParams.
        /// </summary>
        private DevExpress.XtraEditors.MemoEdit edAdditionalConnectionParams;
        
        /// <summary>
        /// Метка(подсказка) к полю с дополнительной строкой соединения.
        /// </summary>
        private DevExpress.XtraEditors.LabelControl lbAdditionalConnectionParamsNode;
        
        /// <summary>
        /// Редактируемое подключение.
        /// </summary>
        private Devart.SytaTor.IDataConnection dataConnection;
        
        /// <summary>
        /// Показывает что сгенерированное имя соединения автоматически.
        /// </summary>
        private bool isNameAutoGenerated;
        
        /// <summary>
        /// Обновление формы.
        /// </summary>
        private bool updating;
        
        /// <summary>
        /// Параметры подключения были изменены.
        /// </summary>
        private bool connectionModified;
        
        /// <summary>
        /// Имя подключения или его свойства были изменены.
        /// </summary>
        private bool propertiesModified;
        
        /// <summary>
        /// Имя продукта для сообщений об ошибках.
        /// </summary>
        private string productName;
        
        /// <summary>
        /// локальная переменная, где храниться логин, прежде чем он перезапишется на лог. пользователя Windows.
        /// </summary>
        private string savedUserName;
        
        /// <summary>
        /// Кеширование имени зарегистрированного в системе пользователя Windows.
        /// </summary>
        private string loggedUserName;
        
        /// <summary>
        /// Serves as the menu manager for the user, connection-name and additional-parameters
        /// editors. InitializeComponent binds it to this control and turns off all toolbar
        /// customization.
        /// </summary>
        private DevExpress.XtraBars.BarManager barManager;
        
        /// <summary>
        /// HelpMap.
        /// </summary>
        private System.Collections.Generic.Dictionary<DevExpress.XtraTab.XtraTabPage, string> helpMap;
        
        /// <summary>
        /// Обработчики события Change.
        /// </summary>
        private System.EventHandler changeHandler;
        
        /// <summary>
        /// Дополнительные параметры подключения и их допустимые значения.
        /// </summary>
        private System.Collections.Generic.Dictionary<string, string> additionalParameters = new System.Collections.Generic.Dictionary<string, string>();
        
        /// <summary>
        /// The working copy of the connection string, read and written by most methods here.
        /// ApplyAdditionalParameters replaces this instance with a new builder, so code must not
        /// keep a reference to it across calls. The ConnectionString property returns this object
        /// itself.
        /// </summary>
        private Devart.Data.SqlServer.SqlConnectionStringBuilder connectionStringBuilder = new Devart.Data.SqlServer.SqlConnectionStringBuilder();
        
        /// <summary>
        /// Список доступных серверов доступных MRU.
        /// </summary>
        private Devart.Shell.Common.MruList serverMru = new Devart.Shell.Common.MruList();
        
        /// <summary>
        /// Список доступных пользователей MRU.
        /// </summary>
        private Devart.Shell.Common.MruList userMru = new Devart.Shell.Common.MruList();
        
        /// <summary>
        /// The constructor runs in a fixed order. InitializeComponent creates the controls, and
        /// LocalizeComponent then replaces their designer texts. Setup runs with updating set to
        /// true, so selecting an authentication item does not trigger the handler that rebuilds the
        /// connection string.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SqlDataConnectionEditor() {
            this.InitializeComponent();
            this.LocalizeComponent();
            this.updating = true;
            // Each key is a connection-string keyword and each value is a hint of accepted values,
            // with the choices separated by '|'. AddAdditionalParameter shows the hint when the
            // value is rejected, and the memo's context menu lists the keys. Dictionary.Add throws
            // on a repeated key, so every key must be unique.
            this.additionalParameters.Add("Asynchronous Processing", "true|false|yes|no");
            this.additionalParameters.Add("AttachDBFilename", "|DataDirectory|\\data\\YourDB.mdf");
            this.additionalParameters.Add("Connection Timeout", Devart.SytaTor.SqlServer.MsSqlSR.AdditionalConnectionParameterConnectionTimeoutValues);
            this.additionalParameters.Add("Context Connection", "true|false");
            this.additionalParameters.Add("Current Language", Devart.SytaTor.SqlServer.MsSqlSR.AdditionalConnectionParameterExceededCharacters);
            this.additionalParameters.Add("Data Source", "parameter value is not valid");
            this.additionalParameters.Add("Encrypt", "true|false|yes|no");
            this.additionalParameters.Add("Failover Partner", Devart.SytaTor.SqlServer.MsSqlSR.AdditionalConnectionParameterExceededCharacters);
            this.additionalParameters.Add("Initial Catalog", Devart.SytaTor.SqlServer.MsSqlSR.AdditionalConnectionParameterExceededCharacters);
            this.additionalParameters.Add("Integrated Security", "true|false|yes|no|sspi");
            this.additionalParameters.Add("MultipleActiveResultSets", "true|false");
            this.additionalParameters.Add("MultiSubnetFailover", "yes|no|true|false|1|0");
            this.additionalParameters.Add("Network Library", "dbnmpntw|dbmsrpcn|dbmsadsn|dbmsgnet|dbmslpcn|dbmsspxn|dbmssocn|Dbmsvinn");
            this.additionalParameters.Add("Packet Size", Devart.SytaTor.SqlServer.MsSqlSR.AdditionalConnectionParameterPacketSizeValues);
            this.additionalParameters.Add("Password", Devart.SytaTor.SqlServer.MsSqlSR.AdditionalConnectionParameterExceededCharacters);
            this.additionalParameters.Add("Persist Security Info", "true|false|yes|no");
            this.additionalParameters.Add("Replication", "true|false");
            this.additionalParameters.Add("TrustServerCertificate", "true|false|yes|no");
            this.additionalParameters.Add("Type System Version", "SQL Server 2000|SQL Server 2005|Latest");
            this.additionalParameters.Add("User ID", Devart.SytaTor.SqlServer.MsSqlSR.AdditionalConnectionParameterExceededCharacters);
            this.additionalParameters.Add("User Instance", "true|false");
            this.additionalParameters.Add("Workstation ID", Devart.SytaTor.SqlServer.MsSqlSR.AdditionalConnectionParameterExceededCharacters);
            // The product name comes from the data-provider module's container. It is only used to
            // fill the "not supported" message in AddAdditionalParameter.
            Devart.Shell.IProductInfo productInfo = ((Devart.Shell.IProductInfo)(Devart.Shell.IocContainerExtentions.Resolve<Devart.Shell.IProductInfo>(Devart.Shell.ServiceManager.GetContainer(ModuleGuids.ModuleIds.ModuleIdDataProvider))));
            this.productName = productInfo.GetString(Devart.Shell.ProductInfoString.AssemblyName);
            // Maps each tab page to its help keyword. HelpKeyword looks up the selected page in
            // this map, so a new tab page also needs an entry here.
            this.helpMap = new System.Collections.Generic.Dictionary<DevExpress.XtraTab.XtraTabPage, string>();
            this.helpMap.Add(this.tpGeneral, HelpKeywords.HelpKeywordTable.ConnectionEditorGeneral);
            this.helpMap.Add(this.tpAdvanced, HelpKeywords.HelpKeywordTable.ConnectionEditorAdvanced);
            this.lbConnectionName.SendToBack();
            // The order of these items defines the indexes used throughout the class: index 0
            // means Windows authentication and index 1 means SQL Server authentication.
            this.cbAuthentication.Properties.Items.AddRange(new object[] {
                        Devart.SytaTor.SqlServer.MsSqlSR.AuthenticationWindows,
                        Devart.SytaTor.SqlServer.MsSqlSR.AuthenticationSqlServer});
            // The default is SQL Server authentication. Because updating is true here,
            // cbAuthentication_SelectedIndexChanged returns at once.
            this.cbAuthentication.SelectedIndex = 1;
            this.tcConnectionProps.Font = Devart.Shell.Utils.VisualStyleConstants.FontUI;
            this.Font = Devart.Shell.Utils.VisualStyleConstants.FontUI;
            // Text editing starts disabled on both combos. comboBox_VisibleChanged switches them
            // to standard editing the first time their visibility changes.
            this.cbServerName.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.cbDatabase.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.cbDatabase.VisibleChanged += new System.EventHandler(this.comboBox_VisibleChanged);
            this.cbServerName.VisibleChanged += new System.EventHandler(this.comboBox_VisibleChanged);
            // The combos call these delegates to fill their drop-down lists. Both getters ignore
            // the bool refresh argument and rebuild their lists on every call.
            this.cbDatabase.ObjectsGetter = new System.Func<bool, System.Collections.ICollection>(this.GetDatabases);
            this.cbServerName.GroupedObjectsGetter = new System.Func<bool, System.Collections.Generic.Dictionary<string, System.Collections.ICollection>>(this.GetServerGroups);
            this.updating = false;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Dispose(bool disposing) {
            // Only a disposing call releases the designer components and empties helpMap. The
            // finalizer path goes straight to the base class.
            if (disposing) {
                if ((this.components != null)) {
                    this.components.Dispose();
                }
                this.helpMap.Clear();
            }
            base.Dispose(disposing);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Devart.Shell.Common.MruList GetServerMru() {
            return this.serverMru;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetLoggedUserName() {
            // Caches the Windows user name. The helper is called again only while the cached value
            // is null or empty.
            if (string.IsNullOrEmpty(this.loggedUserName)) {
                this.loggedUserName = Devart.Shell.Utils.WinUtils.GetLoggedUserName();
            }
            return this.loggedUserName;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnHelpRequested(System.Windows.Forms.HelpEventArgs hevent) {
            // The keyword depends on the selected tab through HelpKeyword. Handled takes the
            // helper's result, and the base handler still runs afterwards.
            hevent.Handled = Devart.Shell.Utils.MiscUtils.ShowHelpFromF1Keyword(this.HelpKeyword);
            base.OnHelpRequested(hevent);
        }
        
        /// <summary>
        /// Инициализация контролов свойств соединения
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitializeControls() {
            // Fills the General tab from connectionStringBuilder and then the Advanced tab. Both
            // callers, LoadProperties and OnConnectionStringChanged, set updating first, so these
            // Text changes do not count as user edits.
            this.cbServerName.Text = this.connectionStringBuilder.DataSource;
            this.edUser.Properties.Items.Clear();
            // GetRecentUsers puts the current User ID first under SQL Server authentication, then
            // adds the MRU users without duplicates.
            this.edUser.Properties.Items.AddRange(this.GetRecentUsers());
            // This chained assignment gives all five controls the same Enabled value. They are
            // enabled only for SQL Server authentication.
            this.lbUser.Enabled = (this.edUser.Enabled = (this.lbPassword.Enabled = (this.edPassword.Enabled = (this.chkSavePassword.Enabled = !this.connectionStringBuilder.IntegratedSecurity))));
            if (this.connectionStringBuilder.IntegratedSecurity) {
                this.cbAuthentication.SelectedIndex = 0;
                this.lbUser.Text = Devart.SytaTor.SqlServer.MsSqlSR.SqlDataConnectionEditor_lbUser_WinAuthText;
                // Under Windows authentication the disabled user box shows the logged-in Windows
                // account, and the password box is emptied.
                this.edUser.Text = this.GetLoggedUserName();
                this.edPassword.Text = string.Empty;
            }
            else {
                this.cbAuthentication.SelectedIndex = 1;
                this.lbUser.Text = Devart.SytaTor.SqlServer.MsSqlRes.SqlDataConnectionEditor_lbUser_Text;
                // savedUserName keeps the SQL login, so cbAuthentication_SelectedIndexChanged can
                // put it back after a switch to Windows authentication and back again.
                this.edUser.Text = this.savedUserName = this.connectionStringBuilder.UserID;
                // The stored password is shown only when saving is allowed. LoadProperties sets
                // chkSavePassword before it calls this method. When the box is unchecked,
                // edPassword keeps whatever text it already had.
                if (this.chkSavePassword.Checked) {
                    this.edPassword.Text = this.connectionStringBuilder.Password;
                }
            }
            this.cbDatabase.SetValue(this.connectionStringBuilder.InitialCatalog);
            this.LoadAdvancedProperties();
        }
        
        /// <summary>
        /// Заполняет поля 'Timeout' со значениями из строки подключения.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LoadAdvancedProperties() {
            // ShouldSerialize shows whether the key is actually present in the string. When it is
            // absent the spinner shows 15, the value that udConnectTimeout_EditValueChanged treats
            // as "omit the key". For example, "Connection Timeout=30" shows 30, and a string
            // without the key shows 15.
            if (this.connectionStringBuilder.ShouldSerialize("Connection Timeout")) {
                this.udConnectTimeout.Value = ((decimal)(this.connectionStringBuilder.ConnectTimeout));
            }
            else {
                this.udConnectTimeout.Value = new decimal(15);
            }
            this.cbEncryptConnection.Checked = this.connectionStringBuilder.Encrypt;
            // Shows in the memo every key not already covered by the visual editors.
            this.LoadAdditionalParameters();
        }
        
        /// <summary>
        /// Генерирует имя соединения по строке подключения, если имя создаётся автоматически.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateConnectionName() {
            if (this.isNameAutoGenerated) {
                this.updating = true;
                // A temporary connection-support object built from the current string supplies the
                // default name. MakeUniqueName then adjusts that name against the edited
                // connection.
                string defaultName = new Devart.SytaTor.SqlServer.SqlDataConnectionSupport() {
                        ConnectionString = this.connectionStringBuilder.ToString()}.GetDefaultName();
                // An empty default name leaves the current name box unchanged.
                if ((defaultName.Length > 0)) {
                    this.edConnectionName.Text = Devart.SytaTor.SytaTorUtils.MakeUniqueName(this.dataConnection, defaultName);
                }
                this.updating = false;
            }
        }
        
        /// <summary>
        /// Получение группы имен сервера для вставки в сombobox.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private System.Collections.Generic.Dictionary<string, System.Collections.ICollection> GetServerGroups(bool refresh) {
            // Builds the named groups for the server drop-down in this order: recent, local,
            // network and imported. The recent and local groups are always present, and "(local)"
            // is always the first local entry.
            System.Collections.Generic.Dictionary<string, System.Collections.ICollection> groups = new System.Collections.Generic.Dictionary<string, System.Collections.ICollection>();
            groups.Add(Devart.SytaTor.SqlServer.MsSqlRes.SqlDataConnectionEditor_cbServerName_RecentServers, this.GetRecentServers());
            System.Collections.Generic.List<string> localServers = new System.Collections.Generic.List<string>();
            localServers.Add("(local)");
            localServers.AddRange(GetLocalServers());
            groups.Add(Devart.SytaTor.SqlServer.MsSqlRes.SqlDataConnectionEditor_cbServerName_LocalServers, localServers);
            // The scanned list can be null. In that case only the recent and local groups are
            // returned.
            System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> servers = Devart.SytaTor.ServerListProvider.GetServers(ModuleGuids.ModuleIds.ModuleIdDataProvider);
            if ((servers != null)) {
                if (servers.ContainsKey("Network")) {
                    // Except removes network entries that are already listed locally, and also
                    // removes repeats within the network list. The group is added only if
                    // something remains.
                    System.Collections.Generic.List<string> networkServers = System.Linq.Enumerable.ToList(System.Linq.Enumerable.Except(servers["Network"], localServers));
                    if ((0 < networkServers.Count)) {
                        groups.Add(Devart.SytaTor.SqlServer.MsSqlRes.SqlDataConnectionEditor_cbServerName_NetworkServers, networkServers);
                    }
                }
                if (servers.ContainsKey("Imported")) {
                    // The imported group is added whenever the key exists, even when its list is
                    // empty.
                    groups.Add(Devart.SytaTor.SqlServer.MsSqlRes.SqlDataConnectionEditor_cbServerName_ImportedServers, servers["Imported"]);
                }
            }
            return groups;
        }
        
        /// <summary>
        /// Получение списка всех значений из MRU серверов.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private System.Collections.ICollection GetRecentServers() {
            // The recent-server MRU is read from HKCU under the shell's registry root plus "MRU
            // Lists\". MaxCount and ItemName are set before loading, so the list is configured
            // even when the key is missing. In that case the returned list is empty.
            System.Collections.Generic.IList<string> result = new System.Collections.Generic.List<string>();
            Microsoft.Win32.RegistryKey mruKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(Devart.Shell.ServiceManager.Shell.GetRegistryRoot(Microsoft.Win32.RegistryHive.CurrentUser) + "MRU Lists\\");
            this.GetServerMru().MaxCount = 10;
            this.GetServerMru().ItemName = "Host";
            if ((mruKey != null)) {
                this.GetServerMru().LoadFromRegistry(mruKey, "Recent Hosts (SQL Server)");
                if ((0 < this.GetServerMru().ItemList.Count)) {
                    // Items are copied in MRU order, and a repeated name is kept only once.
                    foreach (string item in this.GetServerMru().ItemList) {
                        if ((result.Contains(item) == false)) {
                            result.Add(item);
                        }
                    }
                }
                mruKey.Close();
            }
            return ((System.Collections.ICollection)(result));
        }
        
        /// <summary>
        /// Получение списка локальных серверов.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string[] GetLocalServers() {
            // On 64-bit Windows both the 32-bit and the 64-bit registry views are read, so
            // instances of either bitness are listed, 32-bit first. Other systems read the default
            // view only.
            System.Collections.Generic.List<string> result = new System.Collections.Generic.List<string>(2);
            if (Devart.Shell.Utils.WinUtils.IsUnderWin64()) {
                string[] instances = GetInstalledInstances("SOFTWARE\\Microsoft\\Microsoft SQL Server\\", Devart.SytaTor.RegistryView.Wow64_32Key);
                if (((instances != null) 
                            && (0 < instances.Length))) {
                    result.AddRange(instances);
                }
                instances = GetInstalledInstances("SOFTWARE\\Microsoft\\Microsoft SQL Server\\", Devart.SytaTor.RegistryView.Wow64_64Key);
                if (((instances != null) 
                            && (0 < instances.Length))) {
                    result.AddRange(instances);
                }
            }
            else {
                string[] instances = GetInstalledInstances("SOFTWARE\\Microsoft\\Microsoft SQL Server\\", Devart.SytaTor.RegistryView.Default);
                if (((instances != null) 
                            && (0 < instances.Length))) {
                    result.AddRange(instances);
                }
            }
            return result.ToArray();
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string[] GetInstalledInstances(string keyPath, Devart.SytaTor.RegistryView view) {
            string[] instances = null;
            System.IntPtr keyHandle = System.IntPtr.Zero;
            try {
                try {
                    keyHandle = Devart.SytaTor.RegistryUtils.RegOpenKey(Microsoft.Win32.RegistryHive.LocalMachine, keyPath, view);
                    if ((keyHandle != System.IntPtr.Zero)) {
                        instances = Devart.SytaTor.RegistryUtils.RegQueryValue(keyHandle, "InstalledInstances", null) as string[];
                        if (((instances != null) 
                                    && (0 < instances.Length))) {
                            System.String machineName = System.Environment.MachineName;
                            for (int i = 0; (i < instances.Length); i = (i + 1)) {
                                // The default instance, MSSQLSERVER in any letter case, becomes
                                // the bare machine name, and a named instance becomes
                                // "MACHINE\INSTANCE". For example, on machine DEV01 the values
                                // {SQLEXPRESS, MSSQLSERVER} become {DEV01\SQLEXPRESS, DEV01},
                                // which sorts to {DEV01, DEV01\SQLEXPRESS}.
                                instances[i] = (instances[i].Equals("MSSQLSERVER", System.StringComparison.OrdinalIgnoreCase) ? machineName : (machineName + ("\\" + instances[i])));
                            }
                            System.Array.Sort(instances);
                        }
                    }
                }
                catch (System.Exception) {
                }
            }
            finally {
                // The handle is closed only if it was opened, even when reading the value failed.
                if ((keyHandle != System.IntPtr.Zero)) {
                    Devart.SytaTor.RegistryUtils.CloseKey(keyHandle);
                }
            }
            return instances;
        }
        
        /// <summary>
        /// Получить список всех значений из MRU пользователей.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private System.Collections.ICollection GetRecentUsers() {
            // Under SQL Server authentication the current User ID comes first. MRU users follow in
            // order, and any name already in the list is skipped.
            System.Collections.Generic.IList<string> result = new System.Collections.Generic.List<string>();
            if ((this.connectionStringBuilder.IntegratedSecurity == false)) {
                result.Add(this.connectionStringBuilder.UserID);
            }
            Microsoft.Win32.RegistryKey mruKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(Devart.Shell.ServiceManager.Shell.GetRegistryRoot(Microsoft.Win32.RegistryHive.CurrentUser) + "MRU Lists\\");
            // Same pattern as GetRecentServers, but with the user MRU and a separate registry
            // value name. Up to 10 items are kept.
            this.userMru.MaxCount = 10;
            this.userMru.ItemName = "User";
            if ((mruKey != null)) {
                this.userMru.LoadFromRegistry(mruKey, "Recent Users (SQL Server)");
                mruKey.Close();
                if ((0 < this.userMru.ItemList.Count)) {
                    foreach (string item in this.userMru.ItemList) {
                        if ((result.Contains(item) == false)) {
                            result.Add(item);
                        }
                    }
                }
            }
            return ((System.Collections.ICollection)(result));
        }
        
        /// <summary>
        /// Получить список баз данных на основе строки подключения.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private System.Collections.ICollection GetDatabases(bool refresh) {
            // Lists the databases by opening a live connection with the current control values.
            // The shell wait indicator runs for the whole call and stops in the finally block even
            // on failure.
            System.Collections.Generic.IList<string> result = new System.Collections.Generic.List<string>();
            Devart.Shell.ServiceManager.Wait.Start();
            try {
                try {
                    // Syncs the builder first, so the listing uses the server, credentials and
                    // additional parameters currently shown, not the last saved values.
                    this.UpdateConnectionString();
                    string connectionString = this.connectionStringBuilder.ToString();
                    // An empty connection string raises MessageException. Only SqlException is
                    // caught below, so this error reaches the caller after Wait.Stop.
                    if ((connectionString.Length == 0)) {
                        throw new Devart.Shell.MessageException(Devart.SytaTor.SR.ConnectionEditorForm_EmptyConnectionString);
                    }
                    Devart.Data.SqlServer.SqlConnection connection = null;
                    try {
                        connection = new Devart.Data.SqlServer.SqlConnection(connectionString);
                        connection.Database = string.Empty;
                        connection.Open();
                        ServerInfoSources.ServerInformation2 serverInformation = new ServerInfoSources.ServerInformation2();
                        serverInformation.ServerVersion = connection.ServerVersion;
                        // The server version chosen by the metadata helper decides the query text,
                        // which lists user databases. The first column of each row is read as the
                        // name.
                        string commandText = Devart.SytaTor.SqlServer.SqlMetadataSql.GetDatabasesText(serverInformation, Devart.SytaTor.SqlServer.DatabaseTypes.User, true);
                        Devart.Data.SqlServer.SqlCommand command = new Devart.Data.SqlServer.SqlCommand(commandText, connection);
                        Devart.Data.SqlServer.SqlDataReader reader = command.ExecuteReader();
                        while (reader.Read()) {
                            result.Add(reader.GetString(0));
                        }
                        reader.Close();
                    }
                    finally {
                        // The connection is closed even if reading fails partway, so a
                        // SqlException can still leave a partial list to return.
                        if ((connection != null)) {
                            connection.Close();
                        }
                    }
                }
                catch (Devart.Data.SqlServer.SqlException ex) {
                    // Server errors go to the shell's exception handler instead of propagating.
                    // The combo then receives whatever names were read, possibly none.
                    Devart.Shell.ServiceManager.HandleException(this, ex);
                }
            }
            finally {
                Devart.Shell.ServiceManager.Wait.Stop();
            }
            return ((System.Collections.ICollection)(result));
        }
        
        /// <summary>
        /// Параметры подключения были изменены
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnConnectionParametersChanged() {
            // Ignored while updating. Otherwise it marks the connection parameters dirty and
            // raises Change with this control as the sender.
            if (this.updating) {
                return;
            }
            this.connectionModified = true;
            if ((this.changeHandler != null)) {
                this.changeHandler(this, System.EventArgs.Empty);
            }
        }
        
        /// <summary>
        /// Имя подключения или его свойства были изменены
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnPropertiesChanged(object sender, System.EventArgs e) {
            // Marks the name or other non-connection properties as dirty, which SaveProperties
            // checks before it writes them. Ignored while updating.
            if (this.updating) {
                return;
            }
            this.propertiesModified = true;
        }
        
        /// <summary>
        /// Обновить строку подключения на основе информации из контролов
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateConnectionString() {
            // Rebuilds the builder from the General tab controls. An empty value removes its key
            // instead of writing an empty setting.
            if (string.IsNullOrEmpty(this.cbServerName.Text)) {
                this.connectionStringBuilder.Remove("Data Source");
            }
            else {
                this.connectionStringBuilder.DataSource = this.cbServerName.Text;
            }
            // Index 0 means Windows authentication. In that case User ID and Password are removed
            // below, whatever the boxes contain.
            this.connectionStringBuilder.IntegratedSecurity = (this.cbAuthentication.SelectedIndex == 0);
            if (string.IsNullOrEmpty(this.edUser.Text) || this.connectionStringBuilder.IntegratedSecurity) {
                this.connectionStringBuilder.Remove("User ID");
            }
            else {
                this.connectionStringBuilder.UserID = this.edUser.Text;
            }
            if (string.IsNullOrEmpty(this.edPassword.Text) || this.connectionStringBuilder.IntegratedSecurity) {
                this.connectionStringBuilder.Remove("Password");
            }
            else {
                this.connectionStringBuilder.Password = this.edPassword.Text;
            }
            if (string.IsNullOrEmpty(this.cbDatabase.Text)) {
                this.connectionStringBuilder.Remove("Initial Catalog");
            }
            else {
                this.connectionStringBuilder.InitialCatalog = this.cbDatabase.Text;
            }
            // The application name is always overwritten with the shell's name, whatever was
            // loaded.
            this.connectionStringBuilder.ApplicationName = Devart.Shell.ServiceManager.Shell.ApplicationName;
            // Applied last, so pairs typed in the memo override the values set above. This call
            // may throw MessageException and may replace connectionStringBuilder with a new
            // instance.
            this.ApplyAdditionalParameters();
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ApplyAdditionalParameters() {
            // Compares the memo's previous value with its current text. Keys from the previous
            // text are removed before the new pairs are added, so deleting a pair from the memo
            // also deletes it from the connection string. When both texts are empty, nothing
            // changes.
            string oldParameters = this.edAdditionalConnectionParams.OldEditValue as string;
            string newParameters = this.edAdditionalConnectionParams.Text;
            if ((string.IsNullOrEmpty(newParameters) && string.IsNullOrEmpty(oldParameters))) {
                return;
            }
            try {
                // Changes go into a copy, so if any pair fails, connectionStringBuilder stays
                // exactly as it was.
                Devart.Data.SqlServer.SqlConnectionStringBuilder builder = new Devart.Data.SqlServer.SqlConnectionStringBuilder(this.connectionStringBuilder.ConnectionString);
                if ((string.IsNullOrEmpty(oldParameters) == false)) {
                    // Leading and trailing semicolons are trimmed before splitting. For example,
                    // ";Packet Size=8192;Encrypt=true;" becomes two pairs.
                    string trimmedOld = oldParameters.TrimStart(new char[] {
                                ';'});
                    oldParameters = trimmedOld.TrimEnd(new char[] {
                                ';'});
                    foreach (string pair in oldParameters.Split(new char[] {
                                        ';'})) {
                        string[] parts = pair.Split(new char[] {
                                    '='});
                        // An old segment that does not split into exactly two parts on '=' is
                        // skipped without error. New segments in that shape are rejected by
                        // AddAdditionalParameter.
                        if ((parts.Length == 2)) {
                            builder.Remove(parts[0]);
                        }
                    }
                }
                string trimmedNew = newParameters.TrimStart(new char[] {
                            ';'});
                newParameters = trimmedNew.TrimEnd(new char[] {
                            ';'});
                // Inner empty segments are not filtered out, so "a=1;;b=2" passes an empty pair to
                // AddAdditionalParameter, which rejects it as badly formatted.
                if ((string.IsNullOrEmpty(newParameters) == false)) {
                    string[] pairs = newParameters.Split(new char[] {
                                ';'});
                    for (int i = 0; (i < pairs.Length); i = (i + 1)) {
                        this.AddAdditionalParameter(builder, pairs[i]);
                    }
                }
                // The new builder is used only when every new pair was accepted.
                this.connectionStringBuilder = builder;
            }
            catch (System.ArgumentException ex) {
                // ArgumentExceptions, including the messages built in AddAdditionalParameter,
                // reach the user as a MessageException with the same text.
                throw new Devart.Shell.MessageException(ex.Message, ex);
            }
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LoadAdditionalParameters() {
            // Works on a copy and removes the keys edited elsewhere, plus EnList, Pooling and
            // Transaction Scope Local, which AddAdditionalParameter also drops. What remains is
            // shown in the memo.
            Devart.Data.SqlServer.SqlConnectionStringBuilder builder = new Devart.Data.SqlServer.SqlConnectionStringBuilder(this.connectionStringBuilder.ConnectionString);
            string[] knownKeys = new string[] {
                    "Application Name",
                    "Data Source",
                    "Integrated Security",
                    "User ID",
                    "Password",
                    "Initial Catalog",
                    "Connection Timeout",
                    "Encrypt",
                    "EnList",
                    "Pooling",
                    "Transaction Scope Local"};
            foreach (string key in knownKeys) {
                builder.Remove(key);
            }
            // For example, a string holding Data Source, Encrypt and Packet Size leaves only the
            // Packet Size pair, shown with a trailing ';'.
            string rest = builder.ToString();
            // If nothing remains, the memo is left as it was and is not cleared.
            if ((string.IsNullOrEmpty(rest) == false)) {
                this.edAdditionalConnectionParams.Text = (rest + ";");
            }
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddAdditionalParameter(Devart.Data.SqlServer.SqlConnectionStringBuilder builder, string parameter) {
            // Each pair must split on '=' into exactly two parts, so a value that itself contains
            // '=' is rejected. Key matching below is exact and case-sensitive, and the key is not
            // trimmed.
            string[] parts = parameter.Split(new char[] {
                        '='});
            if ((parts.Length != 2)) {
                throw new System.ArgumentException(Devart.SytaTor.SqlServer.MsSqlSR.AdditionalConnectionParametersAreInvalidFormat);
            }
            // These three keys are dropped without error, to match the keys that
            // LoadAdditionalParameters hides.
            if (((parts[0] == "EnList") 
                        || ((parts[0] == "Pooling") 
                        || (parts[0] == "Transaction Scope Local")))) {
                return;
            }
            try {
                builder.Add(parts[0], parts[1]);
            }
            catch (System.Exception ex) {
                // Exceptions other than FormatException, ArgumentException, or one that wraps a
                // FormatException, are rethrown unchanged.
                if ((((ex is System.FormatException) 
                            || ((ex is System.ArgumentException) 
                            || (ex.InnerException is System.FormatException))) 
                            == false)) {
                    throw;
                }
                // An unknown keyword, detected from the message text, gets a message that names
                // the key and the product.
                if (ex.Message.Contains("Keyword not supported")) {
                    throw new System.ArgumentException(string.Format(Devart.SytaTor.SqlServer.MsSqlSR.AdditionalConnectionParameterIsNotSupported, parts[0], this.productName), ((System.Exception)(ex)));
                }
                System.Text.StringBuilder message = new System.Text.StringBuilder();
                message.AppendLine(string.Format(Devart.SytaTor.SqlServer.MsSqlSR.AdditionalConnectionParameterIsInvalid, parts[0]));
                // A valid-values hint is added only for keys listed in additionalParameters. For
                // example, if "Encrypt=maybe" is rejected, the message includes
                // "true|false|yes|no".
                if (this.additionalParameters.ContainsKey(parts[0])) {
                    message.AppendLine(string.Format(Devart.SytaTor.SqlServer.MsSqlSR.AdditionalConnectionParameterValidValues, this.additionalParameters[parts[0]]));
                }
                throw new System.ArgumentException(message.ToString(), ex);
            }
        }
        
        /// <summary>
        /// Returns the builder object, not a string, after syncing it from the controls. Reading
        /// this property can throw MessageException when the additional parameters are invalid.
        /// </summary>
        public object ConnectionString {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                this.UpdateConnectionString();
                return this.connectionStringBuilder;
            }
        }
        
        public bool IsConnectionStringUsable {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                // The editor never reports the string as unusable. Invalid input shows up instead
                // as exceptions from UpdateConnectionString.
                return true;
            }
        }
        
        public string HelpKeyword {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                string keyword;
                // Falls back to the General keyword when helpMap is null or the selected page has
                // no entry.
                if (((this.helpMap != null) 
                            && this.helpMap.TryGetValue(this.tcConnectionProps.SelectedTabPage, out keyword))) {
                    return keyword;
                }
                return HelpKeywords.HelpKeywordTable.ConnectionEditorGeneral;
            }
        }
        
        /// <summary>
        /// Загружает в форму значения свойств соединения
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LoadProperties(Devart.SytaTor.IDataConnection connection) {
            // A null connection is rejected. The method keeps the connection for later name
            // checks, clears both dirty flags, and keeps updating set while it fills every
            // control.
            if ((connection == null)) {
                throw new System.ArgumentException(Devart.SytaTor.SR.DataConnectionEditor_ConnectionNull);
            }
            this.dataConnection = connection;
            this.connectionModified = (this.propertiesModified = false);
            this.updating = true;
            // The full string, including the password, is loaded only when the connection saves
            // its password. Otherwise the display string is loaded.
            if (connection.SavePassword) {
                this.connectionStringBuilder.ConnectionString = connection.ConnectionSupport.ConnectionString;
            }
            else {
                this.connectionStringBuilder.ConnectionString = connection.DisplayConnectionString;
            }
            // This must be set before InitializeControls, which reads the checkbox to decide
            // whether to show the stored password.
            this.chkSavePassword.Checked = connection.SavePassword;
            this.InitializeControls();
            // Decides whether the current name is a generated default, which lets
            // UpdateConnectionName replace it later.
            this.isNameAutoGenerated = (this.dataConnection.ConnectionSupport as Devart.SytaTor.DataConnectionSupport).IsNameAutoGenerated(connection.Name);
            this.edConnectionName.Text = connection.Name;
            // With no database chosen, "show all" is forced on and the box is disabled, the same
            // rule cbDatabase_TextChanged applies to edits.
            this.chkShowAllDatabases.Checked = (connection.ShowAllObjects || string.IsNullOrEmpty(this.cbDatabase.Text));
            this.chkShowAllDatabases.Enabled = (string.IsNullOrEmpty(this.cbDatabase.Text) == false);
            string password;
            // Under SQL Server authentication a password held in SecurityInfo takes precedence
            // over the one from the string.
            if (((this.connectionStringBuilder.IntegratedSecurity == false) 
                        && connection.SecurityInfo.TryGetValue("Password", out password))) {
                this.edPassword.Text = password;
            }
            // The execution timeout is kept by the connection support object, not in the
            // connection string.
            this.udExecTimeout.Value = ((Devart.SytaTor.DataConnectionSupport)(this.dataConnection.ConnectionSupport)).ExecutionTimeout;
            this.categorySelectorControl.CategoryId = connection.CategoryId;
            this.updating = false;
        }
        
        /// <summary>
        /// Сохраняет в соединении значения свойств соединения из формы
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SaveProperties(Devart.SytaTor.IDataConnection connection) {
            // Property-level values are written only when propertiesModified is set. The category
            // is always updated.
            Devart.SytaTor.DataConnectionSupport connectionSupport = ((Devart.SytaTor.DataConnectionSupport)(connection.ConnectionSupport));
            if (this.propertiesModified) {
                // ShowAllObjects is true when no database is chosen, because the checkbox is then
                // disabled, or when it is checked.
                connection.ShowAllObjects = ((this.chkShowAllDatabases.Enabled == false) || this.chkShowAllDatabases.Checked);
                // A blank name is regenerated, which has an effect only while isNameAutoGenerated
                // is true.
                if (string.IsNullOrEmpty(this.edConnectionName.Text)) {
                    this.UpdateConnectionName();
                }
                try {
                    connection.Name = this.edConnectionName.Text;
                }
                catch (System.Exception) {
                    this.edConnectionName.Focus();
                    throw;
                }
                connectionSupport.ExecutionTimeout = ((int)(this.udExecTimeout.Value));
            }
            connectionSupport.DataConnection.UpdateCategory(this.categorySelectorControl.CategoryId);
            // The builder is rebuilt from the controls only when connection parameters were
            // edited. Otherwise the loaded string is used as it stands.
            if (this.connectionModified) {
                this.UpdateConnectionString();
            }
            // The old display string is passed through a builder so that the comparison uses the
            // same formatting as the new string.
            Devart.Data.SqlServer.SqlConnectionStringBuilder displayBuilder = new Devart.Data.SqlServer.SqlConnectionStringBuilder(connection.DisplayConnectionString);
            string newConnectionString = this.connectionStringBuilder.ToString();
            if ((this.connectionModified 
                        || (0 != string.Compare(displayBuilder.ToString(), newConnectionString, System.StringComparison.CurrentCulture)))) {
                connection.DisplayConnectionString = newConnectionString;
            }
            // Non-empty server names are added to the recent-hosts MRU and stored under HKCU.
            // CreateSubKey makes the key if it is missing.
            if ((string.IsNullOrEmpty(this.cbServerName.Text) == false)) {
                this.GetServerMru().AddItem(this.cbServerName.Text);
                Microsoft.Win32.RegistryKey hostsKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(Devart.Shell.ServiceManager.Shell.GetRegistryRoot(Microsoft.Win32.RegistryHive.CurrentUser) + "MRU Lists\\");
                if ((hostsKey != null)) {
                    this.GetServerMru().SaveToRegistry(hostsKey, "Recent Hosts (SQL Server)");
                    hostsKey.Close();
                }
            }
            // edUser is enabled only under SQL Server authentication, so Windows account names
            // never enter the user MRU.
            if ((this.edUser.Enabled && (string.IsNullOrEmpty(this.edUser.Text) == false))) {
                this.userMru.AddItem(this.edUser.Text);
                Microsoft.Win32.RegistryKey usersKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(Devart.Shell.ServiceManager.Shell.GetRegistryRoot(Microsoft.Win32.RegistryHive.CurrentUser) + "MRU Lists\\");
                if ((usersKey != null)) {
                    this.userMru.SaveToRegistry(usersKey, "Recent Users (SQL Server)");
                    usersKey.Close();
                }
            }
            // SecurityInfo is cleared and then receives Password. The value is null when saving
            // the password is not allowed.
            connection.SecurityInfo.Clear();
            connection.SecurityInfo["Password"] = (this.chkSavePassword.Checked ? this.edPassword.Text : null);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnConnectionStringChanged() {
            this.updating = true;
            this.InitializeControls();
            this.updating = false;
            this.UpdateConnectionName();
        }
        
        /// <summary>
        /// Событие изменения параметров подключения.
        /// </summary>
        public event System.EventHandler Change {
            [MethodImpl(MethodImplOptions.NoInlining)]
            add {
                // A compare-and-swap loop: it reads the handler, combines it with the new one, and
                // retries if another thread changed changeHandler in the meantime.
                System.EventHandler current = this.changeHandler;
                System.EventHandler original;
                do {
                    original = current;
                    System.EventHandler combined = ((System.EventHandler)(System.Delegate.Combine(original, value)));
                    current = System.Threading.Interlocked.CompareExchange(ref this.changeHandler, combined, original);
                }
                while ((current != original));
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            remove {
                // The same retry loop as add, with Delegate.Remove.
                System.EventHandler current = this.changeHandler;
                System.EventHandler original;
                do {
                    original = current;
                    System.EventHandler reduced = ((System.EventHandler)(System.Delegate.Remove(original, value)));
                    current = System.Threading.Interlocked.CompareExchange(ref this.changeHandler, reduced, original);
                }
                while ((current != original));
            }
        }
        
        /// <summary>
        /// Обязательный метод для поддержки конструктора - не изменяйте
        /// содержимое данного метода при помощи редактора кода.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.lbDatabase = new DevExpress.XtraEditors.LabelControl();
            this.lbAuthentication = new DevExpress.XtraEditors.LabelControl();
            this.lbServerName = new DevExpress.XtraEditors.LabelControl();
            this.edPassword = new DevExpress.XtraEditors.TextEdit();
            this.lbPassword = new DevExpress.XtraEditors.LabelControl();
            this.edUser = new DevExpress.XtraEditors.ComboBoxEdit();
            this.lbUser = new DevExpress.XtraEditors.LabelControl();
            this.lbCaption = new DevExpress.XtraEditors.LabelControl();
            this.chkSavePassword = new DevExpress.XtraEditors.CheckEdit();
            this.lbConnectionName = new DevExpress.XtraEditors.LabelControl();
            this.edConnectionName = new DevExpress.XtraEditors.TextEdit();
            this.chkShowAllDatabases = new DevExpress.XtraEditors.CheckEdit();
            this.tcConnectionProps = new DevExpress.XtraTab.XtraTabControl();
            this.tpGeneral = new DevExpress.XtraTab.XtraTabPage();
            this.tpAdvanced = new DevExpress.XtraTab.XtraTabPage();
            this.cbDatabase = new Devart.SytaTor.Controls.DatabaseComboBox();
            this.cbServerName = new Devart.SytaTor.Controls.ComboBoxGroupEdit(Devart.SytaTor.SqlServer.MsSqlRes.SqlDataConnectionEditor_cbServerName_waitMessage);
            this.cbAuthentication = new DevExpress.XtraEditors.ComboBoxEdit();
            this.lbConnectSeconds = new DevExpress.XtraEditors.LabelControl();
            this.lbExecTimeout = new DevExpress.XtraEditors.LabelControl();
            this.udConnectTimeout = new DevExpress.XtraEditors.SpinEdit();
            this.udExecTimeout = new DevExpress.XtraEditors.SpinEdit();
            this.lbConnectTimeout = new DevExpress.XtraEditors.LabelControl();
            this.lbExecSeconds = new DevExpress.XtraEditors.LabelControl();
            this.cbEncryptConnection = new DevExpress.XtraEditors.CheckEdit();
            this.lbAdditionalConnectionParams = new DevExpress.XtraEditors.LabelControl();
            this.edAdditionalConnectionParams = new DevExpress.XtraEditors.MemoEdit();
            this.lbAdditionalConnectionParamsNode = new DevExpress.XtraEditors.LabelControl();
            this.categorySelectorControl = new Devart.SytaTor.Controls.CategorySelectorControl(ModuleGuids.ModuleIds.ModuleIdDataProvider);
            this.barManager = new DevExpress.XtraBars.BarManager(this.components);
            this.tcConnectionProps.SuspendLayout();
            this.tpGeneral.SuspendLayout();
            this.tpAdvanced.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cbDatabase.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbServerName.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.udExecTimeout.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.udConnectTimeout.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager)).BeginInit();
            this.SuspendLayout();
            // 
            // barManager
            // 
            this.barManager.AllowCustomization = false;
            this.barManager.AllowShowToolbarsPopup = false;
            this.barManager.AllowQuickCustomization = false;
            this.barManager.Form = this;
            // 
            // lbCaption
            // 
            this.lbCaption.Name = "lbCaption";
            this.lbCaption.AutoSize = true;
            this.lbCaption.Location = new System.Drawing.Point(8, 10);
            this.lbCaption.Size = new System.Drawing.Size(234, 17);
            this.lbCaption.TabIndex = 0;
            this.lbCaption.Text = "Specify following to connect to SQL Server:";
            // 
            // lbServerName
            // 
            this.lbServerName.Name = "lbServerName";
            this.lbServerName.AutoSize = true;
            this.lbServerName.Location = new System.Drawing.Point(16, 42);
            this.lbServerName.Size = new System.Drawing.Size(31, 17);
            this.lbServerName.TabIndex = 1;
            this.lbServerName.Text = "&Server:";
            // 
            // cbServerName
            // 
            this.cbServerName.Name = "cbServerName";
            this.cbServerName.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.cbServerName.CanBeEmpty = true;
            this.cbServerName.ClearOnActiveItem = true;
            this.cbServerName.EditValue = "";
            this.cbServerName.Location = new System.Drawing.Point(111, 38);
            this.cbServerName.Size = new System.Drawing.Size(164, 22);
            this.cbServerName.Properties.ActiveItem = Devart.Shell.ControlsSR.ComboBoxWithActiveItemRefresh;
            this.cbServerName.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Default;
            this.cbServerName.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
                        new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cbServerName.Properties.CaseSensitiveSearch = true;
            this.cbServerName.Properties.MaxLength = 128;
            this.cbServerName.Properties.PopupSizeable = true;
            this.cbServerName.Properties.PopupFormSize = new System.Drawing.Size(0, 300);
            this.cbServerName.TabIndex = 2;
            this.cbServerName.Properties.CloseUp += new DevExpress.XtraEditors.Controls.CloseUpEventHandler(this.comboBox_ResetPopupSize);
            this.cbServerName.TextChanged += new System.EventHandler(this.connectionParameter_TextChanged);
            this.cbServerName.Validated += new System.EventHandler(this.control_Validated);
            this.cbServerName.StartRefresh += new System.EventHandler<System.EventArgs>(this.cbServerName_StartRefresh);
            this.cbServerName.IsRefreshing += new System.Func<bool>(this.cbServerName_IsRefreshing);
            // 
            // lbAuthentication
            // 
            this.lbAuthentication.Name = "lbAuthentication";
            this.lbAuthentication.AutoSize = true;
            this.lbAuthentication.Location = new System.Drawing.Point(16, 78);
            this.lbAuthentication.Size = new System.Drawing.Size(28, 17);
            this.lbAuthentication.TabIndex = 3;
            this.lbAuthentication.Text = "Auth&entication:";
            // 
            // cbAuthentication
            // 
            this.cbAuthentication.Name = "cbAuthentication";
            this.cbAuthentication.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.cbAuthentication.Location = new System.Drawing.Point(111, 74);
            this.cbAuthentication.Size = new System.Drawing.Size(164, 22);
            this.cbAuthentication.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.cbAuthentication.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Default;
            this.cbAuthentication.TabIndex = 4;
            this.cbAuthentication.Properties.CloseUp += new DevExpress.XtraEditors.Controls.CloseUpEventHandler(this.comboBox_ResetPopupSize);
            this.cbAuthentication.SelectedIndexChanged += new System.EventHandler(this.cbAuthentication_SelectedIndexChanged);
            // 
            // lbUser
            // 
            this.lbUser.Name = "lbUser";
            this.lbUser.AutoSize = true;
            this.lbUser.Location = new System.Drawing.Point(16, 114);
            this.lbUser.Size = new System.Drawing.Size(31, 17);
            this.lbUser.TabIndex = 5;
            this.lbUser.Text = "&Login:";
            // 
            // edUser
            // 
            this.edUser.Name = "edUser";
            this.edUser.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.edUser.Location = new System.Drawing.Point(111, 110);
            this.edUser.Size = new System.Drawing.Size(164, 21);
            this.edUser.Properties.MaxLength = 128;
            this.edUser.Properties.AutoComplete = false;
            this.edUser.TabIndex = 6;
            this.edUser.Text = "";
            this.edUser.MenuManager = this.barManager;
            this.edUser.TextChanged += new System.EventHandler(this.connectionParameter_TextChanged);
            // 
            // lbPassword
            // 
            this.lbPassword.Name = "lbPassword";
            this.lbPassword.AutoSize = true;
            this.lbPassword.Location = new System.Drawing.Point(16, 150);
            this.lbPassword.Size = new System.Drawing.Size(55, 17);
            this.lbPassword.TabIndex = 7;
            this.lbPassword.Text = "&Password:";
            // 
            // edPassword
            // 
            this.edPassword.Name = "edPassword";
            this.edPassword.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.edPassword.Location = new System.Drawing.Point(111, 146);
            this.edPassword.Size = new System.Drawing.Size(164, 21);
            this.edPassword.TabIndex = 8;
            this.edPassword.Text = "";
            this.edPassword.Properties.MaxLength = 128;
            this.edPassword.Properties.UseSystemPasswordChar = true;
            this.edPassword.TextChanged += new System.EventHandler(this.connectionParameter_TextChanged);
            // 
            // chkSavePassword
            // 
            this.chkSavePassword.AutoSize = true;
            this.chkSavePassword.Name = "chkSavePassword";
            this.chkSavePassword.Location = new System.Drawing.Point(111, 180);
            this.chkSavePassword.Size = new System.Drawing.Size(220, 16);
            this.chkSavePassword.TabIndex = 9;
            this.chkSavePassword.Text = "&Allow saving password";
            this.chkSavePassword.CheckedChanged += new System.EventHandler(this.OnPropertiesChanged);
            // 
            // lbDatabase
            // 
            this.lbDatabase.Name = "lbDatabase";
            this.lbDatabase.AutoSize = true;
            this.lbDatabase.Location = new System.Drawing.Point(16, 220);
            this.lbDatabase.Size = new System.Drawing.Size(55, 17);
            this.lbDatabase.TabIndex = 10;
            this.lbDatabase.Text = "&Database:";
            // 
            // cbDatabase
            // 
            this.cbDatabase.Name = "cbDatabase";
            this.cbDatabase.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.cbDatabase.CanBeEmpty = true;
            this.cbDatabase.Initialized = false;
            this.cbDatabase.Location = new System.Drawing.Point(111, 216);
            this.cbDatabase.Size = new System.Drawing.Size(164, 22);
            this.cbDatabase.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Default;
            this.cbDatabase.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
                        new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cbDatabase.Properties.MaxLength = 128;
            this.cbDatabase.TabIndex = 11;
            this.cbDatabase.Properties.CloseUp += new DevExpress.XtraEditors.Controls.CloseUpEventHandler(this.comboBox_ResetPopupSize);
            this.cbDatabase.TextChanged += new System.EventHandler(this.cbDatabase_TextChanged);
            this.cbDatabase.Validated += new System.EventHandler(this.control_Validated);
            // 
            // lbConnectionName
            // 
            this.lbConnectionName.Name = "lbConnectionName";
            this.lbConnectionName.AutoSize = true;
            this.lbConnectionName.Location = new System.Drawing.Point(8, 270);
            this.lbConnectionName.Size = new System.Drawing.Size(124, 17);
            this.lbConnectionName.TabIndex = 13;
            this.lbConnectionName.Text = "Connection &Name:";
            // 
            // edConnectionName
            // 
            this.edConnectionName.Name = "edConnectionName";
            this.edConnectionName.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.edConnectionName.Location = new System.Drawing.Point(8, 287);
            this.edConnectionName.Size = new System.Drawing.Size(268, 21);
            this.edConnectionName.TabIndex = 14;
            this.edConnectionName.Text = "";
            this.edConnectionName.MenuManager = this.barManager;
            this.edConnectionName.TextChanged += new System.EventHandler(this.edConnectionName_TextChanged);
            // 
            // chkShowAllDatabases
            // 
            this.chkShowAllDatabases.AutoSize = true;
            this.chkShowAllDatabases.Location = new System.Drawing.Point(111, 242);
            this.chkShowAllDatabases.Name = "chkShowAllDatabases";
            this.chkShowAllDatabases.Size = new System.Drawing.Size(192, 16);
            this.chkShowAllDatabases.TabIndex = 12;
            this.chkShowAllDatabases.CheckedChanged += new System.EventHandler(this.OnPropertiesChanged);
            this.chkShowAllDatabases.Text = "S&how all databases";
            // 
            // tcConnectionProps
            // 
            this.tcConnectionProps.Name = "tcConnectionProps";
            this.tcConnectionProps.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.tcConnectionProps.Location = new System.Drawing.Point(0, 0);
            this.tcConnectionProps.Size = new System.Drawing.Size(288, 320);
            this.tcConnectionProps.TabIndex = 0;
            this.tcConnectionProps.TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[] {
                        this.tpGeneral,
                        this.tpAdvanced});
            this.tcConnectionProps.TabStop = true;
            this.tcConnectionProps.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            // 
            // categorySelectorControl
            // 
            this.categorySelectorControl.Name = "categorySelectorControl";
            this.categorySelectorControl.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.categorySelectorControl.EditOprionsPath = "Environment\\Documents\\DocumentCategoriesSql";
            this.categorySelectorControl.Location = new System.Drawing.Point(8, 316);
            this.categorySelectorControl.Size = new System.Drawing.Size(268, 42);
            this.categorySelectorControl.TabIndex = 15;
            // 
            // tpGeneral
            // 
            this.tpGeneral.Name = "tpGeneral";
            this.tpGeneral.Controls.Add(this.lbCaption);
            this.tpGeneral.Controls.Add(this.lbServerName);
            this.tpGeneral.Controls.Add(this.lbConnectionName);
            this.tpGeneral.Controls.Add(this.lbDatabase);
            this.tpGeneral.Controls.Add(this.lbPassword);
            this.tpGeneral.Controls.Add(this.chkSavePassword);
            this.tpGeneral.Controls.Add(this.chkShowAllDatabases);
            this.tpGeneral.Controls.Add(this.lbUser);
            this.tpGeneral.Controls.Add(this.cbServerName);
            this.tpGeneral.Controls.Add(this.cbAuthentication);
            this.tpGeneral.Controls.Add(this.lbAuthentication);
            this.tpGeneral.Controls.Add(this.cbDatabase);
            this.tpGeneral.Controls.Add(this.edPassword);
            this.tpGeneral.Controls.Add(this.edUser);
            this.tpGeneral.Controls.Add(this.edConnectionName);
            this.tpGeneral.Controls.Add(this.categorySelectorControl);
            this.tpGeneral.Location = new System.Drawing.Point(0, 24);
            this.tpGeneral.Size = new System.Drawing.Size(288, 296);
            this.tpGeneral.TabIndex = 0;
            this.tpGeneral.TabStop = true;
            this.tpGeneral.Text = "General";
            this.tpGeneral.Tooltip = "General connection properties";
            this.tpGeneral.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.tpGeneral_HelpRequested);
            // 
            // tpAdvanced
            // 
            this.tpAdvanced.Controls.Add(this.udExecTimeout);
            this.tpAdvanced.Controls.Add(this.udConnectTimeout);
            this.tpAdvanced.Controls.Add(this.lbExecSeconds);
            this.tpAdvanced.Controls.Add(this.lbConnectSeconds);
            this.tpAdvanced.Controls.Add(this.lbExecTimeout);
            this.tpAdvanced.Controls.Add(this.lbConnectTimeout);
            this.tpAdvanced.Controls.Add(this.cbEncryptConnection);
            this.tpAdvanced.Controls.Add(this.lbAdditionalConnectionParams);
            this.tpAdvanced.Controls.Add(this.edAdditionalConnectionParams);
            this.tpAdvanced.Controls.Add(this.lbAdditionalConnectionParamsNode);
            this.tpAdvanced.Name = "tpAdvanced";
            this.tpAdvanced.Location = new System.Drawing.Point(0, 24);
            this.tpAdvanced.Size = new System.Drawing.Size(288, 296);
            this.tpAdvanced.TabIndex = 0;
            this.tpAdvanced.TabStop = true;
            this.tpAdvanced.Text = "Advanced";
            this.tpAdvanced.Tooltip = "Advanced connection properties";
            this.tpAdvanced.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.tpAdvanced_HelpRequested);
            // 
            // lbConnectTimeout
            // 
            this.lbConnectTimeout.AutoSize = true;
            this.lbConnectTimeout.Location = new System.Drawing.Point(8, 12);
            this.lbConnectTimeout.Name = "lbConnectTimeout";
            this.lbConnectTimeout.Size = new System.Drawing.Size(105, 17);
            this.lbConnectTimeout.TabIndex = 0;
            this.lbConnectTimeout.Text = "Co&nnection timeout:";
            // 
            // udConnectTimeout
            // 
            this.udConnectTimeout.EditValue = new decimal(new int[] {
                            0,
                            0,
                            0,
                            0});
            this.udConnectTimeout.Location = new System.Drawing.Point(152, 8);
            this.udConnectTimeout.Name = "udConnectTimeout";
            this.udConnectTimeout.Properties.IsFloatValue = false;
            this.udConnectTimeout.Properties.Mask.EditMask = "d";
            this.udConnectTimeout.Properties.MaxValue = new decimal(new int[] {
                            7200,
                            0,
                            0,
                            0});
            this.udConnectTimeout.EditValueChanged += new System.EventHandler(this.udConnectTimeout_EditValueChanged);
            this.udConnectTimeout.Size = new System.Drawing.Size(40, 22);
            this.udConnectTimeout.TabIndex = 1;
            // 
            // lbConnectSeconds
            // 
            this.lbConnectSeconds.AutoSize = true;
            this.lbConnectSeconds.Location = new System.Drawing.Point(200, 12);
            this.lbConnectSeconds.Name = "lbConnectSeconds";
            this.lbConnectSeconds.Size = new System.Drawing.Size(44, 17);
            this.lbConnectSeconds.TabIndex = 2;
            this.lbConnectSeconds.Text = "seconds";
            // 
            // lbExecTimeout
            // 
            this.lbExecTimeout.AutoSize = true;
            this.lbExecTimeout.Location = new System.Drawing.Point(8, 44);
            this.lbExecTimeout.Name = "lbExecTimeout";
            this.lbExecTimeout.Size = new System.Drawing.Size(89, 17);
            this.lbExecTimeout.TabIndex = 3;
            this.lbExecTimeout.Text = "E&xecute timeout:";
            // 
            // udExecTimeout
            // 
            this.udExecTimeout.EditValue = new decimal(new int[] {
                            0,
                            0,
                            0,
                            0});
            this.udExecTimeout.Location = new System.Drawing.Point(152, 40);
            this.udExecTimeout.Name = "udExecTimeout";
            this.udExecTimeout.Properties.IsFloatValue = false;
            this.udExecTimeout.Properties.Mask.EditMask = "d";
            this.udExecTimeout.Properties.MaxValue = new decimal(new int[] {
                            7200,
                            0,
                            0,
                            0});
            this.udExecTimeout.Size = new System.Drawing.Size(40, 22);
            this.udExecTimeout.TabIndex = 4;
            this.udExecTimeout.EditValueChanged += new System.EventHandler(this.OnPropertiesChanged);
            // 
            // lbExecSeconds
            // 
            this.lbExecSeconds.AutoSize = true;
            this.lbExecSeconds.Location = new System.Drawing.Point(200, 44);
            this.lbExecSeconds.Name = "lbExecSeconds";
            this.lbExecSeconds.Size = new System.Drawing.Size(44, 17);
            this.lbExecSeconds.TabIndex = 5;
            this.lbExecSeconds.Text = "seconds";
            // 
            // cbEncryptConnection
            // 
            this.cbEncryptConnection.AutoSize = true;
            this.cbEncryptConnection.Location = new System.Drawing.Point(8, 76);
            this.cbEncryptConnection.Name = "cbEncryptConnection";
            this.cbEncryptConnection.Size = new System.Drawing.Size(192, 16);
            this.cbEncryptConnection.TabIndex = 6;
            this.cbEncryptConnection.Text = "&Encrypt connection";
            this.cbEncryptConnection.CheckedChanged += new System.EventHandler(this.cbEncryptConnection_CheckedChanged);
            // 
            // lbAdditionalConnectionParams
            // 
            this.lbAdditionalConnectionParams.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.lbAdditionalConnectionParams.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.lbAdditionalConnectionParams.Location = new System.Drawing.Point(8, 108);
            this.lbAdditionalConnectionParams.Name = "lbAdditionalConnectionParams";
            this.lbAdditionalConnectionParams.Size = new System.Drawing.Size(272, 17);
            this.lbAdditionalConnectionParams.TabIndex = 7;
            this.lbAdditionalConnectionParams.Text = "Enter a&dditional connection string parameters (will be sent in clear text):";
            // 
            // edAdditionalConnectionParams
            // 
            this.edAdditionalConnectionParams.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.edAdditionalConnectionParams.Properties.ScrollBars = System.Windows.Forms.ScrollBars.None;
            this.edAdditionalConnectionParams.Location = new System.Drawing.Point(12, (this.lbAdditionalConnectionParams.Bottom + 5));
            this.edAdditionalConnectionParams.Name = "edAdditionalConnectionParams";
            this.edAdditionalConnectionParams.Size = new System.Drawing.Size(264, 150);
            this.edAdditionalConnectionParams.TabIndex = 8;
            this.edAdditionalConnectionParams.Text = "";
            this.edAdditionalConnectionParams.MenuManager = this.barManager;
            this.edAdditionalConnectionParams.Validated += new System.EventHandler(this.control_Validated);
            this.edAdditionalConnectionParams.Properties.BeforeShowMenu += new DevExpress.XtraEditors.Controls.BeforeShowMenuEventHandler(this.edAdditionalConnectionParams_BeforeShowMenu);
            this.edAdditionalConnectionParams.EditValueChanged += new System.EventHandler(this.OnPropertiesChanged);
            // 
            // lbAdditionalConnectionParamsNode
            // 
            this.lbAdditionalConnectionParamsNode.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.lbAdditionalConnectionParamsNode.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.lbAdditionalConnectionParamsNode.Location = new System.Drawing.Point(12, (this.edAdditionalConnectionParams.Bottom + 5));
            this.lbAdditionalConnectionParamsNode.Name = "lbAdditionalConnectionParamsNode";
            this.lbAdditionalConnectionParamsNode.Size = new System.Drawing.Size(264, 17);
            this.lbAdditionalConnectionParamsNode.TabIndex = 9;
            this.lbAdditionalConnectionParamsNode.Text = "Note: Connection string parameters override other parameters specified in visual e" +
                "ditors.";
            // 
            // SqlDataConnectionEditor
            // 
            this.Name = "SqlDataConnectionEditor";
            this.Controls.Add(this.tcConnectionProps);
            this.Size = new System.Drawing.Size(288, 320);
            this.Load += new System.EventHandler(this.SqlDataConnectionEditor_Load);
            this.tcConnectionProps.ResumeLayout(false);
            this.tpAdvanced.ResumeLayout(false);
            this.tpGeneral.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.udExecTimeout.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.udConnectTimeout.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbDatabase.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbServerName.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager)).EndInit();
            this.ResumeLayout(false);
        }
        
        /// <summary>
        /// Локализация текстов контролов формы.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LocalizeComponent() {
            // Replaces the designer's English texts with resource strings. The constructor calls
            // it right after InitializeComponent. lbUser's text is later changed again according
            // to the authentication mode.
            this.lbCaption.Text = Devart.SytaTor.SqlServer.MsSqlRes.SqlDataConnectionEditor_lbCaption_Text;
            this.lbServerName.Text = Devart.SytaTor.SqlServer.MsSqlRes.SqlDataConnectionEditor_lbServerName_Text;
            this.lbAuthentication.Text = Devart.SytaTor.SqlServer.MsSqlRes.SqlDataConnectionEditor_lbAuthentication_Text;
            this.lbUser.Text = Devart.SytaTor.SqlServer.MsSqlRes.SqlDataConnectionEditor_lbUser_Text;
            this.lbPassword.Text = Devart.SytaTor.SqlServer.MsSqlRes.SqlDataConnectionEditor_lbPassword_Text;
            this.chkSavePassword.Text = Devart.SytaTor.SqlServer.MsSqlRes.SqlDataConnectionEditor_chkSavePassword_Text;
            this.lbDatabase.Text = Devart.SytaTor.SqlServer.MsSqlRes.SqlDataConnectionEditor_lbDatabase_Text;
            this.lbConnectionName.Text = Devart.SytaTor.SqlServer.MsSqlRes.SqlDataConnectionEditor_lbConnectionName_Text;
            this.chkShowAllDatabases.Text = Devart.SytaTor.SqlServer.MsSqlRes.SqlDataConnectionEditor_chkShowAllDatabases_Text;
            this.lbConnectTimeout.Text = Devart.SytaTor.SqlServer.MsSqlRes.SqlDataConnectionEditor_lbConnectTimeout_Text;
            this.lbConnectSeconds.Text = Devart.SytaTor.SqlServer.MsSqlRes.SqlDataConnectionEditor_lbConnectSeconds_Text;
            this.lbExecTimeout.Text = Devart.SytaTor.SqlServer.MsSqlRes.SqlDataConnectionEditor_lbExecTimeout_Text;
            this.lbExecSeconds.Text = Devart.SytaTor.SqlServer.MsSqlRes.SqlDataConnectionEditor_lbExecSeconds_Text;
            this.tpGeneral.Text = Devart.SytaTor.SqlServer.MsSqlRes.SqlDataConnectionEditor_tpGeneral_Text;
            this.tpAdvanced.Text = Devart.SytaTor.SqlServer.MsSqlRes.SqlDataConnectionEditor_tpAdvanced_Text;
            this.tpGeneral.Tooltip = Devart.SytaTor.SqlServer.MsSqlRes.SqlDataConnectionEditor_tpGeneral_Tooltip;
            this.tpAdvanced.Tooltip = Devart.SytaTor.SqlServer.MsSqlRes.SqlDataConnectionEditor_tpAdvanced_Tooltip;
            this.lbAdditionalConnectionParams.Text = Devart.SytaTor.SqlServer.MsSqlRes.SqlDataConnectionEditor_lbAdditionalConnectionParams_Text;
            this.cbEncryptConnection.Text = Devart.SytaTor.SqlServer.MsSqlRes.SqlDataConnectionEditor_chkEncryptConnection_Text;
            this.lbAdditionalConnectionParamsNode.Text = Devart.SytaTor.SqlServer.MsSqlRes.SqlDataConnectionEditor_lbAdditionalConnectionParamsNode_Text;
        }
        
        ///<summary>Перехватчик события StartRefresh.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void cbServerName_StartRefresh(object sender, System.EventArgs e) {
            // Starts a server scan for the data-provider module. The results reach the drop-down
            // through ServerListProvider.GetServers in GetServerGroups.
            Devart.SytaTor.ServerListProvider.ScanServers(new System.Guid[] {
                        ModuleGuids.ModuleIds.ModuleIdDataProvider});
        }
        
        ///<summary>Перехватчик события IsRefreshing.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool cbServerName_IsRefreshing() {
            // Lets the combo know whether the scan started above is still running.
            return Devart.SytaTor.ServerListProvider.IsScanningServers(new System.Guid[] {
                        ModuleGuids.ModuleIds.ModuleIdDataProvider});
        }

        /// <summary>
        /// Метод: изменяет размер в закрываемом окне комбобокса.
        /// Для оптимизации отображения данных.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void comboBox_ResetPopupSize(object sender, System.EventArgs e) {
            ((DevExpress.Utils.Win.IPopupControl)(sender)).PopupWindow.Size = System.Drawing.Size.Empty;
        }
        
        /// <summary>
        /// Перехватчик события после выбора типа соединения через аутентификацию windows или sql server.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void cbAuthentication_SelectedIndexChanged(object sender, System.EventArgs e) {
            // Ignored while updating. Index 1, SQL Server authentication, enables the login and
            // password controls.
            if (this.updating) {
                return;
            }
            this.lbUser.Enabled = (this.edUser.Enabled = (this.lbPassword.Enabled = (this.edPassword.Enabled = (this.chkSavePassword.Enabled = this.cbAuthentication.SelectedIndex == 1))));
            if ((this.cbAuthentication.SelectedIndex == 0)) {
                this.lbUser.Text = Devart.SytaTor.SqlServer.MsSqlSR.SqlDataConnectionEditor_lbUser_WinAuthText;
                // The typed login is stored before the Windows account name replaces it, and
                // restored in the else branch.
                this.savedUserName = this.edUser.Text;
                this.edUser.Text = this.GetLoggedUserName();
                // Setting edUser and edPassword here also runs connectionParameter_TextChanged,
                // because updating is false.
                this.edPassword.Text = string.Empty;
            }
            else {
                this.lbUser.Text = Devart.SytaTor.SqlServer.MsSqlRes.SqlDataConnectionEditor_lbUser_Text;
                this.edUser.Text = this.savedUserName;
            }
            if ((this.updating == false)) {
                // Marks the database list stale so it is fetched again with the new credentials,
                // then rebuilds the string and raises Change.
                this.cbDatabase.Initialized = false;
                this.UpdateConnectionString();
                this.OnConnectionParametersChanged();
            }
        }
        
        /// <summary>
        /// Перехватчик события при загрузке контрола
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SqlDataConnectionEditor_Load(object sender, System.EventArgs e) {
            // Empties any items in the database drop-down when the control first loads, so the
            // list is fetched fresh.
            this.cbDatabase.Properties.Items.Clear();
        }
        
        /// <summary>
        /// Перехватчик события ввода текста введенного пользователем
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void connectionParameter_TextChanged(object sender, System.EventArgs e) {
            // User edits to the server, login or password keep the typed database name but reset
            // the database combo. The name is saved before Clear and restored with SetValue.
            if (this.updating == false) {
                string database = this.cbDatabase.Text;
                this.cbDatabase.Clear();
                this.cbDatabase.SetValue(database);
                this.OnConnectionParametersChanged();
            }
        }
        
        /// <summary>
        /// Перехватчик события Validated (используется для обновления параметров)
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void control_Validated(object sender, System.EventArgs e) {
            // Runs when focus leaves the server, database or memo boxes. It syncs the string and
            // may regenerate the name, then marks properties dirty if the name now differs from
            // the edited connection's name. MessageException from invalid parameters is not caught
            // here.
            try {
                this.UpdateConnectionString();
                string oldName = this.dataConnection.Name;
                this.UpdateConnectionName();
                if ((0 != string.Compare(oldName, Devart.SytaTor.Utils.ConnectionNameUtils.Validate(this.edConnectionName.Text), System.StringComparison.CurrentCulture))) {
                    this.OnPropertiesChanged(null, System.EventArgs.Empty);
                }
            }
            catch (System.IO.DirectoryNotFoundException) {
            }
        }
        
        /// <summary>
        /// Перехватчик события, контекстного меню, показывается перед показом контекстного меню.
        /// Заполняет msMenu списком возможных свойств подключения для быстрой вставки.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void edAdditionalConnectionParams_BeforeShowMenu(object sender, DevExpress.XtraEditors.Controls.BeforeShowMenuEventArgs e) {
            // Stops the submenu from being added twice when the first menu item already has this
            // caption.
            if ((e.Menu.Items[0].Caption == Devart.SytaTor.SqlServer.MsSqlSR.AdditionalConnectionParameters)) {
                return;
            }
            DevExpress.Utils.Menu.DXSubMenuItem subMenu = new DevExpress.Utils.Menu.DXSubMenuItem(Devart.SytaTor.SqlServer.MsSqlSR.AdditionalConnectionParameters);
            foreach (System.Collections.Generic.KeyValuePair<string, string> parameter in this.additionalParameters) {
                // Each menu item's caption is a parameter key, which the click handler pastes into
                // the memo.
                subMenu.Items.Add(new DevExpress.Utils.Menu.DXMenuItem(parameter.Key, new System.EventHandler(this.additionalParameterMenuItem_Click)));
            }
            e.Menu.Items.Insert(0, subMenu);
        }
        
        ///<summary>Перехватчик события, при выборе свойства в msMenu.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void additionalParameterMenuItem_Click(object sender, System.EventArgs e) {
            System.Windows.Forms.TextBox textBox = null;
            // The memo's inner TextBox is found among its child controls, and the key is pasted at
            // the caret. Only the key is pasted, with no '=' or value.
            foreach (object control in this.edAdditionalConnectionParams.Controls) {
                textBox = (control as System.Windows.Forms.TextBox);
                if ((textBox != null)) {
                    break;
                }
            }
            DevExpress.Utils.Menu.DXMenuItem menuItem = ((DevExpress.Utils.Menu.DXMenuItem)(sender));
            textBox.Paste(menuItem.Caption);
        }
        
        ///<summary>Перехватчик события, при изменении имени базы.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void cbDatabase_TextChanged(object sender, System.EventArgs e) {
            if ((this.updating == false)) {
                // Clearing the database disables the checkbox and forces "show all" on. Any change
                // to the database name counts as a connection change.
                this.chkShowAllDatabases.Enabled = (string.IsNullOrEmpty(this.cbDatabase.Text) == false);
                if ((this.chkShowAllDatabases.Enabled == false)) {
                    this.chkShowAllDatabases.Checked = true;
                }
                this.OnConnectionParametersChanged();
            }
        }
        
        ///<summary>Перехватчик события, при изменении имени соединения.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void edConnectionName_TextChanged(object sender, System.EventArgs e) {
            if ((this.updating == false)) {
                this.OnPropertiesChanged(sender, e);
                this.isNameAutoGenerated = (this.edConnectionName.Text.Length == 0);
                this.OnConnectionParametersChanged();
            }
        }
        
        ///<summary>Перехватчик события, при первом изменении видимости комбобокса включает редактирование текста.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void comboBox_VisibleChanged(object sender, System.EventArgs e) {
            DevExpress.XtraEditors.ComboBoxEdit comboBox = ((DevExpress.XtraEditors.ComboBoxEdit)(sender));
            // One-shot: it enables text editing and then unsubscribes, so later visibility changes
            // have no effect.
            comboBox.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.Standard;
            comboBox.VisibleChanged -= new System.EventHandler(this.comboBox_VisibleChanged);
        }
        
        ///<summary>Перехватчик события, при изменении таймаута подключения.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void udConnectTimeout_EditValueChanged(object sender, System.EventArgs e) {
            if ((this.updating == false)) {
                // 15 removes the key so that the default is not written. Any other value is stored
                // directly in the builder. For example, 30 writes Connection Timeout=30, and going
                // back to 15 removes it.
                if ((this.udConnectTimeout.Value == new decimal(15))) {
                    this.connectionStringBuilder.Remove("Connection Timeout");
                }
                else {
                    this.connectionStringBuilder.ConnectTimeout = ((int)(this.udConnectTimeout.Value));
                }
                this.OnConnectionParametersChanged();
            }
        }
        
        ///<summary>Перехватчик события, при изменении флажка шифрования соединения.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void cbEncryptConnection_CheckedChanged(object sender, System.EventArgs e) {
            if ((this.updating == false)) {
                // The key is removed and then set from the checkbox, so the builder always holds
                // an explicit Encrypt value afterwards.
                this.connectionStringBuilder.Remove("Encrypt");
                this.connectionStringBuilder.Encrypt = this.cbEncryptConnection.Checked;
                this.OnConnectionParametersChanged();
            }
        }
        
        ///<summary>Перехватчик события запроса справки на странице дополнительных свойств.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void tpAdvanced_HelpRequested(object sender, System.Windows.Forms.HelpEventArgs e) {
            // Each tab shows its own help topic and marks the request handled.
            Devart.Shell.ServiceManager.Help.ShowHelpFromF1Keyword(HelpKeywords.HelpKeywordTable.ConnectionEditorAdvanced);
            e.Handled = true;
        }
        
        ///<summary>Перехватчик события запроса справки на основной странице.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void tpGeneral_HelpRequested(object sender, System.Windows.Forms.HelpEventArgs e) {
            // The General tab shows its own help topic and always marks the request handled.
            Devart.Shell.ServiceManager.Help.ShowHelpFromF1Keyword(HelpKeywords.HelpKeywordTable.ConnectionEditorGeneral);
            e.Handled = true;
        }
    }
}
