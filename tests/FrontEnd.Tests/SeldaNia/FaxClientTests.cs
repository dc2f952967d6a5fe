using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Security.Principal;
using System.Threading.Tasks;
using IniParser.Model;
using PlanetFaxAPI.Models;
using SeldaNia;
using Stubs.FaxApi;
using Xunit;

namespace FrontEnd.Tests.FaxClient
{
    /// <summary>
    /// The fax API stand-in hosted in-process with one registered company, the program's address and
    /// INI paths pointed at it, and the Windows user registered as the first-run window does.
    /// </summary>
    public sealed class FaxApiFixture : IDisposable
    {
        public readonly FaxApiStandIn Server = new FaxApiStandIn(TestEnvironment.FreePort());
        public readonly string Key = Guid.NewGuid().ToString();
        public readonly int AdminId;

        public FaxApiFixture()
        {
            Server.AddCompany(Key, "Sales", "Support");
            string folder = Directory.CreateDirectory(Path.Combine(TestEnvironment.Root, "fax")).FullName;
            Session.BASEAPIADDR = Server.BaseAddress;
            Session.COMPANYFILEPATH = Path.Combine(folder, "company.ini");
            Session.USERFILEPATH = Path.Combine(folder, "user.ini");
            File.WriteAllText(Session.COMPANYFILEPATH, "[Company]\nAuthKey = " + Key + "\n");
            Session.LoadCompany();
            Session.NewUser(new NewUserRequest { Username = WindowsIdentity.GetCurrent().Name, FirstName = "Ann", LastName = "Admin", DepartmentID = Dept.GetAllDepartments().Result.First().id, AuthKey = Session.AuthKey });
            AdminId = Session.UserByUserName().id;
        }

        public void Dispose()
        {
            Server.Dispose();
        }
    }

    public class FaxClientTests : IClassFixture<FaxApiFixture>
    {
        private readonly FaxApiFixture _api;

        public FaxClientTests(FaxApiFixture api)
        {
            _api = api;
            Session.LoadCompany();
            Session.UserID = api.AdminId;
        }

        [Fact]
        public void Start_FindsTheWindowsUserAndKeepsItsIdInTheUserIni()
        {
            Assert.Equal(_api.Key, Session.AuthKey);
            int id = Session.UserByUserName().id;
            Session.UserID = id;
            Session.SaveUser();
            Session.UserID = 0;
            Session.LoadUser();
            Assert.Equal(id, Session.UserID);
            Assert.Equal("Ann Admin", Session.User().FullName);
            // A second registration of the same Windows user is refused.
            Assert.False(Session.NewUser(new NewUserRequest { Username = WindowsIdentity.GetCurrent().Name, AuthKey = Session.AuthKey }));

            // A user the company does not know fails the lookup, which opens the first-run window.
            _api.Server.AddCompany(Session.AuthKey = Guid.NewGuid().ToString());
            Assert.ThrowsAny<Exception>(() => Session.UserByUserName());
        }

        [Fact]
        public void Registration_AcceptsTheCompanyKeyAndRefusesAnUnknownOne()
        {
            // As the registration window: a known key is written to the company INI the start reads.
            Session.CompanyConfig = new IniData();
            Session.CompanyConfig["Company"]["AuthKey"] = _api.Key;
            Assert.True(Reg.TryRegister());
            Session.p.WriteFile(Session.COMPANYFILEPATH, Session.CompanyConfig);
            Session.LoadCompany();
            Assert.Equal(_api.Key, Session.AuthKey);

            Session.CompanyConfig["Company"]["AuthKey"] = Guid.NewGuid().ToString();
            Assert.False(Reg.TryRegister());
        }

        [Fact]
        public void UnknownCompanyKey_IsRefused()
        {
            Session.AuthKey = Guid.NewGuid().ToString();
            Assert.ThrowsAny<Exception>(() => Session.User());
        }

        [Fact]
        public async Task Users_AreListedCreatedAndUpdated_AndAUserWithoutRightsIsRefused()
        {
            UserResponse admin = Session.User();
            Assert.Contains(await UserLib.GetAllUsers(), u => u.id == admin.id);

            // The settings window's "New User" saves a template with id 0, which creates the user.
            UserResponse template = new UserResponse { FirstName = "New", LastName = "User", Email = "newuser@domain.com", DepartmentID = admin.DepartmentID };
            await UserLib.UpdateUser(template.ToRequest(Session.AuthKey, Session.UserID));
            UserResponse created = (await UserLib.GetAllUsers()).Single(u => u.FullName == "New User");
            created.Email = "new.user@domain.com";
            await UserLib.UpdateUser(created.ToRequest(Session.AuthKey, Session.UserID));
            Assert.Equal("new.user@domain.com", (await UserLib.GetAllUsers()).Single(u => u.id == created.id).Email);

            // The new user has no rights: the refusal reaches the settings window's catch.
            Session.UserID = created.id;
            await Assert.ThrowsAsync<HttpRequestException>(() => UserLib.UpdateUser(created.ToRequest(Session.AuthKey, created.id)));
        }

        [Theory]
        [InlineData("User")]
        [InlineData("Company")]
        [InlineData("Department")]
        public async Task Contact_OfEachKind_IsAddedListedEditedAndDeleted(string kind)
        {
            // Contact.New*Contact and Delete*Contact end or start in WPF calls (toast, confirmation)
            // that Mono cannot load, so their requests are sent here as they send them.
            NewUserContactRequest added = new NewUserContactRequest { UserID = Session.UserID, AuthKey = Session.AuthKey, Name = "Bob " + kind, CompanyName = "Acme", FaxNumber = "+15550100" };
            await Call(HttpMethod.Post, "Contacts/New" + kind + "Contact", Lib.ObjToHttp(added));
            UserContactResponse contact = (await List(kind)).Single(c => c.Name == added.Name);

            EditContactViewModel edit = new EditContactViewModel();
            // Built from the chosen contact as the main window's Edit handlers build it.
            UpdateDepartmentContactRequest request = new UpdateDepartmentContactRequest
            {
                ContactID = contact.id, Name = "Rob", CompanyName = contact.CompanyName, FaxNumber = contact.FaxNumber,
                CompanyID = (contact as CompanyContactResponse)?.CompanyID ?? 0, DepartmentID = (contact as DepartmentContactResponse)?.DepartmentID ?? 0,
                AuthKey = Session.AuthKey, UserID = Session.UserID
            };
            if (kind == "Department")
            {
                // Contact.UpdateDepartmentContact ends in a toast as well.
                await Call(HttpMethod.Post, "Contacts/UpdateDepartmentContact", Lib.ObjToHttp(request));
            }
            else
            {
                edit.UserReq = kind == "User" ? request : null;
                edit.CompanyReq = kind == "Company" ? request : null;
                await edit.Save();
            }
            Assert.Equal("Rob", (await List(kind)).Single(c => c.id == contact.id).Name);

            await Call(HttpMethod.Delete, "Contacts/Delete" + kind + "Contact?contactid=" + contact.id + "&userid=" + Session.UserID + "&authkey=" + Session.AuthKey, null);
            Assert.DoesNotContain(await List(kind), c => c.id == contact.id);
        }

        [Fact]
        public async Task DepartmentContacts_FollowTheChosenDepartment()
        {
            await Call(HttpMethod.Post, "Contacts/NewDepartmentContact", Lib.ObjToHttp(new NewDepartmentContactRequest { UserID = Session.UserID, AuthKey = Session.AuthKey, Name = "Dora", FaxNumber = "+15550101" }));
            List<DepartmentResponse> departments = (await Dept.GetAllDepartments()).ToList();
            Assert.Equal(new[] { "Sales", "Support" }, departments.Select(d => d.ToString()));
            Assert.Contains(await Contact.GetAllDepartmentContacts(departments[0].id), c => c.Name == "Dora");
            Assert.DoesNotContain(await Contact.GetAllDepartmentContacts(departments[1].id), c => c.Name == "Dora");
        }

        [Fact]
        public async Task SendFax_UploadsThePdfAndTheContactBecomesRecent()
        {
            await Call(HttpMethod.Post, "Contacts/NewUserContact", Lib.ObjToHttp(new NewUserContactRequest { UserID = Session.UserID, AuthKey = Session.AuthKey, Name = "Rita", FaxNumber = "+15550102" }));
            UserContactResponse rita = (await Contact.GetAllUserContacts()).Single(c => c.Name == "Rita");
            string pdf = Path.Combine(TestEnvironment.Root, "fax", "printed.pdf");
            File.WriteAllText(pdf, "%PDF-1.4");

            Assert.True(Fax.Send(pdf, new SendFaxRequest { ContactType = "user", ContactID = rita.id, UserID = Session.UserID, AuthKey = Session.AuthKey }));
            Assert.Equal(rita.id, (await Contact.GetRecentUserContacts()).First().id);
        }

        private static async Task<IEnumerable<UserContactResponse>> List(string kind)
        {
            return kind == "User" ? await Contact.GetAllUserContacts()
                : kind == "Company" ? await Contact.GetAllCompanyContacts()
                : await Contact.GetAllDepartmentContacts();
        }

        private static async Task Call(HttpMethod method, string route, HttpContent body)
        {
            (await new HttpClient().SendAsync(new HttpRequestMessage(method, Session.BASEAPIADDR + route) { Content = body })).EnsureSuccessStatusCode();
        }
    }
}
