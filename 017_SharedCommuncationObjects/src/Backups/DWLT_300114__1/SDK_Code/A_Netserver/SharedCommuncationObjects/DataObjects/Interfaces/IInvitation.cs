namespace DataObjects.Interfaces
{
    public interface IInvitation
    {
        /// <summary>
        /// Gets or sets the unique key.
        /// </summary>
        string UniqueKey { get; set; }

        /// <summary>
        /// Gets or sets the invitee.
        /// </summary>
        string Invitee { get; set; }

        /// <summary>
        /// Gets or sets the invitee name.
        /// </summary>
        string InviteeName { get; set; }
    }
}
