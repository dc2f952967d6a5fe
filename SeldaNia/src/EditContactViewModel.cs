using PlanetFaxAPI.Models;
using System.Threading.Tasks;

namespace SeldaNia
{
    /// <summary>
    /// Holds the update request of the contact being edited: only one of the three is set.
    /// </summary>
    public class EditContactViewModel
    {
        public UpdateUserContactRequest UserReq { get; set; }
        public UpdateCompanyContactRequest CompanyReq { get; set; }
        public UpdateDepartmentContactRequest DepartmentReq { get; set; }

        /// <summary>
        /// The request that is set; its name, company and fax number are the ones edited.
        /// </summary>
        public UpdateUserContactRequest Request
        {
            get { return (UpdateUserContactRequest)DepartmentReq ?? (UpdateUserContactRequest)CompanyReq ?? UserReq; }
        }

        /// <summary>
        /// Saves the contact through the update call of its kind.
        /// </summary>
        public Task Save()
        {
            if (DepartmentReq != null)
            {
                return Contact.UpdateDepartmentContact(DepartmentReq);
            }
            if (CompanyReq != null)
            {
                return Contact.UpdateCompanyContact(CompanyReq);
            }
            return Contact.UpdateUserContact(UserReq);
        }
    }
}
