/*
 * The callback the app hands to the data-policy service: it wipes the player's local data after the
 * backend has deleted it.
 */
namespace BrataRen.Framework.Services.DataPolicy
{
    public static class GDPRClientServiceConsts
    {
        public delegate void DeleteDataFromDevice();
    }
}
