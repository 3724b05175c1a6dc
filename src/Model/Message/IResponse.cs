namespace Communicator.Model.Message
{
    /// <summary>
    /// Describes the reply expected for one request, so checks can reject frames of the wrong
    /// length early.
    /// </summary>
    public interface IResponse
    {
        /// <summary>
        /// Expected PDU length from response.
        /// </summary>
        int ExpPduLength { get; }

        /// <summary>
        /// Slave device returns function code of from the request.
        /// </summary>
        byte Fc { get; }

        /// <summary>
        /// Different response contains different error code.
        /// </summary>
        byte Ecode { get; }
        
        /// <summary>
        /// Partially check if response's PDU is in expected length or has expected format. Even if the function returns ready, it does not 
        /// mean PDU is completely readable; something shall be wrong after the point. Response requests make use of this check in addition to address and so on.
        /// </summary>
        /// <param name="pduOffset"></param>
        /// <param name="adu"></param>
        /// <returns>
        /// Ready if it has matching response.
        /// Waiting if it receives no response.
        /// Unexpected if it receives ADU but length is unexpected.
        /// </returns>
        Status Check(int pduOffset, byte[] adu);

        /// <summary>
        /// Parse returned PDU and save it inside.
        /// </summary>
        /// <param name="pduOffset"></param>
        /// <param name="adu"></param>
        Status Parse(int pduOffset, byte[] adu);
    }
}
