/*
 * Names the ways a contact was communicated with: a phone call, or an incoming or outgoing crunch.
 */
namespace WelvaFen.Logics.ConnectionsWithContacts
{
	public enum CommunicationWithContactTypes
	{
		PhoneCall, incomingCrunch, outGoingCrunch
	}
}
