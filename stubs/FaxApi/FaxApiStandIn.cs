// Stand-in for the fax web API (REST, JSON) that the fax client (SeldaNia) calls under its ApiAddr
// setting. It keeps companies, departments, users, contacts and sent faxes in memory and sends no fax.
// Every call must carry a known company key (authkey); the caller's rights are the user's flags.
// Start: FaxApiStandIn.exe [port] [companyKey]; it serves http://127.0.0.1:<port>/api/v1/.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Stubs.FaxApi
{
    public class FaxApiStandIn : IDisposable
    {
        #region Records

        public class Company
        {
            public int Id;
            public readonly List<Department> Departments = new List<Department>();
            public readonly List<User> Users = new List<User>();
            public readonly List<Contact> Contacts = new List<Contact>();
            public readonly List<SentFax> Faxes = new List<SentFax>();
        }

        public class Department
        {
            public int id { get; set; }
            public string Name { get; set; }
        }

        public class User
        {
            public int id { get; set; }
            public string Username { get; set; }
            public string FirstName { get; set; }
            public string LastName { get; set; }
            public string Email { get; set; }
            public string PhoneNumber { get; set; }
            public int DepartmentID { get; set; }
            public bool CanCreateCompanyContact { get; set; }
            public bool CanModifyCompanyContact { get; set; }
            public bool CanDeleteCompanyContact { get; set; }
            public bool CanCreateDepartmentContact { get; set; }
            public bool CanModifyDepartmentContact { get; set; }
            public bool CanDeleteDepartmentContact { get; set; }
            public bool CanModifyAllUsers { get; set; }
            public bool CanModifyDepartmentUsers { get; set; }
            public bool CanCreateDepartment { get; set; }
        }

        public class Contact
        {
            public int id { get; set; }
            public string Name { get; set; }
            public string CompanyName { get; set; }
            public string FaxNumber { get; set; }
            public int CompanyID { get; set; }
            public int DepartmentID { get; set; }
            /// <summary>"User", "Company" or "Department".</summary>
            [JsonIgnore] public string Kind;
            /// <summary>The user whose personal contact this is.</summary>
            [JsonIgnore] public int Owner;
        }

        public class SentFax
        {
            public int UserID { get; set; }
            public string ContactType { get; set; }
            public int ContactID { get; set; }
            public bool CoverSheet { get; set; }
            public string Comment { get; set; }
            public string Subject { get; set; }
            public string CoverTemplate { get; set; }
            public string FileName { get; set; }
            public byte[] Document { get; set; }
        }

        private class Refused : Exception
        {
            public readonly HttpStatusCode Status;

            public Refused(HttpStatusCode status) : base(status.ToString())
            {
                Status = status;
            }
        }

        #endregion

        private static readonly Regex ContactChange = new Regex("^Contacts/(New|Update|Delete)(User|Company|Department)Contact$");
        private readonly Dictionary<string, Company> _companies = new Dictionary<string, Company>(StringComparer.OrdinalIgnoreCase);
        private readonly HttpListener _listener = new HttpListener();
        private readonly object _lock = new object();
        private int _lastId;

        public string BaseAddress { get; private set; }

        public FaxApiStandIn(int port)
        {
            BaseAddress = "http://127.0.0.1:" + port + "/api/v1/";
            _listener.Prefixes.Add(BaseAddress);
            _listener.Start();
            new Thread(Listen) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Registers a company for the fax service under <paramref name="key"/>, with its departments.
        /// Its first user to register gets every right.
        /// </summary>
        public Company AddCompany(string key, params string[] departments)
        {
            lock (_lock)
            {
                Company company = new Company { Id = ++_lastId };
                company.Departments.AddRange(departments.Select(d => new Department { id = ++_lastId, Name = d }));
                _companies[key] = company;
                return company;
            }
        }

        public void Dispose()
        {
            _listener.Close();
        }

        private void Listen()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                HttpStatusCode status = HttpStatusCode.OK;
                string body;
                try
                {
                    lock (_lock)
                    {
                        body = JsonConvert.SerializeObject(Handle(context.Request));
                    }
                }
                catch (Refused e)
                {
                    status = e.Status;
                    body = "null";
                }
                catch (Exception e)
                {
                    status = HttpStatusCode.BadRequest;
                    body = JsonConvert.SerializeObject(e.Message);
                }
                byte[] bytes = Encoding.UTF8.GetBytes(body);
                context.Response.StatusCode = (int)status;
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        private object Handle(HttpListenerRequest request)
        {
            string route = request.Url.AbsolutePath.Substring(new Uri(BaseAddress).AbsolutePath.Length).Trim('/');
            JObject json = request.HasEntityBody ? JObject.Parse(new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd()) : new JObject();
            string key = request.QueryString["authkey"] ?? (string)json["AuthKey"];
            Company company = null;
            if (key == null || !_companies.TryGetValue(key, out company))
            {
                if (route == "Auth/ProductRegister")
                {
                    return null;
                }
                throw new Refused(HttpStatusCode.Unauthorized);
            }
            if (route == "Auth/ProductRegister")
            {
                return new[] { new { CompanyID = company.Id } };
            }
            if (route == "Department/GetDepartments")
            {
                return company.Departments;
            }
            if (route == "User/GetUserByUserName")
            {
                return Found(company.Users.FirstOrDefault(u => string.Equals(u.Username, request.QueryString["username"], StringComparison.OrdinalIgnoreCase)));
            }
            if (route == "User/NewUser")
            {
                User user = json.ToObject<User>();
                if (string.IsNullOrWhiteSpace(user.Username) || company.Users.Any(u => string.Equals(u.Username, user.Username, StringComparison.OrdinalIgnoreCase)))
                {
                    throw new Refused(HttpStatusCode.Conflict);
                }
                if (company.Users.Count == 0)
                {
                    foreach (var flag in typeof(User).GetProperties().Where(p => p.Name.StartsWith("Can")))
                    {
                        flag.SetValue(user, true);
                    }
                }
                user.id = ++_lastId;
                company.Users.Add(user);
                return user;
            }

            User caller = Found(company.Users.FirstOrDefault(u => u.id == (int?)json["UserID"] || u.id.ToString() == request.QueryString["userid"]));
            Match change = ContactChange.Match(route);
            switch (change.Success ? "Contacts/Change" : route)
            {
                case "User/GetUser":
                    return caller;
                case "User/GetUsers":
                    return company.Users.Where(u => caller.CanModifyAllUsers || (caller.CanModifyDepartmentUsers && u.DepartmentID == caller.DepartmentID));
                case "User/UpdateUser":
                    User target = (int)json["id"] == 0 ? new User() : Found(company.Users.FirstOrDefault(u => u.id == (int)json["id"]));
                    // A department's administrator manages the users of that department alone.
                    bool ownDepartment = (int)json["DepartmentID"] == caller.DepartmentID && (target.id == 0 || target.DepartmentID == caller.DepartmentID);
                    if (!caller.CanModifyAllUsers && !(caller.CanModifyDepartmentUsers && ownDepartment))
                    {
                        throw new Refused(HttpStatusCode.Forbidden);
                    }
                    JsonConvert.PopulateObject(json.ToString(), target);
                    if (target.id == 0)
                    {
                        target.id = ++_lastId;
                        company.Users.Add(target);
                    }
                    return target;
                case "Contacts/AllUserContacts":
                    return Contacts(company, "User", caller);
                case "Contacts/AllCompanyContacts":
                    return Contacts(company, "Company", caller);
                case "Contacts/AllDepartmentContacts":
                    string department = request.QueryString["departmentid"];
                    int departmentId = string.IsNullOrEmpty(department) ? caller.DepartmentID : int.Parse(department);
                    return Contacts(company, "Department", caller).Where(c => c.DepartmentID == departmentId);
                case "Contacts/RecentUserContacts":
                    return Enumerable.Reverse(company.Faxes).Where(f => f.UserID == caller.id && f.ContactType == "user").Select(f => f.ContactID).Distinct()
                        .Select(id => Contacts(company, "User", caller).FirstOrDefault(c => c.id == id)).Where(c => c != null);
                case "Contacts/Change":
                    return ChangeContact(company, caller, change.Groups[1].Value, change.Groups[2].Value, json, request);
                case "Fax/SendFax":
                    SentFax fax = json.ToObject<SentFax>();
                    Found(Contacts(company, fax.ContactType, caller).FirstOrDefault(c => c.id == fax.ContactID));
                    if (fax.Document == null || fax.Document.Length == 0)
                    {
                        throw new Refused(HttpStatusCode.BadRequest);
                    }
                    company.Faxes.Add(fax);
                    return fax.FileName;
            }
            throw new Refused(HttpStatusCode.NotFound);
        }

        /// <summary>
        /// Adds (New), changes (Update) or removes (Delete) a contact of the given kind, when the caller may.
        /// </summary>
        private object ChangeContact(Company company, User caller, string verb, string kind, JObject json, HttpListenerRequest request)
        {
            if (kind != "User" && !(bool)typeof(User).GetProperty("Can" + (verb == "New" ? "Create" : verb == "Update" ? "Modify" : verb) + kind + "Contact").GetValue(caller))
            {
                throw new Refused(HttpStatusCode.Forbidden);
            }
            if (verb == "New")
            {
                Contact added = json.ToObject<Contact>();
                added.id = ++_lastId;
                added.Kind = kind;
                added.Owner = caller.id;
                added.CompanyID = company.Id;
                added.DepartmentID = caller.DepartmentID;
                company.Contacts.Add(added);
                return added;
            }
            int contactId = verb == "Update" ? (int)json["ContactID"] : int.Parse(request.QueryString["contactid"]);
            Contact contact = Found(Contacts(company, kind, caller).FirstOrDefault(c => c.id == contactId));
            if (verb == "Delete")
            {
                company.Contacts.Remove(contact);
                return null;
            }
            JsonConvert.PopulateObject(json.ToString(), contact);
            return contact;
        }

        /// <summary>
        /// The contacts of one kind that the caller sees: personal ones are the caller's own.
        /// </summary>
        private static IEnumerable<Contact> Contacts(Company company, string kind, User caller)
        {
            return company.Contacts.Where(c => string.Equals(c.Kind, kind, StringComparison.OrdinalIgnoreCase) && (c.Kind != "User" || c.Owner == caller.id));
        }

        private static T Found<T>(T item) where T : class
        {
            if (item == null)
            {
                throw new Refused(HttpStatusCode.NotFound);
            }
            return item;
        }

        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8090;
            string key = args.Length > 1 ? args[1] : Guid.NewGuid().ToString();
            using (FaxApiStandIn server = new FaxApiStandIn(port))
            {
                server.AddCompany(key, "General");
                Console.WriteLine("Fax API stand-in at " + server.BaseAddress + ", company key " + key + ". Press Enter to stop.");
                Console.ReadLine();
            }
        }
    }
}
