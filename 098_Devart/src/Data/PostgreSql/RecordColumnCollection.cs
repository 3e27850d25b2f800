/*
 * Ordered list of a composite type's columns, with lookup by position or by case-insensitive name.
 */
using System;

namespace Devart.Data.PostgreSql
{
  using System.Collections;
  using System.Reflection;
  
  using Devart.Common;

	[System.Reflection.DefaultMember("Item")]
	internal sealed class RecordColumnCollection : System.Collections.CollectionBase 
	{
		internal RecordColumnCollection()
		{
		}

		/// <summary>
		/// Tries the name as given and then uppercased. An unknown name throws
		/// InvalidOperationException.
		/// </summary>
		public RecordColumn GetField(string name)
		{
			RecordColumn field = FindColumnExact(name);
			if (field == null)    
				field = FindColumnExact(name.ToUpper());
			if (field == null)
				throw new InvalidOperationException();
			return field;
		}

		internal RecordColumn FindColumnExact(string name)
		{
			// Despite the method's name, the comparison ignores case under the current culture.
			foreach (RecordColumn p in InnerList)
				if (string.Compare(p.GetName(), name, StringComparison.CurrentCultureIgnoreCase) == 0)					
					return p;
			return null;
		}

		
		internal void Add(RecordColumn field)
		{
			InnerList.Add(field);
		}
		
		public RecordColumn GetField(int fieldNum)
		{
			return (RecordColumn)InnerList[fieldNum];
		}
	} 


}//Devart.Data.PostgreSql namespace
