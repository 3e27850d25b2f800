using System.Linq;
using Devart.Shell;
using Devart.Shell.Wizards;
using Devart.SytaTor.Compare;

namespace Devart.SytaTor.Wizards
{
  /// <summary>
  /// The data comparison wizard of a provider's comparison container (IDataComparisonWizard, which 054's package
  /// command resolves and hands the provider's comparison, the current connection and its database): 001's two pages
  /// set up its DataComparer (the connections and databases with the rows to show, then the options), and its finish
  /// page compares and shows the rows of each object of the kinds shown, then the synchronization script.
  /// </summary>
  public class DataComparerWizard : Wizard, IDataComparisonWizard
  {
    public DataComparerWizard()
    {
      Name = "DataComparerWizard";
      Caption = "Data Comparison";
      DataComparer = new DataComparer { CheckDifferent = true, CheckOnlyInSource = true, CheckOnlyInTarget = true };
    }

    public DataComparer DataComparer { get; private set; }

    /// <summary>The command's comparison, source connection and its database go to the comparer.</summary>
    public override void SetProperty(string propertyName, object value)
    {
      base.SetProperty(propertyName, value);
      if (propertyName == "Comparison" && value is DataComparer)
        DataComparer = (DataComparer)value;
      else if (propertyName == "SourceDataConnectionSupport")
        DataComparer.SourceConnectionSupport = (IDataConnectionSupport)value;
      else if (propertyName == "SourceSchema")
        DataComparer.SourceSchema = (string)value;
    }

    protected override void RegisterPages()
    {
      RegisterPage(typeof(DataComparerConnectionsPage), "PageConnections", "Source and Target", "Select the source and target connections and databases, and the rows to show.");
      RegisterPage(typeof(DataComparerOptionsPage), "PageOptions", "Options", "Set the comparison and synchronization options.");
      RegisterPage(typeof(FinishPage), "PageFinish", "Result", "The rows compared and the synchronization script.");
    }

    protected override void DoExecuteInternal()
    {
      DataComparer.Compare();
    }

    /// <summary>Each object's rows of the kinds shown, then the script.</summary>
    protected override void SetResultMessages()
    {
      var kinds = new[] { DataComparer.CheckIdentical, DataComparer.CheckDifferent, DataComparer.CheckOnlyInSource, DataComparer.CheckOnlyInTarget };
      var names = new[] { "identical", "different", "only in source", "only in target" };
      wizardResult.Description = string.Join(System.Environment.NewLine, DataComparer.Results.Select(r =>
        r.Key + ": " + string.Join(", ", Enumerable.Range(0, 4).Where(i => kinds[i]).Select(i => r.Value[i] + " " + names[i]))));
      wizardResult.Summary = DataComparer.Script;
    }
  }
}
