/// <summary>
/// Clears everything, or only the entry named by the string argument.
/// </summary>
public interface IClear
{
	void Clear();

	void Clear(string name);
}
