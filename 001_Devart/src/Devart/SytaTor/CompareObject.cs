/*
 * Pairs a source and a target database object for comparison, along with a comparison state, a
 * flag for including the pair in the script, and warning text. Name and object type come from the
 * source when it is present, otherwise from the target. Two instances are equal when both type and
 * name match ignoring case, whatever objects they wrap.
 */
using System;

using Devart.Data.Schema;

namespace Devart.SytaTor {
  #region ICompareObject

  public abstract class CompareObject<TCompareObject> where TCompareObject : IDbObject {

    protected CompareObject(TCompareObject source, TCompareObject target) {
      this.source = source;
      this.target = target;
      // At least one of source and target must be non-null; an object that exists only in the
      // target takes its name and type from the target.
      this.name = source != null ? source.Name : target.Name;
      this.type = source != null ? source.ObjectType : target.ObjectType;
    }

    private string name, type;
    private TCompareObject source, target;
    private CompareState state;
    /// <summary>
    /// New pairs are included in the script by default, and the warning text starts empty.
    /// </summary>
    private bool includeInScript = true;
    private string warningMessage = string.Empty;

    #region ICompareObject Members

    public TCompareObject Source {
      get { return source; }
    }    

    public TCompareObject Target {
      get { return target; }
    }

    public CompareState State {
      get { return state; }
      set { state = value; }
    }

    public string Name {
      get { return name; }
    }

    public string ObjectType {
      get { return type; }
      set { type = value; }
    }

    public bool IncludeInScript {
      get { return includeInScript; }
      set { includeInScript = value; }
    }

    public string WarningMessage {
      get { return warningMessage; }
      set { warningMessage = value; }
    }

    #endregion

    public override bool Equals(object obj) {
      if (this == obj)
        return true;

      CompareObject<TCompareObject> obj2 = obj as CompareObject<TCompareObject>;
      if (obj2 == null)
        return false;
      int result = String.Compare(ObjectType, obj2.ObjectType, StringComparison.OrdinalIgnoreCase);
      if (result == 0)
        result = String.Compare(Name, obj2.Name, StringComparison.OrdinalIgnoreCase);
      return result == 0;
    }

    /// <summary>
    /// The hash uses the same case-insensitive ordinal rules as Equals, so pairs that Equals treats
    /// as equal hash alike, and a null part contributes 0.
    /// </summary>
    public override int GetHashCode() {
      return (ObjectType == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(ObjectType)) ^
        (Name == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(Name));
    }
  }

  #endregion

}
