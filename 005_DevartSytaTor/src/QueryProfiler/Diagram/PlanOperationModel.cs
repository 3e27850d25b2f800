/*
 * Model of one plan operation node. It keeps the node's captions keyed by comment type and
 * rebuilds its connection ports whenever its size is set. Every node has cost and operation-name
 * comments, subclasses may add more, and non-root nodes also get a link caption. The root node
 * gets only an out port, while other nodes also get an in port.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using Devart.Diagram;

namespace Devart.SytaTor.QueryProfiler.Diagram
{
  /// <summary>
  /// The debugger shows the operation-name caption, which every instance has.
  /// </summary>
  [DebuggerDisplay("{comments[CommentType.OperationName].Text}")]
  public class PlanOperationModel : LinkableModelBase
  {
    private readonly Dictionary<CommentType, CommentModel> comments;

    public PlanOperationModel(IPlanViewModel baseModel, bool isRoot)
    {
      IsRoot = isRoot;
      BaseModel = baseModel;
      this.comments = new Dictionary<CommentType, CommentModel>(4)
      {
        {
          CommentType.Cost,
          (CommentModel) new PlanOperationCommentModel(this, ShapeAlignStyle.GridBag, 2)
        },
        {
          CommentType.OperationName,
          (CommentModel) new PlanOperationCommentModel(this, ShapeAlignStyle.ClientCenter, 2)
          {
            Text = baseModel.GetProperty<string>("NodeTypeDisplayName")
          }
        }
      };
      // Subclasses must not add CommentType.Link, because the Add below throws on a duplicate key
      // for non-root nodes.
      AddExtraComments(this.comments);
      if (IsRoot)
        return;
      this.comments.Add(CommentType.Link, (CommentModel) new PlanOperationLinkCommentModel(this));
    }

    public bool IsRoot { get; private set; }

    public Port PortOut { get; private set; }

    public Port PortIn { get; private set; }

    public override SizeD Size
    {
      get => base.Size;
      set
      {
        base.Size = value;
        double heightValue = value.HeightValue;
        double widthValue = value.WidthValue;
        // Ports are rebuilt on each size change so their locations follow the new size; a 100 by
        // 40 node puts PortOut at (100, 20) and PortIn at (0, 20).
        this.Ports.Clear();
        this.PortOut = new Port()
        {
          Align = PortAlignStyle.PortLeft,
          Location = new PointD(widthValue, heightValue / 2.0)
        };
        this.Ports.Add(this.PortOut);
        // The root has no incoming link, so PortIn stays null for it.
        if (IsRoot)
          return;
        this.PortIn = new Port()
        {
          Align = PortAlignStyle.PortRight,
          Location = new PointD(0.0, heightValue / 2.0)
        };
        this.Ports.Add(this.PortIn);
      }
    }

    public IEnumerable<CommentModel> GetComments() => (IEnumerable<CommentModel>) this.comments.Values;

    /// <summary>
    /// Unlike GetComment, this returns false for a missing type instead of throwing; Link is
    /// missing on the root.
    /// </summary>
    public bool TryGetComment(CommentType type, out CommentModel comment) => this.comments.TryGetValue(type, out comment);

    /// <summary>
    /// Throws KeyNotFoundException when the type is absent, for example Link on the root.
    /// </summary>
    public CommentModel GetComment(CommentType commentType) => this.comments[commentType];

    public Devart.SytaTor.Diagram.Shapes.XamlImageDiagram Image { get; set; }

    public IPlanViewModel BaseModel { get; private set; }

    /// <summary>
    /// Called from the constructor before the link comment is added, so a subclass constructor body
    /// has not yet run.
    /// </summary>
    protected virtual void AddExtraComments(IDictionary<CommentType, CommentModel> comments)
    {
    }
  }
}
