using System.ComponentModel;
using System.Drawing;
using VelneNo.Syntax;

namespace VelneNo.Editor
{
	/// <summary>
	/// Stores the selection settings of an editor and transfers them to and from the editor.
	/// </summary>
	internal class ElementBinding
	{
		#region Variables

		/// <summary>
		/// While null, every property reads and writes only its backing field; once set, reads go
		/// to the controller and writes go to both.
		/// </summary>
		private TextSelectionController controller = null;
		private Rectangle bounds;
		private SelectionType selection;
		private DisplayKind displayKind = Defaults.DefaultPrintFlags;
		/// <summary>
		/// The four color fields hold color names as text, converted through ColorText when passed
		/// to or from the controller.
		/// </summary>
		private string caption = Defaults.SelectedTextColor.Name;
		private string tooltip = Defaults.SelectionColor.Name;
		private string label = Defaults.InactiveTitleTextColor.Name;
		private string hint = Defaults.InactiveTitleColor.Name;

		#endregion Variables

		#region Construction
		/// <summary>
		/// Creates an empty instance
		/// </summary>
		public ElementBinding()
		{
		}

		/// <summary>
		/// Creates an instance for the specified selection controller.
		/// The controller is held but not copied.
		/// </summary>
		public ElementBinding(TextSelectionController tabbedEditControlBase) : this()
		{
			controller = tabbedEditControlBase;
		}
		#endregion

		#region Methods

		/// <summary>
		/// Saves the properties of the control.
		/// </summary>
		public virtual void LoadFromHost()
		{
			// Without an attached controller there is nothing to read, so the stored values stay
			// as they are.
			if (controller == null)
				return ;
			bounds = Bounds;
			selection = Selection;
			displayKind = DisplayKind;
			caption = Caption;
			tooltip = Tooltip;
			label = Label;
			hint = Hint;
		}

		/// <summary>
		/// Sets the properties from the class into the control.
		/// </summary>
		public virtual void PushToHost(TextSelectionController host)
		{
			// Attaching first makes every assignment below forward to this controller as well as
			// to the fields.
			controller = host;
			Bounds = bounds;
			Selection = selection;
			DisplayKind = displayKind;
			Caption = caption;
			Tooltip = tooltip;
			Label = label;
			Hint = hint;
		}
		#endregion

		#region Properties

		/// <summary>
		/// Sets or gets the selection rectangle of the control.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public Rectangle Bounds
		{
			get
			{
				if (controller == null)
					// If no controller is attached, this class is meant to be an independent storage
					return bounds;
				return controller.GetSelectionRectangle();
			}
			[System.Runtime.CompilerServices.SpecialName]
			set
			{
				bounds = value;
				if (controller != null)
					controller.SetSelectionRectangle(value);
			}
		}

		/// <summary>
		/// Sets or gets the selection type of the control.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public SelectionType Selection
		{
			get
			{
				if (controller == null)
					// If no controller is attached, this class is meant to be an independent storage
					return selection;
				return controller.GetSelectionType();
			}
			[System.Runtime.CompilerServices.SpecialName]
			set
			{
				selection = value;
				if (controller != null)
					controller.SetSelectionType(value);
			}
		}

		/// <summary>
		/// Sets or gets the edit options of the control.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public DisplayKind DisplayKind
		{
			get
			{
				if (controller == null)
					// If no controller is attached, this class is meant to be an independent storage
					return displayKind;
				return controller.GetEditOptions();
			}
			[System.Runtime.CompilerServices.SpecialName]
			set
			{
				displayKind = value;
				if (controller != null)
					controller.SetEditOptions(value);
			}
		}

		/// <summary>
		/// Sets or gets the back color of the control as text.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public string Caption
		{
			get
			{
				if (controller == null)
					// If no controller is attached, this class is meant to be an independent storage
					return caption;
				// The controller's back color is turned into text with ColorText, so this value
				// can be stored as a string.
				return ColorText.ColorToText(controller.GetBackColor());
			}
			[System.Runtime.CompilerServices.SpecialName]
			set
			{
				caption = value;
				// The text is stored as given and parsed only when a controller is attached.
				if (controller != null)
					controller.SetBackColor(ColorText.ParseColor(value));
			}
		}

		/// <summary>
		/// Sets or gets the fore color of the control as text.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public string Tooltip
		{
			get
			{
				if (controller == null)
					// If no controller is attached, this class is meant to be an independent storage
					return tooltip;
				return ColorText.ColorToText(controller.GetForeColor());
			}
			[System.Runtime.CompilerServices.SpecialName]
			set
			{
				tooltip = value;
				if (controller != null)
					controller.SetForeColor(ColorText.ParseColor(value));
			}
		}

		/// <summary>
		/// Sets or gets the caret color of the control as text.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public string Label
		{
			get
			{
				if (controller == null)
					// If no controller is attached, this class is meant to be an independent storage
					return label;
				return ColorText.ColorToText(controller.GetCaretColor());
			}
			[System.Runtime.CompilerServices.SpecialName]
			set
			{
				label = value;
				if (controller != null)
					controller.SetCaretColor(ColorText.ParseColor(value));
			}
		}

		/// <summary>
		/// Sets or gets the line color of the control as text.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public string Hint
		{
			get
			{
				if (controller == null)
					// If no controller is attached, this class is meant to be an independent storage
					return hint;
				return ColorText.ColorToText(controller.GetLineColor());
			}
			[System.Runtime.CompilerServices.SpecialName]
			set
			{
				hint = value;
				if (controller != null)
					controller.SetLineColor(ColorText.ParseColor(value));
			}
		}

		#endregion Properties
	}
}
