/*
 * Common base for TCP frames that fixes the expected ACK and NACK frame lengths when built and
 * accepts a received frame only once it matches. Parse acts only while Status is BUSY, and takes a
 * frame when its length verdict equals the response's own Check verdict and the header matches or
 * there is no request. Taking it stops the timer, stores the bytes and lets the response parse its
 * PDU from just after the MBAP header.
 */
using System;

using Communicator.Util;

namespace Communicator.Model.Message
{
    public abstract class MessageTcp : Message
    {
        public UInt16 TransferId { get; protected set; }
        public UInt16 ProtocolId { get; protected set; }
        public UInt16 LfSend { get; protected set; }
        public UInt16 LfRcv { get; protected set; }

        public MessageTcp(IRequest req, IResponse res)
            : base(req, res)
        {
            _expLengthAck = ExpAduLengthAck();
            _expLengthNack = ExpAduLengthNack();
        }
        public override Status Parse(byte[] adu, UInt16 length)
        {
            if (Status == Status.BUSY)
            {
                var lengthStatus = CheckLength(length);

                if (lengthStatus != Status.BUSY)
                {
                    // Without a request there is no sent header to compare, so any header is
                    // accepted.
                    if (CheckHeader(adu) || _req == null)
                    {
                        var expStatus = _res.Check(Message.MBAP_LENGTH, adu);

                        if (lengthStatus == expStatus)
                        {
                            StopTimer();

                            StoreAduBuffer(adu, length);

                            SetStatus(_res.Parse(Message.MBAP_LENGTH, adu));
                        }
                    }
                }
            }

            return Status;
        }
        private int ExpAduLengthNack()
        {
            return Constants.AduTcp.ADU_LENGTH_NACK;
        }
        private int ExpAduLengthAck()
        {
            int length = Message.MBAP_LENGTH + _res.ExpPduLength;

            // Throws at construction when the expected reply would not fit in one frame.
            if (length > Constants.AduTcp.ADU_SIZE)
            {
                throw new ArgumentOutOfRangeException();
            }

            return length;
        }
        /// <summary>
        /// Transaction and protocol IDs are compared big-endian at bytes 0-3 and the unit address
        /// at byte 6; the length field at bytes 4-5 is not compared.
        /// </summary>
        protected override bool CheckHeader(byte[] adu)
        {
            return adu[0] == this.TransferId.h()
                && adu[1] == this.TransferId.l()
                && adu[2] == this.ProtocolId.h()
                && adu[3] == this.ProtocolId.l()
                && adu[6] == SlaveAddr;
        }
    }
}
