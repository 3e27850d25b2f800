/*
 * Holds Db2RowError items built from a DB2 provider error collection. FromDb2Errors copies the
 * message, SQL state, row number and native error of each DB2Error in order. It returns an empty
 * list when its argument is null or of any other type. The DefaultMember attribute names Item,
 * which casts an entry of the inner list by index.
 */
using System;
using IBM.Data.DB2;

namespace Devart.Data.DB2
{
	[System.Reflection.DefaultMember("Item")]
	internal class DB2ErrorList : System.Collections.CollectionBase
	{
		#region Properties
		public Db2RowError Item(int Index) 
		{
			return (Db2RowError)this.InnerList[Index];
		}
		#endregion Properties
		#region Methods
		public void CopyTo(Array Array, int Index)
		{
			this.InnerList.CopyTo(Array, Index);
		}
		public void CopyTo(Db2RowError[] Array, int Index)
		{
			this.CopyTo((Array)Array, Index);
		}
		internal void Add(Db2RowError Error) 
		{
			this.InnerList.Add(Error);
		}
		static internal DB2ErrorList FromDb2Errors(object collection) 
		{
			IBM.Data.DB2.DB2ErrorCollection src = collection as IBM.Data.DB2.DB2ErrorCollection;
			DB2ErrorList result = new DB2ErrorList();
			if(src != null) 
			{
				foreach(IBM.Data.DB2.DB2Error item in src)
				{
					result.Add(new Db2RowError(item.Message, item.SQLState, item.RowNumber, item.NativeError));
				}
			}
			return result;
		}
		#endregion Methods
	}
}
