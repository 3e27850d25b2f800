using System.ComponentModel;
using System.Drawing;
using System.Xml.Serialization;

namespace Devart.Shell.Compare
{
	/// <summary>
	/// Class, that contains Devart Shell Compare configuration options.
	/// </summary>
	public class CompareOptions : CompareOptionsBase
	{
		/// <summary>
		/// Each colour starts at its shared default, so a fresh instance equals another fresh one
		/// under Equals.
		/// </summary>
		private Color FModifiedColor = DefaultColors.DefaultModifiedBlockColor;
		private Color FMissingColor = DefaultColors.DefaultMissingBlockColor;
		private Color FNewColor = DefaultColors.DefaultNewBlockColor;
		private Color FMovedColor = DefaultColors.DefaultMovedBlockColor;
		/// <summary>
		/// Shared by all instances and filled on first use by ColorConverter.
		/// </summary>
		private static TypeConverter FColorConverter;

		/// <summary>
		/// Initializes a new instance of <see cref="CompareOptions"/> class.
		/// </summary>
		public CompareOptions()
		{
		}

		/// <summary>
		/// Color of Modified text block in Unit Text Editor.
		/// </summary>
		[XmlIgnore]
		public Color ModifiedColor
		{
			get { return FModifiedColor; }
			set
			{
				// Setting the same colour raises no change, which keeps Equals from seeing a
				// difference.
				if (FModifiedColor != value)
				{
					FModifiedColor = value;
					OnOptionChanged();
				}
			}
		}

		/// <summary>
		/// Color of Missing text block in Unit Text Editor.
		/// </summary>
		[XmlIgnore]
		public Color MissingColor
		{
			get { return FMissingColor; }
			set
			{
				if (FMissingColor != value)
				{
					FMissingColor = value;
					OnOptionChanged();
				}
			}
		}

		/// <summary>
		/// Color of New text block in Unit Text Editor.
		/// </summary>
		[XmlIgnore]
		public Color NewColor
		{
			get { return FNewColor; }
			set
			{
				if (FNewColor != value)
				{
					FNewColor = value;
					OnOptionChanged();
				}
			}
		}

		/// <summary>
		/// Color of Moved text block in Unit Text Editor.
		/// </summary>
		[XmlIgnore]
		public Color MovedColor
		{
			get { return FMovedColor; }
			set
			{
				if (FMovedColor != value)
				{
					FMovedColor = value;
					OnOptionChanged();
				}
			}
		}

		/// <summary>
		/// Color of Modified text block in Unit Text Editor as string.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public string ModifiedColorEx
		{
			get { return ColorConverter.ConvertToInvariantString(ModifiedColor); }
			// The cast throws if the converter yields no Color; a failed parse of the string also
			// throws from the converter.
			set { ModifiedColor = (Color)ColorConverter.ConvertFromInvariantString(value); }
		}

		/// <summary>
		/// Color of Missing text block in Unit Text Editor as string.
		/// </summary>
		public string MissingColorEx
		{
			// String form in invariant culture, so stored values read back the same on any machine
			// locale.
			get { return ColorConverter.ConvertToInvariantString(MissingColor); }
			set { MissingColor = (Color)ColorConverter.ConvertFromInvariantString(value); }
		}

		/// <summary>
		/// Color of New text block in Unit Text Editor as string.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public string NewColorEx
		{
			get { return ColorConverter.ConvertToInvariantString(NewColor); }
			set { NewColor = (Color)ColorConverter.ConvertFromInvariantString(value); }
		}

		/// <summary>
		/// Color of Moved text block in Unit Text Editor as string.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public string MovedColorEx
		{
			get { return ColorConverter.ConvertToInvariantString(MovedColor); }
			set { MovedColor = (Color)ColorConverter.ConvertFromInvariantString(value); }
		}

		private static TypeConverter ColorConverter
		{
			get
			{
				// Lazy and unlocked; two threads may each create a converter, and the last one
				// written is kept.
				if (FColorConverter == null)
				{
					FColorConverter = TypeDescriptor.GetConverter(typeof(Color));
				}
				return FColorConverter;
			}
		}

		/// <summary>
		/// Assigns properties from <paramref name="other"/> object.
		/// </summary>
		/// <param name="other"></param>
		protected override void AssignInternal(CompareOptionsBase other)
		{
			// Base fields go first so that all changes land in the one update opened by Assign.
			base.AssignInternal(other);
			var options = other as CompareOptions;
			// Colours are copied only from another CompareOptions; any other subclass leaves them
			// as they are.
			if (options != null)
			{
				MissingColor = options.MissingColor;
				ModifiedColor = options.ModifiedColor;
				MovedColor = options.MovedColor;
				NewColor = options.NewColor;
			}
		}
	}
}
