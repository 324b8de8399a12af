/*
 * Read-only identity contract giving the user ID, the IDFA and the device ID, plus a first-install
 * flag.
 */
using BrataRen.Framework.Services;

namespace BrataRen.Framework.Services.User
{
    public interface IUserService : IService
    {
        string GetUserID();
        string GetIDFA();
        bool IsFirstInstall();
        string GetDeviceID();
    }
}
