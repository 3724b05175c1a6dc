/*
 * RTU form of the session: it builds RTU messages, exposes the serial I/O's Config, and allows one
 * request in flight, because the TransactionNum setter discards its value and the base starts the
 * count at 1.
 */
using Communicator.Model.Io;
using Communicator.Model.Message;
using Communicator.Model.Message.Constants;
using Communicator.Util;

namespace Communicator.Model
{
    public class ModbusRtu : Modbus
    {
        public override int TransactionNum
        {
            get { return _transactionNum; }
            set { return;}
        }

        public ConfigSerial Config
        {
            get { return ((IoSerial)_io).Config; }
        }
        public ModbusRtu(IIo io):base(io)
        {
        }

        protected override IMessage MakeMessagePdu(byte slaveAddr,IRequest req,IResponse res)
        {
            return new MessageRtuPdu(slaveAddr,req,res);
        }

        protected override IMessage MakeMessageAdu(IRequest req,IResponse res)
        {
            return new MessageRtuAdu(req,res);
        }

        /// <summary>
        /// A reply cannot be shorter than an exception reply, so parsing starts at that length.
        /// </summary>
        protected override int ExpAduLengthMin => AduRtu.ADU_LENGTH_NACK;
    }
}
