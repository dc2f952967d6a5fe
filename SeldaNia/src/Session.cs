/*
 * Static session state shared by the whole client: the API address, the paths of the company and
 * user config files, the current user ID, the auth key, both parsed configs and one INI parser.
 * LoadCompany fills AuthKey and LoadUser fills UserID, and the request helpers and UserLib read
 * both values. Those values must be loaded before any request is made. Each HTTP helper blocks on
 * Task.Result, so it runs synchronously on the calling thread.
 */
using System;
using System.Net.Http;
using PlanetFaxAPI.Models;
using Newtonsoft.Json;
using IniParser.Model;
using IniParser;

namespace SeldaNia
{
    public static class Session
    {
        /// <summary>
        /// Request paths such as "User/GetUser" are appended directly, so this setting must end
        /// with a slash.
        /// </summary>
        public static string BASEAPIADDR = Properties.Settings.Default.ApiAddr;
        public static string BASEADDR = "https://fax.example/";
        public static string BASEAPIADDR_NOPROTO = "fax.example/api/v1/";
        public static string HTTPS = "https://";
        public static string COMPANYFILEPATH = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86) + "\\Northwind Software\\Northwind Fax Client\\conf.ini";
        public static string USERFILEPATH = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Northwind Fax\\conf.ini";
        public static int UserID = 0;
        public static string AuthKey;
        public static DateTime SessionStart;
        public static IniData Config;
        public static IniData CompanyConfig;
        public static FileIniDataParser p = new FileIniDataParser();

        /// <summary>
        /// Method to load the user config.
        /// </summary>
        public static void LoadUser()
        {
            Config = p.ReadFile(USERFILEPATH);
            // int.Parse throws if the User section has no UserID or holds a value that is not a
            // number.
            UserID = int.Parse(Config["User"]["UserID"]);
            SessionStart = DateTime.Now;
        }

        /// <summary>
        /// Method to load company config.
        /// </summary>
        public static void LoadCompany()
        {
            CompanyConfig = p.ReadFile(COMPANYFILEPATH);
            AuthKey = CompanyConfig["Company"]["AuthKey"];
        }

        /// <summary>
        /// Method to save the user config.
        /// Please don't use CreateDirectory, directory should exist from setup
        /// </summary>
        public static void SaveUser()
        {
            // File.Create creates or empties the file, so the read that follows yields empty data.
            // The saved file then holds only User/UserID, and any other keys are discarded.
            System.IO.File.Create(USERFILEPATH).Close();
            Config = p.ReadFile(USERFILEPATH);
            Config["User"]["UserID"] = UserID.ToString();
            p.WriteFile(USERFILEPATH, Config);
        }

        /// <summary>
        /// Method to return the current user.
        /// </summary>
        /// <returns></returns>
        public static UserResponse User()
        {
            using (HttpClient httpClient = new HttpClient())
            {
                Console.WriteLine($"{BASEAPIADDR}User/GetUser?userid={UserID}");

                // Blocking on Result wraps any HTTP or network failure in an AggregateException.
                var task = httpClient.GetStringAsync($"{BASEAPIADDR}User/GetUser?userid={UserID}&authkey={AuthKey}");
                var result = JsonConvert.DeserializeObject<UserResponse>(task.Result);
                return result;
            }
        }

        public static UserResponse UserByUserName()
        {
            using (HttpClient httpClient = new HttpClient())
            {
                string userName = System.Security.Principal.WindowsIdentity.GetCurrent().Name;
                string request = $"{BASEAPIADDR}User/GetUserByUserName?username={userName}&authkey={AuthKey}";
                Console.WriteLine($"{BASEAPIADDR}User/GetUserByUserName?username={userName}");
                var task = httpClient.GetStringAsync(request);
                var result = JsonConvert.DeserializeObject<UserResponse>(task.Result);
                return result;
            }
        }

        public static bool NewUser(NewUserRequest r)
        {
            using (HttpClient client = new HttpClient())
            {
                var content = Lib.ObjToHttp(r);
                var request = client.PostAsync(BASEAPIADDR + "User/NewUser", content);
                // Any non-success status gives false. A failure to connect throws instead.
                if (request.Result.IsSuccessStatusCode)
                {
                    return true;
                }
                return false;
            }
        }
    }
}
