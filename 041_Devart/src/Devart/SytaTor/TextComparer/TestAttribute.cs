using System;
using System.Diagnostics.CodeAnalysis;

namespace Devart.SytaTor.TextComparer
{
	#region class TestAttribute
	/// <summary>
	/// using to test methods
	/// </summary>
	[ExcludeFromCodeCoverage]
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Interface | AttributeTargets.Delegate)]
	internal sealed class TestAttribute : System.Attribute
	{
		/// <summary>
		/// Get or set performance_test
		/// </summary>
		public bool PerformanceTest;
		/// <summary>
		/// Get or set unit_test
		/// </summary>
		public bool UnitTest;
	}
	#endregion
}
