/*
 * Nested register formats, each pairing a raw device register with a double value and recomputing
 * one whenever the other is written. UNova32Fmt splits a 32-bit register into a whole part and
 * hundredths, SScale16Fmt applies a signed 16-bit Q conversion whose coefficient is divided by a
 * scale, and SRpm16Fmt uses the reciprocal 30,000,000 / register. The Rated classes only forward
 * their constructor arguments to the Q-format bases, with coefB defaulting to 0. Failed or
 * out-of-range conversions fall back to Clear() instead of keeping a partial result.
 */
using Communicator.Util;
using System;

namespace Communicator.Parameter
{
    public class ValueNova : Value
    {
        // 32bit unsigned無次元(上位16bit:整数部 下位16bit:小数部x100)
        public class UNova32Fmt : UDouble32Data
        {
            public override uint Rgst
            {
                get { return _rgst.GetValueOrDefault(0); }
                // The value is word_h of the register plus word_l divided by 100.0, so parts of 3
                // and 25 give 3.25.
                set
                {
                    _rgst = value;
                    _value = UintExtension.word_h( value ) + UintExtension.word_l( value ) / 100.0;
                }
            }
            public override double Value
            {
                get { return _value.GetValueOrDefault(0); }
                set
                {
                    try
                    {
                        // 3.25 gives a high part of 3 << 16 and a low part of 25. The low part is
                        // rounded, so float error cannot turn 25 into 24.
                        uint high = (uint)value << 16;
                        uint low = (uint)Math.Round(value * 100 % 100);
                        _rgst = high | low;
                        _value = value;
                    }
                    catch
                    {
                        // Any exception during the conversion discards both sides through Clear().
                        Clear();
                    }
                }
            }
        }

        // UnsignedQ16フォーマット
        public class URated16Fmt : UQ16Fmt
        {
            public URated16Fmt( ushort? qNum, double? coefA=null, double? coefB=0 ) : base(qNum,coefA,coefB) {}
        }

        // SignedQ16フォーマット
        public class SRated16Fmt : SQ16Fmt
        {
            public SRated16Fmt( ushort? qNum, double? coefA=null, double? coefB=0 ) : base(qNum,coefA,coefB){}
        }

        // SignedQ32フォーマット
        public class SRated32Fmt : SQ32Fmt
        {
            public SRated32Fmt( ushort? qNum, double? coefA=null, double? coefB=0 ) : base(qNum,coefA,coefB){}
        }

        // UnsignedQ32フォーマット
        public class URated32Fmt : UQ32Fmt
        {
        	public URated32Fmt( ushort? qNum, double? coefA=null, double? coefB=0 ) : base(qNum,coefA,coefB){}
        }

        // SignedScale16フォーマット
        public class SScale16Fmt : SDouble16Data, IQData
        {
            private QData _qData;
            private double? _scale;
            /// <summary>
            /// _scale is assigned only by the constructor and the Scale setter and is never
            /// cleared, so in practice validity follows the QData coefficients.
            /// </summary>
            public bool CoefValid{ get{ return _qData.CoefValid && _scale.HasValue;}}

            public ushort Qnum
            {
                get{ return _qData.Qnum;}
                // Every coefficient or register change recomputes _value through UpdateValue, so
                // the double always matches the current settings.
                set{ _qData.Qnum = value; this.UpdateValue();}
            }
            public double CoefA
            {
                get{ return _qData.CoefA;}
                set{ _qData.CoefA = value; this.UpdateValue();}
            }
            public double CoefB
            {
                get{ return _qData.CoefB;}
                set{ _qData.CoefB = value; this.UpdateValue();}
            }
            public void ClearCoefA()
            {
                _qData.ClearCoefA();
                this.UpdateValue();
            }
            public void ClearCoefB()
            {
                _qData.ClearCoefB();
                this.UpdateValue();
            }
            public void ClearQnum()
            {
                _qData.ClearQnum();
                this.UpdateValue();
            }
            public double Scale{ get{return _scale ?? 1.0;} set{ _scale = value; this.UpdateValue();}}
            public override ushort Rgst
            {
                get{ return _rgst ?? 0;}
                set{ _rgst = value; this.UpdateValue();}
            }
            public override double Value
            {
                get {return _value ?? 0.0;}
                // With invalid coefficients the write is ignored and both fields keep their old
                // contents. Otherwise the effective gain is CoefA / Scale: with rated 3000 and
                // scale 2 the gain is 1500, so 150000 stores register 100, and a result outside
                // Int16 throws inside CalValueToQint16 and clears the field.
                set
                {
                    if( this.CoefValid )
                    {
                        try
                        {
                            // The signed result is kept as its 16-bit pattern, so -1 is stored as
                            // 0xFFFF, and UpdateValue casts it back to Int16 to read -1 again.
                            _rgst = (ushort)QFmt.CalValueToQint16( value,this._qData.Qnum, this._qData.CoefA / this.Scale, this._qData.CoefB );
                            _value = value;
                        }
                        catch
                        {
                            this.Clear();
                        }
                    }
                }
            }
            public SScale16Fmt( double scale, double? rated=null, double coefB=0)
            {
                _scale = scale;
                // The Q number is fixed at 0 here, so only rated/scale and coefB apply.
                _qData = new QData(0, rated, coefB );
            }
            /// <summary>
            /// Produces null instead of a number when the register is unset or the coefficients are
            /// invalid, and the Value getter then reports 0.0.
            /// </summary>
            private void UpdateValue()
            {
                if( _rgst.HasValue && this.CoefValid )
                {
                    _value = QFmt.CalQint16ToValue( (Int16)_rgst.Value, this._qData.Qnum, this._qData.CoefA / this.Scale, this._qData.CoefB, ROUND_VALUE );
                }
                else
                {
                    _value = null;
                }
            }
        }

        // 16bit rpm (30,000,000 / レジスタ値)(Signed)
        public class SRpm16Fmt : SDouble16Data
        {    
            public override ushort Rgst
            {
                get { return _rgst.GetValueOrDefault(0); }
                set
                {
                    // A zero register would divide by zero, so it clears instead. Otherwise the
                    // bits are read as signed, so 0xFC18 (-1000) gives -30000 rpm.
                    if( value != 0 )
                    {
                        _rgst = value;
                        Int16 signedRgst = (Int16)_rgst.Value;
                        _value = (30000000.0 / signedRgst); // rpm
                    }
                    else
                    {
                        this.Clear();
                    }
                }
            }
            public override double Value
            {
                get { return _value.GetValueOrDefault(0); }
                set
                {
                    // Zero rpm has no register, so it clears. The cast to Int16 truncates, so 7000
                    // rpm stores 4285, while _value keeps 7000 rather than the 7001.17 that 4285
                    // implies.
                    if( value != 0 )
                    {
                        double signedRgst = (30000000 / value); // 内部演算値
                        // Example: 30000 rpm gives a stored value of 1000, and -30000 rpm the bits
                        // of -1000. Results outside the Int16 range clear the value.
                        if( QFmt.INT16_MIN <= signedRgst && signedRgst <= QFmt.INT16_MAX )
                        {
                            _rgst = (UInt16)(Int16)signedRgst;
                            _value = value;
                        }
                        else
                        {
                            Clear();
                        }
                    }
                    else
                    {
                        this.Clear();
                    }
                }
            }
        }
    }
}
