/*
 * Sends a request whose Serialize already returns a whole RTU frame, unchanged, and takes the
 * slave address from its first byte, keeping 0 if that read fails.
 */
namespace Communicator.Model.Message
{
    public class MessageRtuAdu : MessageRtu
    {
        public MessageRtuAdu(IRequest req, IResponse res)
            : base(req, res)
        {
            SlaveAddr = 0;

            if (req != null)
            {
                _sendAdu = req.Serialize();

                try
                {
                    this.SlaveAddr = _sendAdu[0];
                }
                catch { }
            }
        }
    }
}
