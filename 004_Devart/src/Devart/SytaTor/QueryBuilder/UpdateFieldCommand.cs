using Devart.Diagram;

namespace Devart.SytaTor.QueryBuilder
{
	/// <summary>
	/// Represents a command that updates a field of a table-shape.
	/// </summary>
	/// <remarks>
	/// Arguments of <see cref="Command"/> will be updated name, location and size of current field.
	/// </remarks>
	internal class UpdateFieldCommand : Command
	{
		readonly IFieldModel origin;

		/// <summary>
		/// Constructs a new <see cref="UpdateFieldCommand"/> instance.
		/// </summary>
		public UpdateFieldCommand(IFieldModel origin)
		{
			// Stored as given; a null origin is not rejected here.
			this.origin = origin;
		}

		/// <summary>
		/// Origin (parent) of this field model .
		/// </summary>
		public IFieldModel Origin
		{
			get
			{
				return origin;
			}
		}
	}
}
