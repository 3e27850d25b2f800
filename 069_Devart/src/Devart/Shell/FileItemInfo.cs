/*
 * Template item with a file-name pattern, factory id and icon source; its images are loaded on
 * demand through NewItemInfoCollector and cached there by ImagesCode.
 */
using Devart.Shell.Controls;
using Devart.Shell.Utils;
using System;


namespace Devart.Shell
{
    internal sealed class FileItemInfo : ItemInfo
    {
        public string Pattern;
        public string IconResourceName;
        public string IconResourceAssembly;
        public Guid FactoryId;
        public int ImagesCode;        
        public string InitialViewName;
        

        public override ImagePair Images
        {
            get
            {
                // The collector may return null when no icon is found, in which case the next read
                // asks it again.
                if (images == null)
                {
                    images = NewItemInfoCollector.GetItemImages(this);
                }

                return base.Images;
            }
        }

        public FileItemInfo()
        {
            // Empty defaults keep the IsNullOrEmpty checks in GetItemImages meaningful for items
            // built without registry data.
            Pattern = string.Empty;
            IconResourceName = string.Empty;
            IconResourceAssembly = string.Empty;
        }
    }
}
