// Stand-in for the DevExpress.XtraEditors RadioGroup: a column of radio buttons, one a RadioGroupItem; its EditValue is the
// value of the checked item.
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors.Controls
{
  public class RadioGroupItem
  {
    public RadioGroupItem()
    {
    }

    public RadioGroupItem(object value, string description)
    {
      Value = value;
      Description = description;
    }

    public object Value { get; set; }

    public string Description { get; set; }
  }

  public class RadioGroupItemCollection : Collection<RadioGroupItem>
  {
    public event EventHandler CollectionChanged;

    protected override void InsertItem(int index, RadioGroupItem item) { base.InsertItem(index, item); Changed(); }

    protected override void RemoveItem(int index) { base.RemoveItem(index); Changed(); }

    protected override void ClearItems() { base.ClearItems(); Changed(); }

    private void Changed()
    {
      EventHandler handler = CollectionChanged;
      if (handler != null)
        handler(this, EventArgs.Empty);
    }
  }
}

namespace DevExpress.XtraEditors.Repository
{
  public class RepositoryItemRadioGroup : RepositoryItem
  {
    private readonly RadioGroupItemCollection items = new RadioGroupItemCollection();

    public RadioGroupItemCollection Items
    {
      get { return items; }
    }
  }
}

namespace DevExpress.XtraEditors
{
  public class RadioGroup : BaseEdit
  {
    private readonly FlowLayoutPanel panel = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, WrapContents = false };
    private bool syncing;

    public event EventHandler SelectedIndexChanged;

    public RadioGroup()
    {
      Controls.Add(panel);
      Properties.Items.CollectionChanged += delegate { Rebuild(); };
    }

    public new RepositoryItemRadioGroup Properties
    {
      get { return (RepositoryItemRadioGroup)base.Properties; }
    }

    protected override RepositoryItem CreateRepositoryItem()
    {
      return new RepositoryItemRadioGroup();
    }

    protected override Size DefaultSize
    {
      get { return new Size(100, 96); }
    }

    /// <summary>The index of the checked item; -1 when none is.</summary>
    public int SelectedIndex
    {
      get
      {
        for (int i = 0; i < Properties.Items.Count; i++)
          if (Equals(Properties.Items[i].Value, EditValue))
            return i;
        return -1;
      }
      set { EditValue = value >= 0 && value < Properties.Items.Count ? Properties.Items[value].Value : null; }
    }

    public override object EditValue
    {
      get { return base.EditValue; }
      set
      {
        int before = SelectedIndex;
        base.EditValue = value;
        Check();
        if (SelectedIndex != before)
        {
          EventHandler handler = SelectedIndexChanged;
          if (handler != null)
            handler(this, EventArgs.Empty);
        }
      }
    }

    private void Rebuild()
    {
      panel.Controls.Clear();
      foreach (RadioGroupItem item in Properties.Items)
      {
        var button = new RadioButton { Text = item.Description, Tag = item, AutoSize = true };
        button.CheckedChanged += OnButtonCheckedChanged;
        panel.Controls.Add(button);
      }
      Check();
    }

    private void Check()
    {
      syncing = true;
      int index = SelectedIndex;
      for (int i = 0; i < panel.Controls.Count; i++)
        ((RadioButton)panel.Controls[i]).Checked = i == index;
      syncing = false;
    }

    private void OnButtonCheckedChanged(object sender, EventArgs e)
    {
      var button = (RadioButton)sender;
      if (!syncing && button.Checked)
        EditValue = ((RadioGroupItem)button.Tag).Value;
    }
  }
}
