/*
 * Declares a cohort that exposes a single read-only data dictionary.
 */
using System.Collections.Generic;

namespace gs.cohort
{
	public interface Cohort 
	{
		IDictionary<string, object> data { get; }
	}
}
