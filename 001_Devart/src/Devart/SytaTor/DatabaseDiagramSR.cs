using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;

namespace Devart.SytaTor
{
	[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
	[DebuggerNonUserCode]
	internal partial class DatabaseDiagramSR
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal DatabaseDiagramSR()
		{
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		internal static ResourceManager ResourceManager
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (ReferenceEquals(DatabaseDiagramSR.resourceMan, null))
				{
					ResourceManager resourceManager = new ResourceManager("Devart.SytaTor.DatabaseDiagramSR", typeof(DatabaseDiagramSR).Assembly);
					DatabaseDiagramSR.resourceMan = resourceManager;
				}
				return DatabaseDiagramSR.resourceMan;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		internal static CultureInfo Culture
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.resourceCulture;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				DatabaseDiagramSR.resourceCulture = value;
			}
		}

		internal static string ActChooseImage
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("ActChooseImage", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string ActCollapseCompartments
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("ActCollapseCompartments", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string ActDbObjectEdit
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("ActDbObjectEdit", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string ActDelete
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("ActDelete", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string ActDropObject
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("ActDropObject", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string ActEditColor
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("ActEditColor", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string ActExpandCompartments
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("ActExpandCompartments", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string ActInsertContainer
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("ActInsertContainer", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string ActInsertFunction
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("ActInsertFunction", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string ActInsertImage
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("ActInsertImage", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string ActInsertModel
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("ActInsertModel", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string ActInsertNote
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("ActInsertNote", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string ActInsertProcedure
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("ActInsertProcedure", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string ActInsertStamp
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("ActInsertStamp", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string ActInsertTable
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("ActInsertTable", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string ActInsertView
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("ActInsertView", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string ActSelectAll
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("ActSelectAll", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string ActSetHyperlink
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("ActSetHyperlink", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string ActShowComment
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("ActShowComment", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string ActShowProperties
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("ActShowProperties", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string ActSynchronizeOutline
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("ActSynchronizeOutline", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string AddNewCmdText
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("AddNewCmdText", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string AddNewCmdToolTip
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("AddNewCmdToolTip", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string AllFileFilter
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("AllFileFilter", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string AllPictureFileFilter
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("AllPictureFileFilter", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string BitmapFileFilter
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("BitmapFileFilter", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string CannotChangeConnectionForNonEmptyDbDiagram
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("CannotChangeConnectionForNonEmptyDbDiagram", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string ChooseImageCmdText
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("ChooseImageCmdText", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string ChooseImageCmdToolTip
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("ChooseImageCmdToolTip", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string CollapseHint
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("CollapseHint", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string ColorBlueCmdText
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("ColorBlueCmdText", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string ColorBlueCmdToolTip
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("ColorBlueCmdToolTip", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string ColorChoiceCmdText
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("ColorChoiceCmdText", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string ColorChoiceCmdToolTip
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("ColorChoiceCmdToolTip", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string ColorCustomCmdText
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("ColorCustomCmdText", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string ColorCustomCmdToolTip
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("ColorCustomCmdToolTip", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string ColorCyanCmdText
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("ColorCyanCmdText", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string ColorCyanCmdToolTip
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("ColorCyanCmdToolTip", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string ColorGrayCmdText
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("ColorGrayCmdText", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string ColorGrayCmdToolTip
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("ColorGrayCmdToolTip", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string ColorGreenCmdText
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("ColorGreenCmdText", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string ColorGreenCmdToolTip
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("ColorGreenCmdToolTip", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string ColorOrangeCmdText
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("ColorOrangeCmdText", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string ColorOrangeCmdToolTip
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("ColorOrangeCmdToolTip", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string ColorPurpleCmdText
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("ColorPurpleCmdText", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string ColorPurpleCmdToolTip
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("ColorPurpleCmdToolTip", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string ColorRedCmdText
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("ColorRedCmdText", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string ColorRedCmdToolTip
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("ColorRedCmdToolTip", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string ColorWhiteCmdText
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("ColorWhiteCmdText", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string ColorWhiteCmdToolTip
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("ColorWhiteCmdToolTip", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string ColorYellowCmdText
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("ColorYellowCmdText", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string ColorYellowCmdToolTip
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("ColorYellowCmdToolTip", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string ConstraintsCompartment
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("ConstraintsCompartment", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string ContainerToolCmdText
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("ContainerToolCmdText", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string ContainerToolCmdToolTip
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("ContainerToolCmdToolTip", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string ContextDbDiagram
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("ContextDbDiagram", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string ConvertToForeignKeyCmdText
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("ConvertToForeignKeyCmdText", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string ConvertToForeignKeyCmdToolTip
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("ConvertToForeignKeyCmdToolTip", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string CreateVirtualRelation
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("CreateVirtualRelation", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string DatabaseDdlCmdText
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("DatabaseDdlCmdText", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string DatabaseDdlCmdToolTip
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("DatabaseDdlCmdToolTip", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string DatabaseDiagramFileFilter
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("DatabaseDiagramFileFilter", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string DatabaseDiagramItem
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("DatabaseDiagramItem", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string DatabaseDiagramItemDescription
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("DatabaseDiagramItemDescription", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string DDContainerModelDescription
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("DDContainerModelDescription", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string DdlCommentEmptyText
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("DdlCommentEmptyText", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string DdlCommentModelDescription
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("DdlCommentModelDescription", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string DefaultContainerName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("DefaultContainerName", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string DefaultOptions
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("DefaultOptions", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string DefaultSkin
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("DefaultSkin", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string DeleteCmdText
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("DeleteCmdText", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string DeleteCmdToolTip
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("DeleteCmdToolTip", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string DragFromExplorer
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("DragFromExplorer", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string DropErrorQuestion
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("DropErrorQuestion", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string EditVirtualRelationCmdText
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("EditVirtualRelationCmdText", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string EditVirtualRelationCmdToolTip
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("EditVirtualRelationCmdToolTip", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string EmfFileFilter
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("EmfFileFilter", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string EmptyContainerNode
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("EmptyContainerNode", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string EmptyImageNode
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("EmptyImageNode", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string EmptyNoteNode
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("EmptyNoteNode", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string EmptyStampNode
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("EmptyStampNode", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string ErCannotBeDescibed
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("ErCannotBeDescibed", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string ErMissed
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("ErMissed", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string ExAttemptToCreateColumnModelWithoutParentModel
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("ExAttemptToCreateColumnModelWithoutParentModel", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string ExAttemptToCreateConstraintModelWithoutParentModel
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("ExAttemptToCreateConstraintModelWithoutParentModel", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string ExAttemptToCreateIndexModelWithoutParentModel
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("ExAttemptToCreateIndexModelWithoutParentModel", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string ExAttemptToCreateParameterModelWithoutParentModel
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("ExAttemptToCreateParameterModelWithoutParentModel", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string ExAttemptToCreateTriggerModelWithoutParentModel
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("ExAttemptToCreateTriggerModelWithoutParentModel", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string ExCannotProcessQueuedChangesInUpdates
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("ExCannotProcessQueuedChangesInUpdates", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string ExCannotSynchronizeOutlineWithMultipleSelection
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("ExCannotSynchronizeOutlineWithMultipleSelection", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string ExDbObjectRenameNotSupportedInUpdates
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("ExDbObjectRenameNotSupportedInUpdates", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string ExDuplicateChildMappingInfoFound
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("ExDuplicateChildMappingInfoFound", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string ExDuplicateParentRealtionMappingFound
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("ExDuplicateParentRealtionMappingFound", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string ExDuplicateRealtionInfoFound
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("ExDuplicateRealtionInfoFound", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string ExInvalidColumnParent
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("ExInvalidColumnParent", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string ExInvalidConstraintParent
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("ExInvalidConstraintParent", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string ExInvalidDbdFile
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("ExInvalidDbdFile", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string ExInvalidDbdFileFormat
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("ExInvalidDbdFileFormat", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string ExInvalidDbdFileWithMessage
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("ExInvalidDbdFileWithMessage", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string ExInvalidIndexParent
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("ExInvalidIndexParent", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string ExInvalidObject
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("ExInvalidObject", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string ExInvalidParameterParent
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("ExInvalidParameterParent", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string ExInvalidProcedureRootModel
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("ExInvalidProcedureRootModel", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string ExInvalidTableRootModel
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("ExInvalidTableRootModel", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string ExInvalidTraverseRootObject
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("ExInvalidTraverseRootObject", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string ExInvalidTriggerParent
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("ExInvalidTriggerParent", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string ExInvalidViewRootModel
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("ExInvalidViewRootModel", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string ExOperationNotSupported
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("ExOperationNotSupported", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string ExpandHint
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("ExpandHint", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string ExPopulateOfNonEmptyProcModelIsNotAllowed
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("ExPopulateOfNonEmptyProcModelIsNotAllowed", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string ExPopulateOfNonEmptyTableModelIsNotAllowed
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("ExPopulateOfNonEmptyTableModelIsNotAllowed", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string ExPopulateOfNonEmptyViewModelIsNotAllowed
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("ExPopulateOfNonEmptyViewModelIsNotAllowed", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string ExPresentationModelAlreadyExists
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("ExPresentationModelAlreadyExists", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string FieldDetailsName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("FieldDetailsName", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string FieldDetailsNameAndFullType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("FieldDetailsNameAndFullType", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string FieldDetailsNameAndType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("FieldDetailsNameAndType", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string FunctionToolCmdText
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("FunctionToolCmdText", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string FunctionToolCmdToolTip
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("FunctionToolCmdToolTip", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string GifFileFilter
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("GifFileFilter", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string HyperlinkToolTip
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("HyperlinkToolTip", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string IcoFileFilter
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("IcoFileFilter", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string IDEF1XPureSkin
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("IDEF1XPureSkin", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string ImageOutOfMemory
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("ImageOutOfMemory", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string Images
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("Images", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string ImageToolCmdText
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("ImageToolCmdText", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string ImageToolCmdToolTip
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("ImageToolCmdToolTip", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string IndexesCompartment
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("IndexesCompartment", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string InvalidRelation
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("InvalidRelation", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string InvalidRelationHint
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("InvalidRelationHint", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string JpegFileFilter
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("JpegFileFilter", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string LoadingText
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("LoadingText", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string NewContainerCmdText
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("NewContainerCmdText", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string NewContainerCmdToolTip
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("NewContainerCmdToolTip", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string NewDatabaseDiagramCmdText
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("NewDatabaseDiagramCmdText", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string NewDatabaseDiagramCmdText2
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("NewDatabaseDiagramCmdText2", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string NewDatabaseDiagramCmdToolTip
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("NewDatabaseDiagramCmdToolTip", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string NewFunctionCmdText
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("NewFunctionCmdText", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string NewFunctionCmdToolTip
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("NewFunctionCmdToolTip", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string NewImageCmdText
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("NewImageCmdText", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string NewImageCmdToolTip
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("NewImageCmdToolTip", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string NewNoteCmdText
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("NewNoteCmdText", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string NewNoteCmdToolTip
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("NewNoteCmdToolTip", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string NewProcedureCmdText
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("NewProcedureCmdText", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string NewProcedureCmdToolTip
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("NewProcedureCmdToolTip", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string NewStampCmdText
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("NewStampCmdText", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string NewStampCmdToolTip
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("NewStampCmdToolTip", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string NewTableCmdText
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("NewTableCmdText", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string NewTableCmdToolTip
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("NewTableCmdToolTip", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string NewViewCmdText
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("NewViewCmdText", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string NewViewCmdToolTip
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("NewViewCmdToolTip", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string NoteModelDescription
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("NoteModelDescription", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string Notes
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("Notes", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string NoteToolCmdText
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("NoteToolCmdText", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string NoteToolCmdToolTip
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("NoteToolCmdToolTip", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string NotValidImageFile
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("NotValidImageFile", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string OpResizeName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("OpResizeName", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string PleaseWaitDescription
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("PleaseWaitDescription", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string PngFileFilter
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("PngFileFilter", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string PreserveRoutingCmdText
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("PreserveRoutingCmdText", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string PreserveRoutingCmdToolTip
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("PreserveRoutingCmdToolTip", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string ProcedureToolCmdText
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("ProcedureToolCmdText", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string ProcedureToolCmdToolTip
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("ProcedureToolCmdToolTip", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string ReferencedTableIsNotPresent
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("ReferencedTableIsNotPresent", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string RefreshCmdText
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("RefreshCmdText", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string RefreshCmdToolTip
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("RefreshCmdToolTip", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string RelationCommentModelDescription
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("RelationCommentModelDescription", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string RelationLinkModelDescription
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("RelationLinkModelDescription", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string RelationToolCmdText
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("RelationToolCmdText", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string RelationToolCmdToolTip
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("RelationToolCmdToolTip", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string RenameCmdText
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("RenameCmdText", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string RenameCmdToolTip
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("RenameCmdToolTip", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string SelectToolCmdText
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("SelectToolCmdText", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string SelectToolCmdToolTip
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("SelectToolCmdToolTip", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string SetHyperlinkCmdText
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("SetHyperlinkCmdText", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string SetHyperlinkCmdToolTip
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("SetHyperlinkCmdToolTip", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string ShapeSubmenuCmdText
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("ShapeSubmenuCmdText", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string ShapeSubmenuCmdToolTip
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("ShapeSubmenuCmdToolTip", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string ShowCommentCmdText
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("ShowCommentCmdText", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string ShowCommentCmdToolTip
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("ShowCommentCmdToolTip", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string ShowCommentsCmdText
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("ShowCommentsCmdText", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string ShowCommentsCmdToolTip
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("ShowCommentsCmdToolTip", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string SimpleSkin
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("SimpleSkin", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string StampAuthorText
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("StampAuthorText", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string StampAuthorValue
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("StampAuthorValue", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string StampCompanyNameText
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("StampCompanyNameText", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string StampCopyrightsText
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("StampCopyrightsText", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string StampDateText
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("StampDateText", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string StampModelDescription
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("StampModelDescription", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string StampProjectNameText
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("StampProjectNameText", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string StampToolCmdText
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("StampToolCmdText", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string StampToolCmdToolTip
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("StampToolCmdToolTip", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string StampVersionText
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("StampVersionText", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string StampVersionValue
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("StampVersionValue", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string StopRefreshCmdText
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("StopRefreshCmdText", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string StopRefreshCmdToolTip
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("StopRefreshCmdToolTip", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string TableToolCmdText
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("TableToolCmdText", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string TableToolCmdToolTip
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("TableToolCmdToolTip", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string TiffFileFilter
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("TiffFileFilter", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string TriggersCompartment
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("TriggersCompartment", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string TryToRefresh
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("TryToRefresh", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string ViewToolCmdText
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("ViewToolCmdText", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string ViewToolCmdToolTip
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("ViewToolCmdToolTip", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string VirtualRelationLinkModelDescription
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("VirtualRelationLinkModelDescription", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string VirtualRelationRemoved
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("VirtualRelationRemoved", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string VirtualRelationsWillBeConvertedQuestion
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("VirtualRelationsWillBeConvertedQuestion", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string VirtualRelationToolCmdText
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("VirtualRelationToolCmdText", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string VirtualRelationToolCmdToolTip
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("VirtualRelationToolCmdToolTip", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string VirtualRelationWillBeConvertedQuestion
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("VirtualRelationWillBeConvertedQuestion", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string VRManagerColColumnCaption
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("VRManagerColColumnCaption", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string VRManagerColDeleteRuleCaption
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("VRManagerColDeleteRuleCaption", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string VRManagerColNameCaption
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("VRManagerColNameCaption", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string VRManagerColReferencedColumnCaption
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("VRManagerColReferencedColumnCaption", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string VRManagerColReferencedTableCaption
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("VRManagerColReferencedTableCaption", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string VRManagerColTableCaption
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("VRManagerColTableCaption", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string VRManagerColUpdateRuleCaption
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("VRManagerColUpdateRuleCaption", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string VRManagerGroupByRefTable
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("VRManagerGroupByRefTable", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string VRManagerGroupByTable
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("VRManagerGroupByTable", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string WmfFileFilter
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("WmfFileFilter", DatabaseDiagramSR.resourceCulture);
			}
		}

		internal static string WrRemoved
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseDiagramSR.ResourceManager.GetString("WrRemoved", DatabaseDiagramSR.resourceCulture);
			}
		}

		private static ResourceManager resourceMan;

		private static CultureInfo resourceCulture;
	}
}
