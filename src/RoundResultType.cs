/// <summary>
/// Round outcomes win, lose or quit, with win as the default 0.
/// </summary>
public enum RoundResultType { win, lose, quit }
