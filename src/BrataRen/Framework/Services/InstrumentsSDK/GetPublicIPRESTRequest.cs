/*
 * An empty request type for the public IP call that adds nothing to GGRESTBaseRequest.
 */
using BrataRen.Framework.Core;

namespace BrataRen.Framework.Services.InstrumentsSDK
{
    public class GetPublicIPRESTRequest : GGRESTBaseRequest
    {        
    }
}
