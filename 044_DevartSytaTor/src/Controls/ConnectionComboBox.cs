/*
 * Editor that lists data connections and hands nearly all its work to its
 * RepositoryItemConnectionComboBox properties object. The shared ComboBoxClassInfo ties this
 * editor type to that repository type, which is why Properties can be cast to it. Pressing the
 * active item opens the connection manager with the previous value, and edit value changes are
 * cancelled while the repository is rebuilding its item list.
 */
using System;
using Devart.Shell.Controls;
using DevExpress.LookAndFeel;
using DevExpress.Skins;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.Utils.Paint;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.Registrator;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.ViewInfo;

namespace Devart.SytaTor.Controls
{
    public class ConnectionComboBox : ImageComboBoxWithActiveItem
    {
        public ConnectionComboBox()
        {
        }

        protected override EditorClassInfo EditorClassInfo
        {
            get { return ComboBoxClassInfo; }
        }

        /// <summary>
        /// Both this editor and its repository item return this one instance, so both report the
        /// same registration with the image combo box view info and painter.
        /// </summary>
        public static EditorClassInfo ComboBoxClassInfo = new EditorClassInfo("ConnectionComboBox", typeof(ConnectionComboBox),
            typeof(RepositoryItemConnectionComboBox), typeof(ImageComboBoxEditViewInfo), new ImageComboBoxEditPainter(), true,
            DevExpress.XtraEditors.Registrator.EditImageIndexes.ImageComboBoxEdit, typeof(DevExpress.Accessibility.ComboBoxEditAccessible));

        public RepositoryItemConnectionComboBox Properties
        {
            get { return (RepositoryItemConnectionComboBox)base.Properties; }
        }

        public Guid Provider
        {
            get { return Properties.Provider; }
            set { Properties.Provider = value; }
        }

        public event EventHandler<Shell.EventArgs<bool>> ManagerShow
        {
            add { this.Properties.ManagerShow += value; }
            remove { this.Properties.ManagerShow -= value; }
        }

        /// <summary>
        /// The old value is passed so the manager opens on the connection that was selected before
        /// the active item was chosen.
        /// </summary>
        protected override void OnActiveItemPressed(object oldValue)
        {
            base.OnActiveItemPressed(oldValue);
            this.Properties.ShowManageConnections(oldValue);
        }

        /// <summary>
        /// InnerChanging is above zero only inside the repository's InitializeObjects. Cancelling
        /// here keeps that rebuild's own SelectedItem reset from changing the edit value.
        /// </summary>
        protected override void OnEditValueChanging(ChangingEventArgs e)
        {
            if (this.Properties.InnerChanging > 0)
            {
                e.Cancel = true;
            }
            base.OnEditValueChanging(e);
        }

        /// <summary>
        /// A connection that is not listed, such as one filtered out by Provider, leaves the
        /// selection unchanged.
        /// </summary>
        public void Select(IDataConnection connection)
        {
            var item = this.Properties.GetComboBoxItem(connection);
            if (item != null)
            {
                this.SelectedItem = item;
            }
        }

        public bool Contains(IDataConnection connection)
        {
            return this.Properties.Contains(connection);
        }

        public void AddValue(IDataConnection connection)
        {
            this.Properties.AddValue(connection);
        }

        public void InitializeConnections()
        {
            this.Properties.InitializeConnections();
        }

        public void RefreshText()
        {
            this.Properties.RefreshText();
        }
    }
}
