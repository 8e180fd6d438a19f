/// <summary>
/// Holds the name reported for the test product in analytics.
/// </summary>
public class AnalyticsProduct {
  public const string TEST_PRODUCT = "test product";
}
