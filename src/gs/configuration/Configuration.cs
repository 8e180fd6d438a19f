/*
 * Declares configuration data and a list of labels, a change event for each, and a settable
 * Overlay dictionary.
 */
using System;
using System.Collections.Generic;

namespace gs.configuration
{
	public interface Configuration
	{
		IDictionary<string, object> data { get; }
		IList<string> Labels { get; }
		event EventHandler OnChange;
		event EventHandler OnLabelsChange;
		IDictionary<string, object> Overlay {set; get;}
	}
}
