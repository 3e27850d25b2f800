/*
 * Common base for the attribute control builders. It keeps the component container, the owning
 * control and the model given at construction. Each subclass must add its control either to a
 * table cell or to the end of a flow panel.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace Devart.SytaTor.UI.CommandLineSettingsEditor.Views
{
	internal abstract class CmdControlBuilder<TModel> : ControlBuilder, IControlBuilder
	{
		private readonly IContainer container;
		private readonly ContainerControl owner;
		private readonly TModel model;

		protected CmdControlBuilder(IContainer container, ContainerControl owner, TModel model)
		{
			this.container = container;
			this.owner = owner;
			this.model = model;
		}

		protected IContainer Container
		{
			get { return container; }
		}

		protected ContainerControl Owner
		{
			get { return owner; }
		}

		protected TModel Model
		{
			get { return model; }
		}

		public abstract void AddTo(TableLayoutPanel panel, int column, int row);

		public abstract void AddTo(FlowLayoutPanel panel);
	}
}
