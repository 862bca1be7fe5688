// Stand-in for ModernHttpClient (not served here): the platform's native HTTP handler.
// It hands every request on to HttpClientHandler and counts the requests in flight, so the
// phone stand-in can tell when the app's work has settled.
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace ModernHttpClient
{
    public class NativeMessageHandler : HttpClientHandler
    {
        static int inFlight;

        public static int InFlight => Volatile.Read(ref inFlight);

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            Interlocked.Increment(ref inFlight);
            try
            {
                return await base.SendAsync(request, cancellationToken).ConfigureAwait(false);
            }
            finally
            {
                Interlocked.Decrement(ref inFlight);
            }
        }
    }
}
