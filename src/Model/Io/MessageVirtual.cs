/*
 * Builds one simulated Modbus reply and serves it byte by byte. A subclass's MakeResponse calls
 * SetPduBuff with the PDU's offset in its frame. SetPduBuff decodes the request's function code,
 * reads or updates the shared address map, writes the reply PDU into _buffer at that offset and
 * returns the PDU length. The subclass adds its header and checksum to that length to set _length,
 * then resets _index. ReadByte and IsExist see only the bytes below _length.
 */
using System.Collections.Generic;
using Communicator.Model.Message;
using Communicator.Model.Message.Constants;
using Communicator.Model.Message.Pdu;
using Communicator.Parameter;
using Communicator.Util;

namespace Communicator.Model.Io
{
    public abstract class MessageVirtual : IMessageVirtual
    {
        /// <summary>
        /// Owned by the device and shared by all its messages; coils, inputs and registers all use
        /// this one address space.
        /// </summary>
        private readonly Dictionary<int, ushort> _map;
        protected int _length;
        protected int _index;
        /// <summary>
        /// Sized by AduTcp.ADU_SIZE and used for both RTU and TCP replies.
        /// </summary>
        protected byte[] _buffer = new byte[AduTcp.ADU_SIZE];

        public MessageVirtual(Dictionary<int, ushort> map)
        {
            _map = map;
        }

        /// <summary>
        /// Once the end is reached _length is set to 0, so later calls keep returning -1 and
        /// IsExist stays false.
        /// </summary>
        public int ReadByte()
        {
            if (_length > 0 && _index < _length)
            {
                return _buffer[_index++];
            }
            _length = 0;
            return -1;
        }

        public bool IsExist()
        {
            return (_length > 0 && _index < _length);
        }

        public abstract byte[] MakeResponse(byte[] rcvadu);

        /// <summary>
        /// Returns the reply PDU length from the matching response class's ExpPduLength. For a
        /// function code not handled here it returns 0, echoes only the code byte and leaves the
        /// map untouched.
        /// </summary>
        protected int SetPduBuff(int pduOffset, byte[] rcvadu, byte[] sendadu)
        {
            // Request fields after the code are big-endian words: start address at +1, then count
            // or value at +3.
            var fc = (FunctionCode)rcvadu[pduOffset];
            sendadu[pduOffset] = (byte)fc;

            int calcLength;
            // Narrowing casts to byte wrap here instead of throwing under checked builds; 200
            // registers, for example, give a byte count of 400, stored as 144.
            unchecked
            {
                Reg head;
                byte byteNum, imgBuf, shiftNum;

                switch (fc)
                {
                    case FunctionCode.READ_COIL_STS:
                        head = new Reg(rcvadu.BigEndianWord(pduOffset + 1), rcvadu.BigEndianWord(pduOffset + 3));
                        // Bytes needed for Num bits, rounded up: 10 coils give 1 + 1 = 2.
                        byteNum = (byte)((head.Num / 8) + (((head.Num % 8) == 0) ? 0 : 1));
                        calcLength = new ResReadCoilSts(head).ExpPduLength;
                        sendadu[pduOffset + 1] = byteNum;
                        imgBuf = 0;
                        shiftNum = 0;
                        int coilByteOffset = 0;
                        // Coil i goes to bit i % 8 of data byte i / 8, lowest bit first. The byte
                        // is stored after every bit, so a trailing partial byte is written too.
                        // For 10 coils with only the first and last set, the data is 0x01, 0x02.
                        for (int i = 0; i < head.Num; i++)
                        {
                            ushort data;
                            // Addresses never written read as 0.
                            if (_map.ContainsKey(head.Adr+i))
                                data = _map[head.Adr+i];
                            else
                                data = 0;
                            imgBuf = (byte)(imgBuf | ((byte)data << shiftNum));
                            sendadu[pduOffset + 2 + coilByteOffset] = imgBuf;
                            if (++shiftNum >= 8)
                            {
                                imgBuf = 0;
                                shiftNum = 0;
                                coilByteOffset++;
                            }
                        }
                        break;

                    // Packed exactly as for coils, from the same map.
                    case FunctionCode.READ_INPUT_STS:
                        head = new Reg(rcvadu.BigEndianWord(pduOffset + 1), rcvadu.BigEndianWord(pduOffset + 3));
                        byteNum = (byte)((head.Num / 8) + (((head.Num % 8) == 0) ? 0 : 1));
                        calcLength = new ResReadInputSts(head).ExpPduLength;
                        sendadu[pduOffset + 1] = byteNum;
                        imgBuf = 0;
                        shiftNum = 0;
                        int inputByteOffset = 0;
                        for (int i = 0; i < head.Num; i++)
                        {
                            ushort data;
                            if (_map.ContainsKey(head.Adr + i))
                                data = _map[head.Adr + i];
                            else
                                data = 0;
                            imgBuf = (byte)(imgBuf | ((byte)data << shiftNum));
                            sendadu[pduOffset + 2 + inputByteOffset] = imgBuf;
                            if (++shiftNum >= 8)
                            {
                                imgBuf = 0;
                                shiftNum = 0;
                                inputByteOffset++;
                            }
                        }
                        break;

                    case FunctionCode.READ_HOLD_REG:
                        head = new Reg(rcvadu.BigEndianWord(pduOffset + 1), rcvadu.BigEndianWord(pduOffset + 3));
                        // Two bytes per register; each value is written high byte first, so 0x1234
                        // goes out as 0x12, 0x34.
                        byteNum = (byte)(head.Num * 2);
                        calcLength = new ResReadHoldReg(head).ExpPduLength;
                        sendadu[pduOffset + 1] = byteNum;
                        for (int i = 0; i < head.Num; i++)
                        {
                            ushort data;
                            if (_map.ContainsKey(head.Adr + i))
                                data = _map[head.Adr + i];
                            else
                                data = 0;
                            sendadu[pduOffset + 2 + (i * 2)] = data.h();
                            sendadu[pduOffset + 2 + (i * 2) + 1] = data.l();
                        }

                        break;

                    case FunctionCode.READ_INPUT_REG:
                        head = new Reg(rcvadu.BigEndianWord(pduOffset + 1), rcvadu.BigEndianWord(pduOffset + 3));
                        byteNum = (byte)(head.Num * 2);
                        calcLength = new ResReadInputReg(head).ExpPduLength;
                        sendadu[pduOffset + 1] = byteNum;
                        for (int i = 0; i < head.Num; i++)
                        {
                            ushort data;
                            if (_map.ContainsKey(head.Adr + i))
                                data = _map[head.Adr + i];
                            else
                                data = 0;
                            sendadu[pduOffset + 2 + (i * 2)] = data.h();
                            sendadu[pduOffset + 2 + (i * 2) + 1] = data.l();
                        }
                        break;

                    case FunctionCode.FORCE_SINGLE_COIL:
                        head = new Reg(rcvadu.BigEndianWord(pduOffset + 1), 0);
                        calcLength = new ResForceSingleCoil().ExpPduLength;
                        ushort dat;
                        // The value is echoed at +3 in the reply; the map gets 1 only when it
                        // equals PduConst.SINGLE_ON, otherwise 0.
                        dat = rcvadu.BigEndianWord(pduOffset + 3);
                        sendadu[pduOffset + 3] = dat.h();
                        sendadu[pduOffset + 3 +1] = dat.l();
                        if (_map.ContainsKey(head.Adr))
                            _map[head.Adr] = (dat == PduConst.SINGLE_ON) ? (ushort)1 : (ushort)0;
                        else
                            _map.Add(head.Adr, (dat == PduConst.SINGLE_ON) ? (ushort)1 : (ushort)0);
                        break;

                    case FunctionCode.PRESET_SIGNLE_REG:
                        head = new Reg(rcvadu.BigEndianWord(pduOffset + 1), 0);
                        calcLength = new ResPresetSingleReg().ExpPduLength;
                        // The raw 16-bit value is stored and echoed at +3.
                        dat = rcvadu.BigEndianWord(pduOffset + 3);
                        sendadu[pduOffset + 3] = dat.h();
                        sendadu[pduOffset + 3 + 1] = dat.l();
                        if (_map.ContainsKey(head.Adr))
                            _map[head.Adr] = dat;
                        else
                            _map.Add(head.Adr, dat);
                        break;

                    case FunctionCode.FORCE_MULTI_COIL:
                        {
                            // Request layout: address at +1, quantity at +3, byte count at +5,
                            // then coil bits from +6, with coil i in bit i % 8 of byte i / 8.
                            head = new Reg(rcvadu.BigEndianWord(pduOffset + 1), rcvadu.BigEndianWord(pduOffset + 3));
                            calcLength = new ResForceMultiCoil(head).ExpPduLength;
                            sendadu[pduOffset + 3] = head.Num.h();
                            sendadu[pduOffset + 3 + 1] = head.Num.l();
                            shiftNum = 0;
                            int coilOffset = 0;
                            for (int i = 0; i < head.Num; i++)
                            {
                                // >> binds tighter than &, so the byte is shifted first and then
                                // masked to one bit. Example: data bytes 0x05, 0x01 for 10 coils
                                // set coils 0, 2 and 8.
                                ushort data = (ushort)(rcvadu[pduOffset + 6 + coilOffset] >> shiftNum & 0x01);
                                if (_map.ContainsKey(head.Adr + i))
                                    _map[head.Adr + i] = data;
                                else
                                    _map.Add(head.Adr + i, data);

                                if (++shiftNum >= 8)
                                {
                                    shiftNum = 0;
                                    coilOffset++;
                                }
                            }
                        }     
                        break;

                    case FunctionCode.PRESET_MULTI_REG:
                        {
                            head = new Reg(rcvadu.BigEndianWord(pduOffset + 1), rcvadu.BigEndianWord(pduOffset + 3));
                            calcLength = new ResPresetMultiReg(head).ExpPduLength;
                            sendadu[pduOffset + 3] = head.Num.h();
                            sendadu[pduOffset + 3 + 1] = head.Num.l();
                            for (int i = 0; i < head.Num; i++)
                            {
                                // Values start at +6, after the byte count at +5, two bytes each
                                // in register order, and overwrite or add map entries.
                                ushort data = rcvadu.BigEndianWord(pduOffset + 6 + (i * 2));
                                if (_map.ContainsKey(head.Adr + i))
                                    _map[head.Adr + i] = data;
                                else
                                    _map.Add(head.Adr + i, data);
                            }
                        }
                        break;

                    default:
                        calcLength = 0;
                        break;
                }
            }

            return calcLength;
        }
    }
}
