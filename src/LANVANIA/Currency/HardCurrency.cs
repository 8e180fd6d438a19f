namespace LANVANIA.Currency
{
	/// <summary>
	/// The player's coins, kept in player state as two balances: purchased and free.
	/// </summary>
	public static class HardCurrency
	{
		private const string PURCHASED = "hardCurrency.purchased";
		private const string FREE = "hardCurrency.free";

		public static int Total
		{
			get { return Get(true) + Get(false); }
		}

		public static int Get(bool purchased)
		{
			return PlayerState.GetInt(purchased ? PURCHASED : FREE);
		}

		public static void Set(bool purchased, int value)
		{
			PlayerState.SetValueNow(purchased ? PURCHASED : FREE, value);
		}

		/// <summary>
		/// Takes up to amount from the balance and returns what it could not cover.
		/// </summary>
		public static int Consume(bool purchased, int amount)
		{
			int balance = Get(purchased);
			int taken = System.Math.Min(balance, amount);
			Set(purchased, balance - taken);
			return amount - taken;
		}
	}
}
