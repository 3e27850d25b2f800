#pragma warning disable 1591

namespace ComparisonStates
{
	using Devart.SytaTor;
	using Devart.SytaTor.Comparison.Data;
	using Devart.SytaTor.Compare;
	
	
	/// <summary>
	/// Holds a pair of compared objects and their comparison state.
	/// </summary>
	internal class ComparisonPair
	{
		
		private IDbObject source;
		
		private IDbObject target;
		
		private ComparisonState state;
		
		private bool ignoreState;
		
		/// <summary>
		/// Initializes a new instance of the <see cref="ComparisonPair"/> class.
		/// </summary>
		/// <param name="obj">The <see cref="IComparisonObject"/> to copy the objects and state from.</param>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public ComparisonPair(IComparisonObject obj)
		{
			// Only references are taken here. A later change to obj does not reach this pair,
			// while changes made inside the shared objects do.
			this.source = obj.Source;
			this.target = obj.Target;
			this.state = obj.State;
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="ComparisonPair"/> class.
		/// </summary>
		/// <param name="obj">The <see cref="IComparisonObject"/> to copy the objects and state from.</param>
		/// <param name="ignoreState">The value of the ignore state flag.</param>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public ComparisonPair(IComparisonObject obj, bool ignoreState) : 
				this(obj)
		{
			// The ignore flag can only be set at construction; with the one-argument constructor
			// it stays false.
			this.SetIgnoreState(ignoreState);
		}
		
		/// <summary>
		/// Swaps the source and target objects and reverses the comparison state accordingly.
		/// </summary>
		/// <param name="comparisonObject">The <see cref="ComparisonPair"/> to swap.</param>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static void FlipComparison(ComparisonPair comparisonObject)
		{
			// The objects are exchanged before the state is looked at, so the switch depends only
			// on the old state.
			IDbObject temp = comparisonObject.GetSource();
			comparisonObject.SetSource(comparisonObject.GetTarget());
			comparisonObject.SetTarget(temp);
			// SourceOnly and TargetOnly are exchanged. Any other state, Identical and Different
			// too, is kept as it is. The ignore flag is never touched.
			switch (comparisonObject.GetState()) {
				case ComparisonState.TargetOnly:
					comparisonObject.SetState(ComparisonState.SourceOnly);
					return;
				case ComparisonState.SourceOnly:
					comparisonObject.SetState(ComparisonState.TargetOnly);
					return;
				default:
					return;
			}
		}
		
		/// <summary>
		/// Gets the source object.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public IDbObject GetSource()
		{
			return this.source;
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void SetSource(IDbObject value)
		{
			this.source = value;
		}
		
		/// <summary>
		/// Gets the target object.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public IDbObject GetTarget()
		{
			return this.target;
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void SetTarget(IDbObject value)
		{
			this.target = value;
		}
		
		/// <summary>
		/// Gets the state of compared objects.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public ComparisonState GetState()
		{
			return this.state;
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void SetState(ComparisonState value)
		{
			this.state = value;
		}
		
		/// <summary>
		/// Gets the ignore state flag.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool GetIgnoreState()
		{
			return this.ignoreState;
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void SetIgnoreState(bool value)
		{
			this.ignoreState = value;
		}
	}
}

#pragma warning restore 1591
