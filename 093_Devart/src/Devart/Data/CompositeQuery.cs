/*
 * Holds a two-part plan built by QueryRewriter: a primary expression, a list of branch
 * expressions, and the column-name arrays and flags that tell the consumer how to combine them.
 * The constructors fix the primary and create the branch list. Everything else is set afterwards
 * through paired get/set methods.
 */
using System.Collections.Generic;

namespace Devart.Data
{
	internal sealed class CompositeQuery : ExpressionBase
	{
		internal CompositeQuery(ExpressionBase primary)
		{
			this.Primary(primary);
			this.Branches(new List<ExpressionBase>());
		}

		/// <summary>
		/// Chains to the single-argument constructor first, so the branch list exists before the
		/// branch is added.
		/// </summary>
		internal CompositeQuery(ExpressionBase primary, ExpressionBase branch)
			: this(primary)
		{
			this.Branches().Add(branch);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public ExpressionBase Primary()
		{
			return this.primary;
		}
		[System.Runtime.CompilerServices.SpecialName]
		private void Primary(ExpressionBase value)
		{
			this.primary = value;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public List<ExpressionBase> Branches()
		{
			return this.branches;
		}
		[System.Runtime.CompilerServices.SpecialName]
		private void Branches(List<ExpressionBase> value)
		{
			this.branches = value;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public string[] SelectColumns()
		{
			return this.selectColumns;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void SelectColumns(string[] value)
		{
			this.selectColumns = value;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public string[] KeyColumns()
		{
			return this.keyColumns;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void KeyColumns(string[] value)
		{
			this.keyColumns = value;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public bool IsMultiValued()
		{
			return this.isMultiValued;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void IsMultiValued(bool value)
		{
			this.isMultiValued = value;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public bool RequiresIdFilter()
		{
			return this.requiresIdFilter;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void RequiresIdFilter(bool value)
		{
			this.requiresIdFilter = value;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public bool IsKeyed()
		{
			return this.isKeyed;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void IsKeyed(bool value)
		{
			this.isKeyed = value;
		}
		private ExpressionBase primary;
		private List<ExpressionBase> branches;
		private string[] selectColumns;
		/// <summary>
		/// QueryRewriter fills this with the object's field names, leaving out virtual foreign-key
		/// fields for related objects.
		/// </summary>
		private string[] keyColumns;
		private bool isMultiValued;
		private bool requiresIdFilter;
		private bool isKeyed;
	}
}
