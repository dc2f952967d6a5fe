using System.Net.Http;
using PlanetFaxAPI.Models;
using Newtonsoft.Json;
using System.Net.Http.Headers;
using System.Windows;

namespace SeldaNia
{
    public class Reg
    {
        /// <summary>
        /// Method to check if a company has registered for the fax service
        /// </summary>
        /// <returns></returns>
        public static bool TryRegister()
        {
            string authkey = Session.CompanyConfig["Company"]["AuthKey"];

            var httpClient = Lib.SharedClient;
            var get = httpClient.GetStringAsync($"{Session.BASEAPIADDR}Auth/ProductRegister?authkey={authkey}");
            var result = JsonConvert.DeserializeObject<RegistrationResponse[]>(get.Result);

            if (result == null)
                return false;
            else
                return true;
        }
    }
}
