using System.Net.Http;
using System.Security.Principal;
using System.Text;
using Newtonsoft.Json;

namespace SeldaNia
{
    public static class Lib
    {
        /// <summary>
        /// The one HTTP client of the program's calls to the fax service.
        /// </summary>
        internal static readonly HttpClient SharedClient = new HttpClient();

        /// <summary>
        /// Turns a request object into the JSON body of a POST.
        /// </summary>
        public static HttpContent ObjToHttp(object obj)
        {
            return new StringContent(JsonConvert.SerializeObject(obj), Encoding.UTF8, "application/json");
        }

        /// <summary>
        /// Whether the Windows user running the program is an administrator.
        /// </summary>
        public static bool IsAdmin()
        {
            return new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator);
        }
    }
}
