/*
 * Abstract base for SQL nodes that act as query inputs, giving each an alias and a Scoped flag.
 */
using Devart.Data.Expressions;
using System;

namespace Devart.Data.Expressions
{
	[System.Diagnostics.DebuggerDisplay("{Type} : {Alias}")]
	internal abstract class SqlInput : SqlNode
	{
		internal SqlInput(SqlNodeType type)
			: base(type)
		{
		}

		internal string Alias;
		internal bool Scoped;
	}
}
