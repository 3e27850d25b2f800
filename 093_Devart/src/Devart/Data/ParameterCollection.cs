/*
 * Keeps parameters both in insertion order and in a map keyed by lowercased name, so lookups
 * ignore case. Access by an unknown name throws InvalidOperationException, while Contains returns
 * false. BindValues copies values from another set first by name and then by position for names of
 * the form ?n.
 */
using System.Collections;
using System.Collections.Generic;
using System.Data;

namespace Devart.Data
{
  internal class ParameterCollection : ParameterSet, IEnumerable<Parameter2>, IEnumerable
  {
    private Dictionary<string, Parameter2> fNameToParam;
    private List<Parameter2> fList;

    internal ParameterCollection()
    {
      this.fNameToParam = new Dictionary<string, Parameter2>();
      this.fList = new List<Parameter2>();
    }

    public int Count => this.fNameToParam.Count;

    public Parameter2 this[int index] => this.fList[index];

    public Parameter2 this[string name] => this.GetParameter(name, true);

    public bool Contains(string name) => this.GetParameter(name, false) != null;

    public void AddParameter(string name, DbType type, object value = null)
    {
      TypedParameter parameter = new TypedParameter(name, type, value);
      // A second name differing only in case makes Dictionary.Add throw ArgumentException before
      // the list is touched, so the two stores stay in step.
      this.fNameToParam.Add(name.ToLower(), (Parameter2) parameter);
      this.fList.Add((Parameter2) parameter);
    }

    public void BindValues(ParameterSet collection)
    {
      foreach (Parameter2 parameter1 in collection)
      {
        Parameter2 parameter2 = this.GetParameter(parameter1.Name, false);
        if (parameter2 != null)
          parameter2.Value = parameter1.Value;
      }
      // Positional binding runs after name binding and can overwrite it. For example, ?2 takes the
      // value at index 1 of the source, if the source has that many entries.
      foreach (Parameter2 parameter in this.fList)
      {
        if (parameter.Name.StartsWith("?"))
        {
          // The text after the leading question marks must parse as an integer, otherwise
          // int.Parse throws FormatException.
          int num = int.Parse(parameter.Name.TrimStart(new char[1]{ '?' })) - 1;
          if (collection.Count > num)
            parameter.Value = collection[num].Value;
        }
      }
    }

    public int IndexOfParameter(string name)
    {
      Parameter2 parameter;
      if (!this.fNameToParam.TryGetValue(name.ToLower(), out parameter))
        throw new System.InvalidOperationException(string.Format("Unknown parameter '{0}'.", (object) name));
      // Returns the insertion position, which is what the int indexer uses.
      return this.fList.IndexOf(parameter);
    }

    private Parameter2 GetParameter(string name, bool throwError = true)
    {
      Parameter2 parameter;
      if (!this.fNameToParam.TryGetValue(name.ToLower(), out parameter) && throwError)
        throw new System.InvalidOperationException(string.Format("Unknown parameter '{0}'.", (object) name));
      return parameter;
    }

    public IEnumerator<Parameter2> GetEnumerator() => (IEnumerator<Parameter2>) this.fList.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => this.GetEnumerator();
  }
}
