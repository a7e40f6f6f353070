/// <summary>
/// Object that writes its state into an IInfoStorage and restores it from one.
/// </summary>
public interface IInfo
{
	void Store(IInfoStorage storage);

	void Restore(IInfoStorage storage);
}
