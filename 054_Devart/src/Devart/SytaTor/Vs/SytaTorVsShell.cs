/*
 * VsShell subclass that only forwards its init parameters to the base constructor and adds
 * nothing.
 */
using EnvDTE80;
using Devart.Shell.Vs;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

namespace Devart.SytaTor.Vs
{
    public class SytaTorVsShell : VsShell
    {
        public SytaTorVsShell(VsInitParameters parameters) : base(parameters)
        {
        }
    }
}
