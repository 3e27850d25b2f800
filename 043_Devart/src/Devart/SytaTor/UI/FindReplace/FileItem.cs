/*
 * Wraps one file on disk as a node in a find/replace hierarchy tree, so the tree can show it,
 * rename it, delete it and drag it. The path is held by a shared Devart.Shell.Common.FileItem.
 * Every existence check goes to the disk through Exists, and that result drives the overlay index,
 * whether the text can be edited and whether a data object is offered. Renames and deletes act on
 * the real file first and then update the node and its parent hierarchy or folder.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.SytaTor.UI.Hierarchy;

namespace Devart.SytaTor.UI.FindReplace
{
    public class FileItem : Node, IFileSystemObject, ITrackModificationTime
    {
        /// <summary>
        /// Displayed name, filled lazily from Path by Name and reset after each rename.
        /// </summary>
        private string editName;
        protected string objectType;
        private Devart.Shell.Common.FileItem item;
        private DateTime modificationTime;
        /// <summary>
        /// Clipboard format under which CreateDataObject stores the node itself.
        /// </summary>
        protected string dataFormat = "CF_FILESYSTEM_OBJECT";
        protected string confirmDropText;

        public FileItem( string filePath, int iconIndex )
          : base( null )
        {
            // The node is its own NodeObject, so the hierarchy hands back this same instance.
            NodeObject = this;
            this.iconIndex = iconIndex;

            Item = new Devart.Shell.Common.FileItem( filePath );
            // A missing file leaves ModificationTime at default(DateTime).
            if ( Exists )
            {
                ModificationTime = System.IO.File.GetLastWriteTime( filePath );
            }
            objectType = "FileItem";
        }
        #region Properties

        public Devart.Shell.Common.FileItem Item
        {
            get
            {
                return item;
            }
            set
            {
                item = value;
            }
        }

        [Browsable( false )]
        public DateTime ModificationTime
        {
            get
            {
                return modificationTime;
            }
            set
            {
                modificationTime = value;
            }
        }

        #endregion
        #region Object members
        /// <summary>
        /// Two items are equal only when both the path and the recorded modification time match, so
        /// one path captured at different write times compares unequal; hashing on Path alone stays
        /// consistent because equal items share a path.
        /// </summary>
        public override bool Equals( object obj )
        {
            if ( this == obj )
                return true;
            FileItem fileItem = obj as FileItem;
            if ( fileItem == null )
                return false;

            return
              ModificationTime == fileItem.ModificationTime &&
              Path == fileItem.Path;
        }
        public override int GetHashCode()
        {
            return Path.GetHashCode();
        }
        #endregion // Object members
        #region Copy

        /// <summary>
        /// Path is written into the target's current Item before that Item is replaced, so
        /// afterwards both nodes share this node's Item instance.
        /// </summary>
        public virtual void CopyTo( FileItem newFileItem )
        {
            newFileItem.ModificationTime = ModificationTime;
            newFileItem.Path = Path;
            newFileItem.Item = Item;
            newFileItem.editName = editName;
            newFileItem.overlayIndex = overlayIndex;
            newFileItem.ParentHierarchy = ParentHierarchy;
            newFileItem.ParentNode = ParentNode;
        }
        #endregion Copy
        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Builds the new path in the same directory, e.g. C:\a\x.txt renamed to y.txt gives
        /// C:\a\y.txt; the file is moved only when it exists, and move errors surface as
        /// MessageException before any node state changes.
        /// </summary>
        protected virtual void Rename( string text )
        {
            string newPath = System.IO.Path.Combine(
            System.IO.Path.GetDirectoryName( Path ), text );

            if ( Path == newPath )
                return;

            if ( CanEditText )
            {
                try
                {
                    System.IO.File.Move( Path, newPath );
                }
                catch ( Exception ex )
                {
                    throw new MessageException( ex.Message, ex);
                }
            }
            // Reached when the file was moved or never existed; the node path, cached name and
            // hierarchy status are then brought in line.
            Path = newPath;
            editName = System.IO.Path.GetFileName( Path );
            ParentHierarchy.UpdateNodeStatus( this );
        }
        #region Overrides
        #region INode Members

        [Browsable( false )]
        public override object BrowseObject
        {
            get
            {
                return Devart.Shell.Common.BrowseComponentBuilder.GetBrowseComponent(
                objectType, this, Name, false );
            }
        }

        [Browsable( false )]
        public override bool CanDeleteNode
        {
            get
            {
                return true;
            }
        }

        [Browsable( false )]
        public override bool CanEditText
        {
            get
            {
                return Exists;
            }
        }

        [Browsable( false )]
        public override bool HasDataObject
        {
            get
            {
                // OverlayIndex returns 45 whenever the file is missing, so a missing file offers
                // no data object.
                return ( OverlayIndex != 45 );
            }
        }

        [Browsable( false )]
        public override string EditText
        {
            get
            {
                return editName;
            }
            set
            {
                // TrimEnd with an empty array strips trailing whitespace, so "b.txt  " becomes
                // "b.txt"; a blank result or the unchanged name is ignored.
                string name = value.TrimEnd( new char[] { } );
                if ( name == string.Empty || editName == name )
                    return;

                Rename( name );
            }
        }

        [Browsable( false )]
        public override int OverlayIndex
        {
            get
            {
                if ( !Exists )
                    return 45;

                return overlayIndex;
            }
        }
        #endregion
        public override IDataObject CreateDataObject()
        {
            // The data carries the node under dataFormat and the path as Unicode text for
            // plain-text drop targets.
            DataObject data = new DataObject( dataFormat, this );
            data.SetData( DataFormats.UnicodeText, Path );
            return data;
        }

        public override void OnDelete( bool deleteNodeObject )
        {
            if ( deleteNodeObject )
            {
                try
                {
                    // File.Delete fails on read-only files, so the read-only attribute is cleared
                    // first.
                    if ( Exists && ( System.IO.File.GetAttributes( Path ) & System.IO.FileAttributes.ReadOnly ) != 0 )
                        System.IO.File.SetAttributes( Path, System.IO.FileAttributes.Normal );
                    System.IO.File.Delete( Path );
                }
                catch ( Exception ex )
                {
                    throw new MessageException( ex.Message, ex );
                }
            }
            ( (FolderItem)ParentNode ).Remove( this );
        }
        #endregion // Overrides
        #region IFileSystemObject Members

        public virtual string Path
        {
            get
            {
                // Reads and writes go through Item, so nodes sharing an Item after CopyTo see the
                // same path.
                return Item.Path;
            }
            set
            {
                Item.Path = value;
            }
        }

        [Browsable( false )]
        public string Name
        {
            get
            {
                // Only an empty cache is refilled, so a name set through the setter is kept until
                // a rename.
                if ( string.IsNullOrEmpty( editName ) )
                    editName = System.IO.Path.GetFileName( Path );
                return editName;
            }
            set
            {
                editName = value;
            }
        }

        [Browsable( false )]
        IFileSystemObject IFileSystemObject.Parent
        {
            get
            {
                return (IFileSystemObject)ParentNode;
            }
            set
            {
                ParentNode = (INode)value;
            }
        }

        [Browsable( false )]
        public virtual bool Exists
        {
            get
            {
                // Queried on disk each time, never cached.
                return System.IO.File.Exists( Path );
            }
        }
        #endregion
    }
}
