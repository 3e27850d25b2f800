/*
 * Abstract base for objects that place their content either into one cell of a table layout panel
 * or into a flow layout panel. It stores the component container, owning control and scheme value
 * given at construction, and subclasses read them through the protected getters.
 */
using System.Windows.Forms;

namespace SytaTor.UI
{
	internal abstract class ColumnSchemeBase<TScheme> : ITableLayoutScheme, IFlowLayoutScheme
	{
		private readonly System.ComponentModel.IContainer components;

		private readonly ContainerControl owner;

		private readonly TScheme scheme;

		protected System.ComponentModel.IContainer GetComponents()
		{
			return components;
		}

		protected ContainerControl GetOwner()
		{
			return owner;
		}

		protected TScheme GetScheme()
		{
			return scheme;
		}

		protected ColumnSchemeBase(System.ComponentModel.IContainer components, ContainerControl owner, TScheme scheme)
		{
			this.components = components;
			this.owner = owner;
			this.scheme = scheme;
		}

		public abstract void AddToLayout(TableLayoutPanel panel, int column, int row);

		public abstract void AddToLayout(FlowLayoutPanel panel);
	}
}
