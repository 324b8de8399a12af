/*
 * Asks the backend to delete everything it keeps about the player.
 */
namespace BrataRen.Framework.Services.Client.REST
{
    public class DeletePersonalDataRequestRESTRequest : GDPRRESTRequest
    {
    }
}
