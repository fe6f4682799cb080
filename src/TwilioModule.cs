/*
 * Empty class implementing ServiceRegister.IModule; it declares no members of its own.
 */
namespace CYVITIX.Twilio.Contract
{
    public class TwilioModule : ServiceRegister.IModule
    {
    }
}
