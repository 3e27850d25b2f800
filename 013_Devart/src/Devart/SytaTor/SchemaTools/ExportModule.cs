/*
 * Tells the shell integration which types to export: a list holding only A8DG.w8Wx.
 */
using System;
using System.Collections.Generic;
using Devart.Shell.Integration;
using Devart.Shell.Integration.Interfaces;

namespace Devart.SytaTor.SchemaTools
{
	public class ExportModule : IExportModule
	{
		public IEnumerable<Type> GetExports()
		{
			return new List<Type>() { typeof(A8DG.w8Wx) };
		}
	}
}
