/*
 * Upload of an array of contacts, each with a phone number and first and last names.
 */
namespace SharedCommuncationObjects
{
    public class UploadedContactRequest
    {
        public UploadedContact[] Contacts { get; set; }
    }

    public class UploadedContact
    {
        public string Phone { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
    }
}
