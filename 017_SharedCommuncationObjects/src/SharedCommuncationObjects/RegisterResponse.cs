/*
 * Declares an empty response class that carries no data or behavior.
 */
namespace SharedCommuncationObjects
{
    public class RegisterResponse
    {
    }
}
