/*
 * Event data carrying a Windows message and a Handled flag that starts false for handlers to set.
 */
using System.Windows.Forms;

namespace VelneNo.Editor
{
	internal class MessageEventArgs : System.EventArgs
	{
		public Message Message;
		public bool Handled;

		public MessageEventArgs(Message message)
		{
			Message = message;
		}
	}
}
