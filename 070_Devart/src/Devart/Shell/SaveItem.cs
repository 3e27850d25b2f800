/*
 * Pairs a document or project with its save options and project name, plus mutable flags tracking
 * its state during saving.
 */
namespace Devart.Shell
{
    internal sealed class SaveItem
    {
        public SaveItem(object obj, SaveOptions flags, string projectName)
        {
            Object = obj;
            Flags = flags;
            ProjectName = projectName;
        }

        public override string ToString()
        {
            // The display name comes from the document when possible, otherwise from the project.
            if (Object is IDocument)
                return (Object as IDocument).Name;
            return (Object as IProject).Name;
        }

        public readonly object Object;
        public readonly SaveOptions Flags;
        public readonly string ProjectName;
        public bool IsDirty, IsSaved, SkipSave, ForceSave, IsUserCancel, Saved;
    }
}
