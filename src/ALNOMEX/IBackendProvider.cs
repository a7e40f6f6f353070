namespace ALNOMEX
{
	public interface IBackendProvider
	{
		/// <summary>
		/// Builds a backend for one address; timeout is in milliseconds.
		/// </summary>
		IBackend Create(string address, int timeout);
	}
}
