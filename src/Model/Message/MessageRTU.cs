/*
 * Matches RTU replies against one sent request. The constructor fixes the expected reply lengths,
 * and Parse gets the bytes received so far but decides only when the count equals one of them. It
 * then checks the slave address, the response's own check and the CRC before setting a final
 * status. Once the message leaves BUSY, further calls just return that status.
 */
using System;
using Communicator.Util;

namespace Communicator.Model.Message
{
    public abstract class MessageRtu : Message
    {
        public MessageRtu(IRequest req,IResponse res):base(req,res)
        {
            _expLengthAck=ExpAduLengthAck();
            _expLengthNack=ExpAduLengthNack();
        }

        public override Status Parse(byte[] adu,ushort length)
        {
            if(this.Status==Status.BUSY)
            {
                Status statusCl=CheckLength(length);
                if(statusCl!=Status.BUSY)
                {
                    // A message built with no request, as observe mode registers it, accepts a
                    // reply from any slave address.
                    if(CheckHeader(adu) || _req==null)
                    {
                        Status statusRp=_res.Check(Constants.AduRtu.HEADER_LENGTH,adu);
                        // The response's check must agree with what the length implied; otherwise
                        // the message stays BUSY and later bytes are tried again.
                        if(statusCl==statusRp)
                        {
                            StopTimer();
                            StoreAduBuffer(adu,length);
                            if(CalcCrc(adu,length))
                            {
                                SetStatus(_res.Parse(Constants.AduRtu.HEADER_LENGTH,adu));
                            }else
                            {
                                SetStatus(Status.CRC_ERROR);
                            }
                        }
                    }
                }
            }
            return this.Status;
        }

        private bool CalcCrc(byte[] adu,ushort length)
        {
            // The CRC is computed over every byte before the trailing CRC bytes and compared with
            // those bytes.
            ushort c=Crc.Calc(adu,0,(ushort)(length-RTU_CRC_LENGTH));
            if(adu[length-RTU_CRC_LENGTH]==c.l() && adu[length-1]==c.h())
            {
                return true;
            }
            return false;
        }

        protected override bool CheckHeader(byte[] adu)
        {
            return adu[0]==SlaveAddr;
        }

        private int ExpAduLengthNack()
        {
            return Constants.AduRtu.ADU_LENGTH_NACK;
        }

        private int ExpAduLengthAck()
        {
            var retLength=Constants.AduRtu.HEADER_LENGTH+this._res.ExpPduLength+RTU_CRC_LENGTH;
            // With VIEW_TX_NOCHECK on, an expected length beyond the ADU size is accepted instead
            // of throwing.
            if(!DefaultValue.VIEW_TX_NOCHECK.Bool)
            {
                if(retLength>Constants.AduRtu.ADU_SIZE)
                {
                    throw new ArgumentOutOfRangeException();
                }
            }
            return retLength;
        }
    }
}
