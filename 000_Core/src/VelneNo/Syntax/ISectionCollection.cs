using System.Collections;

namespace VelneNo.Syntax
{
  /// <summary>
  /// A rule's sections (SectionCollection implements it): AddSection() appends a section owned by
  /// the rule's scheme, InsertSection() inserts one, FindSection() finds one by name and
  /// SectionAt() gives the section at an index.
  /// </summary>
  internal interface ISectionCollection : IList, ICollection, IEnumerable
  {
    ISection AddSection();

    ISection InsertSection(int index);

    ISection FindSection(string value);

    ISection SectionAt(int index);
  }
}
