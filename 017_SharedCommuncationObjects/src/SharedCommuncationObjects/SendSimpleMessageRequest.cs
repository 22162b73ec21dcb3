/*
 * Message request from a sender number with title and content to a list of recipient numbers.
 */
using System.Collections.Generic;

namespace SharedCommuncationObjects
{
    public class SendSimpleMessageRequest
    {
        public string SenderPhoneNumber { get; set; }
        public string Title { get; set; }
        public string Content { get; set; }
        public List<string> RecipientList { get; set; }
    }
}
