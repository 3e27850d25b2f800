/*
 * Parameter objects for source-control actions. A base class carries the cancellation token, a
 * subclass adds the objects the action applies to, and concrete types cover commit, undo, get
 * latest, refresh, reject and dependent-object lookup. Constructors set the objects, comment or
 * result collection once, and only the cancellation token stays settable from outside.
 * Algorithm.Execute hands one of these to ExecuteInternal.
 */
using System.Collections.Generic;
using System.Threading;

namespace Devart.SytaTor.SourceControl
{
	internal abstract class ActionParams
	{
		public CancellationToken CancellationToken
		{
			get; 
			set;
		}
	}

	internal abstract class ComparisonObjectsActionParams : ActionParams
	{
		public IEnumerable<ComparisonObject> Objects
		{
			get; 
			protected set;
		}
	}

	internal class CommitParams : ComparisonObjectsActionParams
	{
		public CommitParams(IEnumerable<ComparisonObject> objects, string comment)
		{
			Objects = objects;
			Comment = comment;
		}

		public string Comment
		{
			get;
			private set;
		}
	}

	internal class UndoParams : ComparisonObjectsActionParams
	{
		public UndoParams(IEnumerable<ComparisonObject> objects)
		{
			Objects = objects;
		}
	}

	internal class GetLatestParams : ComparisonObjectsActionParams
	{
		public GetLatestParams(IEnumerable<ComparisonObject> objects)
		{
			Objects = objects;
		}
	}

	/// <summary>
	/// Refresh works on no object list and carries only the cancellation token.
	/// </summary>
	internal class RefreshParams : ActionParams
	{
	}

	internal class RejectParams : ComparisonObjectsActionParams
	{
		public RejectParams(IEnumerable<ComparisonObject> objects)
		{
			Objects = objects;
		}
	}

	internal class GetDependentObjectsParams : ComparisonObjectsActionParams
	{
		/// <summary>
		/// The caller's result collection is stored as given, so whatever the action adds to it is
		/// visible through the caller's own reference.
		/// </summary>
		public GetDependentObjectsParams(IEnumerable<ComparisonObject> objects, System.Collections.Generic.ICollection<Compare.ISchemaComparisonObject> result)
		{
			Objects = objects;
			Result = result;
		}

		public System.Collections.Generic.ICollection<Compare.ISchemaComparisonObject> Result
		{
			get;
			private set;
		}
	}
}
