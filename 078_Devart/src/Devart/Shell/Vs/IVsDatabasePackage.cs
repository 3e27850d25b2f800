/*
 * Declares a package interface for reporting load errors, along with several enumerations of shell
 * constants. These cover hierarchy property identifiers, kinds of hierarchy change, project
 * creation flags, running document table lock flags and wizard results. Most enums carry fixed
 * numeric values, so those numbers are part of their meaning and renumbering a member changes what
 * it stands for. The flag enums combine with bitwise OR, and the mask members split a combined
 * value back into its parts.
 */
using System;
using System.Runtime.InteropServices;

namespace Devart.Shell.Vs
{
    [Guid("6BAC3B25-B1D2-4900-BF24-7D5925FE37F0")]
    public interface IVsDatabasePackage
    {
        bool ShowLoadError(bool forceShow);
    }

    //
    // Summary:
    //     Contains predefined identifiers of well-known persistent properties of IVsHierarchy
    //     items.
    public enum VsHIProperty
    {
        /// <summary>
        /// Values are negative and mostly consecutive, running from -2092 up to -1000, plus -4015
        /// for Document; gaps such as -2050, -2039 and -2024 have no member here.
        /// </summary>
        DefaultEnableDeployProjectCfg = -2064,
        DefaultEnableBuildProjectCfg = -2063,
        HasEnumerationSideEffects = -2062,
        DesignerFunctionVisibility = -2061,
        DesignerVariableNaming = -2060,
        ProjectIDGuid = -2059,
        ShowOnlyItemCaption = -2058,
        IsNewUnsavedItem = -2057,
        AllowEditInRunMode = -2056,
        ShowProjInSolutionPage = -2055,
        PreferredLanguageSID = -2054,
        CanBuildFromMemory = -2053,
        IsFindInFilesForegroundOnly = -2052,
        IsNonSearchable = -2051,
        DefaultNamespace = -2049,
        OverlayIconIndex = -2048,
        ItemSubType = -2047,
        StorageType = -2046,
        IsNonLocalStorage = -2045,
        IsNonMemberItem = -2044,
        IsHiddenItem = -2043,
        NextVisibleSibling = -2042,
        FirstVisibleChild = -2041,
        StartupServices = -2040,
        OwnerKey = -2038,
        ImplantHierarchy = -2037,
        ConfigurationProvider = -2036,
        Expanded = -2035,
        ItemDocCookie = -2034,
        ParentHierarchyItemid = -2033,
        ParentHierarchy = -2032,
        HandlesOwnReload = -2031,
        /// <summary>
        /// Shares -2031 with HandlesOwnReload, so Enum.ToString and Enum.GetName may return either
        /// name for that value, and a switch cannot list both as separate cases.
        /// </summary>
        ReloadableProjectFile = -2031,
        ProjectType = -2030,
        /// <summary>
        /// Same value as ProjectType, -2030, with the same aliasing effects.
        /// </summary>
        TypeName = -2030,
        StateIconIndex = -2029,
        ExtSelectedItem = -2028,
        ExtObject = -2027,
        EditLabel = -2026,
        UserContext = -2023,
        SortPriority = -2022,
        ProjectDir = -2021,
        AltItemid = -2020,
        AltHierarchy = -2019,
        BrowseObject = -2018,
        SelContainer = -2017,
        CmdUIGuid = -2016,
        OpenFolderIconIndex = -2015,
        OpenFolderIconHandle = -2014,
        IconHandle = -2013,
        Name = -2012,
        /// <summary>
        /// Alias of Name at -2012.
        /// </summary>
        ProjectName = -2012,
        ExpandByDefault = -2011,
        Expandable = -2006,
        IconIndex = -2005,
        IconImgList = -2004,
        Caption = -2003,
        SaveName = -2002,
        TypeGuid = -1004,
        Root = -1003,
        NextSibling = -1002,
        FirstChild = -1001,
        Parent = -1000,
        /// <summary>
        /// Lies outside the -2092 to -1000 range that holds every other member.
        /// </summary>
        Document = -4015,
        SupportedMyApplicationTypes = -2092,
        ExcludeFromExportItemTemplate = -2091,
        NoDefaultNestedHierSorting = -2090,
        PriorityPropertyPagesCLSIDList = -2089,
        ProjectDesignerEditor = -2088,
        DisableApplicationSettings = -2087,
        CategoryGuid = -2086,
        DebuggerSourcePaths = -2085,
        AppTitleBarTopHierarchyName = -2084,
        EnableDataSourceWindow = -2083,
        UseInnerHierarchyIconList = -2082,
        Container = -2081,
        SuppressOutOfDateMessageOnBuild = -2080,
        DesignerHiddenCodeGeneration = -2079,
        IsUpgradeRequired = -2078,
        IntellisenseUnknown = -2077,
        SupportsProjectDesigner = -2076,
        KeepAliveDocument = -2075,
        IsLinkFile = -2074,
        DebuggeeProcessId = -2073,
        StatusBarClientText = -2072,
        ChildrenEnumerated = -2071,
        AddItemTemplatesGuid = -2070,
        CfgBrowseObjectCATID = -2069,
        BrowseObjectCATID = -2068,
        ExtObjectCATID = -2067,
        CfgPropertyPagesCLSIDList = -2066,
        PropertyPagesCLSIDList = -2065
    }

    //
    // Summary:
    //     Contains values specifying the type of change that occurred in a hierarchy.
    public enum VsHierNotify
    {
        ItemAdded,
        ItemRemoved,
        ItemsAppended,
        InvalidateItems,
        PropertyChanged,
        ItemRenamed
    }

    [Flags]
    public enum VsCreateProjFlags
    {
        /// <summary>
        /// Each member is a distinct single bit from 0x0001 to 0x0200, so combinations OR together
        /// without overlap; for example, OpenFile | Silent is 0x000A.
        /// </summary>
        CloneFile = 0x0001,
        OpenFile = 0x0002,
        OpenDirectory = 0x0004,
        Silent = 0x0008,
        Overwrite = 0x0010,
        NotInSlnExplr = 0x0020,
        NonLocalStore = 0x0040,
        DeferreSsave = 0x0080,
        OpenAsynchronously = 0x0100,
        OpenStandalone = 0x0200
    }

    //
    // Summary:
    //     Contains values for the dwRDTLockType parameter in the Microsoft.VisualStudio.Shell.Interop.IVsRunningDocumentTable.LockDocument(System.UInt32,System.String,Microsoft.VisualStudio.Shell.Interop.IVsHierarchy,System.UInt32,System.UInt32,System.UInt32)
    //     and Microsoft.VisualStudio.Shell.Interop.IVsRunningDocumentTable.UnlockDocument(System.UInt32,System.UInt32)
    //     methods.
    [Flags]
    public enum VsRDTFlags
    {
        /// <summary>
        /// Lock kinds take the low three bits (1, 2, 4), which LOCKMASK covers; NoLock is zero, so
        /// HasFlag(NoLock) is true for every value.
        /// </summary>
        NoLock = 0,
        ReadLock = 1,
        EditLock = 2,
        RequestUnlock = 4,
        DontSaveAs = 8,
        NonCreatable = 16,
        DontSave = 32,
        /// <summary>
        /// Not a single bit: 40 is DontSave (32) plus DontSaveAs (8), so testing (x &amp; CantSave)
        /// == CantSave requires both bits to be set.
        /// </summary>
        CantSave = 40,
        DontAutoOpen = 64,
        CaseSensitive = 128,
        Unlock_NoSave = 256,
        Unlock_SaveIfDirty = 512,
        Unlock_PromptSave = 1024,
        Lock_WeakEditLock = 2048,
        VirtualDocument = 4096,
        ProjSlnDocument = 8192,
        PlaceHolderDoc = 16384,
        CanBuildFromMemory = 32768,
        DontAddToMRU = 65536,
        LOCKMASK = 7,
        /// <summary>
        /// 3840 is 0xF00, the bits 256, 512, 1024 and 2048, covering the three Unlock_ options and
        /// Lock_WeakEditLock.
        /// </summary>
        SAVEMASK = 3840,
        /// <summary>
        /// Equal to ~3847, the complement of LOCKMASK | SAVEMASK (7 | 3840), so masking with it
        /// clears the lock and save bits and keeps every other flag; for example, (8192 | 2) &amp;
        /// DOCMASK gives 8192.
        /// </summary>
        DOCMASK = -3848,
        /// <summary>
        /// Same bits as SAVEMASK.
        /// </summary>
        LOCKUNLOCKMASK = 3840
    }

    //
    // Summary:
    //     Defines constants indicating the result of an operation.
    [Guid("D920605A-11DD-4A12-A8DC-10578BB08606")]
    public enum wizardResult
    {
        /// <summary>
        /// Success is -1 and Failure is 0, so reading this value as a code where zero means success
        /// inverts its meaning.
        /// </summary>
        wizardResultSuccess = -1,
        wizardResultFailure = 0,
        wizardResultCancel = 1,
        wizardResultBackOut = 2,
    }

}
