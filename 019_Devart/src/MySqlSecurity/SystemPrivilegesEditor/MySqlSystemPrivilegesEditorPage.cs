/*
 * Edits the server-wide privileges of a MySQL principal on top of the shared privilege grid page.
 * The grid lists every privilege reported by the connection's security object except "Grant
 * Option", which is shown as a separate checkbox above the grid. Toggling that checkbox removes
 * and re-adds the privilege directly on the principal's privilege list. After each base refresh,
 * UpdateControls recomputes the checkbox from the current privileges. The WasChanged setter asks
 * the owning editor to update page controls for this page's Id.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Devart.SytaTor;
using Devart.SytaTor.DbObjects;
using Devart.SytaTor.MySql;
using Devart.SytaTor.Security;
using Devart.SytaTor.Security.MySql;
using Devart.Shell.Common.Utils;


namespace MySqlSecurity.SystemPrivilegesEditor
{
    internal class MySqlSystemPrivilegesEditorPage : DbPrivilegeEditorPage
    {
        private DevExpress.XtraEditors.CheckEdit chkWithGrantOptions;

        /// <summary>
        /// КОНСТРУКТОР КЛАССА
        /// </summary>
        public MySqlSystemPrivilegesEditorPage()
        {
            InitializeComponent();
            SetControlsProperties();
        }

        #region Overriden methods

        /// <summary>
        /// ФУНКЦИЯ ВЫЗЫВАЕТСЯ ДЛЯ ЗАГРУЗКИ НАСТРОЕК
        /// </summary>
        /// <param name="obj">ОБЪЕКТ, ИЗ КОТОРОГО ИЗВЛЕКАЮТСЯ НАСТРОЙКИ</param>
        protected override void LoadToControlsInternal(DbObject obj)
        {
            // The constructor builds a new list, so removing "Grant Option" from it leaves the
            // security object's own collection unchanged.
            this.allPrivileges = new List<string>(((Devart.SytaTor.Security.MySql.MySqlSecurity)obj.ConnectionSupport.GetProperty("SecurityObject")).SystemPrivileges);
            this.allPrivileges.Remove("Grant Option");
            base.LoadToControlsInternal(obj);
        }

        /// <summary>
        /// ФУНКЦИЯ ОБНОВЛЯЕТ ЭЛЕМЕНТ УПРАВЛЕНИЯ ТАБЛИЦЕЙ ДАННЫХ
        /// </summary>
        public override void UpdateControls()
        {
            base.UpdateControls();
            // МЕНЯЕМ ПРИЗНАК ОТОБРАЖЕНИЯ ЭЛЕМЕНТА УПРАВЛЕНИЯ
            chkWithGrantOptions.CheckState = new PrivilegeView(new PrivilegeBase("Grant Option"), privileges).CheckState;
            // On an embedded connection the whole page is disabled, and the checkbox is enabled
            // only when the object type is "User".
            Enabled = !(bool)this.LocalObject.ConnectionSupport.GetProperty("IsEmbedded");
            chkWithGrantOptions.Enabled = this.LocalObject.ObjectType == "User";
        }

        /// <summary>
        /// ФУНКЦИЯ ПРЕДНАЗНАЧЕНА ДЛЯ ИНИЦИАЛИЗАЦИИ ТАБЛИЦЫ
        /// </summary>
        protected override void InitGrid()
        {
            base.InitGrid();
            // ОТКЛЮЧАЕМ ВИДИМОСТЬ КОЛОНКИ С НАЗВАНИЕМ ПРИВИЛЕГИИ
            dgPrivilegesView.Columns[2].Visible = false;
        }

        /// <summary>
        /// ФУНКЦИЯ ОПРЕДЕЛЯЕТ, ОТОБРАЖАЕТСЯ ЛИ ЗАДАННАЯ ПРИВИЛЕГИЯ В ТАБЛИЦЕ
        /// </summary>
        /// <param name="privilegeName">НАЗВАНИЕ ПРИВИЛЕГИИ</param>
        /// <returns>ВОЗВРАЩАЕТ ИСТИНА ДЛЯ ВСЕХ ПРИВИЛЕГИЙ, КРОМЕ Grant Option</returns>
        protected override bool PrivilegeExists(string privilegeName)
        {
            // The comparison ignores case, so "grant option" in any casing is kept out of the
            // grid, and every other name returns true.
            return string.Compare(privilegeName, "Grant Option", StringComparison.OrdinalIgnoreCase) != 0;
        }

        /// <summary>
        /// ФУНКЦИЯ ВЫЗЫВАЕТСЯ ПРИ ОТОБРАЖЕНИИ ГРАФИЧЕСКОГО ИНТЕРФЕЙСА ПОЛЬЗОВАТЕЛЯ
        /// </summary>
        /// <param name="e">ПАРАМЕТРЫ СОБЫТИЯ</param>
        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
                                
            // With large system fonts the grid moves down 5 pixels and loses 5 pixels of height,
            // so its bottom edge stays where it was.
            if (WinUtils.SystemHasLargeFonts)
            {
                dgPrivileges.Top += 5;
                dgPrivileges.Height -= 5;
            }
        }

        protected override bool WasChanged
        {
            get
            {
                return base.WasChanged;
            }
            set
            {
                base.WasChanged = value;
                // Only "User" and "DatabaseRole" objects trigger the page-control update; for any
                // other type the flag is set and nothing else happens.
                switch (Editor.LocalObject.ObjectType)
                {
                    case "User":
                        ((IDbEditor)Editor).UpdatePageControls(Id);
                        break;
                    case "DatabaseRole":
                        ((IDbEditor)Editor).UpdatePageControls(Id);
                        break;
                }
            }
        }

        #endregion

        #region Setting up controls

        /// <summary>
        /// ФУНКЦИЯ СОЗДАЕТ И РАЗМЕЩАЕТ ГРАФИЧЕСКИЕ ЭЛЕМЕНТЫ УПРАВЛЕНИЯ
        /// </summary>
        private void InitializeComponent()
        {
            chkWithGrantOptions = new DevExpress.XtraEditors.CheckEdit();
            SuspendLayout();
            chkWithGrantOptions.AutoSize = true;
            chkWithGrantOptions.Anchor = AnchorStyles.Top | AnchorStyles.Left;
            chkWithGrantOptions.Location = new Point(8, 8);
            chkWithGrantOptions.Name = "chkWithGrantOptions";
            chkWithGrantOptions.TabIndex = 6;
            chkWithGrantOptions.Size = new Size(220, 21);
            chkWithGrantOptions.CheckedChanged += new EventHandler(OnCheckedWithGrantOptions);
            chkWithGrantOptions.Text = "With &Grant Option";
            dgPrivileges.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            dgPrivileges.Dock = DockStyle.None;
            dgPrivileges.Location = new Point(0, 36);
            dgPrivileges.Height = dgPrivileges.Height - 32;
            dgPrivileges.Size = new Size(600, 384);
            Controls.Add(chkWithGrantOptions);
            Name = "MySqlSystemPrivilegesEditorPage";
            ResumeLayout(false);
        }

        /// <summary>
        /// ФУНКЦИЯ УСТАНАВЛИВАЕТ НАСТРОЙКИ ДЛЯ ГРАФИЧЕСКИХ ЭЛЕМЕНТОВ УПРАВЛЕНИЯ
        /// </summary>
        private void SetControlsProperties()
        {
            chkWithGrantOptions.Text = MySqlSecurityManagerRes.MySqlSystemPrivilegeEditorPage_chkWithGrantOptions_Text;
        }

        #endregion

        #region events

        /// <summary>
        /// ФУНКЦИЯ ВЫЗЫВАЕТСЯ ПРИ ИЗМЕНЕНИИ ЗНАЧЕНИЯ ЭЛЕМЕНТА УПРАВЛЕНИЯ
        /// </summary>
        /// <param name="sender">ОТПРАВИТЕЛЬ СОБЫТИЯ</param>
        /// <param name="e">ПАРАМЕТРЫ СОБЫТИЯ</param>
        private void OnCheckedWithGrantOptions(object sender, EventArgs e)
        {
            // While Loading is true the handler does nothing, so setting the checkbox state during
            // a load leaves the principal untouched.
            if (!Loading)
            {
                IDbPrincipal principal = (IDbPrincipal)this.LocalObject;
                // Any existing "Grant Option" entry is removed first, so checking the box adds
                // exactly one entry and unchecking leaves none.
                if (privileges.IndexOf("Grant Option") >= 0)
                    privileges.Remove(principal.SystemPrivileges["Grant Option"]);
                if (chkWithGrantOptions.Checked)
                {
                    Privilege p = new Privilege("Grant Option", "System", false);
                    // For a principal group the privilege is wrapped in a GroupPrivilege with
                    // flags true and false, the same flags the roles page uses when it grants a
                    // missing privilege.
                    if (this.LocalObject is DbPrincipalGroup)
                        p = new GroupPrivilege(p, true, false);
                    principal.SystemPrivileges.Add(p);
                }

                // The list is sorted after every toggle, and the change flag is raised before the
                // explicit page-control update.
                principal.SystemPrivileges.Sort();
                WasChanged = true;
                ((IDbEditor)base.Editor).UpdatePageControls(Id);
            }
        }

        #endregion
    }
}
