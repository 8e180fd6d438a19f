/*
 * Declares string constants for currency types and sources. It also declares a currency with
 * migrate, add, consume and balance calls, and a wallet that looks up a currency by type string.
 */
using gs.util;

namespace gs.currency
{
	public static class CurrencyType
	{
		/// <summary>
		/// These are compile-time constants, so their values are copied into callers when those
		/// callers are built.
		/// </summary>
		public const string COINS = "coins";
	}

	public static class CurrencySource
	{
		public const string LEGACY = "legacy";
		public const string SOFT = "soft";
		public const string HARD = "hard";
	}

	public interface Currency
	{
		/// <summary>
		/// Migrate and Consume return a bool, while Add returns void.
		/// </summary>
		bool Migrate(int amount);
		void Add(int amount, string source);
		bool Consume(int amount);
		/// <summary>
		/// source is optional and defaults to null.
		/// </summary>
		int Balance(string source = null);
	}

	public interface Wallet 
	{
		Currency getCurrency(string type);
	}
}
