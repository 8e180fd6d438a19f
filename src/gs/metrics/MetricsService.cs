/*
 * Declares gauges, counters, start, stop, clear and a summary list, plus named benchmarks whose
 * end call returns a long.
 */
using System.Collections.Generic;

namespace gs.metrics
{
	public interface MetricsService
	{
		void Gauge(string name, object value);

		void Counter(string name, float inc);

		void Start();

		void Stop();
		
		void Clear();

		IList<IDictionary<string, object>> Summary();

		void StartBenchmark(string name);

		long EndBenchmark(string name);
	}
}
