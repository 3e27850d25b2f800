using Devart.SytaTor.DbObjectModels;

namespace Devart.SytaTor.ScriptSupport
{
	/// <summary>
	/// The object builder's lookups on its stack of open script objects (016 holds the rest of the class).
	/// </summary>
	public abstract partial class ScriptObjectBuilder
	{
		/// <summary>The model of the entry <paramref name="offsetFromTop"/> below the top of the stack, if it is a <typeparamref name="T"/>.</summary>
		protected T Peek<T>(int offsetFromTop) where T : class, IDbObjectModel
		{
			ScriptObject entry = Peek(offsetFromTop);
			return entry == null ? null : entry.Object as T;
		}

		/// <summary>The topmost open object that is a <typeparamref name="T"/> (an inline index finds its column so).</summary>
		protected T FindFirst<T>() where T : class, IDbObjectModel
		{
			for (int i = currentObjects.Count - 1; i >= 0; i--)
			{
				T model = currentObjects[i].Object as T;
				if (model != null)
					return model;
			}
			return null;
		}

		/// <summary>The current object as a <typeparamref name="T"/>; with no open object, the one closed last (a variable whose value follows its declaration).</summary>
		protected T GetCurrentObject<T>() where T : class, IDbObjectModel
		{
			return (CurrentObject ?? PreviousObject) as T;
		}
	}
}
