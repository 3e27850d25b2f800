using System;
using System.Collections.Generic;

namespace Devart.Shell.Compare
{
	/// <summary>
	/// Base class for <see cref="CompareOptions"/>.
	/// </summary>
	public abstract class CompareOptionsBase : ICloneable, IEquatable<CompareOptionsBase>
	{
		/// <summary>
		/// Gathers categories changed while updates are nested, without duplicates, until the
		/// outermost EndUpdate.
		/// </summary>
		private List<object> FChangedCategories = new List<object>();
		/// <summary>
		/// Nesting depth; every BeginUpdate must be paired with an EndUpdate, or the event is never
		/// raised.
		/// </summary>
		private int FUpdateCount;
		private CompareOptionsChangeEventHandler FOptionChanged;
		
		/// <summary>
		/// Default common category for options. Used when no other category specified in <see cref="OnOptionChanged"/> method.
		/// </summary>
		public static readonly object CommonCategory = new object();

		/// <summary>
		/// Occurs when any option is changed.
		/// </summary>
		public event CompareOptionsChangeEventHandler OptionChanged
		{
			add { FOptionChanged = (CompareOptionsChangeEventHandler)Delegate.Combine(FOptionChanged, value); }
			remove { FOptionChanged = (CompareOptionsChangeEventHandler)Delegate.Remove(FOptionChanged, value); }
		}

		/// <summary>
		/// Initializes a new instance of <see cref="CompareOptionsBase"/> class.
		/// </summary>
		protected CompareOptionsBase()
		{
		}

		/// <summary>
		/// Begins update of the object.
		/// </summary>
		public void BeginUpdate()
		{
			FUpdateCount++;
		}

		/// <summary>
		/// Ends update of the object and raises <see cref="OptionChanged"/> event
		/// if any changes are made to options.
		/// </summary>
		public void EndUpdate()
		{
			// An extra EndUpdate drives the count below zero, and later changes then never reach
			// zero to fire.
			FUpdateCount--;
			if (FUpdateCount == 0 && FChangedCategories.Count > 0)
			{
				// Copied and cleared before raising, so handlers that change options start a fresh
				// batch.
				var args = new CompareOptionsChangeEventArgs(FChangedCategories.ToArray());
				FChangedCategories.Clear();
				if (FOptionChanged != null)
				{
					FOptionChanged(this, args);
				}
			}
		}

		/// <summary>
		/// Assigns all properties from <paramref name="other"/> object.
		/// </summary>
		public void Assign(CompareOptionsBase other)
		{
			// Wrapping in an update makes a whole Assign raise at most one OptionChanged event.
			BeginUpdate();
			try
			{
				AssignInternal(other);
			}
			finally
			{
				EndUpdate();
			}
		}

		/// <summary>
		/// Determines whether options of <paramref name="other"/> object are equal to this object in the categories provided (in all categories, if none are provided).
		/// </summary>
		public bool Equals(CompareOptionsBase other, params object[] categories)
		{
			if (other == null)
			{
				return false;
			}
			
			// Compares by assigning other onto a copy and watching which categories change; this
			// instance stays untouched.
			var clone = (CompareOptionsBase) Clone();
			bool equals = true;
			clone.OptionChanged += (object sender, CompareOptionsChangeEventArgs args) =>
			{
				if (equals)
				{
					// With no categories given, any reported change at all means the objects
					// differ.
					if (categories == null || categories.Length == 0)
					{
						equals = false;
						return;
					}
					foreach (var category in categories)
					{
						if (args.IsCategoryChanged(category))
						{
							equals = false;
							return;
						}
					}
				}
			};
			
			// Assign raises at most once, so the handler runs zero or one times. Example: only
			// colours differ and CommonCategory is asked for, so the result is false.
			clone.Assign(other);
			return equals;
		}
		
		/// <inheritdoc cref="object.Equals(object)"/>
		public override bool Equals(object obj)
		{
			return Equals(obj as CompareOptionsBase);
		}

		/// <inheritdoc cref="object.GetHashCode"/>
		public override int GetHashCode()
		{
			// Not based on option values, so two instances that are Equals can still have
			// different hash codes.
			return base.GetHashCode();
		}
		
		/// <summary>
		/// Protected internal method to assign parameters that are being assigned in this object.
		/// </summary>
		/// <param name="other">Object to take parameters of.</param>
		protected virtual void AssignInternal(CompareOptionsBase other)
		{

		}

		/// <summary>
		/// Method to notify, that one option is changed. After call to this method <see cref="OptionChanged"/> event will be invoked on next call to <see cref="EndUpdate"/> method.
		/// </summary>
		protected void OnOptionChanged()
		{
			OnOptionChanged(CommonCategory);
		}

		/// <summary>
		/// Method to notify, that one option in category <paramref name="category"/> is changed. After call to this method <see cref="OptionChanged"/> event will be invoked on next call to <see cref="EndUpdate"/> method.
		/// </summary>
		/// <param name="category">Category of changed option.</param>
		protected void OnOptionChanged(object category)
		{
			// A lone change fires at once; inside an outer BeginUpdate it waits for the outermost
			// EndUpdate.
			BeginUpdate();
			if (!FChangedCategories.Contains(category))
			{
				FChangedCategories.Add(category);
			}
			EndUpdate();
		}

		/// <summary>
		/// Creates a copy of the object.
		/// </summary>
		public object Clone()
		{
			// Needs a public parameterless constructor on the runtime type, or CreateInstance
			// throws.
			var result = Activator.CreateInstance(GetType()) as CompareOptionsBase;
			// The copy has no subscribers yet, so the event raised by this Assign reaches no one.
			result.Assign(this);
			return result;
		}

		/// <summary>
		/// Returns <c>True</c> if two options object are equal, <c>false</c> otherwise.
		/// </summary>
		public bool Equals(CompareOptionsBase other)
		{
			// Null categories mean all categories.
			return Equals(other, null);
		}		
	}
}
