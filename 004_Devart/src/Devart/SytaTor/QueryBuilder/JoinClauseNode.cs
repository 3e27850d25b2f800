/*
 * Join conditions are edited as criteria clauses whose default operation is "Equality", both for
 * new nodes and for every column in a join filter column collection. Extra operands are accepted
 * only when the node's operation is a comparison operator, and node labels come from
 * JoinFilterControlLabelInfo.
 */
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.DXErrorProvider;
using DevExpress.XtraEditors.Mask;
using DevExpress.XtraEditors.Popup;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.Registrator;
using DevExpress.XtraEditors.ViewInfo;
using DevExpress.LegacyFiltering;
using DevExpress.Data.Filtering;
using Devart.SytaTor.LanguageService.StatementExpressions;
using Devart.Shell;
using BinaryOperator = DevExpress.Data.Filtering.BinaryOperator;
using Devart.Windows.Forms.XtraEditors;
using Devart.SytaTor.LanguageService;

namespace Devart.SytaTor.QueryBuilder
{
	using ClauseType = DevExpress.LegacyFiltering.ClauseType;
	public class JoinClauseNode : CriteriaClauseNode
	{
		public JoinClauseNode(SelectStatement statement) { }

		public override bool IsOperationActionAllowed
		{
			get { return true; }
		}

		public override bool ValidateAdditionalOperandsFunction(Operators operators)
		{
			return operators.IsComparisonOperator(Operation.ToString());
		}

		public override int LastElementIndex
		{
			get
			{
				// The owner control must be a CriteriaEditorControl, since its statement supplies
				// the operator table; any other owner makes this cast throw.
				if (((CriteriaEditorControl)this.OwnerControl).Statement.Operators.IsComparisonOperator(Operation.ToString()))
				{
					// For a comparison operator the last index counts every additional operand,
					// e.g. 3 base elements and 2 additional operands give index 4.
					return this.BaseElementsNumber + this.AdditionalOperands.Count - 1;
				}
				return base.LastElementIndex;
			}
		}

		protected override ClauseType CreateClauseType()
		{
			return new CriteriaClauseType("Equality");
		}

		protected override FilterControlLabelInfo CreateLabelInfo()
		{
			return new JoinFilterControlLabelInfo(this);
		}
	}

	public class JoinFilterColumnCollection : DataColumnInfoFilterColumnCollection
	{
		public JoinFilterColumnCollection(object dataSource)
			: base(dataSource)
		{ }

		public override ClauseType GetDefaultOperation(OperandProperty operandProperty)
		{
			return new CriteriaClauseType("Equality");
		}

		public override OperandProperty CreateDefaultProperty(FilterColumn column)
		{
			// The default operand names no column, so it is not tied to the column passed in.
			return new OperandProperty(string.Empty);
		}
	}
}
