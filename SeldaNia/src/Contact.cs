/*
 * Wraps the web API's contact endpoints for three scopes (user, company and department), using the
 * shared HttpClient from Lib and the user id, auth key and base address held in Session. List
 * calls fetch a JSON array as a string and deserialize it in a continuation. Create and update
 * calls serialize a request object through Lib.ObjToHttp and POST it. Delete calls first ask for
 * confirmation in a message box and then send a DELETE request. Session must already hold a user
 * id and auth key, because every request built here carries them.
 */
using Newtonsoft.Json;
using PlanetFaxAPI.Models;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace SeldaNia
{
    public class Contact
    {
        
        #region Static Methods

        /// <summary>
        /// One prompt text shared by all three delete methods.
        /// </summary>
        private static string DeleteConfirmation = "Are you sure you would like to delete this contact?";


        /// <summary>
        /// Returns the raw task rather than awaiting it, so callers await or continue from it
        /// themselves.
        /// </summary>
        public static Task<IEnumerable<UserContactResponse>> GetAllUserContacts()
        {
            var client = Lib.SharedClient;

            // The continuation reads innerTask.Result, so a failed GET resurfaces as an
            // AggregateException from the returned task. The deserialized array is handed back as
            // an IEnumerable.
            return client.GetStringAsync(Session.BASEAPIADDR + "Contacts/AllUserContacts" + "?userid=" + Session.UserID + "&authkey=" + Session.AuthKey).ContinueWith<IEnumerable<UserContactResponse>>(innerTask => JsonConvert.DeserializeObject<UserContactResponse[]>(innerTask.Result));
        }

        /// <summary>
        /// Same request and parsing as GetAllUserContacts, but against the RecentUserContacts
        /// endpoint. The response has the same UserContactResponse shape.
        /// </summary>
        public static Task<IEnumerable<UserContactResponse>> GetRecentUserContacts()
        {
            var client = Lib.SharedClient;

            return client.GetStringAsync(Session.BASEAPIADDR + "Contacts/RecentUserContacts" + "?userid=" + Session.UserID + "&authkey=" + Session.AuthKey).ContinueWith<IEnumerable<UserContactResponse>>(innerTask => JsonConvert.DeserializeObject<UserContactResponse[]>(innerTask.Result));
        }

        /// <summary>
        /// Fills a NewUserContactRequest with the session credentials plus the three given fields.
        /// </summary>
        public static async Task NewUserContact(string name, string companyname, string faxnumber)
        {
            var _client = Lib.SharedClient;
            var _r = new NewUserContactRequest();

            _r.UserID = Session.UserID;
            _r.AuthKey = Session.AuthKey;
            _r.Name = name;
            _r.CompanyName = companyname;
            _r.FaxNumber = faxnumber;

            var _http = Lib.ObjToHttp(_r);

            var _response = await _client.PostAsync(Session.BASEAPIADDR + "Contacts/NewUserContact", _http);
            // A non-success status only shows the failure notice and does not throw. A network
            // error from PostAsync would still propagate to the caller.
            App.ShowNotification(_response.IsSuccessStatusCode ? "Contact added!" : "Contact could not be added.");

        }

        public static async Task DeleteUserContact(int contactid)
        {
            // Any answer other than Yes returns without sending anything.
            var choice = MessageBox.Show(DeleteConfirmation, "Confirm Deletion", MessageBoxButton.YesNo);
            if (choice == MessageBoxResult.Yes)
            {
                var _client = Lib.SharedClient;
                // The response of the DELETE is awaited but its status is not read, so no
                // notification follows.
                await _client.DeleteAsync(Session.BASEAPIADDR + "Contacts/DeleteUserContact" + "?contactid=" + contactid + "&userid=" + Session.UserID + "&authkey=" + Session.AuthKey);
            }
        }

        /// <summary>
        /// The caller supplies the whole request, including any credentials. Nothing from Session
        /// is filled in here.
        /// </summary>
        public static async Task UpdateUserContact(UpdateUserContactRequest r)
        {
            var _client = Lib.SharedClient;
            var _http = Lib.ObjToHttp(r);

            // No notification is shown for this update, unlike the department update.
            await _client.PostAsync(Session.BASEAPIADDR + "Contacts/UpdateUserContact", _http);

        }

        /// <summary>
        /// Same GET-then-deserialize pattern as the user lists, parsed into CompanyContactResponse
        /// items.
        /// </summary>
        public static Task<IEnumerable<CompanyContactResponse>> GetAllCompanyContacts()
        {
            var client = Lib.SharedClient;

            return client.GetStringAsync(Session.BASEAPIADDR + "Contacts/AllCompanyContacts" + "?userid=" + Session.UserID + "&authkey=" + Session.AuthKey).ContinueWith<IEnumerable<CompanyContactResponse>>(innerTask => JsonConvert.DeserializeObject<CompanyContactResponse[]>(innerTask.Result));

        }

        #region Company Contacts

        /// <summary>
        /// Mirrors NewUserContact, but builds a NewCompanyContactRequest and posts to the company
        /// endpoint.
        /// </summary>
        public static async Task NewCompanyContact(string name, string companyname, string faxnumber)
        {
            var _client = Lib.SharedClient;
            var _r = new NewCompanyContactRequest();

            _r.UserID = Session.UserID;
            _r.AuthKey = Session.AuthKey;
            _r.Name = name;
            _r.CompanyName = companyname;
            _r.FaxNumber = faxnumber;

            var _http = Lib.ObjToHttp(_r);

            var _response = await _client.PostAsync(Session.BASEAPIADDR + "Contacts/NewCompanyContact", _http);
            App.ShowNotification(_response.IsSuccessStatusCode ? "Contact added!" : "Contact could not be added.");

        }

        public static async Task DeleteCompanyContact(int contactid)
        {
            // Same confirm-then-delete flow as DeleteUserContact, against the company endpoint.
            var choice = MessageBox.Show(DeleteConfirmation, "Confirm Deletion", MessageBoxButton.YesNo);
            if (choice == MessageBoxResult.Yes)
            {
                var _client = Lib.SharedClient;
                await _client.DeleteAsync(Session.BASEAPIADDR + "Contacts/DeleteCompanyContact" + "?contactid=" + contactid + "&userid=" + Session.UserID + "&authkey=" + Session.AuthKey);
            }
        }

        /// <summary>
        /// Like UpdateUserContact, this posts the caller's request unchanged and shows no
        /// notification.
        /// </summary>
        public static async Task UpdateCompanyContact(UpdateCompanyContactRequest r)
        {
            var _client = Lib.SharedClient;
            var _http = Lib.ObjToHttp(r);

            await _client.PostAsync(Session.BASEAPIADDR + "Contacts/UpdateCompanyContact", _http);

        }

        #endregion
        #region Department Contacts

        public static Task<IEnumerable<DepartmentContactResponse>> GetAllDepartmentContacts(int? departmentid = null)
        {
            var client = Lib.SharedClient;

            // A null departmentid concatenates as an empty string, so the query ends in
            // "&departmentid=" with no value. A departmentid of 7 ends it in "&departmentid=7".
            return client.GetStringAsync(Session.BASEAPIADDR + "Contacts/AllDepartmentContacts" + "?userid=" + Session.UserID + "&authkey=" + Session.AuthKey + "&departmentid=" + departmentid).ContinueWith<IEnumerable<DepartmentContactResponse>>(innerTask => JsonConvert.DeserializeObject<DepartmentContactResponse[]>(innerTask.Result));

        }

        /// <summary>
        /// No department id is set on the request here. Only the session credentials and the three
        /// given fields are sent.
        /// </summary>
        public static async Task NewDepartmentContact(string name, string companyname, string faxnumber)
        {
            var _client = Lib.SharedClient;
            var _r = new NewDepartmentContactRequest();

            _r.UserID = Session.UserID;
            _r.AuthKey = Session.AuthKey;
            _r.Name = name;
            _r.CompanyName = companyname;
            _r.FaxNumber = faxnumber;


            var _http = Lib.ObjToHttp(_r);

            var _response = await _client.PostAsync(Session.BASEAPIADDR + "Contacts/NewDepartmentContact", _http);
            App.ShowNotification(_response.IsSuccessStatusCode ? "Contact added!" : "Contact could not be added.");

        }

        public static async Task DeleteDepartmentContact(int contactid)
        {
            // Same confirmation prompt as the other deletes. Only a Yes answer sends the DELETE.
            var choice = MessageBox.Show(DeleteConfirmation, "Confirm Deletion", MessageBoxButton.YesNo);
            if (choice == MessageBoxResult.Yes)
            {
                var _client = Lib.SharedClient;
                await _client.DeleteAsync(Session.BASEAPIADDR + "Contacts/DeleteDepartmentContact" + "?contactid=" + contactid + "&userid=" + Session.UserID + "&authkey=" + Session.AuthKey);
            }
        }

        public static async Task UpdateDepartmentContact(UpdateDepartmentContactRequest r)
        {
            var _client = Lib.SharedClient;
            var _http = Lib.ObjToHttp(r);

            var _response = await _client.PostAsync(Session.BASEAPIADDR + "Contacts/UpdateDepartmentContact", _http);
            // Unlike the user and company updates, this one reports the outcome from the response
            // status.
            App.ShowNotification(_response.IsSuccessStatusCode ? "Contact updated!" : "Contact could not be updated.");

        }
        #endregion
        #endregion
    }
}
