/*
 * Persistent options holding a sized integer array and an owner. Saving records maxValue as the
 * last saved value when the window width exceeds the default maximum.
 */
using DevExpress.XtraGrid.Columns;
using System.Runtime.CompilerServices;

namespace aKB0nYiA689VX2igkG6
{
  internal class HostManagerOptions : PersistentStoreBase
  {
    private int lastSaved;
    public int[] values;
    public int maxValue;
    public int itemCount;
    public StorageOwner owner;
    
    public HostManagerOptions(int count, StorageOwner owner)
    {
      this.values = new int[count];
      this.owner = owner;
    }

    #region Public Members

    public int GetLastSaved()
    {
      return lastSaved;
    }

    #endregion

    public override void Save()
    {
      if (MaxWindowWidth > GetDefaultMaximumSize())
      {
        // Otherwise lastSaved keeps its previous value, which starts at zero.
        lastSaved = maxValue;
      }
      base.Save();
    }
  }
}
