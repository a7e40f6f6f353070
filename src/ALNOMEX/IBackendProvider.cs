namespace ALNOMEX
{
	public interface IBackendProvider
	{
		/// <summary>
		/// Builds a backend for one address; timeout is an int whose unit is not given here.
		/// </summary>
		IBackend Create(string address, int timeout);
	}
}
