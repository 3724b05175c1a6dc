/*
 * TCP form of the session: each new message advances a 16-bit transaction counter, TransactionNum
 * can be raised to keep several requests in flight, and Config comes from the TCP I/O.
 */
using Communicator.Model.Io;
using Communicator.Model.Message;
using Communicator.Model.Message.Constants;

namespace Communicator.Model
{
    public class ModbusTcp : Modbus
    {
        /// <summary>
        /// Wraps from 65535 to 0 on increment; ADU messages advance it without being given it.
        /// </summary>
        private ushort _transactionId;
        public override int TransactionNum
        {
            get { return _transactionNum; }
            set { _transactionNum=value; }
        }

        public ConfigTcp Config { get { return ((IoTcp)_io).Config; } }

        public ModbusTcp(IIo io):base(io)
        {
            _transactionId=0;
        }

        protected override IMessage MakeMessagePdu(byte slaveAddr,IRequest req,IResponse res)
        {
            // The id is taken before the increment, so the first PDU message carries 0.
            var retMessage=new MessageTcpPdu(_transactionId,slaveAddr,req,res);
            _transactionId++;
            return retMessage;
        }
        protected override IMessage MakeMessageAdu(IRequest req,IResponse res)
        {
            var retMessage=new MessageTcpAdu(req,res);
            _transactionId++;
            return retMessage;
        }

        protected override int ExpAduLengthMin => AduTcp.ADU_LENGTH_NACK;
    }
}
