// Stand-in for the device's network under the BCL's HttpClient, as the engine's web requests have it
// in WWW.cs: a request for one of the game's hosts goes to the stand-in server when GAME_SERVER is
// set (StandInServer.MapUrl), and no request leaves while the device stand-in is offline.
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace StandIns.Server
{
    public class StandInHttpHandler : DelegatingHandler
    {
        public StandInHttpHandler() : base(new HttpClientHandler()) { }

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            if (!Device.Online) throw new HttpRequestException("Cannot resolve destination host");
            request.RequestUri = new System.Uri(StandInServer.MapUrl(request.RequestUri.AbsoluteUri));
            return base.SendAsync(request, cancellationToken);
        }
    }
}
