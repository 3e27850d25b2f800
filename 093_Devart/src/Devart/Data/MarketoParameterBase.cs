/*
 * Provides the provider's parameter base. It has an input-only direction, a DbType that is either
 * set explicitly or inferred from the value, and two byte flags. Clone copies the standard and
 * private settings, then lets subclasses copy their own through CopyExtraState.
 */
using System;

using System.Data;

using System.Data.Common;

using Devart.Common;


namespace Devart.Data

{

	#region DbParameter
	
	
	internal abstract class MarketoParameterBase : DbParameterBase, ICloneable

	{
        private byte _versionFlag;

        private byte _nullMappingFlag;

        private int _providerType;


		#region CloneCache

		public object Clone()

		{

			// The copy is created from the runtime type, so each subclass needs a public
			// parameterless constructor.
			MarketoParameterBase result = (MarketoParameterBase)Activator.CreateInstance(this.GetType());

			result._providerType = _providerType;

			result._nullMappingFlag = _nullMappingFlag;

			result._versionFlag = _versionFlag;

			result.ParameterName = ParameterName; 

			result.Size = Size;

			result.Direction = Direction;

			result.Value = Value;

			result.SourceColumn = SourceColumn;

			result.SourceVersion = SourceVersion;

			result.SourceColumnNullMapping = SourceColumnNullMapping;

			CopyExtraState(result);

			return result;

		}


		/// <summary>
		/// Called last in Clone; a subclass overrides it to copy fields of its own.
		/// </summary>
		protected virtual void CopyExtraState(MarketoParameterBase copy)

		{

		}


		#endregion CloneCache


        public MarketoParameterBase()
        {
            // -1 marks the type as unset, so DbType is inferred from Value until it is assigned.
            _providerType = -1;
		}


		public override ParameterDirection Direction

		{

			get { return ParameterDirection.Input;  }

			// Any direction other than Input throws NotSupportedException, and the getter always
			// reports Input.
			set { if (value != ParameterDirection.Input) throw new NotSupportedException(); base.Direction = value; } 

		}


		/// If got value - return DbType of value type. Else DbType.String.

		public override DbType DbType

		{

			get 
			{
                if (_providerType != -1)
				    return (DbType)_providerType;
                else
                    return (Value == null || Value == DBNull.Value) ? DbType.String : DbTypeMapper.GetDbType(Value.GetType());
			}
			
			set { _providerType = (int)value; }

		}


        public byte NullMappingFlag
        {
            get { return _nullMappingFlag; }
            set { _nullMappingFlag = value; }
        }


        public byte VersionFlag
        {
            get { return _versionFlag; }
            set { _versionFlag = value; }
        }


        /// <summary>
        /// Resets the type to unset, so DbType is again inferred from the current value.
        /// </summary>
        public override void ResetDbType() { _providerType = -1; } 


		public override string ToString() { return ParameterName; }

	}
	
	
	#endregion DbParameter
}
