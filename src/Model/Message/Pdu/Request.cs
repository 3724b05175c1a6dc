/*
 * Builds request PDUs: each class fixes a function code and writes the function byte, a big-endian
 * address or sub-code and its payload into an array sized by the code's SendLength attribute. Read
 * requests send a register count, single writes send one value word, and multi-writes append a
 * byte count and packed data after the fixed part. The generic subclasses only store a parent
 * reference and inherit serialization unchanged.
 */
using System;

using Communicator.Util;
using Communicator.Model.Message.Constants;
using Communicator.Parameter;

namespace Communicator.Model.Message.Pdu
{
    /// <summary>
    /// Holds the function code and start address shared by most request PDUs; each subclass lays
    /// out its own bytes in Serialize.
    /// </summary>
    public abstract class Request : IRequest
    {
        protected FunctionCode Fc { get; private set; }
        protected UInt16 Addr { get; private set; }

        protected Request(FunctionCode fc, ushort addr)
        {
            Fc = fc;
            Addr = addr;
        }
        public abstract byte[] Serialize();
    }

    /// <summary>
    /// Read requests share one layout: function byte, start address, then register count, each word
    /// high byte first.
    /// </summary>
    public abstract class ReqMultiRead : Request
    {
        public UInt16 RegNum { get; private set; }

        protected ReqMultiRead(FunctionCode fc, Reg reg)
            : base(fc, reg.Adr)
        {
            RegNum = reg.Num;
        }
        public override byte[] Serialize()
        {
            // SendLength of the function code must be at least 5, or the writes below throw
            // IndexOutOfRangeException.
            byte[] pdu = new byte[Fc.GetAttribute<SendLengthAttribute>().SendLength];

            pdu[0] = (byte)Fc;
            pdu[1] = Addr.h();
            pdu[2] = Addr.l();
            pdu[3] = RegNum.h();
            pdu[4] = RegNum.l();

            return pdu;
        }
    }

    public class ReqReadCoilSts : ReqMultiRead
    {
        public ReqReadCoilSts(Reg reg)
            : base(FunctionCode.READ_COIL_STS, reg){}
    }
    /// <summary>
    /// Adds only a parent reference; the same holds for every generic request class below.
    /// </summary>
    public class ReqReadCoilSts<TParent> : ReqReadCoilSts
    {
        protected TParent _parent;

        public ReqReadCoilSts(TParent parent, Reg reg)
            : base(reg)
        {
            _parent = parent;
        }
    }

    public class ReqReadInputSts : ReqMultiRead
    {
        public ReqReadInputSts(Reg reg)
            : base(FunctionCode.READ_INPUT_STS, reg) { }
    }
    public class ReqReadInputSts<TParent> : ReqReadInputSts
    {
        protected TParent _parent;

        public ReqReadInputSts(TParent parent, Reg reg)
            : base(reg)
        {
            _parent = parent;
        }
    }

    public class ReqReadHoldReg : ReqMultiRead
    {
        public ReqReadHoldReg(Reg reg)
            : base(FunctionCode.READ_HOLD_REG, reg) { }
    }
    public class ReqReadHoldReg<TParent> : ReqReadHoldReg
    {
        protected TParent _parent;

        public ReqReadHoldReg(TParent parent, Reg reg)
            : base(reg)
        {
            _parent = parent;
        }
    }

    public class ReqReadInputReg : ReqMultiRead
    {
        public ReqReadInputReg(Reg reg)
            : base(FunctionCode.READ_INPUT_REG, reg) { }
    }
    public class ReqReadInputReg<TParent> : ReqReadInputReg
    {
        protected TParent _parent;

        public ReqReadInputReg(TParent parent, Reg reg)
            : base(reg)
        {
            _parent = parent;

        }
    }

    public class ReqForceSingleCoil : Request
    {
        /// <summary>
        /// Bit selects which of the SINGLE_ON and SINGLE_OFF words is sent; left unset it is false,
        /// so SINGLE_OFF goes out.
        /// </summary>
        public bool Bit { get; set; }

        public ReqForceSingleCoil(Reg reg)
            : base(FunctionCode.FORCE_SINGLE_COIL, reg.Adr) { }

        public override byte[] Serialize()
        {
            byte[] pdu = new byte[Fc.GetAttribute<SendLengthAttribute>().SendLength];

            pdu[0] = (byte)Fc;
            pdu[1] = Addr.h();
            pdu[2] = Addr.l();

            if (Bit == true)
            {
                pdu[3] = PduConst.SINGLE_ON.h();
                pdu[4] = PduConst.SINGLE_ON.l();
            }
            else
            {
                pdu[3] = PduConst.SINGLE_OFF.h();
                pdu[4] = PduConst.SINGLE_OFF.l();
            }

            return pdu;
        }
    }
    public class ReqForceSingleCoil<TParent> : ReqForceSingleCoil
    {
        protected TParent _parent;

        public ReqForceSingleCoil(TParent parent, Reg reg)
            : base(reg)
        {
            _parent = parent;
        }
    }

    public class ReqPresetSingleReg : Request
    {
        /// <summary>
        /// Data is sent as given, high byte first, at bytes 3-4.
        /// </summary>
        public UInt16 Data { get; set; }

        public ReqPresetSingleReg(Reg reg)
            : base(FunctionCode.PRESET_SIGNLE_REG, reg.Adr) { }

        public override byte[] Serialize()
        {
            byte[] pdu = new byte[Fc.GetAttribute<SendLengthAttribute>().SendLength];

            pdu[0] = (byte)Fc;
            pdu[1] = Addr.h();
            pdu[2] = Addr.l();
            pdu[3] = Data.h();
            pdu[4] = Data.l();

            return pdu;
        }
    }
    public class ReqPresetSingleReg<TParent> : ReqPresetSingleReg
    {
        protected TParent _parent;
        public ReqPresetSingleReg(TParent parent, Reg reg)
            : base(reg)
        {
            _parent = parent;
        }


    }

    public class ReqDiagnostics : IRequest 
    {
        /// <summary>
        /// Implements IRequest directly rather than deriving from Request, so it keeps its own
        /// function code and address, with DIAG fixed at construction.
        /// </summary>
        public FunctionCode Fc { get; private set; } = FunctionCode.DIAG;

        public UInt16 Addr { get; set; }
        /// <summary>
        /// SubCode is another name for Addr; setting either changes the word written at bytes 1-2.
        /// </summary>
        public UInt16 SubCode 
        {
            get { return Addr; }
            set { Addr = value; }
        }
        public UInt16 Data { get; set; }

        public ReqDiagnostics() { }

        public virtual byte[] Serialize()
        {
            byte[] pdu = new byte[Fc.GetAttribute<SendLengthAttribute>().SendLength];

            pdu[0] = (byte)Fc;
            pdu[1] = SubCode.h();
            pdu[2] = SubCode.l();
            pdu[3] = Data.h();
            pdu[4] = Data.l();

            return pdu;
        }
    }
    public class ReqDiagnostics<TParent> : ReqDiagnostics
    {
        protected TParent _parent;

        /// <summary>
        /// Chains to the parameterless base constructor, so the function code is still DIAG.
        /// </summary>
        public ReqDiagnostics(TParent parent)
        {
            _parent = parent;
        }
    }

    public class ReqForceMultiCoil : Request
    {
        public UInt16 RegNum { get; private set; }
        public byte ByteNum { get; private set; }
        public bool[] Bits { get; private set; }

        public ReqForceMultiCoil(Reg reg)
            : base(FunctionCode.FORCE_MULTI_COIL, reg.Adr)
        {
            RegNum = reg.Num;
            // Coils are packed one bit each, rounded up to whole bytes: 10 coils give 1 + 1 = 2
            // bytes, 16 give 2; the byte cast wraps once the count passes 2040.
            ByteNum = (byte)((reg.Num / 8) + (reg.Num % 8 == 0 ? 0 : 1));
            // Bits holds one entry per coil, all false until set, and its length equals RegNum,
            // which the Serialize loop relies on.
            Bits = new bool[RegNum];
        }
        public override byte[] Serialize()
        {
            // SendLength must be at least 6 so that the packed data, starting at byte 6, fits in
            // the ByteNum bytes added after it.
            byte[] pdu = new byte[Fc.GetAttribute<SendLengthAttribute>().SendLength + ByteNum];

            pdu[0] = (byte)Fc;
            pdu[1] = Addr.h();
            pdu[2] = Addr.l();
            pdu[3] = RegNum.h();
            pdu[4] = RegNum.l();
            pdu[5] = ByteNum;

            // Coil i goes to data byte i / 8 at bit i % 8, least significant first: Bits {true,
            // false, true} gives 0x05; the OR works because a new array starts zeroed, leaving
            // unused high bits 0.
            int index = 0;
            int shift = 0;

            for (int i = 0; i < RegNum; i++)
            {
                pdu[6 + index] |= (byte)((Bits[i] ? 1 : 0) << shift);

                if (++shift >= 8)
                {
                    shift = 0;
                    index++;
                }
            }

            return pdu;
        }
    }
    public class ReqForceMultiCoil<TParent> : ReqForceMultiCoil
    {
        protected TParent _parent;

        public ReqForceMultiCoil(TParent parent, Reg reg) 
            : base(reg)
        {
            _parent = parent;
        }
    }

    public class ReqPresetMultiReg : Request
    {
        public UInt16 RegNum { get; private set; }
        public byte ByteNum { get; private set; }
        public UInt16[] Data { get; private set; }

        public ReqPresetMultiReg(Reg reg)
            : base(FunctionCode.PRESET_MULTI_REG, reg.Adr)
        {
            RegNum = reg.Num;
            // Two bytes per register: 3 registers give 6; the byte cast wraps once the count
            // passes 127.
            ByteNum = (byte)(reg.Num * 2);
            Data = new UInt16[reg.Num];
        }
        public override byte[] Serialize()
        {
            byte[] pdu = new byte[Fc.GetAttribute<SendLengthAttribute>().SendLength + ByteNum];

            pdu[0] = (byte)Fc;
            pdu[1] = Addr.h();
            pdu[2] = Addr.l();
            pdu[3] = RegNum.h();
            pdu[4] = RegNum.l();
            pdu[5] = ByteNum;

            // Each register takes two bytes from byte 6, high byte first: Data[1] = 0x1234 gives
            // pdu[8] = 0x12 and pdu[9] = 0x34.
            for (int i = 0; i < RegNum; i++)
            {
                pdu[6 + (i * 2)] = Data[i].h();
                pdu[6 + (i * 2) + 1] = Data[i].l();
            }

            return pdu;
        }
    }
    public class ReqPresetMultiReg<TParent> : ReqPresetMultiReg
    {
        protected TParent _parent;

        public ReqPresetMultiReg(TParent parent, Reg reg)
            : base(reg)
        {
            _parent = parent;
        }
    }
}
