/*
 * Attribute that splits a backslash-separated list of radio values into a dictionary mapping each
 * value to an optional resource string, taken from binding entries of the form value, backslash,
 * resource.
 */
using System;
using System.Collections.Generic;

namespace Devart.SytaTor
{
    public class RadioAttribute: Attribute
	{
		const char ESCAPE_CHAR = '\\';
		private Dictionary<string, string> values = new Dictionary<string, string>();
		Type designerClassType;

		public RadioAttribute(Type srClassType, string values) : this(srClassType, values, null) {}

		public RadioAttribute(Type srClassType, string values, params string[] bindingValues) 
		{
			this.designerClassType = srClassType;
			ParseRadioValues(values.Split(ESCAPE_CHAR), bindingValues);
		}

		public Type ResourceClassType{
			get { return this.designerClassType; }
		}

		public Dictionary<string, string> Values
		{
			get { return this.values; }
		}

		/// <summary>
		/// The first binding whose part before the backslash equals the value wins, and values with
		/// no match map to null; for "A\B" with binding "B\x", A maps to null and B to x. A
		/// duplicate value makes Add throw, and a matching binding with no backslash throws on
		/// s[1].
		/// </summary>
		private void ParseRadioValues(string[] values, string[] resources)
		{
			foreach (string value in values)
			{
				string resource = null;
				if (resources != null)
				{
					foreach (string res in resources)
					{
						string[] s = res.Split(ESCAPE_CHAR);
						if (value == s[0])
						{
							resource = s[1];
							break;
						}
					}
				}
				this.values.Add(value, resource);
			}
		}
	}
}
