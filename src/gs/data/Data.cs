/*
 * Declares a locator that checks, gets, sets and deletes one untyped value. It also declares a
 * generic node built from a from value and a to value, which reports changes, an overlay
 * dictionary, an overlay cost and a value.
 */
using System.Collections;
using System.Collections.Generic;
using gs.data.jxform;

namespace gs.data
{
	public interface ILocator
	{
		bool Exists();
		object Get();
		void Set(object value);
		void Del();
	}

	/// <summary>
	/// Node has no access modifier, so it is internal to its assembly.
	/// </summary>
	interface Node<T>
    {
        bool HasChanges();
        void Construct(T from, T to);
        IDictionary<string, object> AsOverlay();
        T AsValue();
		bool ShouldOverlay();
		int GetOverlayCost();
    }
}
