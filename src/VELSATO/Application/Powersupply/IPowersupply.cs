/*
 * Contract for power supplies: switch a numbered port on or off, and set its re-power time.
 */
namespace VELSATO.Application.Powersupply
{
    public interface IPowersupply
    {
        bool ConfigureRePowerTimeAfterSwitchOff(int Time, int portNumber);
        bool SwitchOn(int portNumber);
        bool SwitchOff(int portNumber);
    }
}
