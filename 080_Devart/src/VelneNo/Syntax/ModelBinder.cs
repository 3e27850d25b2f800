/*
 * Keeps a highlighter's scheme and an index, storing them while detached and forwarding them to a
 * HighlighterBase once attached. A new Language is the starting scheme. Refresh pulls the live
 * values, and Attach pushes the stored ones between highlighter.ro() and highlighter.rp().
 */
using VelneNo.Editor;
using System.Security;

namespace VelneNo.Syntax
{
	internal class ModelBinder
	{
		private HighlighterBase highlighter;

		private IScheme model;

		private int index;

		public ModelBinder()
		{
			model = new Language();
		}

		public ModelBinder(HighlighterBase highlighter)
			: this()
		{
			this.highlighter = highlighter;
		}

		public virtual void Refresh()
		{
			if (highlighter != null)
			{
				model = this.Model();
				index = this.Index();
			}
		}

		public virtual void Attach(HighlighterBase highlighter)
		{
			this.highlighter = highlighter;
			// Unlike the other binders, highlighter is used directly here, so it must not be null;
			// the try/finally makes rp run even if a setter throws.
			highlighter.ro();
			try
			{
				this.SetModel(model);
				this.SetIndex(index);
			}
			finally
			{
				highlighter.rp();
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public IScheme Model()
		{
			if (highlighter == null)
			{
				return model;
			}
			return highlighter.b7();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetModel(IScheme value)
		{
			model = value;
			if (highlighter != null)
			{
				highlighter.b8(value);
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public Language DefaultModel()
		{
			// The as cast yields null when the current scheme is not a Language.
			return this.Model() as Language;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetDefaultModel(Language value)
		{
			this.SetModel((IScheme)(object)value);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int Index()
		{
			if (highlighter == null)
			{
				return index;
			}
			return highlighter.cb();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetIndex(int value)
		{
			index = value;
			if (highlighter != null)
			{
				highlighter.cc(value);
			}
		}
	}
}
