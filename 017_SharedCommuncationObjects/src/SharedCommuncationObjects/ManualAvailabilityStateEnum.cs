namespace SharedCommuncationObjects
{
    public enum ManualAvailabilityStateEnum
    {
        White = 0,
        Green = 1,
        Orange = 2,
        Red = 3,

        // the names the older state objects use
        None = White,
        Available = White,
        InLesson = Green,
        Driving = Orange,
        InMeeting = Red,

        Busy = Orange,

        // states of the older app that the states of this one do not carry
        BusyCanWait = 5,
        Text = 6,
        whitout_sound = 7,
    }
}
