/*
 * Event data pairing a piece of text with a flag saying whether it is selected.
 */
namespace VelneNo.Editor
{
	internal class TextEventArgs : System.EventArgs
	{
		public string Text;
		public bool IsSelected;

		public TextEventArgs(string text, bool isSelected)
		{
			Text = text;
			IsSelected = isSelected;
		}
	}
}
