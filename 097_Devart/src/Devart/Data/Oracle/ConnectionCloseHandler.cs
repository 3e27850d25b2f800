using Devart.Common;

namespace Devart.Data.Oracle
{
	/// <summary>
	/// Closes an OracleConnection when operation 101 arrives.
	/// </summary>
	internal class ConnectionCloseHandler : OperationHandler
	{
		internal const int CloseOperation = 101;

		protected override bool HandleOperation(int id, object target, int operation, object argument)
		{
			if (operation == ConnectionCloseHandler.CloseOperation)
			{
				((OracleConnection)target).Close();
				// False is returned after closing; other operations go to the base handler.
				return false;
			}
			return base.HandleOperation(id, target, operation, argument);
		}
	}
}
