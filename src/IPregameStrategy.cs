/// <summary>
/// Pregame board action: Execute runs it after a delay, ChooseTile picks a target tile.
/// </summary>
public interface IPregameStrategy
{
    void Execute(BoardModel board, float delay);

    TileModel ChooseTile(BoardModel board);
}
