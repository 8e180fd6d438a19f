using System;
using System.Collections.Generic;

namespace gs.configuration
{
	/// <summary>
	/// The game's configuration as given at start (config0); it does not change while running.
	/// </summary>
	public class DefaultConfiguration : Configuration
	{
		public DefaultConfiguration(IDictionary<string, object> data)
		{
			this.data = data;
			Labels = new List<string>();
		}

		public IDictionary<string, object> data { get; private set; }

		public IList<string> Labels { get; private set; }

		public event EventHandler OnChange;
		public event EventHandler OnLabelsChange;

		public IDictionary<string, object> Overlay { get; set; }
	}
}
