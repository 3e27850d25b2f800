/*
 * Event arguments for adapter row updates that expose the command as MagentoCommand. GetCommand
 * casts the stored IDbCommand, so it throws InvalidCastException when another command type was
 * set. SetCommand stores a MagentoCommand through the base property.
 */
namespace Devart.Data.Magento
{
	using System.Data;
	using System.Data.Common;
	using System.ComponentModel.Design;

	internal class MagentoRowUpdatingArgs : RowUpdatingEventArgs
	{
    public MagentoRowUpdatingArgs(DataRow row,
      IDbCommand command,
      StatementType statementType,
      DataTableMapping tableMapping)
      : base(row, command, statementType, tableMapping)
    {
    }

    public MagentoCommand GetCommand()
    {
      return (MagentoCommand)base.Command;
    }

    public void SetCommand(MagentoCommand value)
    {
      base.Command = (IDbCommand)value;
    }
  }

  internal class MagentoRowUpdatedArgs : RowUpdatedEventArgs
  {
    public MagentoRowUpdatedArgs(
      DataRow row,
      IDbCommand command,
      StatementType statementType,
      DataTableMapping tableMapping)
      : base(row, command, statementType, tableMapping)
    {
    }

    public MagentoCommand GetCommand()
    {
      return (MagentoCommand)base.Command;
    }
  }
}
