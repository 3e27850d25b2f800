/*
 * A node that describes a variable by name, data type, system flag and description. Its Type
 * always reports l.d, and the attributes hide that property and mark the others read-only in a
 * property grid.
 */
using System;
using System.ComponentModel;

namespace Devart.SSIS.Common.Design
{
	internal class VariableNode : m
	{
		public VariableNode(string name, TypeCode datatype, bool system, string description)
		{
			base.Name = name;
			this.DataType = datatype;
			this.SystemVariable = system;
			this.Description = description;
		}

		[Browsable(false)]
		public override l Type
		{
			get
			{
				return l.d;
			}
		}

		[ReadOnly(true)]
		public TypeCode DataType { get; set; }

		[ReadOnly(true)]
		public bool SystemVariable { get; set; }

		[ReadOnly(true)]
		public string Description { get; set; }
	}
}
