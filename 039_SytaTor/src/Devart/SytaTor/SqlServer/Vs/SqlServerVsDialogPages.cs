/*
 * Declares Visual Studio options pages whose content comes from option modules. Each page subclass
 * carries a FormattingGroup attribute naming a page id and a module GUID; the shared base
 * constructor reads that attribute, loads the module through ServiceManager and asks it for the
 * page control. The diagram pages share one module GUID and the InteliSence pages another. The
 * profiler page instead uses OptionsPageControl on the plain VsDialogPage base.
 */
using System;
using System.Runtime.InteropServices;
using Devart.Shell.Vs;
using Devart.Shell;
using Devart.Common;
using Devart.Integration;
using Devart.Shell.Utils;

namespace Devart.SytaTor.SqlServer.Vs
{
	#region Formatting Options

	public class FormattingGroupAttribute : Attribute
	{
		public string PageId;
		public string ModuleId;
		public FormattingGroupAttribute(string pageId, string moduleId)
		{
			this.PageId = pageId;
			this.ModuleId = moduleId;
		}
	}

	public class VsDialogPageEx : VsDialogPage
	{
		public VsDialogPageEx()
		{
			System.Type type = GetType();
			// The lookup includes inherited attributes, so a subclass of an annotated page reuses
			// its attribute; with no attribute, control is not assigned here.
			object[] attributes = type.GetCustomAttributes(typeof(FormattingGroupAttribute), true);
			if (attributes.Length > 0)
			{
				// Only the first attribute found is used.
				FormattingGroupAttribute diagramFormatting = (FormattingGroupAttribute)attributes[0];
				// The module id must parse as a GUID, or the Guid constructor throws
				// FormatException; a loaded module that does not implement IOptionProvider makes
				// the cast throw InvalidCastException.
				IOptionProvider moduleProvider = (IOptionProvider)ServiceManager.Modules.LoadModule(new Guid(diagramFormatting.ModuleId));
				control = moduleProvider.CreateOptionPage(diagramFormatting.PageId);
			}
		}
	}

    #region Diagram Options

    [Guid("F0436DE2-B89D-466c-A70B-0CFC67F14CDC")]
    [FormattingGroup("General", "5FFE733F-EC53-4E23-9A42-016ECD207EBD")]
    public class GeneralDiagramOptionPage : VsDialogPageEx
    {
    }

    [Guid("DA940B61-100C-4576-816C-7929ABD00087")]
    [FormattingGroup("DefaultDocument", "5FFE733F-EC53-4E23-9A42-016ECD207EBD")]
    public class NotationDiagramOptionPage : VsDialogPageEx
    {
    }

    [Guid("9F70E1C1-D1DF-46c9-A478-6F4CF2C387FF")]
    [FormattingGroup("Page", "5FFE733F-EC53-4E23-9A42-016ECD207EBD")]
    public class PageDiagramOptionPage : VsDialogPageEx
    {
    }

    [Guid("6CD1BEDC-C113-47fe-A290-A15AD2B2A394")]
    [FormattingGroup("Print", "5FFE733F-EC53-4E23-9A42-016ECD207EBD")]
    public class PrintDiagramOptionPage : VsDialogPageEx
    {
    }

	#endregion

	#region InteliSence Options

	[Guid("F8FE8A27-761C-4A9E-AA10-EE427854515B")]
	[FormattingGroup("GeneralPOS", "57D9A6F4-C4A9-4E16-8089-BD53B118026A")]
	public class InteliSenceGeneralOptionPage : VsDialogPageEx
	{
	}

    [Guid("D37BDFCB-1660-4E10-B69C-955C71BB6B71")]
    [FormattingGroup("Advanced", "57D9A6F4-C4A9-4E16-8089-BD53B118026A")]
    public class InteliSenceAdvancedOptionPage : VsDialogPageEx
    {
    }

	[Guid("09A0941A-1755-4DF6-B56A-239A37EB8B1B")]
	[FormattingGroup("ListMembers", "57D9A6F4-C4A9-4E16-8089-BD53B118026A")]
	public class InteliSenceListMembersOptionPage : VsDialogPageEx
	{
	}

	[Guid("C0CDD39A-9271-4970-8B4F-CE8D9687066D")]
	[FormattingGroup("Alias", "57D9A6F4-C4A9-4E16-8089-BD53B118026A")]
	public class InteliSenceAliasOptionPage : VsDialogPageEx
	{
	}

	#endregion

	#endregion

	[Guid("E0070A6F-AD5A-4B52-85DA-F8339A6734F3")]
	[OptionsPageControl("EE080012-CD49-43C9-8C94-A8FAFAA1525E", "ProfilerGeneral")]
	public class SqlProfilerOptionPage : VsDialogPage
	{

	}
}
