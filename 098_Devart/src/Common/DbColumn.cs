/*
 * Describes one loader column: a name plus length, precision and scale. Both the constructor and
 * the Name setter reject a null name. Size and Precision are virtual, so a subclass can change
 * what they store or report. Instances derive from MarshalByRefObject, so they are passed by
 * reference across AppDomain boundaries.
 */
namespace Devart.Common
{
  using System;

  public class DbColumn : MarshalByRefObject
  {
    private string FName = String.Empty;
    private int FLength;
    private int FPrecision;
    private int FScale;

    public DbColumn()
    {
    }

    /// <summary>
    /// Length, precision and scale are stored as given, with no range check, and go straight into
    /// the fields, not through the virtual setters.
    /// </summary>
    public DbColumn(string Name, int Length, int Precision, int Scale)
    {
      if (Name == null)
        throw new ArgumentNullException("name");

      FName = Name;
      FLength = Length;
      FPrecision = Precision;
      FScale = Scale;
    }

    public string Name
    {
      get 
      {
        return FName;
      }

      set 
      {
        if (value == null)
          throw new ArgumentNullException("name");
        FName = value;
      }
    }

    virtual public int Size
    {
      get 
      {
        return FLength;
      }

      set 
      {
        FLength = value;
      }
    }

    virtual public int Precision
    {
      get 
      {
        return FPrecision;
      }

      set 
      {
        FPrecision = value;
      }
    }

    public int Scale
    {
      get 
      {
        return FScale;
      }

      set 
      {
        FScale = value;
      }
    }

    /// <summary>
    /// A column converts to text as its name, for example when it is shown in a list.
    /// </summary>
    public override string ToString()
    {
      return Name;
    }
  }
}
