/*
 * Names the places a search can look.
 */
namespace Devart.Shell {
    public enum LookInPlace {
        None,
        CurrentDocument,
        CurrentWindow,
        Selection,
        AllOpenDocuments,
        CurrentProject,
        FilesOnDisk,
        /// <summary>
        /// Each alias reuses an earlier member's value, so Folders equals FilesOnDisk at run time.
        /// </summary>
        FoldersSet = FilesOnDisk, Folders = FilesOnDisk, CurrentFolder = FilesOnDisk, AllDocuments = AllOpenDocuments, SelectedText = Selection, OpenDocument = CurrentDocument
    }
}
