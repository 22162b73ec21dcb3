/*
 * Holds four integer constants, numbered 0 to 3, one per tab name.
 */
namespace WelvaFen
{
	public class Tabs
	{
		public const int WelvaFen = 0;
		public const int Contacts = 1;
		public const int Recents = 2;
		public const int Dialer = 3;
	}
}
