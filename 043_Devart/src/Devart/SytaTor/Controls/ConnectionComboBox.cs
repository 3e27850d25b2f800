/*
 * A DevExpress image combo box for choosing a data connection, which hands its provider, manager
 * event and connection operations to its RepositoryItemConnectionComboBox properties object. The
 * static constructor builds the editor class info that the EditorClassInfo override returns,
 * linking this editor to that repository item type, view info and painter. Pressing the active
 * item opens connection management with the previous value. Edit value changes are cancelled while
 * the properties report an inner change.
 */
using System;
using System.ComponentModel;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Registrator;
using Devart.SytaTor;
using Devart.Shell;
using Devart.Shell.Controls;
using Devart.Windows.Forms.XtraEditors.Accessibility;
namespace Devart.SytaTor.Controls;

[ToolboxItem(false)]
public class ConnectionComboBox : ImageComboBoxWithActiveItem
{
	public static EditorClassInfo ComboBoxClassInfo;

	protected override EditorClassInfo EditorClassInfo => ComboBoxClassInfo;

	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	public new RepositoryItemConnectionComboBox Properties => (RepositoryItemConnectionComboBox)base.Properties;

	public Guid Provider
	{
		get
		{
			return Properties.Provider;
		}
		set
		{
			Properties.Provider = value;
		}
	}

	public event EventHandler<EventArgs<bool>> ManagerShow
	{
		add
		{
			Properties.ManagerShow += value;
		}
		remove
		{
			Properties.ManagerShow -= value;
		}
	}

	public ConnectionComboBox()
	{
	}

	protected override void OnActiveItemPressed(object oldValue)
	{
		base.OnActiveItemPressed(oldValue);
		// Runs after the base handling and passes the value held before the press.
		Properties.ShowManageConnections(oldValue);
	}

	protected override void OnEditValueChanging(ChangingEventArgs e)
	{
		// A positive InnerChanging count marks the change cancelled, but the base handler still
		// runs with Cancel set.
		if (Properties.InnerChanging > 0)
		{
			((CancelEventArgs)e).Cancel = true;
		}
		base.OnEditValueChanging(e);
	}

	public void Select(IDataConnectionSupport connection)
	{
		ImageComboBoxItem comboBoxItem = Properties.GetComboBoxItem(connection);
		// A connection with no matching item leaves the current selection unchanged.
		if (comboBoxItem != null)
		{
			SelectedItem = comboBoxItem;
		}
	}

	public bool Contains(IDataConnectionSupport connection)
	{
		return Properties.Contains(connection);
	}

	public void AddValue(IDataConnectionSupport connection)
	{
        Properties.AddValue(connection);
    }

	public void InitializeConnections()
	{
		Properties.InitializeConnections();
	}

	public void RefreshText()
	{
		Properties.RefreshText();
	}

	static ConnectionComboBox()
	{
		ComboBoxClassInfo = new EditorClassInfo("ConnectionComboBox", typeof(ConnectionComboBox), typeof(RepositoryItemConnectionComboBox), typeof(DevExpress.XtraEditors.ViewInfo.ImageComboBoxEditViewInfo), new DevExpress.XtraEditors.Drawing.ImageComboBoxEditPainter(), true, EditImageIndexes.ComboBoxEdit, typeof(DComboBoxEditAccessible));
	}
}
