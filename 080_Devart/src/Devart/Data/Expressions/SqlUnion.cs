/*
 * Represents a union of two SQL inputs as a node in the expression tree, holding the union kind
 * and the left and right operands, and passes visitors and rewriters to their VisitUnion method.
 */
using System.Linq.Expressions;
using Devart.Data.Internal.Parser;
using Antlr.Runtime;
namespace Devart.Data.Expressions {
	internal sealed class SqlUnion : SqlInput {
		internal SqlUnionType UnionType;
		internal SqlInput Left;
		internal SqlInput Right;

		internal SqlUnion() : base(SqlNodeType.Union) {
		}

		/// <summary>
		/// Copies alias, scope and union kind, and clones each non-null operand; a null side stays
		/// null.
		/// </summary>
		public override object Clone() {
			SqlUnion union = new SqlUnion();
			union.Alias = Alias;
			union.Scoped = Scoped;
			union.UnionType = UnionType;
			if (Left != null) union.Left = (SqlInput)Left.Clone();
			if (Right != null) union.Right = (SqlInput)Right.Clone();
			return union;
		}

		internal override SqlNode Accept(SqlRewriter visitor) {
			return visitor.VisitUnion(this);
		}
		internal override void Accept(SqlVisitor visitor) {
			visitor.VisitUnion(this);
		}
	}
}
