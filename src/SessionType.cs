/// <summary>
/// Session kinds passed to IAnalytics.SessionData: IN, UP or NONE.
/// </summary>
public enum SessionType {IN, UP, NONE}
