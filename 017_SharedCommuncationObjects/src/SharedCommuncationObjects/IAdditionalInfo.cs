namespace SharedCommuncationObjects
{
    public interface IAdditionalInfo
    {
    }
}
