/*
 * Attribute carrying one name string, set at construction and read back through Name.
 */
namespace Devart.Common
{
	using System;

	internal class NameAttribute : System.Attribute
	{
		private string name;

		public NameAttribute(string name)
		{ 
			this.name = name;
		}

		public string Name
		{
			get
			{
				return name;
			}
		}
	}
}
