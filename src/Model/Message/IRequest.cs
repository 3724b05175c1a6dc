namespace Communicator.Model.Message
{
    /// <summary>
    /// Builds only the PDU; framing is added when the ADU is formed.
    /// </summary>
    public interface IRequest
    {
        /// <summary>
        /// Returns byte array in order to be sent to master and then slave.
        /// </summary>
        byte[] Serialize();
    }
}
