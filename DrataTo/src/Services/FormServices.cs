/*
 * Calls the marine backend's REST endpoints and folds each outcome into a Request. Each method
 * builds a URL from App.BACKENDADDR and sends one GET or one JSON POST through a new HttpClient on
 * the native handler. Callers check request.error first: Success carries the payload deserialized
 * into the matching TO, and Failed covers other status codes. CommError covers any thrown
 * exception, such as a timeout, a network failure or JSON that does not fit. Some methods also
 * return NotFound or InUse for specific status codes. The class holds no state, so calls are
 * independent and can run in any order.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using ModernHttpClient;
using Newtonsoft.Json;
using DrataTo.TO;
using System.Text;
using System.Net;

namespace DrataTo.Services
{
    public class FormServices
    {

        /// <summary>
        /// Reads the recreational license season settings. On success the payload is a
        /// MarineRecreationalLicenseSettingTO with the general, Alongi and Lampuki from/to dates.
        /// </summary>
        public async Task<Request> GetRecreationalLicensePeriod()
        {
            var request = new Request();
            using (HttpClient client = new HttpClient(new NativeMessageHandler()))
            {
                // TimeSpan(0, 0, n) reads App.HttpTimeout as seconds. For example, 30 gives a
                // 30-second limit, after which the await throws and the catch returns CommError.
                client.Timeout = new TimeSpan(0, 0, App.HttpTimeout);
                try
                {
                    // The format string has no placeholders, so it is returned unchanged.
                    var uri = App.BACKENDADDR +
                            string.Format("/api/v1/marine/recreationallicenseperiod");

                    var response = await client.GetAsync(uri);

                    // IsSuccessStatusCode accepts any 2xx code; every other code gives Failed with
                    // a null payload.
                    if (response.IsSuccessStatusCode)
                    {
                        var responsestr = await response.Content.ReadAsStringAsync();
                        request.payload = JsonConvert.DeserializeObject<MarineRecreationalLicenseSettingTO>(responsestr);
                        request.error = Error.Success;
                        return request;
                    }
                    else
                    {
                        request.error = Error.Failed;
                        return request;
                    }
                }
                catch (Exception x)
                {
                    // Every exception thrown inside the try lands here, including a
                    // deserialization error after a 2xx response. The payload stays null.
                    request.error = Error.CommError;
                    return request;
                }
            }
        }

        /// <summary>
        /// Looks up a payment by its reference, which is placed directly in the path. On success
        /// the payload is a PaymentStatusTO.
        /// </summary>
        public async Task<Request> GetPaymentStatus(string paymentRef)
        {
            var request = new Request();
            using (HttpClient client = new HttpClient(new NativeMessageHandler()))
            {
                client.Timeout = new TimeSpan(0, 0, App.HttpTimeout);
                try
                {
                    var uri = App.BACKENDADDR +
                            string.Format("/api/v1/marine/paymentstatus/{0}", paymentRef);

                    var response = await client.GetAsync(uri);

                    if (response.IsSuccessStatusCode)
                    {
                        var responsestr = await response.Content.ReadAsStringAsync();
                        request.payload = JsonConvert.DeserializeObject<PaymentStatusTO>(responsestr);
                        request.error = Error.Success;
                        return request;
                    }
                    else
                    {
                        request.error = Error.Failed;
                        return request;
                    }
                }
                catch (Exception x)
                {
                    request.error = Error.CommError;
                    return request;
                }
            }
        }

        /// <summary>
        /// Reports only through the error code, with no payload. The type number becomes the last
        /// path segment.
        /// </summary>
        public async Task<Request> VerifyVesselForForm(string vesselReg, int type)
        {
            var request = new Request();
            using (HttpClient client = new HttpClient(new NativeMessageHandler()))
            {
                client.Timeout = new TimeSpan(0, 0, App.HttpTimeout);
                try
                {
                    var uri = App.BACKENDADDR +
                            string.Format("/api/v1/marine/vesselverification/{0}/{1}", vesselReg, type);

                    var response = await client.GetAsync(uri);
                    // Only an exact 200 counts as Success; 404 gives NotFound and every other code
                    // gives Failed. For example, a 204 reply gives Failed here, although the other
                    // GET methods would accept it.
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        request.error = Error.Success;
                    }
                    else if (response.StatusCode == HttpStatusCode.NotFound)
                    {
                        request.error = Error.NotFound;
                    }
                    else
                    {
                        request.error = Error.Failed;
                    }
                    return request;
                }
                catch (Exception x)
                {
                    request.error = Error.CommError;
                    return request;
                }
            }
        }


        /// <summary>
        /// Asks for a payment link for a professional license order by language and numeric order
        /// id. The payload is a ResponsePayOrderTO with the url and orderID.
        /// </summary>
        public async Task<Request> Professionallicensebuylink(string lang, int orderid)
        {
            var request = new Request();
            using (HttpClient client = new HttpClient(new NativeMessageHandler()))
            {
                client.Timeout = new TimeSpan(0, 0, App.HttpTimeout);
                try
                {
                    var uri = App.BACKENDADDR + string.Format("/api/v1/marine/proflicensebuylink/{0}/{1}", lang, orderid);

                    var response = await client.GetAsync(uri);
                    if (response.IsSuccessStatusCode)
                    {
                        var responsestr = await response.Content.ReadAsStringAsync();
                        request.payload = JsonConvert.DeserializeObject<ResponsePayOrderTO>(responsestr);
                        request.error = Error.Success;

                        return request;
                    }
                    else
                    {
                        request.error = Error.Failed;
                        return request;
                    }
                }
                catch (Exception x)
                {
                    request.error = Error.CommError;
                    return request;
                }
            }
        }

        /// <summary>
        /// Works like Professionallicensebuylink, but the order is identified by a token string
        /// instead of an int id, on a different path.
        /// </summary>
        public async Task<Request> Recreationallicensebuylink(string lang, string token)
        {
            var request = new Request();
            using (HttpClient client = new HttpClient(new NativeMessageHandler()))
            {
                client.Timeout = new TimeSpan(0, 0, App.HttpTimeout);
                try
                {
                    var uri = App.BACKENDADDR +
                            string.Format("/api/v1/marine/licensebuylink/{0}/{1}", lang, token);

                    var response = await client.GetAsync(uri);

                    if (response.IsSuccessStatusCode)
                    {
                        var responsestr = await response.Content.ReadAsStringAsync();
                        request.payload = JsonConvert.DeserializeObject<ResponsePayOrderTO>(responsestr);
                        request.error = Error.Success;
                        return request;
                    }
                    else
                    {
                        request.error = Error.Failed;
                        return request;
                    }
                }
                catch (Exception x)
                {
                    request.error = Error.CommError;
                    return request;
                }
            }
        }

        /// <summary>
        /// Fetches a recreational license by token and returns it as a MarineRecreationalLicenseTO
        /// payload.
        /// </summary>
        public async Task<Request> GetRecreationallicense(string token)
        {
            var request = new Request();
            using (HttpClient client = new HttpClient(new NativeMessageHandler()))
            {
                client.Timeout = new TimeSpan(0, 0, App.HttpTimeout);
                try
                {
                    var uri = App.BACKENDADDR + string.Format("/api/v1/marine/receationallicense/{0}", token);

                    var response = await client.GetAsync(uri);

                    if (response.IsSuccessStatusCode)
                    {
                        var responsestr = await response.Content.ReadAsStringAsync();
                        request.payload = JsonConvert.DeserializeObject<MarineRecreationalLicenseTO>(responsestr);
                        request.error = Error.Success;
                        return request;
                    }
                    else
                    {
                        request.error = Error.Failed;
                        return request;
                    }
                }
                catch (Exception x)
                {
                    request.error = Error.CommError;
                    return request;
                }
            }
        }

        /// <summary>
        /// Uploads photo data as JSON. On success the payload is a PhotoTO whose PhotoId identifies
        /// the stored image.
        /// </summary>
        public async Task<Request> AddFromPhoto(PhotoDataTO order)
        {
            var request = new Request();
            using (HttpClient client = new HttpClient(new NativeMessageHandler()))
            {
                client.Timeout = new TimeSpan(0, 0, App.HttpTimeout);
                try
                {
                    var uri = App.BACKENDADDR + "/api/v1/marine/formImage";
                    var outputstr = JsonConvert.SerializeObject(order);
                    // UnicodeEncoding.UTF8 is the inherited Encoding.UTF8, so the body is sent
                    // UTF-8 encoded with media type text/json.
                    var response = await client.PostAsync(uri,
                        new StringContent(outputstr,
                            UnicodeEncoding.UTF8, "text/json"));

                    if (response.IsSuccessStatusCode)
                    {
                        var responsestr = await response.Content.ReadAsStringAsync();
                        request.payload = JsonConvert.DeserializeObject<PhotoTO>(responsestr);
                        request.error = Error.Success;
                        return request;
                    }
                    else
                    {
                        request.error = Error.Failed;
                        return request;
                    }
                }
                catch
                {
                    request.error = Error.CommError;
                    return request;
                }
            }
        }


        /// <summary>
        /// Submits a recreational license application. Formtype and Vesseltype from LicenseTO are
        /// JsonIgnore and are left out of the body. The payload is a ResponsePayOrderTO.
        /// </summary>
        public async Task<Request> PostRecreationalLicense(MarineRecreationalLicenseTO order)
        {
            var request = new Request();
            using (HttpClient client = new HttpClient(new NativeMessageHandler()))
            {
                client.Timeout = new TimeSpan(0, 0, App.HttpTimeout);
                try
                {
                    var uri = App.BACKENDADDR + "/api/v1/marine/recreationallicense";
                    var outputstr = JsonConvert.SerializeObject(order);
                    var response = await client.PostAsync(uri,
                        new StringContent(outputstr,
                            UnicodeEncoding.UTF8, "text/json"));

                    if (response.IsSuccessStatusCode)
                    {
                        var responsestr = await response.Content.ReadAsStringAsync();
                        request.payload = JsonConvert.DeserializeObject<ResponsePayOrderTO>(responsestr);
                        request.error = Error.Success;
                        return request;
                    }
                    else
                    {
                        request.error = Error.Failed;
                        return request;
                    }
                }
                catch (Exception x)
                {
                    request.error = Error.CommError;
                    return request;
                }
            }
        }

        /// <summary>
        /// Submits a marine license. Unlike the recreational POST, a 409 reply is reported
        /// separately.
        /// </summary>
        public async Task<Request> PostMarineLicense(MarineLicenseTO transferObject)
        {
            var request = new Request();
            using (HttpClient client = new HttpClient(new NativeMessageHandler()))
            {
                client.Timeout = new TimeSpan(0, 0, App.HttpTimeout);
                try
                {
                    var uri = App.BACKENDADDR + "/api/v1/marine/marinelicense";
                    var outputstr = JsonConvert.SerializeObject(transferObject);

                    var response = await client.PostAsync(uri,
                        new StringContent(outputstr,
                            UnicodeEncoding.UTF8, "text/json"));

                    if (response.IsSuccessStatusCode)
                    {
                        var responsestr = await response.Content.ReadAsStringAsync();
                        request.payload = JsonConvert.DeserializeObject<ResponsePayOrderTO>(responsestr);
                        request.error = Error.Success;
                        return request;
                    }
                    // This is reached only for non-2xx codes. For example, 409 Conflict gives
                    // InUse and 500 gives Failed.
                    if (response.StatusCode == HttpStatusCode.Conflict)
                    {
                        request.error = Error.InUse;
                    }
                    else
                    {
                        request.error = Error.Failed;
                    }
                    return request;
                }
                catch (Exception x)
                {
                    request.error = Error.CommError;
                    return request;
                }
            }
        }

        /// <summary>
        /// Posts a fishing quota log entry. Success carries no payload, and 409 maps to InUse as in
        /// PostMarineLicense.
        /// </summary>
        public async Task<Request> PostFishingQuota(FishingQuoteLogTO transferObject)
        {
            var request = new Request();
            using (HttpClient client = new HttpClient(new NativeMessageHandler()))
            {
                client.Timeout = new TimeSpan(0, 0, App.HttpTimeout);
                try
                {
                    var uri = App.BACKENDADDR + "/api/v1/marine/fishingquotaLog";
                    var outputstr = JsonConvert.SerializeObject(transferObject);

                    var response = await client.PostAsync(uri,
                        new StringContent(outputstr,
                            UnicodeEncoding.UTF8, "text/json"));

                    if (response.IsSuccessStatusCode)
                    {
                        request.error = Error.Success;
                        return request;
                    }
                    if (response.StatusCode == HttpStatusCode.Conflict)
                    {
                        request.error = Error.InUse;
                    }
                    else
                    {
                        request.error = Error.Failed;
                    }
                    return request;
                }
                catch (Exception x)
                {
                    request.error = Error.CommError;
                    return request;
                }
            }
        }




        /// <summary>
        /// Submits a professional license and returns a ResponsePayOrderTO. Status handling matches
        /// PostMarineLicense, with 409 giving InUse and other non-2xx codes giving Failed.
        /// </summary>
        public async Task<Request> PostProfessionalLicense(MarineProfessionalLicenseTO transferObject)
        {
            var request = new Request();
            using (HttpClient client = new HttpClient(new NativeMessageHandler()))
            {
                client.Timeout = new TimeSpan(0, 0, App.HttpTimeout);
                try
                {
                    var uri = App.BACKENDADDR + "/api/v1/marine/professionallicense";
                    var outputstr = JsonConvert.SerializeObject(transferObject);
                    var response = await client.PostAsync(uri,
                        new StringContent(outputstr,
                            UnicodeEncoding.UTF8, "text/json"));

                    if (response.IsSuccessStatusCode)
                    {
                        var responsestr = await response.Content.ReadAsStringAsync();
                        request.payload = JsonConvert.DeserializeObject<ResponsePayOrderTO>(responsestr);
                        request.error = Error.Success;
                        return request;
                    }
                    if (response.StatusCode == HttpStatusCode.Conflict)
                    {
                        request.error = Error.InUse;
                    }
                    else
                    {
                        request.error = Error.Failed;
                    }
                    return request;
                }
                catch (Exception x)
                {
                    request.error = Error.CommError;
                    return request;
                }
            }
        }




    }
}
