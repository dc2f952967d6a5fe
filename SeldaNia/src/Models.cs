/*
 * Request and response models exchanged with the fax service: users with their permission flags,
 * departments, three scopes of contacts, and a fax send. Every request that changes data carries
 * AuthKey and UserID, which identify the sender and are separate from the id of the record being
 * changed. UserResponse is the editable copy in the client, and ToRequest turns it into an
 * UpdateUserRequest. The contact types form chains in which each level adds one scope id.
 */
namespace PlanetFaxAPI.Models
{
    #region Users

    /// <summary>
    /// A user record as read from the service. The settings window edits this object in place and
    /// then sends it through ToRequest.
    /// </summary>
    public class UserResponse
    {
        /// <summary>
        /// Stays 0 on a UserResponse built locally, as the settings window's new-user button does.
        /// </summary>
        public int id { get; set; }
        public string Username { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        /// <summary>
        /// Derived and read-only. A null part concatenates as empty, so FirstName "Ann" with
        /// LastName null gives "Ann ". The settings window shows and filters users by this text.
        /// </summary>
        public string FullName => FirstName + " " + LastName;
        public string Email { get; set; }
        public string PhoneNumber { get; set; }
        /// <summary>
        /// Matches DepartmentResponse.id.
        /// </summary>
        public int DepartmentID { get; set; }
        /// <summary>
        /// Permission flags. Each one is copied one to one by ToRequest and shown as a checkbox in
        /// the settings window.
        /// </summary>
        public bool CanCreateCompanyContact { get; set; }
        public bool CanModifyCompanyContact { get; set; }
        public bool CanDeleteCompanyContact { get; set; }
        public bool CanCreateDepartmentContact { get; set; }
        public bool CanModifyDepartmentContact { get; set; }
        public bool CanDeleteDepartmentContact { get; set; }
        public bool CanModifyAllUsers { get; set; }
        public bool CanModifyDepartmentUsers { get; set; }
        public bool CanCreateDepartment { get; set; }

        /// <summary>
        /// Builds the request that saves this user, sent by the user <paramref name="userId"/>.
        /// </summary>
        public UpdateUserRequest ToRequest(string authKey, int userId)
        {
            // Copies every stored property; FullName is not copied because it is derived. A
            // property added to both classes must also be added here, or the request carries its
            // default value.
            return new UpdateUserRequest
            {
                id = id,
                Username = Username,
                FirstName = FirstName,
                LastName = LastName,
                Email = Email,
                PhoneNumber = PhoneNumber,
                DepartmentID = DepartmentID,
                CanCreateCompanyContact = CanCreateCompanyContact,
                CanModifyCompanyContact = CanModifyCompanyContact,
                CanDeleteCompanyContact = CanDeleteCompanyContact,
                CanCreateDepartmentContact = CanCreateDepartmentContact,
                CanModifyDepartmentContact = CanModifyDepartmentContact,
                CanDeleteDepartmentContact = CanDeleteDepartmentContact,
                CanModifyAllUsers = CanModifyAllUsers,
                CanModifyDepartmentUsers = CanModifyDepartmentUsers,
                CanCreateDepartment = CanCreateDepartment,
                AuthKey = authKey,
                UserID = userId
            };
        }
    }

    /// <summary>
    /// Saves the user <see cref="id"/> (0 creates one); <see cref="UserID"/> is the user who sends it.
    /// </summary>
    public class UpdateUserRequest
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
        /// <summary>
        /// These two identify the sender. id above is the user being saved.
        /// </summary>
        public string AuthKey { get; set; }
        public int UserID { get; set; }
    }

    /// <summary>
    /// Has no id and no permission flags. The registration window fills it for the current Windows
    /// user.
    /// </summary>
    public class NewUserRequest
    {
        public string Username { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string PhoneNumber { get; set; }
        /// <summary>
        /// Is 0 when the registration window has no department selected.
        /// </summary>
        public int DepartmentID { get; set; }
        public string AuthKey { get; set; }
    }

    /// <summary>
    /// Has no members.
    /// </summary>
    public class RegistrationResponse
    {
    }

    public class DepartmentResponse
    {
        public int id { get; set; }
        public string Name { get; set; }

        /// <summary>
        /// Lets a list that sets no DisplayMemberPath, such as the registration window's department
        /// box, show the name.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }

    #endregion

    #region Contacts

    /// <summary>
    /// Base of the contact chain: CompanyContactResponse adds CompanyID, and
    /// DepartmentContactResponse adds DepartmentID on top of that.
    /// </summary>
    public class UserContactResponse
    {
        public int id { get; set; }
        public string Name { get; set; }
        public string CompanyName { get; set; }
        public string FaxNumber { get; set; }
    }

    public class CompanyContactResponse : UserContactResponse
    {
        public int CompanyID { get; set; }
    }

    public class DepartmentContactResponse : CompanyContactResponse
    {
        public int DepartmentID { get; set; }
    }

    /// <summary>
    /// The company and department variants below add no fields, so only the type tells the scopes
    /// apart.
    /// </summary>
    public class NewUserContactRequest
    {
        public int UserID { get; set; }
        public string AuthKey { get; set; }
        public string Name { get; set; }
        public string CompanyName { get; set; }
        public string FaxNumber { get; set; }
    }

    public class NewCompanyContactRequest : NewUserContactRequest
    {
    }

    public class NewDepartmentContactRequest : NewUserContactRequest
    {
    }

    /// <summary>
    /// Names the target as ContactID rather than id. The company and department variants add their
    /// scope ids on top.
    /// </summary>
    public class UpdateUserContactRequest
    {
        public int ContactID { get; set; }
        public string Name { get; set; }
        public string CompanyName { get; set; }
        public string FaxNumber { get; set; }
        public string AuthKey { get; set; }
        public int UserID { get; set; }
    }

    public class UpdateCompanyContactRequest : UpdateUserContactRequest
    {
        public int CompanyID { get; set; }
    }

    public class UpdateDepartmentContactRequest : UpdateCompanyContactRequest
    {
        public int DepartmentID { get; set; }
    }

    #endregion

    /// <summary>
    /// A fax to one contact of the given type ("user", "company" or "department"), with the PDF to send.
    /// </summary>
    public class SendFaxRequest
    {
        /// <summary>
        /// Chooses which table ContactID refers to.
        /// </summary>
        public string ContactType { get; set; }
        public int ContactID { get; set; }
        public int UserID { get; set; }
        public string AuthKey { get; set; }
        public bool CoverSheet { get; set; }
        public string Comment { get; set; }
        public string Subject { get; set; }
        public string CoverTemplate { get; set; }
        public string FileName { get; set; }
        /// <summary>
        /// Raw bytes of the file, which is named by FileName.
        /// </summary>
        public byte[] Document { get; set; }
    }
}
