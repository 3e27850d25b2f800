namespace Devart.Data.MySql
{
  /// <summary>
  /// A MySQL command's parameters (MySqlCommand.GetParameterCollection), or a list the statement
  /// preparer gathers from the text (owner null). The preparer reads a parameter by position or
  /// name as a(...), and adds one with a(parameter).
  /// </summary>
  internal class ParameterCollection : CommandParameterList
  {
    private readonly MySqlCommand owner;

    public ParameterCollection(MySqlCommand owner)
    {
      this.owner = owner;
    }

    public MySqlCommand GetOwner()
    {
      return owner;
    }

    public int Add(CommandParameter parameter)
    {
      return Add((object)parameter);
    }

    public void CopyTo(CommandParameter[] array, int index)
    {
      Items.CopyTo(array, index);
    }

    public new CommandParameter GetParameter(int index)
    {
      return Items[index];
    }

    public new CommandParameter GetParameter(string parameterName)
    {
      return Items[IndexOfExisting(parameterName)];
    }

    public CommandParameter a(int index)
    {
      return GetParameter(index);
    }

    public CommandParameter a(string parameterName)
    {
      return GetParameter(parameterName);
    }

    public void a(CommandParameter parameter)
    {
      Add(parameter);
    }
  }
}
