/*
 * Push payload in which every field, including the date and guid, is carried as a string.
 */
namespace SharedCommuncationObjects
{
    public interface IPushSentMessage
    {
        string Message { get; set; }

        string Messagetype { get; set; }
        string Date { get; set; }
        string Title { get; set; }
        string Guid { get; set; }
        string AdditionalInfo { get; set; }
    }
}
