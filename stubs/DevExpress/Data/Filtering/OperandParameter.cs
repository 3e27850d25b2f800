// Stand-in for the DevExpress.Data.Filtering OperandParameter: a named value of a criterion, given when it is evaluated.
namespace DevExpress.Data.Filtering
{
  public class OperandParameter : OperandValue
  {
    public OperandParameter() { }

    public OperandParameter(string parameterName) { ParameterName = parameterName; }

    public OperandParameter(string parameterName, object value) : base(value) { ParameterName = parameterName; }

    public string ParameterName { get; set; }

    public override string ToString() { return "?" + ParameterName; }
  }
}
