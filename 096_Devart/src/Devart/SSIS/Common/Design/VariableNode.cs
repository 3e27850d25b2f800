/*
 * Represents a package variable as a design-time node. Its type, system flag and description are
 * shown read-only in a property grid, and its node kind is hidden.
 */
using System;
using System.ComponentModel;
using Devart.SSIS.Common.Design;
namespace Devart.SSIS.Common.Design {
    internal class VariableNode : ObjectNode {
        /// <summary>
        /// The type is a TypeCode, so it is one of the framework's primitive type codes rather than
        /// a database type name string.
        /// </summary>
        public VariableNode(string name, TypeCode datatype, bool system, string description) {
            Name = name;
            DataType = datatype;
            SystemVariable = system;
            Description = description;
        }
        [Browsable(false)]
        public override ObjectNodeType Type => ObjectNodeType.Variable;

        [ReadOnly(true)]
        public TypeCode DataType { get; set; }
        [ReadOnly(true)]
        public bool SystemVariable { get; set; }
        [ReadOnly(true)]
        public string Description { get; set; }

    }
}
