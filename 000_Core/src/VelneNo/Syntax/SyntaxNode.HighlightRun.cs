using System.Collections;
using System.Drawing;

namespace VelneNo.Syntax
{
  /// <summary>
  /// SyntaxNode as the highlighters (HighlightRun) and the parsers (SyntaxNode2's list members)
  /// see it: each member works on the node's own child, token and mark lists. A list that was
  /// never created reads as an empty one.
  /// </summary>
  internal partial class SyntaxNode
  {
    void HighlightRun.Sort(IComparer comparer)
    {
      this.SortElements(comparer);
    }

    void HighlightRun.Clear()
    {
      this.ClearContents();
    }

    HighlightRun HighlightRun.FindChild(object value, IComparer comparer)
    {
      return this.BinarySearchElement(value, comparer);
    }

    HighlightRun HighlightRun.a9z(object value, IComparer comparer)
    {
      return this.BinarySearchElement(value, comparer);
    }

    SyntaxNode2 SyntaxNode2.a9z(object value, IComparer comparer)
    {
      return this.BinarySearchElement(value, comparer);
    }

    bool HighlightRun.baq()
    {
      return this.HasMarks;
    }

    MarkList HighlightRun.ban()
    {
      return this.marks ?? new XmlAttributeList();
    }

    int HighlightRun.a91(int line, int value)
    {
      return this.AdjustColumn(line, value);
    }

    NodeList SyntaxNode2.GetChildNodes()
    {
      return this.elements != null ? new SimpleNodeList(this.elements) : new SimpleNodeList();
    }

    ElementList SyntaxNode2.bal()
    {
      return this.elements ?? new XmlNodeList();
    }

    void SyntaxNode2.ClearChildren()
    {
      this.ClearChildren();
    }

    void SyntaxNode2.a9l()
    {
      this.ClearChildren();
    }

    private void ClearChildren()
    {
      if (this.elements != null)
        this.elements.Clear();
    }

    void SyntaxNode2.AddNodes(NodeList nodes)
    {
      foreach (HighlightRun node in nodes)
        this.AddElement(node);
    }

    int SyntaxNode2.a9n(SyntaxNode2 child, IComparer comparer)
    {
      return this.InsertElementSorted((HighlightRun)child, comparer);
    }

    SyntaxNode2 SyntaxNode2.FindChild(int nodeType)
    {
      return this.FindElementByIndex(nodeType);
    }

    SyntaxNode2 SyntaxNode2.a9y(int nodeType)
    {
      return this.FindElementByIndex(nodeType);
    }

    int SyntaxNode2.GetIndex()
    {
      return this.IndexInParent;
    }

    int SyntaxNode2.bax()
    {
      return this.IndexInParent;
    }

    int SyntaxNode2.AddProperty(NodeAnnotation property)
    {
      return this.AddToken(property);
    }

    int SyntaxNode2.AddAnnotation(NodeAnnotation property)
    {
      return this.AddToken(property);
    }

    int SyntaxNode2.a9q(NodeAnnotation property)
    {
      return this.AddToken(property);
    }

    void SyntaxNode2.AddProperties(NodeCollection properties)
    {
      this.AddProperties(properties);
    }

    void SyntaxNode2.Assign(NodeCollection properties)
    {
      this.AddProperties(properties);
    }

    void SyntaxNode2.SetCollection(NodeCollection properties)
    {
      this.AddProperties(properties);
    }

    void SyntaxNode2.a9s(NodeCollection properties)
    {
      this.AddProperties(properties);
    }

    private void AddProperties(NodeCollection properties)
    {
      if (properties == null)
        return;
      foreach (NodeAnnotation property in properties)
        this.AddToken(property);
    }

    NodeAnnotation SyntaxNode2.FindAnnotation(string name)
    {
      return this.FindTokenByText(name) as NodeAnnotation;
    }

    NodeAnnotation SyntaxNode2.FindProperty(string name)
    {
      return this.FindTokenByText(name) as NodeAnnotation;
    }

    NodeAnnotation SyntaxNode2.GetAnnotation(string name)
    {
      return this.FindTokenByText(name) as NodeAnnotation;
    }

    NodeAnnotation SyntaxNode2.a90(string name)
    {
      return this.FindTokenByText(name) as NodeAnnotation;
    }

    bool SyntaxNode2.HasAnnotations()
    {
      return this.HasTokens;
    }

    bool SyntaxNode2.bap()
    {
      return this.HasTokens;
    }

    TokenList2 SyntaxNode2.GetAnnotations()
    {
      return this.tokens ?? new XmlItemList();
    }

    TokenList2 SyntaxNode2.GetAnnotationList()
    {
      return this.tokens ?? new XmlItemList();
    }

    TokenList2 SyntaxNode2.bam()
    {
      return this.tokens ?? new XmlItemList();
    }

    int SyntaxNode2.AddError(LineEntry error)
    {
      return this.AddMark(error);
    }

    int SyntaxNode2.a9t(LineEntry error)
    {
      return this.AddMark(error);
    }

    void SyntaxNode2.bac(string value)
    {
      this.Text = value;
    }

    void SyntaxNode2.a98(Point value)
    {
      this.Location = value;
    }
  }
}
