/*
 * Parses response PDUs in two steps. Check classifies a received frame at a given PDU offset as
 * ACK, NACK or BUSY without changing any state, and Parse then records the raw function byte plus
 * either the exception code or the decoded payload. The base class compares function codes with
 * the error flag masked out; subclasses add byte-count or register-count checks and decode bits,
 * words, echoed addresses or values. ExpPduLength, the RcvLength attribute of the expected code
 * plus any data bytes, gives the length an ACK frame should have. Generic subclasses only store a
 * parent reference.
 */
using System;

using Communicator.Util;
using Communicator.Model.Message.Constants;
using Communicator.Parameter;

namespace Communicator.Model.Message.Pdu
{
    public abstract class Response : IResponse
    {
        /// <summary>
        /// Null means no particular function code is expected; Check then uses only the error flag.
        /// </summary>
        protected readonly Nullable<FunctionCode> _expFc;

        public byte Fc { get; private set; }
        public byte Ecode { get; private set; }

        protected Response(Nullable<FunctionCode> expFc)
        {
            _expFc = expFc;
        }

        /// <summary>
        /// Fixed part of the expected reply length; read-response subclasses add their data byte
        /// count.
        /// </summary>
        public virtual int ExpPduLength { get { return _expFc.GetAttribute<RcvLengthAttribute>().RcvLength; } }

        public virtual Status Check(int pduOffset, byte[] adu)
        {
            // BUSY means the frame is not recognised as this reply; MessageTcp then leaves it
            // unprocessed.
            Status result = Status.BUSY;
            var fc = adu[pduOffset];

            if (_expFc == null)
            {
                // With no expected code an error reply gives NACK, while any normal reply stays
                // BUSY.
                if ((fc & PduConst.FC_MASK) != 0x00)
                {
                    result = Status.NACK;
                }
                else
                {
                    result = Status.BUSY;
                }
            }
            else
            {
                // The mask clears the error flag so a reply and its exception form both match the
                // expected code; the flag then picks the result. Expecting code X: byte X gives
                // ACK, X with the flag set gives NACK, any other code gives BUSY.
                if ((byte)_expFc.Value == (fc & ~PduConst.FC_MASK))
                {
                    result = (fc & PduConst.FC_MASK) == 0 ? Status.ACK : Status.NACK;
                }
                else
                {
                    result = Status.BUSY;
                }
            }

            return result;
        }
        /// <summary>
        /// Parse does not compare the function code again; it relies on Check having accepted this
        /// frame. Fc keeps the raw byte, and on NACK the next byte is stored as Ecode.
        /// </summary>
        public virtual Status Parse(int pduOffset, byte[] adu)
        {
            var fc = adu[pduOffset];

            Status status = (fc & PduConst.FC_MASK) == 0 ? Status.ACK : Status.NACK;

            Fc = fc;

            if (status == Status.NACK)
            {
                Ecode = adu[pduOffset + 1];
            }

            return status;
        }
    }

    /// <summary>
    /// Reads coil or input status replies: a byte count, then states packed one bit per point.
    /// </summary>
    public abstract class ResReadMultiBit : Response
    {
        private readonly UInt16 _expRegNum;

        private readonly byte _expByteNum;

        /// <summary>
        /// The ACK length grows by the data bytes so the full bit payload is waited for.
        /// </summary>
        public override int ExpPduLength { get { return base.ExpPduLength + _expByteNum; } }

        public byte ByteNum { get; private set; }
        public bool[] Bits { get; private set; }

        public ResReadMultiBit(FunctionCode expFc, UInt16 expRegNum)
            : base(expFc)
        {
            _expRegNum = expRegNum;
            // Bytes needed for the points, rounded up: 9 points give 1 + 1 = 2; the byte cast
            // wraps past 2040.
            _expByteNum = (byte)((expRegNum / 8) + (expRegNum % 8 == 0 ? 0 : 1));
        }

        public override Status Check(int pduOffset, byte[] adu)
        {
            Status result = base.Check(pduOffset, adu);

            if (result == Status.ACK)
            {
                // The byte count after the function byte must equal the expected one; a mismatch
                // is treated as some other reply (BUSY), not as an error.
                byte byteNum = adu[pduOffset + 1];

                if (_expByteNum != byteNum)
                {
                    result = Status.BUSY;
                }
            }

            return result;
        }
        public override Status Parse(int pduOffset, byte[] adu)
        {
            Status result = base.Parse(pduOffset, adu);

            if (result == Status.ACK)
            {
                // Bits are unpacked least significant first from PDU offset +2: one data byte 0x05
                // with 3 points gives {true, false, true}; only the expected count is read, so
                // padding bits are ignored.
                bool[] bits = new bool[_expRegNum];

                int index = 0;
                int shift = 0;

                for (int i = 0; i < _expRegNum; i++)
                {
                    bits[i] = ((adu[pduOffset + 2 + index] >> shift) & 0x01) == 1;

                    if (++shift >= 8)
                    {
                        shift = 0;
                        index++;
                    }
                }

                // ByteNum comes from the expectation, which Check compared with the received
                // count.
                ByteNum = _expByteNum;
                Bits = bits;

                return result;
            }
            else
            {
                return result;
            }
        }
    }
    public abstract class ResReadMultiWord : Response
    {
        private readonly byte _expByteNum;

        public override int ExpPduLength { get { return base.ExpPduLength + _expByteNum; } }

        public byte ByteNum { get; private set; }
        public UInt16[] Data { get; private set; }

        public ResReadMultiWord(FunctionCode expFc, UInt16 expRegNum)
            : base(expFc)
        {
            // Two bytes per register: 4 registers give 8; the byte cast wraps past 127 registers.
            _expByteNum = (byte)(expRegNum * 2);
        }

        public override Status Check(int pduOffset, byte[] adu)
        {
            Status result = base.Check(pduOffset, adu);

            if (result == Status.ACK)
            {
                byte byteNum = adu[pduOffset + 1];

                if (_expByteNum != byteNum)
                {
                    result = Status.BUSY;
                }
            }

            return result;
        }
        public override Status Parse(int pduOffset, byte[] adu)
        {
            Status result = base.Parse(pduOffset, adu);

            if (result == Status.ACK)
            {
                // The register count comes back from the byte count, and each word is read
                // big-endian from offset +2: bytes 00 0A 01 00 give {10, 256}.
                byte num = (byte)(_expByteNum / 2);
                UInt16[] data = new UInt16[num];

                for (byte i = 0; i < num; i++)
                {
                    data[i] = adu.BigEndianWord(pduOffset + 2 + (i * 2));
                }

                ByteNum = _expByteNum;
                Data = data;

                return result;
            }
            else
            {
                return result;
            }
        }
    }
    /// <summary>
    /// Handles multi-write replies, which echo the start address and the quantity written.
    /// </summary>
    public abstract class ResWriteMulti : Response
    {
        private readonly UInt16 _expRegNum;

        public UInt16 Addr { get; private set; }
        public UInt16 RegNum { get; private set; }

        public ResWriteMulti(FunctionCode expFc, UInt16 expRegNum)
            : base(expFc)
        {
            _expRegNum = expRegNum;
        }

        public override Status Check(int pduOffset, byte[] adu)
        {
            Status result = base.Check(pduOffset, adu);

            if (result == Status.ACK)
            {
                // Only the echoed quantity at PDU offset +3 is compared with the requested count;
                // the echoed address is stored by Parse without comparison.
                if (adu.BigEndianWord(pduOffset + 3) != _expRegNum)
                {
                    result = Status.BUSY;
                }
            }

            return result;
        }
        public override Status Parse(int pduOffset, byte[] adu)
        {
            Status result = base.Parse(pduOffset, adu);

            if (result == Status.ACK)
            {
                Addr = adu.BigEndianWord(pduOffset + 1);
                // RegNum is taken from the expectation, which Check has matched against the echoed
                // quantity.
                RegNum = _expRegNum;
            }

            return result;
        }
    }

    public class ResReadCoilSts : ResReadMultiBit
    {
        public ResReadCoilSts(Reg reg)
            : base(FunctionCode.READ_COIL_STS, reg.Num)
        { }
    }
    /// <summary>
    /// Adds only a parent reference; the same holds for every generic response class below.
    /// </summary>
    public class ResReadCoilSts<TParent> : ResReadCoilSts
    {
        protected TParent _parent;

        public ResReadCoilSts(TParent parent, Reg reg)
            : base(reg)
        {
            _parent = parent;
        }
    }

    public class ResReadInputSts : ResReadMultiBit
    {
        public ResReadInputSts(Reg reg)
            : base(FunctionCode.READ_INPUT_STS, reg.Num)
        { }
    }
    public class ResReadInputSts<TParent> : ResReadInputSts
    {
        protected TParent _parent;

        public ResReadInputSts(TParent parent, Reg reg)
            : base(reg)
        {
            _parent = parent;
        }
    }

    public class ResReadHoldReg : ResReadMultiWord
    {
        public ResReadHoldReg(Reg reg)
            : base(FunctionCode.READ_HOLD_REG, reg.Num) { }
    }
    public class ResReadHoldReg<TParent> : ResReadHoldReg
    {
        protected TParent _parent;

        public ResReadHoldReg(TParent parent, Reg reg)
            : base(reg)
        {
            _parent = parent;
        }
    }

    public class ResReadInputReg : ResReadMultiWord
    {
        public ResReadInputReg(Reg reg)
            : base(FunctionCode.READ_INPUT_REG, reg.Num) { }
    }
    public class ResReadInputReg<TParent> : ResReadInputReg
    {
        protected TParent _parent;

        public ResReadInputReg(TParent parent, Reg reg)
            : base(reg)
        {
            _parent = parent;
        }
    }

    public class ResForceSingleCoil : Response
    {
        public UInt16 Addr { get; private set; }
        public bool Bit { get; private set; }

        public ResForceSingleCoil()
            : base(FunctionCode.FORCE_SINGLE_COIL) { }

        public override Status Parse(int pduOffset, byte[] adu)
        {
            Status result = base.Parse(pduOffset, adu);

            if (result == Status.ACK)
            {
                UInt16 addr = adu.BigEndianWord(pduOffset + 1);
                UInt16 bit = adu.BigEndianWord(pduOffset + 3);

                // The echoed value must be exactly SINGLE_ON or SINGLE_OFF; anything else turns an
                // ACK into FMT_ERROR and leaves Addr and Bit unchanged.
                switch (bit)
                {
                    case PduConst.SINGLE_OFF:
                        Addr = addr;
                        Bit = false;
                        break;
                    case PduConst.SINGLE_ON:
                        Addr = addr;
                        Bit = true;
                        break;
                    default:
                        result = Status.FMT_ERROR;
                        break;
                }
            }

            return result;
        }
    }
    public class ResForceSingleCoil<TParent> : ResForceSingleCoil
    {
        protected TParent _parent;

        /// <summary>
        /// Chains to the parameterless base constructor, so the expected code is still
        /// FORCE_SINGLE_COIL.
        /// </summary>
        public ResForceSingleCoil(TParent parent)
        {
            _parent = parent;
        }
    }

    public class ResPresetSingleReg : Response
    {
        public UInt16 Addr { get; private set; }
        public UInt16 Data { get; private set; }

        public ResPresetSingleReg()
            : base(FunctionCode.PRESET_SIGNLE_REG) { }

        public override Status Parse(int pduOffset, byte[] adu)
        {
            Status result = base.Parse(pduOffset, adu);

            if (result == Status.ACK)
            {
                // The reply echoes the written address and value, stored as received without
                // comparing them to the request.
                Addr = adu.BigEndianWord(pduOffset + 1);
                Data = adu.BigEndianWord(pduOffset + 3);
            }

            return result;
        }
    }
    public class ResPresetSingleReg<TParent> : ResPresetSingleReg
    {
        protected TParent _parent;

        public ResPresetSingleReg(TParent parent)
        {
            _parent = parent;
        }
    }
    public class ResDiagnostics : Response
    {
        public UInt16 Addr { get; private set; }
        /// <summary>
        /// SubCode is another name for Addr; Parse fills it from the first word after the function
        /// byte.
        /// </summary>
        public UInt16 SubCode 
        {
            get { return Addr ; }
            private set { Addr = value; }
        }
        public UInt16 Data { get; private set; }

        public ResDiagnostics() 
            : base(FunctionCode.DIAG) { }

        public override Status Parse(int pduOffset, byte[] adu)
        {
            Status result = base.Parse(pduOffset, adu);

            if (result == Status.ACK)
            {
                SubCode = adu.BigEndianWord(pduOffset + 1);
                Data = adu.BigEndianWord(pduOffset + 3);
            }

            return result;
        }
    }
    public class ResDiagnostics<TParent> : ResDiagnostics
    {
        protected TParent _parent;

        public ResDiagnostics(TParent parent)
        {
            _parent = parent;
        }
    }

    public class ResForceMultiCoil : ResWriteMulti
    {
        public ResForceMultiCoil(Reg reg)
            : base(FunctionCode.FORCE_MULTI_COIL, reg.Num) { }
    }
    public class ResForceMultiCoil<TParent> : ResForceMultiCoil
    {
        protected TParent _parent;

        public ResForceMultiCoil(TParent parent, Reg reg)
            : base(reg)
        {
            _parent = parent;
        }
    }

    public class ResPresetMultiReg : ResWriteMulti
    {
        public ResPresetMultiReg(Reg reg)
            : base(FunctionCode.PRESET_MULTI_REG, reg.Num) { }
    }
    public class ResPresetMultiReg<TParent> : ResPresetMultiReg
    {
        protected TParent _parent;

        public ResPresetMultiReg(TParent parent, Reg reg)
            : base(reg)
        {
            _parent = parent;
        }
    }
}
