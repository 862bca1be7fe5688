/*
 * Calls the catalogue backend over HTTP and wraps each answer in a Request whose error says how
 * the call ended. Every method builds a fresh HttpClient on NativeMessageHandler with the
 * App.HttpTimeout limit and sends one GET to a URL built from App.BACKENDADDR. On a success status
 * it deserializes the JSON body into the matching transfer type defined below. A 404 gives
 * NotFound and any other failing status gives Failed, both with payload left null; an exception,
 * including a timeout or a body that fails to deserialize, gives CommError.
 */
using System;
using System.Net.Http;
using Xamarin.Forms;
using Newtonsoft.Json;
using ModernHttpClient;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Net;

namespace DrataTo
{
    public class CatalogueServices
    {
        /// <summary>
        /// payload is a single ParkTO; for example, id 7 requests /api/marineparks/7.
        /// </summary>
        public async Task<Request> GetPark(int id)
        {
            Request request = new Request();

            // The using block disposes the client and its handler when the method returns, on
            // every path including the catch.
            using (var client = new HttpClient(new NativeMessageHandler()))
            {
				// TimeSpan(0, 0, 60) is 60 seconds; when that runs out the request throws and the
				// catch below reports CommError.
				client.Timeout = new TimeSpan(0, 0, App.HttpTimeout);

                try
                {
					var uri = App.BACKENDADDR + "/api/marineparks/" + id;

					var response = await client.GetAsync(uri);

					if (response.IsSuccessStatusCode)
					{
						var responsestr = await response.Content.ReadAsStringAsync();

						// JSON that lacks some fields still deserializes, and the missing ParkTO
						// properties keep their default values.
						request.payload = Newtonsoft.Json.JsonConvert.DeserializeObject<ParkTO>(responsestr);
						request.error = Error.Success;
				        return request;
					}

                    // Checked only after the success branch, so a 404 body never reaches the
                    // deserializer.
                    if (response.StatusCode == HttpStatusCode.NotFound)
                    {
                        request.error = Error.NotFound;
                        return request;
                    }

                    request.error = Error.Failed;
                    return request;
				}
				catch (Exception e)
				{
					request.error = Error.CommError;
					return request;
				}
            }
        }
 
        /// <summary>
        /// payload is a List&lt;ParkTO&gt;. page and pagesize go into the query unchecked; for
        /// example, page 2 and pagesize 20 give ?page=2&amp;pageSize=20.
        /// </summary>
        public async Task<Request> GetParks(int page, int pagesize)
        {
            Request request = new Request();

            using (var client = new HttpClient(new NativeMessageHandler()))
            {
				client.Timeout = new TimeSpan(0, 0, App.HttpTimeout);

                try
                {
					var uri = App.BACKENDADDR + "/api/marineparks?page=" + page + "&pageSize=" + pagesize;

					var response = await client.GetAsync(uri);

					if (response.IsSuccessStatusCode)
					{
						string responsestr = await response.Content.ReadAsStringAsync();

						request.payload = Newtonsoft.Json.JsonConvert.DeserializeObject<List<ParkTO>>(responsestr);
						request.error = Error.Success;
				        return request;
					}

                    if (response.StatusCode == HttpStatusCode.NotFound)
                    {
                        request.error = Error.NotFound;
                        return request;
                    }
				
                    request.error = Error.Failed;
                    return request;
				}
				catch (Exception e)
				{
					request.error = Error.CommError;
					return request;
				}
            }
        }

        /// <summary>
        /// lat and lng are inserted as given, so the caller decides their number format. payload is
        /// one ParkTO, not a list.
        /// </summary>
        public async Task<Request> GetNearestParks(string lat, string lng)
        {
            Request request = new Request();

            using (var client = new HttpClient(new NativeMessageHandler()))
            {
				client.Timeout = new TimeSpan(0, 0, App.HttpTimeout);

                try
                {
					var uri = App.BACKENDADDR + "/api/marinenearPark?" +
                              "lat=" + lat + 
                              "&lng=" + lng;

					var response = await client.GetAsync(uri);

					if (response.IsSuccessStatusCode)
					{
						string responsestr = await response.Content.ReadAsStringAsync();

						request.payload = Newtonsoft.Json.JsonConvert.DeserializeObject<ParkTO>(responsestr);
						request.error = Error.Success;
				        return request;
					}

                    if (response.StatusCode == HttpStatusCode.NotFound)
                    {
                        request.error = Error.NotFound;
                        return request;
                    }

                    request.error = Error.Failed;
                    return request;
				}
				catch (Exception e)
				{
					request.error = Error.CommError;
					return request;
				}
            }
        }

        /// <summary>
        /// payload is a List&lt;NewsTO&gt;; this URL has a slash before the query, unlike the park
        /// list URL.
        /// </summary>
        public async Task<Request> GetNews(int page, int pagesize)
        {
            Request request = new Request();

            using (var client = new HttpClient(new NativeMessageHandler()))
            {
				client.Timeout = new TimeSpan(0, 0, App.HttpTimeout);

                try
                {
					var uri = App.BACKENDADDR + "/api/marinenews/?page=" + page + "&pageSize=" + pagesize;

					var response = await client.GetAsync(uri);

					if (response.IsSuccessStatusCode)
					{
						string responsestr = await response.Content.ReadAsStringAsync();

						request.payload = Newtonsoft.Json.JsonConvert.DeserializeObject<List<NewsTO>>(responsestr);
						request.error = Error.Success;
				        return request;
					}

                    if (response.StatusCode == HttpStatusCode.NotFound)
                    {
                        request.error = Error.NotFound;
                        return request;
                    }

                    request.error = Error.Failed;
                    return request;
				}
				catch (Exception e)
				{
					request.error = Error.CommError;
					return request;
				}
            }
        }

        /// <summary>
        /// Chooses between two endpoints. With bUsePhylum the phylum search is used and filter and
        /// orderID play no part in the URL. Otherwise marinesearch is used, with filter mapped to
        /// type and orderID sent as order. payload is a List&lt;EntryTO&gt; in every case.
        /// </summary>
        public async Task<Request> GetSearch(FloraFaunaFilter filter, bool bUsePhylum, int phylum, int orderID, string term, int page, int pagesize)
        {
            Request request = new Request();

            using (var client = new HttpClient(new NativeMessageHandler()))
            {
				client.Timeout = new TimeSpan(0, 0, App.HttpTimeout);

                try
                {
                    string uri = "";
                    if (bUsePhylum)
                    {
                        orderID = -1;

						// For example, phylum 3, page 1 and pagesize 10 with no term give
						// ?type=0&term=&phylymid=3&page=1&pageSize=10, so term is still sent, with
						// nothing after it.
						if (String.IsNullOrEmpty(term))
						{
							uri = App.BACKENDADDR + "/api/marinesearchbyphylum/" + "?type=" + 0 +
										   "&term=" +
										   "&phylymid=" + phylum +
										   "&page=" + page +
										   "&pageSize=" + pagesize;
						}
						else
						{
							// term is escaped, so characters like '&' or '#' stay part of the term.
							uri = App.BACKENDADDR + "/api/marinesearchbyphylum/" + "?type=" + 0 +
										   "&term=" + Uri.EscapeDataString(term) +
										   "&phylymid=" + phylum +
										   "&page=" + page +
										   "&pageSize=" + pagesize;
						}
                    }
					else
					{
						// A null or empty term keeps the path bare, so the query string follows
						// marinesearch/ directly.
						if (String.IsNullOrEmpty(term))
						{
							// type is 0 for All, 1 for Flora, and 2 for any other filter value.
							if (filter == FloraFaunaFilter.All)
							{
								uri = App.BACKENDADDR + "/api/marinesearch/" + "?type=" + 0 +
											   "&order=" + orderID +
											   "&page=" + page +
											   "&pageSize=" + pagesize;
							}
							else if (filter == FloraFaunaFilter.Flora)
							{
								uri = App.BACKENDADDR + "/api/marinesearch/" + "?type=" + 1 +
											   "&order=" + orderID +
											   "&page=" + page +
											   "&pageSize=" + pagesize;
							}
							else
							{
								uri = App.BACKENDADDR + "/api/marinesearch/" + "?type=" + 2 +
											   "&order=" + orderID +
											   "&page=" + page +
											   "&pageSize=" + pagesize;
							}
						}
						else
						{
							// A non-empty term becomes an escaped path segment before the query;
							// for example, "crab" with Flora gives
							// /api/marinesearch/crab?type=1&order=...
							if (filter == FloraFaunaFilter.All)
							{
								uri = App.BACKENDADDR + "/api/marinesearch/" + Uri.EscapeDataString(term) +
											   "?type=" + 0 +
											   "&order=" + orderID +
											   "&page=" + page +
											   "&pageSize=" + pagesize;
							}
							else if (filter == FloraFaunaFilter.Flora)
							{
								uri = App.BACKENDADDR + "/api/marinesearch/" + Uri.EscapeDataString(term) +
											   "?type=" + 1 +
											   "&order=" + orderID +
											   "&page=" + page +
											   "&pageSize=" + pagesize;
							}
							else
							{
								uri = App.BACKENDADDR + "/api/marinesearch/" + Uri.EscapeDataString(term) +
											   "?type=" + 2 +
											   "&order=" + orderID +
											   "&page=" + page +
											   "&pageSize=" + pagesize;
							}
						}

					}

					var response = await client.GetAsync(uri);

					if (response.IsSuccessStatusCode)
					{
						string responsestr = await response.Content.ReadAsStringAsync();

                        // An empty JSON array gives an empty list with Error.Success, so callers
                        // tell "no results" from NotFound by the list's count.
                        request.payload = Newtonsoft.Json.JsonConvert.DeserializeObject<List<EntryTO>>(responsestr);
						request.error = Error.Success;
				        return request;
					}

                    if (response.StatusCode == HttpStatusCode.NotFound)
                    {
                        request.error = Error.NotFound;
                        return request;
                    }
				
                    request.error = Error.Failed;
                    return request;
				}
				catch (Exception e)
				{
					request.error = Error.CommError;
					return request;
				}
            }
        }

        /// <summary>
        /// The filter's underlying integer value becomes the last path segment, so renumbering
        /// FloraFaunaFilter changes which orders are requested. payload is a List&lt;OrderTO&gt;.
        /// </summary>
        public async Task<Request> GetOrders(FloraFaunaFilter filter)
        {
            Request request = new Request();

            using (var client = new HttpClient(new NativeMessageHandler()))
            {
                client.Timeout = new TimeSpan(0, 0, App.HttpTimeout);

                try
                {
                    var uri = App.BACKENDADDR + "/api/marineorders/" + (int) filter;

                    var response = await client.GetAsync(uri);

                    if (response.IsSuccessStatusCode)
                    {
                        string responsestr = await response.Content.ReadAsStringAsync();

                        request.payload = Newtonsoft.Json.JsonConvert.DeserializeObject<List<OrderTO>>(responsestr);
                        request.error = Error.Success;
                        return request;
                    }

                    if (response.StatusCode == HttpStatusCode.NotFound)
                    {
                        request.error = Error.NotFound;
                        return request;
                    }

                    request.error = Error.Failed;
                    return request;
                }
                catch (Exception e)
                {
                    request.error = Error.CommError;
                    return request;
                }
            }
        }

        /// <summary>
        /// payload is a single EntryTO, fetched by its id.
        /// </summary>
        public async Task<Request> GetEntry(int id)
        {
            Request request = new Request();

            using (var client = new HttpClient(new NativeMessageHandler()))
            {
				client.Timeout = new TimeSpan(0, 0, App.HttpTimeout);

                try
                {
                    var uri = App.BACKENDADDR + "/api/marinecatalogue/" + id;

					var response = await client.GetAsync(uri);

					if (response.IsSuccessStatusCode)
					{
						string responsestr = await response.Content.ReadAsStringAsync();

						request.payload = Newtonsoft.Json.JsonConvert.DeserializeObject<EntryTO>(responsestr);
						request.error = Error.Success;
				        return request;
					}

                    if (response.StatusCode == HttpStatusCode.NotFound)
                    {
                        request.error = Error.NotFound;
                        return request;
                    }

                    request.error = Error.Failed;
                    return request;
				}
				catch (Exception e)
				{
					request.error = Error.CommError;
					return request;
				}
            }
        }
    }

    /// <summary>
    /// A catalogue entry as the backend sends it; Newtonsoft matches JSON names to these property
    /// names without regard to case. Each property ending in MT pairs with the same-named property
    /// without the suffix.
    /// </summary>
    public class EntryTO
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Videolink { get; set; }
        public string Photo { get; set; }
        public string Thumbnail{ get; set; }

        public string Scientificname { get; set; }
        public string Namemt { get; set; }
        public string Synonyms { get; set; }
        public string Family { get; set; }
        public string Habitat { get; set; }
        public string Order { get; set; }

        /// <summary>
        /// Flora is a bool here, while ParkTO.Flora is text.
        /// </summary>
        public bool Flora { get; set; }
        public string Abundance{ get; set; }

        public string DescriptionMT { get; set; }
        public string AbundanceMT { get; set; }
        public string HabitatMT { get; set; }

        public string Phylum { get; set; }
        public string PhylumMT { get; set; }

        public string Toxity { get; set; }
        public string ToxityMT { get; set; }

        public string Threat { get; set; }
        public string ThreatMT { get; set; }
    }

    /// <summary>
    /// A park as the backend sends it; Lat and Lng are doubles, unlike the strings GetNearestParks
    /// takes.
    /// </summary>
    public class ParkTO
    {
        public int Id { get; set; }
        public string Photo { get; set; }
        public string ParkImage { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public double Lng { get; set; }
        public double Lat { get; set; }

        public string Flora { get; set; }
        public string Fauna { get; set; }
        public string Activities { get; set; }
        public string Openinghours { get; set; }

        public string DescriptionMT { get; set; }
        public string FloraMT { get; set; }
        public string FaunaMT { get; set; }
        public string ActivitiesMT { get; set; }
        public string OpeninghoursMT { get; set; }
    }

    /// <summary>
    /// Public fields rather than properties; Newtonsoft serializes both, so AddToken posts
    /// {"token":...,"devicetype":...}.
    /// </summary>
    public class TokenTO
    {
		public string token;
		public int devicetype;
	}

    /// <summary>
    /// Date stays a string, and no parsing is done here.
    /// </summary>
    public class NewsTO
    {
        public int Id { get; set; }
        public string Date { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }

        public string TitleMT { get; set; }
        public string DescriptionMT { get; set; }
    }

    /// <summary>
    /// Id and Name pairs; OrderTO is the element type GetOrders returns.
    /// </summary>
    public class OrderTO
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }

    public class FamilyTO
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
