using System;

namespace Devart.SytaTor
{
	/// <summary>
	/// Provides methods to measure the time spent in a particular scope (method, constructor or any other code block scope).
	/// </summary>
	/// <example>
	/// <code>
	/// using (new PerformanceHandle(delegate(int time) { ...operations with measured time }))
	/// {
	///   ...operations to measure
	/// }
	/// </code>
	/// </example>
	public class PerformanceHandle : IDisposable
	{
		private readonly Action<int> _outMeasure;
		private readonly int _start;

		/// <summary>
		/// Initializes a new instance of the <see cref='PerformanceHandle'/> class.
		/// </summary>
		/// <param name="outMeasure">The delegate which will be called on the instance Dispose, 
		/// provides the time measured in milliseconds as a parameter.</param>
		public PerformanceHandle(Action<int> outMeasure)
		{
			// A null delegate turns measuring into a no-op.
			_outMeasure = outMeasure;
			if (outMeasure != null)
				_start = Environment.TickCount;
		}

		/// <summary>
		/// Stops the measurement and returns the time for which the operations lasted.
		/// </summary>
		public void Dispose()
		{
			if (_outMeasure != null)
			{
				// TickCount is an int, so it goes negative after about 24.9 days; the long and the
				// correction below keep the difference right across one wrap.
				long end = Environment.TickCount;
				if (end < _start)
					end += 4294967296L; //tick count wraps around every 2^32 milliseconds
				// Only one wrap can be corrected, so spans of 2^31 ms or more cannot be reported.
				_outMeasure((int)(end - _start));
			}
		}
	}
}
