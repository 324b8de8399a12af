/*
 * Asks what the backend keeps about the player (e-mail, whether it is verified).
 */
namespace BrataRen.Framework.Services.Client.REST
{
    public class GetUserDataRESTRequest : GDPRRESTRequest
    {
    }
}
