/// <summary>
/// A named level selection that returns its JSON as a string.
/// </summary>
public interface ILevelSelection
{
	string Name { get; }

	string GetJson();
}
