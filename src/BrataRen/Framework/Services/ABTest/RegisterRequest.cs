/*
 * Asks the A/B-test backend for the test this player takes part in; the common fields (app, version,
 * user, platform, SDK version) are all it needs.
 */
using BrataRen.Framework.Core;

namespace BrataRen.Framework.Services.ABTest
{
    public class RegisterRequest : GGRESTBaseRequest
    {
    }
}
