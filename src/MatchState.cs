/// <summary>
/// HasSymbol is 1, so HasMatch is 2 and HasSymbolAndMatch is 3, numerically 1 | 2.
/// </summary>
internal enum MatchState
{
    HasSymbol = 1,
    HasMatch,
    HasSymbolAndMatch
}
