/*
 * Extends a snippet literal with a type string. Clone builds a new SnippetObject from id, tooltip,
 * default value and type, then copies positions through CopyTo.
 */
using System;

namespace Devart.SytaTor.ZalbeLia
{
	public class SnippetObject : SnippetLiteral
	{
		private string type;

		[System.Runtime.CompilerServices.MethodImpl(
			System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public SnippetObject(string id, string tooltip, string defaultValue, string type)
			: base(id, tooltip, defaultValue)
		{
			// Stored as given; unlike the default value, null or empty is not replaced.
			this.type = type;
		}

		public string Type
		{
			[System.Runtime.CompilerServices.MethodImpl(
				System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return type; }
		}

		[System.Runtime.CompilerServices.MethodImpl(
			System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override object Clone()
		{
			// Building a SnippetObject here, not calling base.Clone, keeps the type value and the
			// runtime class in the copy.
			SnippetObject obj = new SnippetObject(this.Id, this.Tooltip, this.DefaultValue, this.type);
			CopyTo(obj);
			return obj;
		}
	}
}
