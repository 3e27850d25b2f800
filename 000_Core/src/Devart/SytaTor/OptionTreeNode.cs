using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Crownwood.DotNetMagic.Controls;
using Devart.Shell;

namespace Devart.SytaTor
{
  /// <summary>
  /// A node of an options tree (OptionTreeControl). An option node holds the option's member name in
  /// Tag: a check box for a boolean option, or a folder (FolderView) of radio items for an enum
  /// option, whose items stand for its values in order. An item can also edit the value of another
  /// option (EditableValueID); it then shows a button that opens the value's editor.
  /// </summary>
  public class OptionTreeNode : Node
  {
    private Button editButton;

    public OptionTreeNode()
    {
    }

    public OptionTreeNode(string text)
      : base(text)
    {
    }

    /// <summary>The id of the option (OptionInfo.Id) that the node shows.</summary>
    public string OptionId { get; set; }

    /// <summary>The node's place among its siblings (the option's group index).</summary>
    public int RelatedIndex { get; set; }

    /// <summary>Whether the node is a folder of items rather than an option's check box.</summary>
    public bool FolderView { get; set; }

    /// <summary>The name of the option whose value the node edits, or null.</summary>
    public string EditableValueID { get; set; }

    public object EditableValue { get; set; }

    /// <summary>Whether the node shows the button that edits its value.</summary>
    public bool ShowButton { get; set; }

    /// <summary>Writes the state of the node and of the nodes below it into the option group.</summary>
    public void RetrieveNodeValue(IOptionGroup optionGroup)
    {
      string optionName = Tag as string;
      if (!string.IsNullOrEmpty(optionName) && !string.IsNullOrEmpty(OptionId))
      {
        if (CheckStates == NodeCheckStates.TwoStateCheck)
          optionGroup.SetValue(optionName, Checked);
        else if (FolderView)
        {
          object current = optionGroup.GetValue(optionName);
          for (int i = 0; i < Nodes.Count; i++)
            if (Nodes[i].Checked && current is Enum)
              optionGroup.SetValue(optionName, Enum.ToObject(current.GetType(), i));
        }
      }
      if (!string.IsNullOrEmpty(EditableValueID))
        optionGroup.SetValue(EditableValueID, EditableValue);
      foreach (Node node in Nodes)
      {
        OptionTreeNode child = node as OptionTreeNode;
        if (child != null)
          child.RetrieveNodeValue(optionGroup);
      }
    }

    /// <summary>Asks for the node's value (as text, in the type of its current value) and shows it after the node's name.</summary>
    public void EditValue()
    {
      if (string.IsNullOrEmpty(EditableValueID) || EditableValue == null)
        return;
      string name = Text;
      int at = name.LastIndexOf(" = ", StringComparison.Ordinal);
      if (at >= 0)
        name = name.Substring(0, at);
      using (Form form = new Form())
      using (TextBox box = new TextBox())
      using (Button ok = new Button())
      using (Button cancel = new Button())
      {
        form.Text = name;
        form.FormBorderStyle = FormBorderStyle.FixedDialog;
        form.StartPosition = FormStartPosition.CenterParent;
        form.MinimizeBox = form.MaximizeBox = form.ShowInTaskbar = false;
        form.ClientSize = new Size(300, 70);
        box.SetBounds(8, 8, 284, 20);
        box.Text = Convert.ToString(EditableValue, CultureInfo.CurrentCulture);
        ok.Text = "OK";
        ok.DialogResult = DialogResult.OK;
        ok.SetBounds(136, 38, 75, 23);
        cancel.Text = "Cancel";
        cancel.DialogResult = DialogResult.Cancel;
        cancel.SetBounds(217, 38, 75, 23);
        form.Controls.AddRange(new Control[] { box, ok, cancel });
        form.AcceptButton = ok;
        form.CancelButton = cancel;
        if (form.ShowDialog(TreeControl) != DialogResult.OK)
          return;
        try
        {
          EditableValue = Convert.ChangeType(box.Text, EditableValue.GetType(), CultureInfo.CurrentCulture);
        }
        catch (Exception ex)
        {
          if (ex is FormatException || ex is InvalidCastException || ex is OverflowException)
          {
            MessageBox.Show(TreeControl, ex.Message, name, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return;
          }
          throw;
        }
        Text = name + " = " + Convert.ToString(EditableValue, CultureInfo.CurrentCulture);
      }
    }

    /// <summary>Shows the edit buttons of the nodes below when the node is expanded, each at the right of its node.</summary>
    public void ChildNodesButtonReposition(bool expanded)
    {
      foreach (Node node in Nodes)
      {
        OptionTreeNode child = node as OptionTreeNode;
        if (child != null)
        {
          child.PlaceButton(expanded);
          child.ChildNodesButtonReposition(expanded && child.Expanded);
        }
      }
    }

    /// <summary>Moves the edit buttons with the scrolled tree.</summary>
    public void OnScrollNodes()
    {
      PlaceButton(Parent == null || Parent.IsExpanded);
      ChildNodesButtonReposition(IsExpanded);
    }

    private void PlaceButton(bool shown)
    {
      TreeControl tree = TreeControl;
      if (!ShowButton || tree == null)
        return;
      if (editButton == null)
      {
        editButton = new Button();
        editButton.Text = "...";
        editButton.Click += (sender, e) => EditValue();
        tree.Controls.Add(editButton);
      }
      Rectangle bounds = Bounds;
      editButton.Visible = shown && IsVisible && !bounds.IsEmpty;
      if (editButton.Visible)
        editButton.SetBounds(bounds.Right + 4, bounds.Top, bounds.Height + 4, bounds.Height);
    }
  }
}
