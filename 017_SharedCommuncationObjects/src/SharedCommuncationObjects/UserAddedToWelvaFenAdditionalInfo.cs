/*
 * Push additional info implementing IAdditionalInfo that carries only a device type string.
 */
namespace SharedCommuncationObjects
{
    public class UserAddedToWelvaFenAdditionalInfo : IAdditionalInfo
    {
        public string DeviceType { get; set; }
    }
}
