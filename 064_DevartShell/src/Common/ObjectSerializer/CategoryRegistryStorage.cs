/*
 * Registry-backed storage that, when a subnode is opened as new, first deletes any existing key of
 * that name so the node starts empty.
 */
using Microsoft.Win32;
using System.Runtime.CompilerServices;

namespace Devart.Shell.Common.ObjectSerializer
{
    public class CategoryRegistryStorage : RegistryStorage
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public CategoryRegistryStorage(RegistryKey rootKey)
          : base(rootKey)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public CategoryRegistryStorage(RegistryKey rootkey, string path)
          : base(rootkey, path)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OpenSubNode(string name, bool createNew)
        {
            if (createNew)
            {
                // Passing false means a missing subkey is not an error, so the first creation goes
                // ahead normally.
                RegistryKey.DeleteSubKeyTree(name, false);
            }
            base.OpenSubNode(name, createNew);
        }
    }
}
