using Devart.Diagram;

namespace Devart.SytaTor.QueryBuilder
{
	/// <summary>
	/// Represents a command that toggles a <see cref="IFieldModel.InSelect"/> field of a <see cref="IFieldModel"/> field.
	/// </summary>
	internal class ToggleInSelectCommand : Command
	{
		readonly bool inSelect;

		/// <summary>
		/// Creates a new instance of <b>ToggleInSelectCommand</b>.
		/// </summary>
		public ToggleInSelectCommand(bool inSelect)
		{
			// The value is the target state, fixed at construction; the same instance can be
			// reused safely.
			this.inSelect = inSelect;
		}

		/// <summary>
		/// To which state to toggle <see cref="IFieldModel.InSelect"/> field.
		/// </summary>
		public bool InSelect
		{
			get { return inSelect; }
		}
	}
}
