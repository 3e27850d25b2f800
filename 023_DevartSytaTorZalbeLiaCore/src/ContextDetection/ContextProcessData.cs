/*
 * Mutable per-request record that detection fills in step by step. The request and the feature's
 * helper stay fixed, while ContextsUpdater and SyntaxContextDetector write the context, relative
 * position, cut offset and status as their passes run.
 */
using System.Drawing;
using Devart.SytaTor.ZalbeLia.Core.Features.Common;

namespace Devart.SytaTor.ZalbeLia.Core.ContextDetection
{
	public class ContextProcessData
	{
		private EntireContext context;
		/// <summary>
		/// Set from the helper's CreateSyntaxContext. An invalid point makes ContextsUpdater
		/// tokenize the whole script context instead of cutting at this offset.
		/// </summary>
		private Point cutOffset;
		private readonly IContextHelper helper;
		private Point position;
		private readonly ContextRequestData request;
		private ContextStatus status;

		public ContextProcessData(ContextRequestData request, IContextHelper helper)
		{
			this.helper = helper;
			this.request = request;
		}

		public EntireContext Context
		{
			get => this.context;
			set => this.context = value;
		}

		public Point CutOffset
		{
			get => this.cutOffset;
			set => this.cutOffset = value;
		}

		public IContextHelper Helper => this.helper;

		public Point RelativePosition
		{
			get => this.position;
			set => this.position = value;
		}

		public ContextRequestData Request => this.request;

		public ContextStatus Status
		{
			get => this.status;
			set => this.status = value;
		}
	}
}
