/*
 * Represents one named project configuration owned by a VsProjCfgProvider, which renames it
 * through the Name setter; the name also serves as canonical and display name. get_CfgType routes
 * a requested interface id to the deployable, buildable or debuggable hook, or to GetCfgObject for
 * any other id. It then returns the interface obtained by QueryInterface. The three role hooks
 * return null by default, so those roles report E_NOTIMPL until a subclass supplies objects. Most
 * remaining members also return E_NOTIMPL, and the debug launch members refuse.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.OLE.Interop;
using MSXML;

namespace Devart.Shell.Vs
{	
	public class VsProjConfig : IVsProjectCfg2, IVsDebuggableProjectCfg2
	{
	
		// fields
		protected VsProjCfgProvider provider;
		protected string			name = String.Empty;
		
		// ctor-s
		public VsProjConfig(VsProjCfgProvider provider, string name)
		{
			this.provider = provider;
			this.name = name;
		}
	
		// properties
		public virtual string Name
		{
			get { return name; }
			set { name = value; }
		}
	
		/// <summary>
		/// Copy cofiguration from configuration cfg/
		/// </summary>
		/// <param name="cfg">Configuration, from which copy.</param>
		/// <returns></returns>
		public bool Copy(VsProjConfig cfg)
		{
			return true;			
		}
	
		// methods //////////////////////////////////////////////////////////////
	
		public virtual object GetCfgObject(Guid iid)
		{
			return this;
		}
	
		/// <summary>
		/// These are role hooks for subclasses; a null result makes get_CfgType and
		/// get_BuildableProjectCfg report E_NOTIMPL.
		/// </summary>
		public virtual IVsBuildableProjectCfg GetBuildableObj()
		{
			return null;
		}
	
		public virtual IVsDeployableProjectCfg GetDeployableObj()
		{
			return null;
		}
	
		public virtual IVsDebuggableProjectCfg GetDebuggableObj()
		{
			return null;
		}

		public int EnumOutputs(out IVsEnumOutputs ppIVsEnumOutputs)
		{
			ppIVsEnumOutputs = null;
			return VSConstants.E_NOTIMPL;
		}

		public int get_BuildableProjectCfg(out IVsBuildableProjectCfg ppIVsBuildableProjectCfg)
		{
			ppIVsBuildableProjectCfg = GetBuildableObj();
			if (null != ppIVsBuildableProjectCfg)
			{
				return VSConstants.S_OK;
			}
			return VSConstants.E_NOTIMPL;
		}

		public int get_CanonicalName(out string pbstrCanonicalName)
		{
			pbstrCanonicalName = this.Name;
			return VSConstants.S_OK;
		}

		public int get_CfgType(ref Guid iidCfg, out IntPtr ppCfg)
		{
			Object obj = null;
			// Both the plain and the 2 variant of each role interface map to the same hook.
			if(iidCfg == typeof(IVsDeployableProjectCfg).GUID ||
				iidCfg == typeof(IVsDeployableProjectCfg2).GUID)
				obj = GetDeployableObj();
			else if(iidCfg == typeof(IVsBuildableProjectCfg).GUID ||
				iidCfg == typeof(IVsBuildableProjectCfg2).GUID)
				obj = GetBuildableObj();
			else if(iidCfg == typeof(IVsDebuggableProjectCfg).GUID ||
				iidCfg == typeof(IVsDebuggableProjectCfg2).GUID)
				obj = GetDebuggableObj();
			else
				obj = GetCfgObject(iidCfg);

			if(obj == null)
			{
				ppCfg = IntPtr.Zero;
				return VSConstants.E_NOTIMPL;
			}
			// The temporary reference from GetIUnknownForObject is released after the query, so
			// the caller owns only ppCfg. The QueryInterface result, such as E_NOINTERFACE, is
			// returned as is.
			IntPtr pCfg = Marshal.GetIUnknownForObject(obj);
			int hr = Marshal.QueryInterface(pCfg,ref iidCfg, out ppCfg);
			Marshal.Release(pCfg);
			return hr;
		}

		public int get_DisplayName(out string pbstrDisplayName)
		{
			pbstrDisplayName = name;
			return VSConstants.S_OK;
		}

		public int get_IsDebugOnly(out int pfIsDebugOnly)
		{
			pfIsDebugOnly = 0;
			return VSConstants.E_NOTIMPL;
		}

		public int get_IsPackaged(out int pfIsPackaged)
		{
			pfIsPackaged = 0;
			return VSConstants.E_NOTIMPL;
		}

		public int get_IsPrivate(out int pfPrivate)
		{
			pfPrivate = 0;
			return VSConstants.E_NOTIMPL;
		}

		public int get_IsReleaseOnly(out int pfIsReleaseOnly)
		{
			pfIsReleaseOnly = 0;
			return VSConstants.E_NOTIMPL;
		}

		public int get_IsSpecifyingOutputSupported(out int pfIsSpecifyingOutputSupported)
		{
			pfIsSpecifyingOutputSupported = 0;
			return VSConstants.E_NOTIMPL;
		}

		/// <summary>
		/// The caller must pass a pcActual array with at least one element, which is set to zero.
		/// </summary>
		public int get_OutputGroups(uint celt, IVsOutputGroup[] rgpcfg, uint[] pcActual)
		{
			pcActual[0] = 0;
			return VSConstants.E_NOTIMPL;
		}

		public int get_Platform(out Guid pguidPlatform)
		{
			pguidPlatform = Guid.Empty;
			return VSConstants.E_NOTIMPL;
		}

		public int get_ProjectCfgProvider(out IVsProjectCfgProvider ppIVsProjectCfgProvider)
		{
			ppIVsProjectCfgProvider = null;
			return VSConstants.E_NOTIMPL;
		}

		public int get_RootURL(out string pbstrRootURL)
		{
			pbstrRootURL = String.Empty;
			return VSConstants.E_NOTIMPL;
		}

		public int get_TargetCodePage(out uint puiTargetCodePage)
		{
			puiTargetCodePage = 0;
			return VSConstants.E_NOTIMPL;
		}

		public int get_UpdateSequenceNumber(ULARGE_INTEGER[] puliUSN)
		{
			return VSConstants.E_NOTIMPL;
		}

		public int get_VirtualRoot(out string pbstrVRoot)
		{
			pbstrVRoot = String.Empty;
			return VSConstants.E_NOTIMPL;
		}

		public int OpenOutput(string szOutputCanonicalName, out IVsOutput ppIVsOutput)
		{
			ppIVsOutput = null;
			return VSConstants.E_NOTIMPL;
		}
		
		public int OpenOutputGroup(string szCanonicalName, out IVsOutputGroup ppIVsOutputGroup)
		{
			ppIVsOutputGroup = null;
			return VSConstants.E_NOTIMPL;
		}

		public int OutputsRequireAppRoot(out int pfRequiresAppRoot)
		{
			pfRequiresAppRoot = 0;
			return VSConstants.E_NOTIMPL;
		}

		/// <summary>
		/// Debug launching is refused in every form, and QueryDebugLaunch also reports that
		/// launching is not possible.
		/// </summary>
		public int DebugLaunch(uint grfLaunch)
		{
			return VSConstants.E_FAIL;
		}

		public int OnBeforeDebugLaunch(uint grfLaunch)
		{
			return VSConstants.E_FAIL;
		}

		public int QueryDebugLaunch(uint grfLaunch, out int pfCanLaunch)
		{
			pfCanLaunch = 0;
			return 1; //by default false
		}
	}
}
