/*
 * Attributes that tag a value with a fixed PDU length for sending and one for receiving; the PDU
 * classes read them from FunctionCode values through GetAttribute.
 */
using System;

namespace Communicator.Model.Message.Constants
{
    public class SendLengthAttribute : Attribute
    {
        public int SendLength { get; set; }

        public SendLengthAttribute(int length)
        {
            this.SendLength = length;
        }
    }
    public class RcvLengthAttribute : Attribute
    {
        public int RcvLength { get; set; }

        public RcvLengthAttribute(int length)
        {
            this.RcvLength = length;
        }
    }
}
