/*
 * Logger contract: write a Log entry, update an SmsLog by message id, and insert a
 * request/response pair for a phone number, returning a bool.
 */
using DataObjects.DataBaseObjects;

namespace DataObjects.Interfaces
{
    public interface IWelvaFenLogger
    {
        void Write(Log log);

        void UpdateSmsLogByMessageId(SmsLog smsLog);

        bool InsertResponseLog(string phoneNumber, string request, string response);
    }
}
