using System;
using System.Drawing;
using Devart.ComponentModel;

namespace Devart.Shell.UI {
	/// <summary>
	/// Provides data for the <see cref="ITextReferenceSource.ReferenceAdded"/> event. 
	/// </summary>
	public class TextReferenceAddedEventArgs : TextReferenceEventArgs {
		/// <summary>
		/// Initializes a new instance of the <see cref="TextReferenceAddedEventArgs"/> class.
		/// </summary>
		/// <param name="lineNumber">The line that contains the marker.</param>
		/// <param name="color">The color of the marker.</param>
		/// <param name="data">The data associated with the marker.</param>
		public TextReferenceAddedEventArgs(int lineNumber, Color color, object data)
			: base(lineNumber, color, data) {
		}
	}
	/// <summary>
	/// Provides data for the events that handle marker changes.
	/// </summary>
	public abstract class TextReferenceEventArgs : EventArgs {
		#region Constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="TextReferenceEventArgs"/> class.
		/// </summary>
		/// <param name="lineNumber">The line that contains the marker.</param>
		/// <param name="color">The color of the marker.</param>
		/// <param name="data">The data associated with the marker.</param>
		public TextReferenceEventArgs(int lineNumber, Color color,
			object data) {
			// Values are fixed at construction; the event data cannot change after it is raised.
			this.data = data;
			this.lineNumber = lineNumber;
			this.drawColor = color;
		}
		#endregion

		#region Fields
		/// <summary>
		/// Data may be null; nothing here checks it.
		/// </summary>
		readonly object data;
		readonly int lineNumber;
		readonly Color drawColor;
		#endregion

		#region Properties
		/// <summary>
		/// Gets an associated data with a line marker.
		/// </summary>
		public object Data {
			get { return data; }
		}
		/// <summary>
		/// Gets a line number, contatining a marker.
		/// </summary>
		public int LineNumber {
			get { return lineNumber; }
		}
		/// <summary>
		/// Gets a color, associated with a marker.
		/// </summary>
		public Color DrawColor {
			get { return drawColor; }
		}
		#endregion
	}
	/// <summary>
	/// Provides data for the <see cref="ITextReferenceSource.ReferenceModified"/> event.
	/// </summary>
	public class TextReferenceModifiedEventArgs : TextReferenceEventArgs {
		/// <summary>
		/// Initializes a new instance of the <see cref="TextReferenceModifiedEventArgs"/> class.
		/// </summary>
		/// <param name="lineNumber">An index of the line that contains the marker, after modification.</param>
		/// <param name="previousLineNumber">An index of the line that contains the marker, before modification.</param>
		/// <param name="color">A color of the marker.</param>
		/// <param name="data">An object linked to the marker.</param>
		public TextReferenceModifiedEventArgs(int lineNumber, int previousLineNumber, Color color, object data)
			: base(lineNumber, color, data) {
			// Both line numbers are kept so a handler can move the marker from the old line to the
			// new one.
			this.previousLineNumber = previousLineNumber;
		}
		#region Properties
		/// <summary>
		/// Gets an index of a line prior to change.
		/// </summary>
		public int PreviousLineNumber {
			get { return previousLineNumber; }
		}
		#endregion
		#region Fields
		readonly int previousLineNumber;
		#endregion
	}
	/// <summary>
	/// Provides data for the <see cref="ITextReferenceSource.ReferenceRemoved"/> event.
	/// </summary>
	public class TextReferenceRemovedEventArgs : TextReferenceEventArgs {
		/// <summary>
		/// Initializes a new instance of the <see cref="TextReferenceRemovedEventArgs"/> class.
		/// </summary>
		/// <param name="lineNumber">An index of a line, containing the marker.</param>
		/// <param name="color">A color of the marker.</param>
		/// <param name="data">An object linked to the marker.</param>
		public TextReferenceRemovedEventArgs(int lineNumber, Color color, object data)
			: base(lineNumber, color, data) {
		}
	}
	/// <summary>
	/// Provides data for the <see cref="ITextReferenceSource.ReferencesToggled"/> event.
	/// </summary>
	public class TextReferencesToggledEventArgs : EventArgs {
		#region Constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="TextReferencesToggledEventArgs"/> class.
		/// </summary>
		/// <param name="options">The line marker options.</param>
		/// <param name="markers">Collection marker objects.</param>
		/// <param name="lineGetter">The function to get the marker line number.</param>
		/// <param name="colorGetter">The function to get the marker color.</param>
		public TextReferencesToggledEventArgs(IOptionGroup options, System.Collections.Generic.IEnumerable<object> markers, Func<object, int> lineGetter, Func<object, Color> colorGetter) {
			// Every argument is checked, so the getters below never run on a null delegate.
			this.markers = Argument.VerifyNotNull(markers, "markers");
			this.options = Argument.VerifyNotNull(options, "options");
			this.lineGetter = Argument.VerifyNotNull(lineGetter, "lineGetter");
			this.colorGetter = Argument.VerifyNotNull(colorGetter, "colorGetter");
		}
		#endregion
		#region Methods
		/// <summary>
		/// Retrieves the marker line number from a marker object.
		/// </summary>
		/// <param name="marker">The marker object to evaluate.</param>
		/// <returns>The zero-based number of the line that contains the marker.</returns>
		public int GetMarkerLine(object marker) {
			// The line comes from the caller's delegate; this class does no check on the marker or
			// the result.
			return lineGetter(marker);
		}
		/// <summary>
		/// Retrieves the marker color from a marker object.
		/// </summary>
		/// <param name="marker">The marker object to evaluate.</param>
		/// <returns>The color of the marker.</returns>
		public Color GetMarkerColor(object marker) {
			return colorGetter(marker);
		}
		#endregion
		#region Fields and Properties
		/// <summary>
		/// The sequence is kept as given, not copied, so a lazy sequence is enumerated each time it
		/// is read.
		/// </summary>
		readonly System.Collections.Generic.IEnumerable<object> markers;
		readonly Func<object, int> lineGetter;
		readonly Func<object, Color> colorGetter;
		readonly IOptionGroup options;

		/// <summary>
		/// Gets collection of marker objects.
		/// </summary>
		public System.Collections.Generic.IEnumerable<object> Markers {
			get { return markers; }
		}
		/// <summary>
		/// Gets the line marker options.
		/// </summary>
		public IOptionGroup Options {
			get { return options; }
		}
		#endregion
	}
}
