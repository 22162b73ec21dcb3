/*
 * Reply to a contact upload: for each phone number, a flag saying whether it has an account.
 */
namespace SharedCommuncationObjects
{
    public class UploadedContactResponse
    {
        public UploadedContactFeeadback[] Feebacks { get; set; }
    }

    public class UploadedContactFeeadback
    {
        public string Phone { get; set; }
        public bool HasAccount { get; set; }
    }
}
