/*
 * Registers and removes push tokens on the backend, and defines Request, the result holder that
 * every service call returns. A success status gives Success and any other status falls through to
 * Failed. An exception gives CommError, and payload is never set in this file.
 */
using System;
using System.Net.Http;
using Xamarin.Forms;
using Newtonsoft.Json;
using ModernHttpClient;
using System.Threading.Tasks;
using System.Net;

namespace DrataTo
{
    public class Request
    {
        /// <summary>
        /// Typed as object; its runtime type depends on which service method filled it, and it
        /// stays null unless that call succeeded.
        /// </summary>
        public object payload;
        public Error error;
    }

    public class PushTokenServices
    {
        public async Task<Request> DeleteToken(string token)
        {
            Request request = new Request();

            using (var client = new HttpClient(new NativeMessageHandler()))
            {
				client.Timeout = new TimeSpan(0, 0, App.HttpTimeout);

                try
                {
                    // WebUtility.UrlEncode escapes the token for the path and turns spaces into
                    // '+'.
                    var uri = App.BACKENDADDR + "/api/tokens/" + WebUtility.UrlEncode(token);

					var response = await client.DeleteAsync(uri);

					if (response.IsSuccessStatusCode)
					{
						request.error = Error.Success;
                        return request;
					}
				}
				
				catch (Exception e)
				{
					request.error = Error.CommError;
                    return request;
				}
                
				request.error = Error.Failed;
                return request;
            }

        }

        public async Task<Request> AddToken(TokenTO token)
        {
            Request request = new Request();

            using (var client = new HttpClient(new NativeMessageHandler()))
            {
                try
                {
					var uri = App.BACKENDADDR + "/api/tokens";
                    var json = Newtonsoft.Json.JsonConvert.SerializeObject(token);

					// The body is UTF-8 JSON sent with the media type text/json.
					var response = await client.PostAsync(uri, new StringContent(json, System.Text.Encoding.UTF8, "text/json"));

					if (response.IsSuccessStatusCode)
					{
						request.error = Error.Success;
						return request;
					}
				}

				catch (Exception e)
				{
					request.error = Error.CommError;
					return request;
				}

				request.error = Error.Failed;
				return request;
			}

        }
    }
}
