/*
 * Typed GET, POST, PUT and DELETE calls against a url, each returning a T, plus an Initialize
 * taking a base address and credentials.
 */
namespace GisCore
{
	public interface IClientServicesClient
	{
		void Initialize(string baseAddress, string userName, string password);
		T CallGet<T>(string url, object parameter);
		T CallPost<T>(string url, object parameter);
		T CallPut<T>(string url, object parameter);
		T CallDelete<T>(string url, object parameter);
	}
}
