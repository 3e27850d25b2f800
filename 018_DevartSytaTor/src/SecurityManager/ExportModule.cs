/*
 * Lists the types this module exports to the shell integration layer: GetExports returns a new
 * list whose only entry is SecurityManagerPackage.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Devart.Shell.Integration;
using Devart.Shell.Integration.Interfaces;
using Devart.Shell.UI.Tree;

using Devart.SytaTor;
using Devart.SytaTor.Utils;

using Devart.SytaTor.SecurityManager;

namespace Devart.SytaTor.SecurityManager
{
	public class ExportModule : IExportModule
	{
		#region IExportModule Members

		public IEnumerable<Type> GetExports()
		{
			List<Type> exports = new List<Type>();
			exports.Add(typeof(SecurityManagerPackage));
			return exports;
		}

		#endregion
	}
}
