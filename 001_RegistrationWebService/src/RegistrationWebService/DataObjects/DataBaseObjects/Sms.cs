/*
 * SmsType tells invitation messages apart from verification messages.
 */
namespace DataObjects.DataBaseObjects
{
    public enum SmsType { Invite, Verification };
}
