using System.Collections.Generic;
using Communicator.Model.Io;
using Communicator.Model.Message;
using Communicator.Model.Message.Pdu;
using Communicator.Parameter;

namespace Communicator.Tests
{
    /// <summary>
    /// One exchange with the project's virtual device at the frame level: the message's SendAdu is
    /// written, the reply bytes are read back and handed to the message's Parse.
    /// </summary>
    internal static class Frame
    {
        public static byte[] Reply(IIo io, byte[] sendAdu)
        {
            io.Write(sendAdu);
            var reply = new List<byte>();
            for (int b = io.ReadByte(); b >= 0; b = io.ReadByte())
            {
                reply.Add((byte)b);
            }
            return reply.ToArray();
        }

        public static Model.Status Exchange(IIo io, IMessage message)
        {
            byte[] reply = Reply(io, message.SendAdu);
            return message.Parse(reply, (ushort)reply.Length);
        }

        public static Model.Status Rtu<TReq, TRes>(IIo io, Pdu<TReq, TRes> pdu)
            where TReq : IRequest where TRes : IResponse
        {
            return Exchange(io, new MessageRtuPdu(1, pdu.Request, pdu.Response));
        }

        /// <summary>
        /// Sets registers of the virtual device with one multiple-register write.
        /// </summary>
        public static Model.Status Preload(IIo io, ushort adr, params ushort[] data)
        {
            var reg = new Reg(adr, (ushort)data.Length);
            var req = new ReqPresetMultiReg(reg);
            data.CopyTo(req.Data, 0);
            return Exchange(io, new MessageRtuPdu(1, req, new ResPresetMultiReg(reg)));
        }
    }
}
