/*
 * Query-builder action named by QueryBuilderSR.ActionSelectField whose aggregate command is a
 * FieldSelectionCommand created with true.
 */
using Devart.SytaTor;
using Devart.Diagram;
using PxUyK62LoHEkMITWpeb;
using System.Runtime.CompilerServices;

namespace QueryActions
{
	internal class SelectFieldAction : AggregateAction
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public SelectFieldAction(ControllerService e)
			: base(e)
		{
		}

		public override string Name
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return QueryBuilderSR.ActionSelectField;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override Command GetAggregateCommand()
		{
			// The command is created on the first call and the same instance is returned on later
			// calls.
			return this.aggregateCommand ?? (this.aggregateCommand = new FieldSelectionCommand(true));
		}

        private Command aggregateCommand;
	}
}
