namespace Communicator.Model.Message
{
    /// <summary>
    /// One request/response exchange with a single slave; SendAdu carries the full frame, header
    /// included, not just the PDU.
    /// </summary>
    public interface IMessage : IBuildable
    {
        Status Status { get; }

        /// <summary>
        /// A value of 0 means it is broadcasting.
        /// </summary>
        byte SlaveAddr { get; }

        /// <summary>
        /// Serialize output becomes the PDU part of SendAdu.
        /// </summary>
        IRequest Request { get; }
        
        /// <summary>
        /// Checks and parses the PDU slice of RcvAdu at a given offset.
        /// </summary>
        IResponse Response { get; }

        /// <summary>
        /// It needs a firm understanding of ADU(Application Data Unit). Sending ADU means sending ADU completely, not just PDU.
        /// </summary>
        byte[] SendAdu { get; }

        /// <summary>
        /// Response ADU is just an array of bytes. To avoid copying array, the buffer may be bigger and so 
        /// the end of the buffer might be filled with old rubbish.
        /// </summary>
        byte[] RcvAdu { get; }

        /// <summary>
        /// Timing of the exchange, which bounds how long WaitStatus waits before timing out.
        /// </summary>
        Time Time { get; }

        /// <summary>
        /// If sending ADU was a success, wait if current or pending responses matches the message.
        /// </summary>
        /// <returns>
        /// Ready if it receives valid response that matches the message.
        /// If no response(nack can not be considered as valid response) comes until deadline, time out.
        /// If it receives ADU with bad format(for instance, unexpected length), bad response.
        /// </returns>
        Status WaitStatus();
    }
}
