/*
 * Async platform hook that launches an app from a URI and app id, reporting success as a bool.
 */
using System.Threading.Tasks;

namespace sollaza.Interfaces
{
    public interface IOpenApp
    {
        Task<bool> LaunchApp(string uri, string appIdName);
    }
}
