/*
 * Lists the link, reply, error and run states returned by connection and parsing operations.
 */
namespace Communicator.Model
{
    public enum Status
    {
        DISCONNECTED, CONNECTING, CONNECTED, BUSY, 
        ACK, NACK, FMT_ERROR, CRC_ERROR, TIME_OUT, IO_ERROR,
        RUNNING, STOP, COMPLETE,
        NONE, FRAM_ERROR, OVER_RUN, PARITY_ERROR
    }
}
