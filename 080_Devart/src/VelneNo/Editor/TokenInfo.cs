/*
 * A caret position that also carries a name, description and category, and copies those three
 * strings from another annotation along with its position when that annotation has them.
 */
namespace VelneNo.Editor
{
	internal class TokenInfo : CaretPosition, ExtendedAnnotation, AnnotationBase
	{
		private string name = string.Empty;

		private string description = string.Empty;

		private string category = string.Empty;

		public TokenInfo(int line, int column, int offset, string name, string description, string category)
			: base(line, column, offset)
		{
			this.name = name;
			this.description = description;
			this.category = category;
		}

		/// <summary>
		/// Starts at line, column and offset zero with empty name, description and category.
		/// </summary>
		public TokenInfo()
			: this(0, 0, 0, string.Empty, string.Empty, string.Empty)
		{
		}

		public override void CopyPositionFrom(AnnotationBase source)
		{
			base.CopyPositionFrom(source);
			// A source that is only an AnnotationBase updates the position and leaves the three
			// strings as they were.
			if ((object)source is ExtendedAnnotation)
			{
				ExtendedAnnotation annotation = (ExtendedAnnotation)(object)source;
				this.SetName(annotation.Name());
				this.SetDescription(annotation.Description());
				this.SetCategory(annotation.Category());
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string Name()
		{
			return name;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetName(string value)
		{
			name = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string Description()
		{
			return description;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetDescription(string value)
		{
			description = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string Category()
		{
			return category;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetCategory(string value)
		{
			category = value;
		}
	}
}
