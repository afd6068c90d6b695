/*
 * Declares one asynchronous operation that checks and requests permissions and yields a bool
 * result.
 */
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SollaRia.Helpers
{
    public interface IPostNotificationPermissionService
    {
        Task<bool> CheckAndRequestPermissions();
    }
}
