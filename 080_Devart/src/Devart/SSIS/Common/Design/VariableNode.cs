/*
 * Read-only schema-tree entry for a variable, holding its name, type code, system flag and
 * description, with Type fixed at DesignState.Validated and hidden from browsing.
 */
namespace Devart.SSIS.Common.Design
{
	using System;
	using System.Drawing.Design;
	using System.ComponentModel;
	using System.Windows.Forms.Design;

	internal class VariableNode : SchemaNode
	{
        #region Constructor

		public VariableNode(string name, TypeCode datatype, bool system, string description)
		{
			Name = name;
			DataType = datatype;
			SystemVariable = system;
			Description = description;
		}
		
		#endregion

		#region Properties

		[Browsable(false)]
		public override DesignState Type
		{
			get { return DesignState.Validated; }
		}

		/// <summary>
		/// ReadOnly only stops editing in a property grid; code can still set these values.
		/// </summary>
		[ReadOnly(true)]
		public TypeCode DataType { get; set; }

		[ReadOnly(true)]
		public bool SystemVariable { get; set; }

		[ReadOnly(true)]
		public string Description { get; set; }

		#endregion
	}
}
