/*
 * Holds mutable caret and selection state as public fields. Reset returns every field to an idle
 * value, and SetState starts from Reset before recording a kind, a point and an active flag.
 */
using System;
using System.Drawing;


namespace VelneNo.Syntax
{
	internal class CaretState : EventArgs
	{
		public IItemCollection anchor;

		public char lastChar;

		public cb kind;

		public int count;

		public bool flagE;

		public bool flagF;

		public bool flagG;

		public Point startPoint;

		public Point endPoint;

		public Point anchorPoint;

		public bool isActive;

		/// <summary>
		/// Points use (-1, -1) and index uses -1 to mean no position, while isActive becomes true;
		/// index also starts at -1 through its initializer.
		/// </summary>
		public void Reset()
		{
			this.kind = cb.a;
			this.anchor = null;
			this.lastChar = '\0';
			this.flagG = false;
			this.count = 0;
			this.startPoint = new Point(-1, -1);
			this.endPoint = new Point(-1, -1);
			this.anchorPoint = new Point(-1, -1);
			this.flagE = false;
			this.flagF = false;
			this.isActive = true;
			this.index = -1;
		}

		/// <summary>
		/// Both startPoint and anchorPoint take the given point, and endPoint keeps the (-1, -1)
		/// left by Reset; SetStateAtPoint makes this same call with active set to true.
		/// </summary>
		public void SetState(cb newKind, Point point, bool active)
		{
			this.Reset();
			this.kind = newKind;
			this.startPoint = point;
			this.anchorPoint = point;
			this.isActive = active;
		}

		public void SetStateAtPoint(cb newKind, Point point)
		{
			this.SetState(newKind, point, true);
		}

		public int index = -1;
	}
}
