/*
 * Keeps a batch size and five flags, and reports each real change to a LogEventHandler as a key
 * string plus the new boxed value. Setters compare before storing, so assigning the current value
 * raises nothing. Handlers are attached and detached through internal methods that update one
 * delegate field without locks. Clone, Equals and GetHashCode use only the six values and never
 * copy or compare the handler, so a clone starts with no listeners.
 */
using System;
using System.ComponentModel;
using System.Threading;
namespace Devart.Data.Salesforce
{
  /// <summary>
  /// ExpandableObjectConverter lets a property grid expand an instance into its six properties;
  /// ToString below supplies the collapsed label.
  /// </summary>
  [TypeConverter(typeof (ExpandableObjectConverter))]
  internal sealed class HeaderOptions : ICloneable
  {
    public const int DefaultBatchSize = 2000;
    /// <summary>
    /// Starts equal to DefaultBatchSize and the five flags start false, so two new instances are
    /// equal and hash alike.
    /// </summary>
    private int batchSize = 2000;
    private bool updateMru;
    private bool triggerAutoResponseEmail;
    private bool triggerOtherEmail;
    private bool triggerUserEmail;
    private bool useAssignmentRules;
    private LogEventHandler changeHandler;
    /// <summary>
    /// These key strings are what OnChanged passes to the handler, read at the moment of each
    /// change.
    /// </summary>
    public static string BatchSizeKey = "Batch Size";
    public static string UpdateMruKey = "Update MRU";
    public static string TriggerAutoResponseEmailKey = "Trigger AutoResponse Email";
    public static string TriggerOtherEmailKey = "Trigger Other Email";
    public static string TriggerUserEmailKey = "Trigger User Email";
    public static string UseAssignmentRulesKey = "Use Assignment Rules";
    public int BatchSize
    {
      get => this.batchSize;
      set
      {
        // Equal values return early, so assigning the same size again, including 2000 during
        // Clone, sends no change.
        if (this.batchSize == value)
          return;
        this.batchSize = value;
        this.OnChanged(HeaderOptions.BatchSizeKey, value);
      }
    }
    public bool UpdateMru
    {
      get => this.updateMru;
      set
      {
        if (this.updateMru == value)
          return;
        this.updateMru = value;
        this.OnChanged(HeaderOptions.UpdateMruKey, value);
      }
    }
    public bool TriggerAutoResponseEmail
    {
      get => this.triggerAutoResponseEmail;
      set
      {
        if (this.triggerAutoResponseEmail == value)
          return;
        this.triggerAutoResponseEmail = value;
        this.OnChanged(HeaderOptions.TriggerAutoResponseEmailKey, value);
      }
    }
    public bool TriggerOtherEmail
    {
      get => this.triggerOtherEmail;
      set
      {
        if (this.triggerOtherEmail == value)
          return;
        this.triggerOtherEmail = value;
        this.OnChanged(HeaderOptions.TriggerOtherEmailKey, value);
      }
    }
    public bool TriggerUserEmail
    {
      get => this.triggerUserEmail;
      set
      {
        if (this.triggerUserEmail == value)
          return;
        this.triggerUserEmail = value;
        this.OnChanged(HeaderOptions.TriggerUserEmailKey, value);
      }
    }
    public bool UseAssignmentRules
    {
      get => this.useAssignmentRules;
      set
      {
        if (this.useAssignmentRules == value)
          return;
        this.useAssignmentRules = value;
        this.OnChanged(HeaderOptions.UseAssignmentRulesKey, value);
      }
    }
    /// <summary>
    /// Compare-and-swap loop: read the current delegate, build the combined one, and store it only
    /// if the field still holds what was read; if another thread changed it in between, the loop
    /// retries with the newer value. Combining with a null field yields the handler alone.
    /// </summary>
    internal void AddChangeHandler(LogEventHandler handler)
    {
      LogEventHandler current;
      LogEventHandler previous;
      do
      {
        current = this.changeHandler;
        Delegate combined = Delegate.Combine(current, handler);
        previous = Interlocked.CompareExchange<LogEventHandler>(ref this.changeHandler, (LogEventHandler) combined, current);
      }
      while (!ReferenceEquals(previous, current));
    }
    /// <summary>
    /// Same loop as AddChangeHandler; removing the last handler leaves the field null, so later
    /// changes are silent.
    /// </summary>
    internal void RemoveChangeHandler(LogEventHandler handler)
    {
      LogEventHandler current;
      LogEventHandler previous;
      do
      {
        current = this.changeHandler;
        Delegate remaining = Delegate.Remove(current, handler);
        previous = Interlocked.CompareExchange<LogEventHandler>(ref this.changeHandler, (LogEventHandler) remaining, current);
      }
      while (!ReferenceEquals(previous, current));
    }
    private void OnChanged(string key, object value)
    {
      // With no handlers attached a change is silent; the field is copied once here, like the
      // result types.
      LogEventHandler handler = this.changeHandler;
      if (handler == null)
        return;
      handler(key, value);
    }
    /// <summary>
    /// Copies through the setters, but the new instance has no handler yet, so those assignments
    /// notify no one; handlers on this instance stay with it.
    /// </summary>
    public object Clone()
    {
      HeaderOptions options = new HeaderOptions();
      options.BatchSize = this.BatchSize;
      options.UpdateMru = this.UpdateMru;
      options.TriggerAutoResponseEmail = this.TriggerAutoResponseEmail;
      options.TriggerOtherEmail = this.TriggerOtherEmail;
      options.TriggerUserEmail = this.TriggerUserEmail;
      options.UseAssignmentRules = this.UseAssignmentRules;
      return options;
    }
    public override string ToString() => "HeaderOptions";
    /// <summary>
    /// Value equality over the six option fields only; an argument that is not a HeaderOptions
    /// gives false.
    /// </summary>
    public override bool Equals(object obj)
    {
      if (obj == null)
        return false;
      HeaderOptions other = obj as HeaderOptions;
      return other != null && this.batchSize == other.batchSize && this.updateMru == other.updateMru && this.triggerAutoResponseEmail == other.triggerAutoResponseEmail && this.triggerOtherEmail == other.triggerOtherEmail && this.triggerUserEmail == other.triggerUserEmail && this.useAssignmentRules == other.useAssignmentRules;
    }
    public override int GetHashCode()
    {
      int num = 0;
      // num++ is read before it grows, so the flags shift by 0, 1, 2, 3 and 4 bits in turn, and
      // each bool hashes to 1 or 0. Example: size 2000 with UpdateMru and TriggerOtherEmail true
      // gives 2000 ^ 1 ^ 4 = 2005.
      return this.batchSize.GetHashCode() ^ this.updateMru.GetHashCode() << num++ ^ this.triggerAutoResponseEmail.GetHashCode() << num++ ^ this.triggerOtherEmail.GetHashCode() << num++ ^ this.triggerUserEmail.GetHashCode() << num++ ^ this.useAssignmentRules.GetHashCode() << num++;
    }
  }
}
