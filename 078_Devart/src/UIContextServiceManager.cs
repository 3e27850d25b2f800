/*
 * Manages UI contexts for the shell host. The base class creates contexts through CreateContext,
 * which here always yields a CommandUIContext bound to the shell's selection monitor, so
 * activating a context switches the matching shell command UI context. Before cached state is
 * loaded, a fixed set of named contexts is registered. Activation requests first notify any
 * handlers added through AddActivationHandler and then reach the base class, and Initialize also
 * picks up the shared BarManager from the global table.
 */
using System;
using DevExpress.XtraBars;
using Devart.Shell;
using Devart.Shell.Vs;
using Microsoft.VisualStudio.Shell.Interop;

internal class UIContextServiceManager : UIContextsServiceCacheable
{
	private IVsServiceProvider serviceProvider;
	/// <summary>
	/// Receives the context and its requested state on each SetUIContextActive call whose name
	/// resolves to a context.
	/// </summary>
	private event UIContextChangedHandler _setUIContext;

	public UIContextServiceManager(IVsServiceProvider serviceProvider)
	{
		if (serviceProvider == null)
		{
			throw new ArgumentNullException("serviceProvider");
		}

		this.serviceProvider = serviceProvider;
	}

	public override void SetUIContextActive(string contextName, bool active)
	{
		// Handlers run before the base call, so they see the request before the base class applies
		// it; a null name, a lookup that yields null, or having no handlers skips them, but the
		// base call still runs.
		if (_setUIContext != null && contextName != null)
		{
			IUIContext context = uicontexts[contextName];
			if (context != null)
				_setUIContext(context, active);
		}
		base.SetUIContextActive(contextName, active);
	}

	protected override void Initialize()
	{
		// The base setup runs first; the BarManager is then taken from ServiceManager.Globals
		// under the key BarManager and stored in the inherited field.
		base.Initialize();
		
		barManager = (BarManager)ServiceManager.Globals["BarManager"];
	}

	internal override IUIContext CreateContext(UIContextCollection collection, string name, Guid id)
	{
		return new CommandUIContext(id, name, collection, this.serviceProvider);
	}

	public override void LoadFromCache(System.IO.Stream stream)
	{
		// Registration runs before the base class reads the stream, and every call to
		// LoadFromCache repeats it.
		RegisterContexts();
		base.LoadFromCache(stream);
	}

	private void RegisterContexts()
	{
		// Each entry pairs a context name with a fixed GUID built from its parts: a uint, two
		// 16-bit values and eight bytes.
		RegisterUIContext("NotViewSourceMode", new Guid((uint)1903478432, 47421, 4561, 159, 244, 0, 160, 201, 17, 0, 79));
		RegisterUIContext("ClassViewSelectionNamespace", new Guid((uint)1217410659, 41317, 20043, 134, 125, 144, 98, 43, 30, 110, 156));
		RegisterUIContext("ClassViewMultiSelectionNamespaces", new Guid((uint)17802553, 54884, 17858, 189, 40, 124, 54, 242, 170, 168, 22));
		RegisterUIContext("ClassViewSelectionClass", new Guid((uint)3321242776, 20206, 16955, 177, 46, 234, 111, 179, 33, 114, 21));
		RegisterUIContext("ClassViewMultiSelectionClasses", new Guid((uint)1987770645, 29314, 18906, 128, 110, 154, 201, 97, 78, 120, 252));
		RegisterUIContext("ClassViewSelectionMember", new Guid((uint)2942132439, 40812, 18468, 152, 230, 7, 78, 37, 135, 144, 248));
		RegisterUIContext("ClassViewMultiSelectionMembers", new Guid((uint)3295483649, 30243, 19378, 167, 226, 251, 5, 157, 43, 51, 233));
		RegisterUIContext("ClassViewMultiSelectionMixed", new Guid((uint)1591798059, 5053, 18715, 149, 24, 64, 178, 147, 111, 94, 33));
		RegisterUIContext("ClassViewSelectionPhysicalContainer", new Guid((uint)1468100713, 12727, 19770, 139, 44, 129, 149, 235, 125, 33, 111));
		RegisterUIContext("ClassViewMultiSelectionPhysicalContainers", new Guid((uint)3582223370, 14476, 20070, 187, 129, 128, 150, 150, 32, 212, 4));
		RegisterUIContext("ClassViewSelectionHierarchy", new Guid((uint)4053374973, 35950, 18802, 136, 188, 6, 49, 129, 212, 232, 140));
		RegisterUIContext("ClassViewSelectionMemberHierarchy", new Guid((uint)760229289, 25244, 17043, 139, 20, 19, 18, 244, 235, 216, 154));
		RegisterUIContext("ClassViewSelectionSupportsClassDesigner", new Guid((uint)3308947062, 6799, 18035, 145, 71, 9, 163, 231, 213, 108, 218));
		RegisterUIContext("DExploreApplicationObject", new Guid((uint)1671393887, 6957, 18481, 169, 253, 135, 72, 71, 104, 32, 16));
		RegisterUIContext("VSDesignerPackage", new Guid((uint)2374314451, 25181, 17558, 131, 84, 61, 173, 99, 14, 204, 27));
		RegisterUIContext("ServerExpIcon", new Guid((uint)1678733919, 6957, 18481, 169, 253, 135, 72, 71, 104, 32, 16));
		RegisterUIContext("TeamProjectCmdUIContext", new Guid((uint)130715288, 65300, 20062, 156, 77, 149, 156, 8, 27, 94, 71));
		RegisterUIContext("TeamExplorerSharedCmdSet", new Guid((uint)1062878722, 44898, 19475, 141, 138, 165, 104, 236, 174, 35, 139));
		RegisterUIContext("RefactorIcon", new Guid((uint)1568571239, 42559, 18158, 132, 241, 153, 11, 44, 171, 35, 243));
		// SE_MenuGroup and SE_CommandID differ only in the leading uint, by one.
		RegisterUIContext("SE_MenuGroup", new Guid((uint)1959924496, 10990, 4561, 139, 251, 0, 160, 201, 15, 38, 247));
		RegisterUIContext("SE_CommandID", new Guid((uint)1959924497, 10990, 4561, 139, 251, 0, 160, 201, 15, 38, 247));
		RegisterUIContext("AppidSupportsConnectToServer", new Guid((uint)2616656744, 62967, 19935, 140, 210, 251, 39, 251, 224, 189, 156));
		// The entries whose second part is 919 share every part after the leading uint, so that
		// one number alone tells them apart.
		RegisterUIContext("SolutionBuilding", new Guid((uint)2918993504, 919, 4561, 159, 78, 0, 160, 201, 17, 0, 79));
		RegisterUIContext("Debugging", new Guid((uint)2918993505, 919, 4561, 159, 78, 0, 160, 201, 17, 0, 79));
		RegisterUIContext("FullScreenMode", new Guid((uint)2918993506, 919, 4561, 159, 78, 0, 160, 201, 17, 0, 79));
		RegisterUIContext("DesignMode", new Guid((uint)2918993507, 919, 4561, 159, 78, 0, 160, 201, 17, 0, 79));
		RegisterUIContext("NoSolution", new Guid((uint)2918993508, 919, 4561, 159, 78, 0, 160, 201, 17, 0, 79));
		RegisterUIContext("SolutionExists", new Guid((uint)4048776952, 37612, 17468, 158, 215, 253, 173, 241, 80, 218, 130));
		RegisterUIContext("EmptySolution", new Guid((uint)2918993509, 919, 4561, 159, 78, 0, 160, 201, 17, 0, 79));
		RegisterUIContext("SolutionHasSingleProject", new Guid((uint)2918993510, 919, 4561, 159, 78, 0, 160, 201, 17, 0, 79));
		RegisterUIContext("SolutionHasMultipleProjects", new Guid((uint)2473152416, 919, 4561, 159, 78, 0, 160, 201, 17, 0, 79));
		RegisterUIContext("CodeWindow", new Guid((uint)2414010141, 57562, 20158, 157, 92, 65, 93, 64, 228, 135, 181));
		RegisterUIContext("NotBuildingAndNotDebugging", new Guid((uint)1223314048, 61774, 16647, 136, 250, 141, 0, 22, 243, 11, 156));
		RegisterUIContext("SolutionExistsAndNotBuildingAndNotDebugging", new Guid((uint)3504660204, 6995, 19674, 133, 89, 212, 84, 88, 58, 210, 59));
	}

	internal void AddActivationHandler(UIContextChangedHandler invoker)
	{
		// The event is multicast, so adding the same delegate twice makes it run twice per
		// activation until it is removed twice.
		_setUIContext += invoker;
	}

	internal void RemoveActivationHandler(UIContextChangedHandler invoker)
	{
		_setUIContext -= invoker;
	}
}
