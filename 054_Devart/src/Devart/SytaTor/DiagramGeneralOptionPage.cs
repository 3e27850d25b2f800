/*
 * Options dialog page that shows the DiagramGeneralOptions control, named in its
 * OptionsPageControl attribute.
 */
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Shell;
namespace Devart.SytaTor
{
	[Guid("F0436DE2-B89D-466c-A70B-0CFC67F14CDC")]
    [OptionsPageControl(typeof(DiagramGeneralOptions))]
	public class DiagramGeneralOptionPage : VsDialogPage
	{
	}
}
