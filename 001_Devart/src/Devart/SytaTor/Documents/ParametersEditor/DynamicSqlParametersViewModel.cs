/*
 * Backs the parameters editor with bindable rows, each copying one parameter's included flag, name
 * and text. AcceptChanges writes the edited rows back to the original collection, looking each one
 * up by name.
 */
using System.Data;
using System.ComponentModel;


namespace Devart.SytaTor.Documents.ParametersEditor
{
  public class DynamicSqlParameterViewModel
  {
    public DynamicSqlParameterViewModel(IDynamicSqlParameter parameter)
    {
      Included = !parameter.Ignored;
      Name = parameter.Name;
      Text = parameter.Text;
    }

    public bool Included { get; set; }

    public string Name { get; private set; }

    public string Text { get; set; }
  }

  public class DynamicSqlParametersViewModel : BindingList<DynamicSqlParameterViewModel>
  {
    private readonly IDataParameterCollection _parameters;

    public DynamicSqlParametersViewModel(IDataParameterCollection parameters)
    {
      _parameters = parameters;

      // The loop casts every item, so the collection must hold only IDynamicSqlParameter objects.
      foreach (IDynamicSqlParameter param in parameters)
      {
        Add(new DynamicSqlParameterViewModel(param));
      }
    }

    public bool AcceptChanges()
    {
      bool paramsChanged = false;

      foreach (DynamicSqlParameterViewModel param in this)
      {
        IDynamicSqlParameter sqlParameter = (IDynamicSqlParameter)_parameters[param.Name];
        // Included is the inverse of Ignored, so equal values mean the flag was toggled; the
        // result is true if any row changed its flag or text.
        paramsChanged |= (sqlParameter.Ignored == param.Included || sqlParameter.Text != param.Text);
        sqlParameter.Ignored = !param.Included;
        sqlParameter.Text = param.Text;
      }

      return paramsChanged;
    }
  }
}
