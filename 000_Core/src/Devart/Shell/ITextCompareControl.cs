using System.Windows.Forms;

namespace Devart.Shell
{
	/// <summary>
	/// A view that shows two texts side by side with their differences (042's TextCompareView, or
	/// the window of an external merge tool), as the text compare service makes it.
	/// </summary>
	public interface ITextCompareControl
	{
		/// <summary>Places the view in the owner.</summary>
		void Create(IWin32Window owner);

		/// <summary>Shows the two texts and compares them with the options of the group (IgnoreCase, IgnoreWhiteSpace...), when given.</summary>
		void SetTexts(string left, string right, IOptionGroup options);

		bool ReadOnly { get; set; }

		bool ShowDifferences { get; set; }

		TextCompareControlProperties Capabilities { get; }

		bool WordWrap { get; set; }

		bool ShowLineNumbers { get; set; }

		bool ShowWhiteSpaces { get; set; }

		TextCompareControlType ActiveEditorType { get; }

		FontSize FontValue { get; set; }

		event TextComparePropertyChangedEventHandler PropertyChanged;
	}
}
