/*
 * Pairs a task stage with a progress number, and orders values by stage first and by progress
 * second. For IConvertible the struct acts as its Progress integer and forwards each numeric
 * conversion to Int32's own. The exception is ToString(provider), which returns the stage's text
 * instead.
 */
using System;
using System.Configuration;
using System.Runtime.CompilerServices;

namespace TaskProgress {
	internal struct ProgressValue : 
		IComparable
		, IConvertible
	{
		private Stages.TaskStage stage;
		private int progress;
		
		/// <summary>
		/// this() zero-fills both fields, so instance methods can be called on the struct before
		/// each field is assigned.
		/// </summary>
		[MethodImpl (MethodImplOptions.NoInlining)]
		public ProgressValue (Stages.TaskStage stage, int progress) : this ()
		{
			this.SetStage (stage);
			this.Progress = progress;
		}
		
		[MethodImpl (MethodImplOptions.NoInlining)]
		public Stages.TaskStage GetStage ()
		{
			return this.stage;
		}
		
		[MethodImpl (MethodImplOptions.NoInlining)]
		public void SetStage (Stages.TaskStage value)
		{
			this.stage = value;
		}
		
		/// <summary>
		/// The setter stores any value unchecked; the range 1 to 100 applies only where
		/// System.Configuration validation reads this attribute.
		/// </summary>
		[IntegerValidator (MinValue=1, MaxValue=100)]
		public int Progress {
			[MethodImpl (MethodImplOptions.NoInlining)]
			get { return this.progress; }
			[MethodImpl (MethodImplOptions.NoInlining)]
			set { this.progress = value; }
		}
		
		[MethodImpl (MethodImplOptions.NoInlining)]
		public int CompareTo (object obj)
		{
			int i;
			Stages.TaskStage currentStage;
			int num;
			// A null obj, or an object of another type, gives an empty nullable, and the method
			// then returns 1, ranking this value after it.
			ProgressValue? other = obj as ProgressValue?;
			if (other.HasValue) {
				currentStage = this.GetStage ();
				// Progress is compared only when the stages tie: (same stage, 50) against (same
				// stage, 70) gives a negative result, while differing stages decide the order
				// whatever the progress.
				i = currentStage.CompareTo (other.Value.GetStage ());
				if (i != 0) {
					num = i;
				} else {
					int item = this.Progress;
					num = item.CompareTo (other.Value.Progress);
				}
			} else {
				num = 1;
			}
			return num;
		}
		
		[MethodImpl (MethodImplOptions.NoInlining)]
		public TypeCode GetTypeCode ()
		{
			// Progress is an int, so this is always TypeCode.Int32.
			return this.Progress.GetTypeCode ();
		}
		
		[MethodImpl (MethodImplOptions.NoInlining)]
		public bool ToBoolean (IFormatProvider provider)
		{
			// True whenever Progress is not 0.
			return ((IConvertible)(int)this.Progress).ToBoolean (provider);
		}
		
		[MethodImpl (MethodImplOptions.NoInlining)]
		public byte ToByte (IFormatProvider provider)
		{
			// Int32's conversions check range: a value outside 0 to 255 throws OverflowException
			// here, and the narrow and unsigned conversions below do the same for their own
			// ranges.
			return ((IConvertible)(int)this.Progress).ToByte (provider);
		}
		
		[MethodImpl (MethodImplOptions.NoInlining)]
		public char ToChar (IFormatProvider provider)
		{
			return ((IConvertible)(int)this.Progress).ToChar (provider);
		}
		
		[MethodImpl (MethodImplOptions.NoInlining)]
		public DateTime ToDateTime (IFormatProvider provider)
		{
			// Int32 has no DateTime conversion, so this throws InvalidCastException.
			return ((IConvertible)(int)this.Progress).ToDateTime (provider);
		}
		
		[MethodImpl (MethodImplOptions.NoInlining)]
		public decimal ToDecimal (IFormatProvider provider)
		{
			return ((IConvertible)(int)this.Progress).ToDecimal (provider);
		}
		
		[MethodImpl (MethodImplOptions.NoInlining)]
		public double ToDouble (IFormatProvider provider)
		{
			return ((IConvertible)(int)this.Progress).ToDouble (provider);
		}
		
		[MethodImpl (MethodImplOptions.NoInlining)]
		public short ToInt16 (IFormatProvider provider)
		{
			return ((IConvertible)(int)this.Progress).ToInt16 (provider);
		}
		
		[MethodImpl (MethodImplOptions.NoInlining)]
		public int ToInt32 (IFormatProvider provider)
		{
			return ((IConvertible)(int)this.Progress).ToInt32 (provider);
		}
		
		[MethodImpl (MethodImplOptions.NoInlining)]
		public long ToInt64 (IFormatProvider provider)
		{
			return ((IConvertible)(int)this.Progress).ToInt64 (provider);
		}
		
		[MethodImpl (MethodImplOptions.NoInlining)]
		public sbyte ToSByte (IFormatProvider provider)
		{
			return ((IConvertible)(int)this.Progress).ToSByte (provider);
		}
		
		[MethodImpl (MethodImplOptions.NoInlining)]
		public float ToSingle (IFormatProvider provider)
		{
			return ((IConvertible)(int)this.Progress).ToSingle (provider);
		}
		
		[MethodImpl (MethodImplOptions.NoInlining)]
		public string ToString (IFormatProvider provider)
		{
			// Unlike the numeric conversions, this text comes from the stage, not from Progress.
			Stages.TaskStage currentStage = this.GetStage ();
			return currentStage.ToString (provider);
		}
		
		[MethodImpl (MethodImplOptions.NoInlining)]
		public object ToType (Type conversionType, IFormatProvider provider)
		{
			// Int32's ToType converts to the requested type, throwing InvalidCastException where
			// no conversion exists.
			return ((IConvertible)(int)this.Progress).ToType (conversionType, provider);
		}
		
		[MethodImpl (MethodImplOptions.NoInlining)]
		public ushort ToUInt16 (IFormatProvider provider)
		{
			return ((IConvertible)(int)this.Progress).ToUInt16 (provider);
		}
		
		[MethodImpl (MethodImplOptions.NoInlining)]
		public uint ToUInt32 (IFormatProvider provider)
		{
			return ((IConvertible)(int)this.Progress).ToUInt32 (provider);
		}
		
		[MethodImpl (MethodImplOptions.NoInlining)]
		public ulong ToUInt64 (IFormatProvider provider)
		{
			return ((IConvertible)(int)this.Progress).ToUInt64 (provider);
		}
	}
}
