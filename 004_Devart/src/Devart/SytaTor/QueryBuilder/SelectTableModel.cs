/*
 * Table model that adds an optional alias, which becomes its identifier and its editable text.
 */
namespace Devart.SytaTor.QueryBuilder
{
	using System.ComponentModel;
	using Devart.Diagram;

	public class SelectTableModel : SimpleTableModel, ITextModel
	{
		private string alias;

		protected internal SelectTableModel()
		{
		}

		public SelectTableModel(bool init) : base(init)
		{
		}

		[Browsable(false)]
		public override string Identifier
		{
			// A table named Orders with alias o yields o, and an empty or null alias falls back to
			// Orders. The setter discards any assigned value.
			get { return string.IsNullOrEmpty(Alias) ? TableName : Alias; }
			set { }
		}

		[DefaultValue("")]
		public string Alias
		{
			get { return alias; }
			set
			{
				BeginUpdate(new ModelChange("Alias", alias, value));
				alias = value;
				EndUpdate();
			}
		}

		string ITextModel.Text
		{
			get { return Alias; }
			set { Alias = value; }
		}
	}
}
