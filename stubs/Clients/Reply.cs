// Stand-in for the maker's client libraries (Clients.*): how the in-memory services answer, as RestSharp responses.
using System.Net;
using RestSharp;

namespace Clients
{
    /// <summary>Builds the responses of the in-memory services.</summary>
    internal static class Reply
    {
        /// <summary>A completed response with the given status code.</summary>
        public static T With<T>(T response, HttpStatusCode code) where T : RestResponse
        {
            response.StatusCode = code;
            response.IsSuccessStatusCode = code == HttpStatusCode.OK;
            response.ResponseStatus = ResponseStatus.Completed;
            return response;
        }

        /// <summary>A 200 answer carrying <paramref name="data"/>.</summary>
        public static RestResponse<T> Ok<T>(T data)
        {
            return With(new RestResponse<T> { Data = data }, HttpStatusCode.OK);
        }

        /// <summary>An answer without data.</summary>
        public static RestResponse Status(HttpStatusCode code)
        {
            return With(new RestResponse(), code);
        }
    }
}
