/*
 * Fetches the departments with one GET request, passing the user id and auth key in the query
 * string, and parses the JSON array reply.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using PlanetFaxAPI.Models;

namespace SeldaNia
{
    public static class Dept
    {
        /// <summary>
        /// The departments of the user's company.
        /// </summary>
        public static Task<IEnumerable<DepartmentResponse>> GetAllDepartments()
        {
            var client = Lib.SharedClient;

            // If the request fails, reading innerTask.Result throws, so the returned task faults
            // wrapped in an AggregateException.
            return client.GetStringAsync(Session.BASEAPIADDR + "Department/GetDepartments" + "?userid=" + Session.UserID + "&authkey=" + Session.AuthKey).ContinueWith<IEnumerable<DepartmentResponse>>(innerTask => JsonConvert.DeserializeObject<DepartmentResponse[]>(innerTask.Result));
        }
    }
}
