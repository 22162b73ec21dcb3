/*
 * Names the phone's call states: idle, off the hook or ringing.
 */
namespace WelvaFen.PhoneState
{
	public enum RealPhoneStateEnum
	{
		Idle,
		OffHook,
		Ringing,
		/// <summary>
		/// Offhook is another name for OffHook with the same value, so both spellings compare
		/// equal.
		/// </summary>
		Offhook = OffHook
	}
}
