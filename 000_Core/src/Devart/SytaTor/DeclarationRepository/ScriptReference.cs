using Devart.SytaTor.ZalbeLia;

namespace Devart.SytaTor.DeclarationRepository
{
  /// <summary>
  /// A name that a script's text uses, as its scope provider reads it (SqlServerScriptScopeProvider: a use of a
  /// DECLAREd variable). It is Incomplete until the resolver sets the declaration it names.
  /// </summary>
  public class ScriptReference : IReference
  {
    public ScriptReference(string text, ILocation location, CodeContexts contextId)
    {
      Text = text;
      Location = location;
      ContextId = contextId;
      State = ReferenceState.Incomplete;
    }

    public string Text { get; private set; }

    public ILocation Location { get; private set; }

    public CodeContexts ContextId { get; private set; }

    public IDeclaration Declaration { get; private set; }

    public ReferenceState State { get; private set; }

    public IReference Parent { get; set; }

    public IReference Child { get; set; }

    public void SetDeclaration(IDeclaration declaration, ReferenceState state)
    {
      Declaration = declaration;
      State = state;
    }
  }
}
