using System;
using System.Collections.Generic;
using Devart.SytaTor;
using Devart.SytaTor.SchemaTools.CopyDatabase;

namespace tD
{
  /// <summary>Represents the options used in a copy engine.</summary>
  class CopyDatabaseModel
  {
		private IDataConnectionSupport sourceConnection;

		private IDataConnectionSupport targetConnection;

		/// <summary>
		/// Must be set before copying; the copier reads MaxParallelCopying and the schema export
		/// options from here.
		/// </summary>
		private CopyDatabaseOptions options;

		private List<CopyDatabaseItemModel> items;

		public CopyDatabaseModel()
		{
			this.SetItems(new List<CopyDatabaseItemModel>());
			return;
		}
		
		public IDataConnectionSupport SourceConnection
		{
			get
			{
				return sourceConnection;
			}
			set
			{
				sourceConnection = value;
			}
		}
		
		public IDataConnectionSupport TargetConnection
		{
			get
			{
				return targetConnection;
			}
			set
			{
				targetConnection = value;
			}
		}
		
		public CopyDatabaseOptions Options
		{
			get
			{
				return options;
			}
			set
			{
                options = value;
			}
		}
		
		public List<CopyDatabaseItemModel> GetItems()
		{
			return items;
		}
		
		public void SetItems(List<CopyDatabaseItemModel> value)
		{
			items = value;
		}
  }

  /// <summary>Represents the copying state and progress of a database item.</summary>
  internal struct CopyProgress : System.IComparable, System.IConvertible
  {
    private kkY state;
    private int progress;

    /// <summary>  Initializes a new instance of the <see cref="T:tD.CopyProgress" /> structure.</summary>
    /// <param name="state">The state of the database item.</param>
    /// <param name="progress">The copying progress (percentage).</param>
    public CopyProgress(kkY state, int progress)
    {
      this.SetState(state);
      this.Progress = progress;
    }

    /// <summary>Gets the state of a database item.</summary>
    /// <returns>The state of the database item.</returns>
    public readonly kkY GetState()
    {
      return this.state;
    }

    /// <summary>Sets the state of a database item.</summary>
    /// <param name="value">The new state of the database item.</param>
    public void SetState(kkY value)
    {
      this.state = value;
    }

    /// <summary>Gets or sets the copying progress (percentage).</summary>
    /// <value>The copying progress (percentage).</value>
    [System.Configuration.IntegerValidator(MinValue = 1, MaxValue = 100)]
    public int Progress
    {
      readonly get
      {
        return this.progress;
      }
      set
      {
        this.progress = value;
      }
    }

    /// <summary>Compares the state and progress of database items.</summary>
    /// <param name="obj">An object to compare with this instance.</param>
    /// <returns>
    /// A signed number indicating the relative values of this instance and
    /// the <paramref name="obj" /> parameter; greater than zero when
    /// <paramref name="obj" /> is not a <see cref="CopyProgress" />.
    /// </returns>
    public int CompareTo(object obj)
    {
      // A null or a non-CopyProgress object sorts before this instance.
      CopyProgress? other = obj as CopyProgress?;
      if (!other.HasValue)
      {
        return 1;
      }
      kkY currentState;
      currentState = this.GetState();
      // Orders by state first, then by percentage within the same state.
      int num = currentState.CompareTo((object) other.Value.GetState());
      if (num != 0)
      {
        return num;
      }
      return this.Progress.CompareTo(other.Value.Progress);
    }

    /// <summary>
    /// Every conversion except ToString delegates to the percentage.
    /// </summary>
    public TypeCode GetTypeCode()
    {
      return this.Progress.GetTypeCode();
    }

    public bool ToBoolean(IFormatProvider provider)
    {
      return ((IConvertible) this.Progress).ToBoolean(provider);
    }

    public byte ToByte(IFormatProvider provider)
    {
      return ((IConvertible) this.Progress).ToByte(provider);
    }

    public char ToChar(IFormatProvider provider)
    {
      return ((IConvertible) this.Progress).ToChar(provider);
    }

    public DateTime ToDateTime(IFormatProvider provider)
    {
      return ((IConvertible) this.Progress).ToDateTime(provider);
    }

    public Decimal ToDecimal(IFormatProvider provider)
    {
      return ((IConvertible) this.Progress).ToDecimal(provider);
    }

    public double ToDouble(IFormatProvider provider)
    {
      return ((IConvertible) this.Progress).ToDouble(provider);
    }

    public short ToInt16(IFormatProvider provider)
    {
      return ((IConvertible) this.Progress).ToInt16(provider);
    }

    public int ToInt32(IFormatProvider provider)
    {
      return ((IConvertible) this.Progress).ToInt32(provider);
    }

    public long ToInt64(IFormatProvider provider)
    {
      return ((IConvertible) this.Progress).ToInt64(provider);
    }

    public sbyte ToSByte(IFormatProvider provider)
    {
      return ((IConvertible) this.Progress).ToSByte(provider);
    }

    public float ToSingle(IFormatProvider provider)
    {
      return ((IConvertible) this.Progress).ToSingle(provider);
    }

    /// <summary>
    /// Formats the state rather than the percentage.
    /// </summary>
    public string ToString(IFormatProvider provider)
    {
      return this.GetState().ToString(provider);
    }

    public object ToType(Type conversionType, IFormatProvider provider)
    {
      return ((IConvertible) this.Progress).ToType(conversionType, provider);
    }

    public ushort ToUInt16(IFormatProvider provider)
    {
      return ((IConvertible) this.Progress).ToUInt16(provider);
    }

    public uint ToUInt32(IFormatProvider provider)
    {
      return ((IConvertible) this.Progress).ToUInt32(provider);
    }

    public ulong ToUInt64(IFormatProvider provider)
    {
      return ((IConvertible) this.Progress).ToUInt64(provider);
    }
  }
}
