// Stand-in for the legacy filter control's node caption: the texts a node shows (a group's operator and buttons, a
// clause's property, operation and operands), each tagged with the element it stands for, and their view info.
using System.Collections.Generic;
using System.Drawing;
using DevExpress.Data.Filtering;
using DevExpress.Utils.Frames;
using DevExpress.XtraEditors.Drawing;

namespace DevExpress.LegacyFiltering
{
  public class FilterControlLabelInfo : ILabelInfoEx
  {
    private readonly List<LabelInfoText> texts = new List<LabelInfoText>();

    /// <summary>Whether a group's operands are shown in brackets even where there is one.</summary>
    protected bool alwaysDisplayBracket;

    public FilterControlLabelInfo(Node node)
    {
      Owner = node;
      ViewInfo = CreateFilterLabelInfoViewInfo();
    }

    public Node Owner { get; private set; }

    public FilterLabelInfoViewInfo ViewInfo { get; private set; }

    public IList<LabelInfoText> Texts { get { return texts; } }

    public Point ClientLocation { get { return Owner.ViewInfo.TextBounds.Location; } }

    public virtual FilterLabelInfoViewInfo CreateFilterLabelInfoViewInfo()
    {
      return new FilterLabelInfoViewInfo(this);
    }

    public void Clear()
    {
      texts.Clear();
      ViewInfo.Clear();
    }

    public void CreateLabelInfoTexts(Node node)
    {
      if (node is GroupNode)
        AddGroupLabelInfoTexts((GroupNode)node);
      else if (node is ClauseNode)
        AddClauseLabelInfoTexts((ClauseNode)node);
    }

    /// <summary>Draws the caption's texts where the view info placed them.</summary>
    public void Draw(ControlGraphicsInfoArgs info)
    {
      for (int i = 0; i < ViewInfo.Count; i++)
        ViewInfo[i].Draw(info.Cache, GetFont(info, i));
    }

    protected FilterControlViewInfo ControlViewInfo
    {
      get { return Owner.OwnerControl.FilterViewInfo; }
    }

    protected virtual void AddGroupLabelInfoTexts(GroupNode node)
    {
      AddLabelInfoText(OperationHelper.GetMenuStringByType(node.NodeType), new FilterControlFocusInfo(node, 0), ControlViewInfo.GroupOperatorColor, ElementType.Group, true);
      AddSpace();
      AddLabelInfoText("@+", new FilterControlFocusInfo(node, 1), Color.Empty, ElementType.NodeAdd, true);
      if (node.ParentNode != null)
        AddLabelInfoText("@-", new FilterControlFocusInfo(node, 2), Color.Empty, ElementType.GroupRemove, true);
    }

    protected virtual void AddClauseLabelInfoTexts(ClauseNode node)
    {
      OperandProperty property = node.FirstOperand;
      string name = ReferenceEquals(property, null) || string.IsNullOrEmpty(property.PropertyName)
        ? GetEmptyValue(node) : Owner.OwnerControl.FilterColumns.GetDisplayPropertyName(property);
      AddLabelInfoText(name, new FilterControlFocusInfo(node, 0), ControlViewInfo.FieldNameColor, ElementType.Property, true);
      AddSpace();
      AddLabelInfoText(OperationHelper.GetMenuStringByType(node.Operation), new FilterControlFocusInfo(node, 1), ControlViewInfo.OperatorColor, ElementType.Operation, true);
      AddSpace();
      AddAdditionalOperands(node);
      AddLabelInfoText("@-", new FilterControlFocusInfo(node, 0), Color.Empty, ElementType.NodeRemove, true);
    }

    /// <summary>The clause's operands: two of a range are joined by the range's next word, others by commas.</summary>
    protected void AddAdditionalOperands(ClauseNode node)
    {
      for (int i = 0; i < node.AdditionalOperands.Count; i++)
      {
        if (i > 0)
        {
          bool range = node.AdditionalOperands.Count == 2 && (node.Operation == ClauseType.Between || node.Operation == ClauseType.NotBetween);
          AddLabelInfoText(range ? " " + GetNextTernaryOperator(node.Operation) + " " : ", ", null, ControlViewInfo.PaintAppearance.ForeColor, ElementType.None, false);
        }
        CriteriaOperator operand = node.AdditionalOperands[i];
        string text = IsEmptyOperand(operand) ? GetEmptyValue(node) : GetOperandText(operand);
        ProcessOperandText(node, i, text, IsEmptyOperand(operand) ? ControlViewInfo.EmptyValueColor : ControlViewInfo.ValueColor, ElementType.Value);
      }
    }

    private string GetOperandText(CriteriaOperator operand)
    {
      var property = operand as OperandProperty;
      if (!ReferenceEquals(property, null))
        return Owner.OwnerControl.FilterColumns.GetDisplayPropertyName(property);
      var value = operand as OperandValue;
      if (!ReferenceEquals(value, null) && !(operand is OperandParameter))
        return System.Convert.ToString(value.Value);
      return operand.ToString();
    }

    protected virtual bool IsEmptyOperand(CriteriaOperator op)
    {
      var value = op as OperandValue;
      return ReferenceEquals(op, null) || (!ReferenceEquals(value, null) && !(op is OperandParameter) && value.Value == null);
    }

    protected virtual string GetEmptyValue(INode node)
    {
      return "<enter a value>";
    }

    protected virtual string GetNextTernaryOperator(ClauseType type)
    {
      return "and";
    }

    protected virtual FilterControlFocusInfo ProcessOperandText(ClauseNode node, int nodeIndex, string text, Color color, ElementType elementType)
    {
      var focusInfo = new FilterControlFocusInfo(node, node.BaseElementsNumber + nodeIndex);
      AddLabelInfoText(text, focusInfo, color, elementType, true);
      return focusInfo;
    }

    protected virtual Font GetFont(ControlGraphicsInfoArgs info, int index)
    {
      return ControlViewInfo.PaintAppearance.Font;
    }

    protected void AddLabelInfoText(string text, FilterControlFocusInfo focusInfo, Color color, ElementType elementType, bool active)
    {
      texts.Add(new LabelInfoText(text, color, active, focusInfo == null ? null : new NodeElement(focusInfo, elementType)));
    }

    protected void AddSpace()
    {
      texts.Add(new LabelInfoText(" ", Color.Empty, false, null));
    }
  }
}
