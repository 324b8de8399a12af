/*
 * The player accepted the terms of service.
 */
namespace BrataRen.Framework.Services.Client.REST
{
    public class AcceptToSRESTRequest : GDPRRESTRequest
    {
    }
}
