/*
 * Extends the SET context so that its value side also offers functions and built-in functions,
 * screened by ExcludeFunction, and sets ParameterInfoAllowed to true. Its declaration filter
 * accepts variables and parameters outright and hands every other declaration to the inherited
 * filter.
 */
using System.Drawing;
using System.Runtime.CompilerServices;
using System;
using Devart.SytaTor.DeclarationRepository;


namespace Devart.SytaTor.ZalbeLia
{
  public class SetValueContext : SetContext
  {
    [MethodImpl(MethodImplOptions.NoInlining)]
    public
    SetValueContext(string name)
      : base(name)
    {
      // The delegate binds to a virtual method, so a subclass override of ExcludeFunction changes
      // the predicate used here.
      AddType(Devart.SytaTor.DeclarationRepository.DeclarationType.Function | Devart.SytaTor.DeclarationRepository.DeclarationType.BuiltInFunction, new Predicate<KeywordItem>(ExcludeFunction));
      SetProperty("ParameterInfoAllowed", (object)true);
    }


    [MethodImpl(MethodImplOptions.NoInlining)]
    public override bool DeclarationFilterPredicate(IDeclaration declaration, ISyntaxContext syntaxContext, Point position)
    {
      // This returns before the base filter runs, so variables and parameters pass whatever the
      // syntax context or position.
      if (declaration.Type == DeclarationType.Variable || declaration.Type == DeclarationType.Parameter)
      {
        return true;
      }
      return base.DeclarationFilterPredicate(declaration, syntaxContext, position);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected virtual bool ExcludeFunction(KeywordItem keyword)
    {
      return KeywordFilter.ExcludeFunction(keyword);
    }
  }
}
