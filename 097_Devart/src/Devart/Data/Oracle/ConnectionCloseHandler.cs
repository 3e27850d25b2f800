using Devart.Common;

namespace Devart.Data.Oracle
{
	/// <summary>
	/// Closes an OracleConnection when operation 101 arrives (a subscriber registered under key 101).
	/// </summary>
	internal class ConnectionCloseHandler : WeakSubscriberList
	{
		internal const int CloseOperation = 101;

		protected override bool HandleNotification(int id, object target, int operation, object argument)
		{
			if (operation == ConnectionCloseHandler.CloseOperation)
			{
				((OracleConnection)target).Close();
				// False is returned after closing; other operations go to the base handler.
				return false;
			}
			return base.HandleNotification(id, target, operation, argument);
		}
	}
}
