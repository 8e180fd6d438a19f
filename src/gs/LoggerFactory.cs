using gs.log;

namespace gs
{
	/// <summary>
	/// Hands out named loggers; the name of GetLogger&lt;T&gt; is the type's name.
	/// </summary>
	public static class LoggerFactory
	{
		public static Logger GetLogger(string name)
		{
			return new DefaultLogger(name);
		}

		public static Logger GetLogger<T>()
		{
			return new DefaultLogger(typeof(T).Name);
		}
	}
}
