#region Using directives

using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia;

#endregion
namespace gp
{
	/// <summary>
	/// Adds the action chosen for a cell to the common cell context.
	/// </summary>
	internal class CellActionArgs : CellArgs
	{
		private TreeCellAction action;

		/// <summary>
		/// Creates a new instance of the <see cref="CellActionArgs"/> class.
		/// </summary>
		public CellActionArgs(KVr parent)
			: base(parent)
		{
		}

		#region Public properties
		public TreeCellAction Action
		{
			get
			{
				return this.action;
			}
			set
			{
				this.action = value;
			}
		}
		#endregion
	}
}
