/*
 * Fetches the user list and posts user updates through the shared HttpClient. The UserID and
 * AuthKey come from Session, so they must be loaded first.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Threading;
using Newtonsoft.Json;
using PlanetFaxAPI.Models;

namespace SeldaNia
{
    class UserLib
    {
        public static Task<IEnumerable<UserResponse>> GetAllUsers()
        {

            HttpClient httpClient = Lib.SharedClient;
            var task = httpClient.GetStringAsync($"{Session.BASEAPIADDR}User/GetUsers?userid={Session.UserID}&authkey={Session.AuthKey}")
                .ContinueWith<IEnumerable<UserResponse>>((innerTask) =>
                {
                    // If the GET faulted, reading Result here throws, and the returned task
                    // faults.
                    return JsonConvert.DeserializeObject<UserResponse[]>(innerTask.Result);
                });
            return task;
        }



        public async static Task UpdateUser(UpdateUserRequest r)
        {
            HttpClient httpClient = Lib.SharedClient;
            // EnsureSuccessStatusCode turns a non-success response into an HttpRequestException,
            // which callers see when they await this method.
            var content = Lib.ObjToHttp(r);
            (await httpClient.PostAsync(Session.BASEAPIADDR + "User/UpdateUser", content)).EnsureSuccessStatusCode();
        }
    }
}
