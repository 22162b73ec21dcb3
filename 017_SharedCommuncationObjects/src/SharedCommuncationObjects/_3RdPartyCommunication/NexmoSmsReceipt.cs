/*
 * Class with no members and no access modifier, so it is internal to its assembly.
 */
namespace SharedCommuncationObjects._3RdPartyCommunication
{
    class NexmoSmsReceipt
    {
    }
}
