/*
 * Keeps parameters both in insertion order and in a dictionary keyed by lowercased name, so
 * positional and case-insensitive name lookups stay in step. Add writes to both stores. AddRange
 * fills values from another collection, first by name and then by '?N' position.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;

namespace Devart.Data
{
  internal class ParameterCollection : IParameterCollection, IEnumerable<IParameter>, IEnumerable
  {
    private Dictionary<string, IParameter> parametersByName;
    private List<IParameter> parameters;

    internal ParameterCollection()
    {
      this.parametersByName = new Dictionary<string, IParameter>();
      this.parameters = new List<IParameter>();
    }

    /// <summary>
    /// Counted from the dictionary; Add fails on a duplicate before touching the list, so both
    /// stores keep the same size.
    /// </summary>
    public int Count
    {
      get
      {
        return this.parametersByName.Count;
      }
    }

    public IParameter this[int index]
    {
      get
      {
        return this.parameters[index];
      }
    }

    /// <summary>
    /// Throws InvalidOperationException for an unknown name, whereas Contains uses the non-throwing
    /// path.
    /// </summary>
    public IParameter this[string name]
    {
      get
      {
        return this.Find(name, true);
      }
    }

    public bool Contains(string name)
    {
      return this.Find(name, false) != null;
    }

    public void Add(string name, DbType dbType, object value = null)
    {
      ParameterValue2 parameter = new ParameterValue2(name, dbType, value);
      // Lowercasing makes 'Id' and 'ID' the same key; adding the second one throws from
      // Dictionary.Add and leaves the list unchanged.
      this.parametersByName.Add(name.ToLower(), (IParameter) parameter);
      this.parameters.Add((IParameter) parameter);
    }

    /// <summary>
    /// Only updates values of parameters already present; source parameters with no match are
    /// ignored, and nothing is added.
    /// </summary>
    public void AddRange(IParameterCollection source)
    {
      foreach (IParameter sourceParameter in (IEnumerable<IParameter>) source)
      {
        IParameter parameter = this.Find(sourceParameter.Name, false);
        if (parameter != null)
          parameter.Value = sourceParameter.Value;
      }
      foreach (IParameter parameter in this.parameters)
      {
        // Positional names are one-based: '?2' becomes position 1 and takes source[1].Value when
        // the source holds at least two entries. This overwrites any value set by name above. A
        // suffix that is not an integer makes int.Parse throw.
        if (parameter.Name.StartsWith("?"))
        {
          string name = parameter.Name;
          char[] trimChars = new char[1];
          trimChars[0] = '?';
          int position = int.Parse(name.TrimStart(trimChars)) - 1;
          if (source.Count > position)
            parameter.Value = source[position].Value;
        }
      }
    }

    public int IndexOf(string name)
    {
      IParameter parameter;
      if (!this.parametersByName.TryGetValue(name.ToLower(), out parameter))
        throw new InvalidOperationException(string.Format("Unknown parameter '{0}'.", name));
      // Returns the insertion-order position of the object stored under that name.
      return this.parameters.IndexOf(parameter);
    }

    /// <summary>
    /// With throwIfMissing false, a missing name yields null, because TryGetValue leaves the out
    /// value at its default.
    /// </summary>
    private IParameter Find(string name, bool throwIfMissing = true)
    {
      IParameter parameter;
      if (!this.parametersByName.TryGetValue(name.ToLower(), out parameter))
      {
        if (throwIfMissing)
          throw new InvalidOperationException(string.Format("Unknown parameter '{0}'.", name));
      }
      return parameter;
    }

    public IEnumerator<IParameter> GetEnumerator()
    {
      return (IEnumerator<IParameter>) this.parameters.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return (IEnumerator) this.GetEnumerator();
    }
  }
}
