/// <summary>
/// Cancelation contract exposing a canceled flag; the generic variant adds a typed Value.
/// </summary>
public interface ICancelable
{
	bool isCanceled { get; }

	void Cancel();
}
public interface ICancelable<T> : ICancelable
{
	T Value { get; }
}
