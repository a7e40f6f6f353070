/*
 * Key-value preference store for values of type T, with lookup, presence check, write and removal.
 */
namespace ALNOMEX
{
	public interface IPrefs<T>
	{
		bool HasKey(string key);

		void Remove(string key);

		bool TryGetValue(string key, out T value);

		void SetValue(string key, T value);
	}
}
