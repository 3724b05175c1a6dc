/*
 * Lists the offered serial speeds; each member's numeric value equals the number in its name.
 */
namespace Communicator.Model.Io
{
    public enum Baudrate
    {
        BAUDRATE_2400 = 2400, BAUDRATE_4800 = 4800, BAUDRATE_9600 = 9600,
        BAUDRATE_19200 = 19200, BAUDRATE_38400 = 38400, BAUDRATE_57600 = 57600,
        BAUDRATE_115200 = 115200, BAUDRATE_230400 = 230400
    }
}
