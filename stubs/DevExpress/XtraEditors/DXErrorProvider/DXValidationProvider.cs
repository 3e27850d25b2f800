// Stand-in for DevExpress XtraEditors.DXErrorProvider's validation provider: rules set on controls, checked by Validate,
// which marks each control that breaks its rule with the rule's error text (on a Windows Forms ErrorProvider).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace DevExpress.XtraEditors.DXErrorProvider
{
  public enum ConditionOperator
  {
    None,
    IsNotBlank,
    IsBlank
  }

  public abstract class ValidationRuleBase
  {
    public string ErrorText { get; set; }

    public ErrorType ErrorType { get; set; }

    public abstract bool Validate(Control control, object value);
  }

  /// <summary>A rule that compares the control's value by its operator (IsNotBlank: some text other than blanks).</summary>
  public class ConditionValidationRule : ValidationRuleBase
  {
    public ConditionOperator ConditionOperator { get; set; }

    public override bool Validate(Control control, object value)
    {
      bool blank = value == null || value is DBNull || string.IsNullOrWhiteSpace(Convert.ToString(value));
      switch (ConditionOperator)
      {
        case ConditionOperator.IsNotBlank: return !blank;
        case ConditionOperator.IsBlank: return blank;
        default: return true;
      }
    }
  }

  public class DXValidationProvider : Component, ISupportInitialize
  {
    private readonly Dictionary<Control, ValidationRuleBase> rules = new Dictionary<Control, ValidationRuleBase>();
    private readonly DXErrorProvider errors = new DXErrorProvider();

    public DXValidationProvider()
    {
    }

    public DXValidationProvider(IContainer container)
    {
      if (container != null)
        container.Add(this);
    }

    public void SetValidationRule(Control control, ValidationRuleBase rule)
    {
      if (rule == null) rules.Remove(control); else rules[control] = rule;
    }

    public void SetIconAlignment(Control control, ErrorIconAlignment alignment)
    {
      errors.SetIconAlignment(control, alignment);
    }

    /// <summary>Checks every control against its rule; true when all pass. A control that fails shows its rule's error text.</summary>
    public bool Validate()
    {
      bool valid = true;
      foreach (KeyValuePair<Control, ValidationRuleBase> pair in rules)
      {
        BaseEdit edit = pair.Key as BaseEdit;
        bool ok = pair.Value.Validate(pair.Key, edit != null ? edit.EditValue : pair.Key.Text);
        errors.SetError(pair.Key, ok ? string.Empty : pair.Value.ErrorText, ok ? ErrorType.None : pair.Value.ErrorType);
        valid &= ok;
      }
      return valid;
    }

    public void RemoveControlError(Control control)
    {
      errors.SetError(control, string.Empty);
    }

    public void BeginInit()
    {
    }

    public void EndInit()
    {
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
        errors.Dispose();
      base.Dispose(disposing);
    }
  }
}
