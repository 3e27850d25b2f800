/*
 * Declares a design-state enum with explicit values 0 to 3 and an event handler delegate whose
 * argument type is j.
 */
using System.Windows.Forms;
using System.Resources;

using Microsoft.SqlServer.Dts.Pipeline.Wrapper;

namespace Devart.SSIS.Common.Design
{
	internal enum DesignState
	{
		Value0 = 0,
		Value1 = 1,
		Value2 = 2,
		Value3 = 3,
	}

	internal delegate void DesignEventHandler(object sender, j e);
}
