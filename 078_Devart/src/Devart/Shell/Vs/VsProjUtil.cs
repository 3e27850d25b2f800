using System;
using EnvDTE;
using Microsoft.VisualStudio.Shell.Interop;
using System.Runtime.InteropServices;

namespace Devart.Shell.Vs
{
	public sealed class VsProjUtil
	{
		private const uint VSITEMID_ROOT = 0xFFFFFFFE;

		public static IProject Hier2Proj(IVsHierarchy hier)
		{
			if (hier == null)
				return null;
			object obj;
			hier.GetProperty(VSITEMID_ROOT, -4011, out obj);
			return obj as IProject;
		}

		public static INode HierItemId2Node(IVsHierarchy hierarchy, UInt32 itemId)
		{
			if (hierarchy == null)
				return null;

			object obj;
			hierarchy.GetProperty(itemId, -4012, out obj);

			return obj as INode;
		}
		public static bool Node2HierItemId(INode node, out IVsUIHierarchy hierarchy, out UInt32 itemId, IServiceProvider sp)
		{
			hierarchy = null;
			itemId = UInt32.MaxValue;
			if (node == null)
				return false;

			// Looking for ItemId we have to solve 2 problems:
			// 1. we need correct IVsHierarchy
			// 2. we need correct ItemId
			// Option 1
			// For each project we use command SPECIAL1 to let it search for node
			// if node found we get correct IVsHierarchy and corect ItemId
			// if node not found - specail1 return wrong ItemId

			IVsSolution vsSolution = sp.GetService(typeof(SVsSolution)) as IVsSolution;

			IntPtr pNode = Marshal.GetIUnknownForObject(node);
			try
			{
			Guid guidProjKind = Guid.Empty;

			IEnumHierarchies hierEnum = null;
			vsSolution.GetProjectEnum((uint)__VSENUMPROJFLAGS.EPF_ALLPROJECTS, ref guidProjKind, out hierEnum);
			uint hierCount;
			IVsHierarchy[] hierArray = new IVsHierarchy[1];
			guidProjKind = CommandSet.SpecialCommandGroup;

			hierEnum.Reset();
			while (hierEnum.Next(1, hierArray, out hierCount) >= 0)
			{
				if (hierCount != 1) break; // no more added

				hierarchy = hierArray[0] as IVsUIHierarchy;
				if (hierarchy != null)
				{
					// option 1 - IVsHierarchy and ItemId Solution Folders
					var uResult = hierarchy.ExecCommand(unchecked((uint)pNode.ToInt64()),
						ref guidProjKind, CommandSet.CmdIdSpecial1, 0, IntPtr.Zero, IntPtr.Zero);

					itemId = (uint)uResult;

					// need to check these conditions, because of bug in SPF1?
					if ((itemId > 0x4000 && itemId < 0x80000000) || itemId == VSITEMID_ROOT)
					{
						break; // found some propper ItemId for this node just stop
					}
					hierarchy = null;
				}
			}

			}
			finally
			{
			// Releases the reference added by GetIUnknownForObject.
			Marshal.Release(pNode);
			}

			// The result is true whenever itemId was changed, even when the last hierarchy was
			// rejected, so callers should check that hierarchy is non-null.
			return itemId != UInt32.MaxValue;
		}

		public static IVsHierarchy Proj2Hier(IProject project, IServiceProvider sp)
		{
			if (project == null)
				return null;

			// The node is taken from the project's first child, and its hierarchy stands for the
			// project.
			INode child = project.GetChild(null, 0);
			if (child == null)
				return null;

			UInt32 itemid; IVsUIHierarchy h;
			Node2HierItemId(child, out h, out itemid, sp);
			return h;
		}
	}
}
