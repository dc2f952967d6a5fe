using System;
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
    /// The fax API stand-in hosted in-process with one registered company holding one personal contact,
    /// the program's address and INI paths pointed at it, and the Windows user registered as the first-run window does.
    /// </summary>
    public sealed class FaxApiFixture : IDisposable
    {
        public readonly FaxApiStandIn Server = new FaxApiStandIn(TestEnvironment.FreePort());
        public readonly string Key = Guid.NewGuid().ToString();
        public readonly int AdminId;
        public const int ContactId = 1000;

        public FaxApiFixture()
        {
            FaxApiStandIn.Company company = Server.AddCompany(Key, "Sales");
            string folder = Directory.CreateDirectory(Path.Combine(TestEnvironment.Root, "fax")).FullName;
            Session.BASEAPIADDR = Server.BaseAddress;
            Session.COMPANYFILEPATH = Path.Combine(folder, "company.ini");
            Session.USERFILEPATH = Path.Combine(folder, "user.ini");
            File.WriteAllText(Session.COMPANYFILEPATH, "[Company]\nAuthKey = " + Key + "\n");
            Session.LoadCompany();
            Session.NewUser(new NewUserRequest { Username = WindowsIdentity.GetCurrent().Name, FirstName = "Ann", LastName = "Admin", DepartmentID = company.Departments[0].id, AuthKey = Session.AuthKey });
            AdminId = Session.UserByUserName().id;
            company.Contacts.Add(new FaxApiStandIn.Contact { id = ContactId, Name = "Bob", CompanyName = "Acme", FaxNumber = "+15550100", Kind = "User", Owner = AdminId });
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
        public void StartFindsTheWindowsUserAndKeepsItsIdInTheUserIni()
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
            Assert.IsType<HttpRequestException>(Assert.Throws<AggregateException>(() => Session.UserByUserName()).InnerException);
        }

        [Fact]
        public void RegistrationAcceptsTheCompanyKeyAndRefusesAnUnknownOne()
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
        public async Task UsersAreListedCreatedAndUpdatedAndAUserWithoutRightsIsRefused()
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

        [Fact]
        public async Task EditedContactIsSavedUnderItsNewName()
        {
            // The request as the main window's Edit handler of a personal contact builds it.
            UserContactResponse contact = (await Contact.GetAllUserContacts()).Single(c => c.id == FaxApiFixture.ContactId);
            EditContactViewModel edit = new EditContactViewModel
            {
                UserReq = new UpdateUserContactRequest { ContactID = contact.id, Name = contact.Name, CompanyName = contact.CompanyName, FaxNumber = contact.FaxNumber, AuthKey = Session.AuthKey, UserID = Session.UserID }
            };
            edit.Request.Name = "Rob";
            await edit.Save();
            Assert.Equal("Rob", (await Contact.GetAllUserContacts()).Single(c => c.id == contact.id).Name);
        }

        [Fact]
        public async Task SendFaxUploadsThePdfAndTheContactBecomesRecent()
        {
            string pdf = Path.Combine(TestEnvironment.Root, "fax", "printed.pdf");
            File.WriteAllText(pdf, "%PDF-1.4");

            Assert.True(Fax.Send(pdf, new SendFaxRequest { ContactType = "user", ContactID = FaxApiFixture.ContactId, UserID = Session.UserID, AuthKey = Session.AuthKey }));
            Assert.Equal(FaxApiFixture.ContactId, (await Contact.GetRecentUserContacts()).First().id);
        }
    }
}
