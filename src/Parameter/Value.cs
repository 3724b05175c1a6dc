/*
 * Pairs a raw register word with the number it stands for, each held in a nullable field so that
 * unset differs from zero. Data stores the pair, the intermediate classes parse and format both
 * sides as text, and the concrete Fmt classes decide how writing one side updates the other: by
 * copying or reinterpreting bits, by a QFmt conversion using a Q number and two coefficients, or
 * by mapping a register range onto an index. Every string setter clears both sides before parsing,
 * so rejected text leaves the pair invalid. Getters return 0, or -1 for indexes, when unset, so
 * callers check RgstValid and ValueValid.
 */
using Communicator.Util;
using System;

namespace Communicator.Parameter
{
    public abstract class Value
    {
        /// <summary>
        /// Passed as the last argument of every QFmt register-to-value call in the four Q formats
        /// below, so changing it affects all of them at once.
        /// </summary>
        protected const int ROUND_VALUE = 0;
        /// <summary>
        /// Value declares no state of its own; it is abstract and only encloses the nested formats,
        /// none of which needs an instance of it.
        /// </summary>
        protected Value()
        {
        }
        /// <summary>
        /// Common storage for every format: both sides are nullable, and subclasses override Rgst
        /// and Value so that each setter also writes, or nulls, the other field.
        /// </summary>
        public abstract class Data<RGST, VALUE>:IData<RGST, VALUE>
            where RGST:struct
            where VALUE:struct
        {
            /// <summary>
            /// Null means no register word has been set or the last parse failed; the subclass
            /// getters turn it into 0.
            /// </summary>
            protected Nullable<RGST> _rgst;
            /// <summary>
            /// Null means the value side is unknown. This can happen while _rgst is set, for
            /// example when Q coefficients are incomplete or an index register lies outside its
            /// range.
            /// </summary>
            protected Nullable<VALUE> _value;
            public abstract RGST Rgst { get; set; }
            public abstract VALUE Value { get; set; }
            public Boolean RgstValid 
            { 
                get
                {
                    return _rgst != null;
                }
            }
            public Boolean ValueValid 
            { 
                get
                {
                    return _value != null;
                }
            }
            /// <summary>
            /// Resets only the register and the value. Coefficient and range settings held by
            /// subclasses are untouched, so a cleared Q or index format can be filled again without
            /// reconfiguring it.
            /// </summary>
            public void Clear()
            {
                _rgst = null;
                _value = null;
            }
        }
        /// <summary>
        /// Holds the Q number and the two coefficients that the Q formats pass to QFmt. Each getter
        /// returns 0 when its field is null, so a read of 0 does not prove the setting exists; the
        /// Q formats check CoefValid before any conversion.
        /// </summary>
        protected class QData:IQData
        {
            private Nullable<UInt16> _qNum;
            private Nullable<Double> _coefA;
            private Nullable<Double> _coefB;
            public UInt16 Qnum 
            { 
                get
                {
                    if (_qNum == null)
                    {
                        return 0;
                    }
                    return (UInt16)_qNum;
                }
                set
                {
                    _qNum = value;
                }
            }
            
            public  Double CoefA 
            { 
                get
                {
                    if (_coefA == null)
                    {
                        return 0.0;
                    }
                    return (Double)_coefA;
                }
                set
                {
                    _coefA = value;
                }
            }

            public Double CoefB 
            { 
                get
                {
                    if (_coefB == null)
                    {
                        return 0.0;
                    }
                    return (Double)_coefB;
                }
                set
                {
                    _coefB = value;
                }
            }

            /// <summary>
            /// Nulls are accepted and kept, which lets a Q format be built without a Q number and
            /// configured later.
            /// </summary>
            public QData(Nullable<UInt16> qNum, Nullable<Double> coefA, Nullable<Double> coefB)
            {
                _qNum = qNum;
                _coefA = coefA;
                _coefB = coefB;
            }
            /// <summary>
            /// True only when all three settings are present; a missing one blocks conversion in
            /// both directions.
            /// </summary>
            public Boolean CoefValid
            {
                get
                {
                    return _qNum != null && _coefA != null && _coefB != null;
                }
            }

            public void ClearCoefA()
            {
                _coefA = null;
            }
            public void ClearCoefB()
            {
                _coefB = null;
            }
            public void ClearQnum()
            {
                _qNum = null;
            }
        }
        /// <summary>
        /// Gives a caller the 16-bit register as a number in addition to the text members of
        /// IDataAccessor.
        /// </summary>
        public interface I16Data: IDataAccessor
        {
            UInt16 Rgst { get; set; }
        }
        public interface I32Data: IDataAccessor
        {
            UInt32 Rgst { get; set; }
        }
        /// <summary>
        /// Register-side text handling for 16-bit formats whose register is read as unsigned.
        /// </summary>
        public abstract class U16Data<VALUE>: Data<UInt16, VALUE>, I16Data
            where VALUE:struct
        {
            /// <summary>
            /// Returns invalidStr instead of "0" when no register is set, so an empty field is
            /// shown rather than a false zero.
            /// </summary>
            public String ToRgstString(Boolean hex = true, String invalidStr = "")
            {
                if (RgstValid)
                {
                    if (hex)
                    {
                        return Rgst.ToHexString();
                    }
                    return Rgst.ToString();
                }
                return invalidStr;
            }

            /// <summary>
            /// Clears both sides first, then sets Rgst only if the text parses. Because the
            /// concrete format's Rgst setter also updates the value side, a success can fill both.
            /// Decimal text outside 0..65535, such as "65536" or "-1", throws inside UInt16.Parse
            /// and is caught, which leaves the pair cleared; the return value is then the only sign
            /// of failure.
            /// </summary>
            public Boolean SetRgstString(String str, Boolean hex = true)
            {
                Clear();
                if (str != "")
                {
                    if (hex)
                    {
                        // Hex text is taken only when str.IsHex(4) accepts it; otherwise nothing
                        // is set and false is returned.
                        if (str.IsHex(4))
                        {
                            Rgst = str.ToHexUshort();
                        }
                    }
                    else
                    {
                        try
                        {
                            Rgst = UInt16.Parse(str);
                        }
                        catch
                        {
                            // Nothing to do.
                        }
                    }
                }
                return RgstValid;
            }

            public abstract String ToValueString(String invalidStr);
            public abstract Boolean SetValueString(String str);
        }
        /// <summary>
        /// Uses the same unsigned 16-bit storage as U16Data, but decimal text is read and written
        /// as a signed number.
        /// </summary>
        public abstract class S16Data<VALUE>: Data<UInt16, VALUE>, I16Data
            where VALUE: struct
        {
            /// <summary>
            /// The word is reinterpreted as Int16 before formatting, so a stored 0xFFFF prints as
            /// -1 in decimal.
            /// </summary>
            public string ToRgstString(Boolean hex = true, String invalidStr = "")
            {
                if (RgstValid)
                {
                    if (hex)
                    {
                        return ((Int16)Rgst).ToHexString();
                    }
                    return ((Int16)Rgst).ToString();
                }
                return invalidStr;
            }

            /// <summary>
            /// Decimal text is parsed as Int16 and its bits are kept: "-1" stores 0xFFFF and
            /// "-32768" stores 0x8000, while "40000" overflows Int16.Parse and leaves the pair
            /// cleared. Hex text takes the same unsigned path as U16Data.
            /// </summary>
            public bool SetRgstString(String str, Boolean hex = true)
            {
                Clear();
                if (str != "")
                {
                    if (hex)
                    {
                        if (str.IsHex(4))
                        {
                            Rgst = str.ToHexUshort();
                        }
                    }
                    else
                    {
                        try
                        {
                            Rgst = (UInt16)Int16.Parse(str);
                        }
                        catch
                        {
                            // Nothing to do.
                        }
                    }
                }
                return RgstValid;
            }

            public abstract String ToValueString(String invalidStr);
            public abstract Boolean SetValueString(String str);
        }
        /// <summary>
        /// Value-side text for unsigned 16-bit values; with UInt16Fmt, a successful parse also sets
        /// the register to the same number.
        /// </summary>
        public abstract class UInt16Data: U16Data<UInt16>
        {
            /// <summary>
            /// Clears first, so text that fails to parse, including an empty string, wipes the
            /// register as well as the value.
            /// </summary>
            public override Boolean SetValueString(String str)
            {
                Clear();
                if (str != "")
                {
                    try
                    {
                        Value = UInt16.Parse(str);
                    }
                    catch
                    {
                        // Nothing to do.
                    }
                }
                return ValueValid;
            }

            public override String ToValueString(String invalidStr = "")
            {
                if (ValueValid)
                {
                    return Value.ToString();
                }
                return invalidStr;
            }
        }
        /// <summary>
        /// Value-side text for signed 16-bit values; with SInt16Fmt, "-2" parses to -2 and stores
        /// the register 0xFFFE.
        /// </summary>
        public abstract class SInt16Data: S16Data<Int16>
        {
            public override Boolean SetValueString(String str)
            {
                Clear();
                if (str != "")
                {
                    try
                    {
                        Value = Int16.Parse(str);
                    }
                    catch
                    {
                        // Nothing to do.
                    }
                }
                return ValueValid;
            }

            public override String ToValueString(String invalidStr = "")
            {
                if (ValueValid)
                {
                    return Value.ToString();
                }
                return invalidStr;
            }
        }
        /// <summary>
        /// Value-side text for 16-bit formats whose value is a Double, as used by UQ16Fmt.
        /// </summary>
        public abstract class UDouble16Data: U16Data<Double>
        {
            /// <summary>
            /// Double.Parse follows the current culture, so the decimal separator it accepts
            /// depends on the machine settings. When the concrete Value setter ignores the
            /// assignment, as UQ16Fmt does without complete coefficients, the parse succeeds but
            /// ValueValid stays false because of the earlier Clear.
            /// </summary>
            public override Boolean SetValueString(String str)
            {
                Clear();
                if (str != "")
                {
                    try
                    {
                        Value = Double.Parse(str);
                    }
                    catch
                    {
                        // Nothing to do.
                    }
                }
                return ValueValid;
            }

            /// <summary>
            /// Double.ToString also uses the current culture, matching the separator that
            /// SetValueString expects on the same machine.
            /// </summary>
            public override String ToValueString(String invalidStr = "")
            {
                if (ValueValid)
                {
                    return Value.ToString();
                }
                return invalidStr;
            }
        }
        /// <summary>
        /// Signed counterpart of UDouble16Data, used by SQ16Fmt.
        /// </summary>
        public abstract class SDouble16Data: S16Data<Double>
        {
            public override Boolean SetValueString(String str)
            {
                Clear();
                if (str != "")
                {
                    try
                    {
                        Value = Double.Parse(str);
                    }
                    catch
                    {
                        // Nothing to do.
                    }
                }
                return ValueValid;
            }

            public override String ToValueString(String invalidStr = "")
            {
                if (ValueValid)
                {
                    return Value.ToString();
                }
                return invalidStr;
            }
        }
        /// <summary>
        /// Register-side text for 32-bit words read as unsigned. Hex text must pass str.IsHex(8),
        /// and decimal text must fit 0..4294967295, or the pair stays cleared.
        /// </summary>
        public abstract class U32Data<VALUE>: Data<UInt32, VALUE>, I32Data
            where VALUE: struct
        {
            public Boolean SetRgstString(String str, Boolean hex = true)
            {
                Clear();
                if (str != "")
                {
                    if (hex)
                    {
                        if (str.IsHex(8))
                        {
                            Rgst = str.ToHexUint();
                        }
                    }
                    else
                    {
                        try
                        {
                            Rgst = UInt32.Parse(str);
                        }
                        catch
                        {
                            // Nothing to do.
                        }
                    }
                }
                return RgstValid;
            }

            public String ToRgstString(Boolean hex = true, String invalidStr = "")
            {
                if (RgstValid)
                {
                    if (hex)
                    {
                        return Rgst.ToHexString();
                    }
                    return Rgst.ToString();
                }
                return invalidStr;
            }

            public abstract String ToValueString(String invalidStr);
            public abstract Boolean SetValueString(String str);
        }
        /// <summary>
        /// 32-bit counterpart of S16Data: decimal "-1" is parsed as Int32 and stored as 0xFFFFFFFF,
        /// and a stored 0x80000000 prints as -2147483648.
        /// </summary>
        public abstract class S32Data<VALUE>: Data<UInt32, VALUE>, I32Data
            where VALUE: struct
        {
            public Boolean SetRgstString(String str, Boolean hex = true)
            {
                Clear();
                if (str != "")
                {
                    if (hex)
                    {
                        if (str.IsHex(8))
                        {
                            Rgst = str.ToHexUint();
                        }
                    }
                    else
                    {
                        try
                        {
                            Rgst = (UInt32)Int32.Parse(str);
                        }
                        catch
                        {
                            // Nothing to do.
                        }
                    }
                }
                return RgstValid;
            }

            public String ToRgstString(Boolean hex = true, String invalidStr = "")
            {
                if (RgstValid)
                {
                    if (hex)
                    {
                        return ((Int32)Rgst).ToHexString();
                    }
                    return ((Int32)Rgst).ToString();
                }
                return invalidStr;
            }

            public abstract String ToValueString(String invalidStr);
            public abstract Boolean SetValueString(String str);
        }
        /// <summary>
        /// Value text for unsigned 32-bit values; UInt32Fmt then copies the number into the
        /// register.
        /// </summary>
        public abstract class UInt32Data: U32Data<UInt32>
        {
            public override Boolean SetValueString(String str)
            {
                Clear();
                if (str != "")
                {
                    try
                    {
                        Value = UInt32.Parse(str);
                    }
                    catch
                    {
                        // Nothing to do.
                    }
                }
                return ValueValid;
            }

            public override String ToValueString(String invalidStr = "")
            {
                if (ValueValid)
                {
                    return Value.ToString();
                }
                return invalidStr;
            }
        }
        /// <summary>
        /// Value text for signed 32-bit values; SInt32Fmt keeps their bit pattern in the unsigned
        /// register.
        /// </summary>
        public abstract class SInt32Data: S32Data<Int32>
        {
            public override Boolean SetValueString(String str)
            {
                Clear();
                if (str != "")
                {
                    try
                    {
                        Value = Int32.Parse(str);
                    }
                    catch
                    {
                        // Nothing to do.
                    }
                }
                return ValueValid;
            }

            public override String ToValueString(String invalidStr = "")
            {
                if (ValueValid)
                {
                    return Value.ToString();
                }
                return invalidStr;
            }
        }
        /// <summary>
        /// Double value text for UQ32Fmt. Parsing follows the current culture, and a rejected or
        /// ignored assignment leaves ValueValid false.
        /// </summary>
        public abstract class UDouble32Data: U32Data<Double>
        {
            public override Boolean SetValueString(String str)
            {
                Clear();
                if (str != "")
                {
                    try
                    {
                        Value = Double.Parse(str);
                    }
                    catch
                    {
                        // Nothing to do.
                    }
                }
                return ValueValid;
            }

            public override String ToValueString(String invalidStr = "")
            {
                if (ValueValid)
                {
                    return Value.ToString();
                }
                return invalidStr;
            }
        }
        /// <summary>
        /// Double value text for SQ32Fmt, with the same parsing and clearing rules as
        /// UDouble32Data.
        /// </summary>
        public abstract class SDouble32Data: S32Data<Double>
        {
            public override Boolean SetValueString(String str)
            {
                Clear();
                if (str != "")
                {
                    try
                    {
                        Value = Double.Parse(str);
                    }
                    catch
                    {
                        // Nothing to do.
                    }
                }
                return ValueValid;
            }

            public override String ToValueString(String invalidStr = "")
            {
                if (ValueValid)
                {
                    return Value.ToString();
                }
                return invalidStr;
            }
        }
        #region 型式の定義
        /// <summary>
        /// Register and value hold the same number, and each setter writes both fields, so the pair
        /// is valid on both sides or on neither.
        /// </summary>
        public class UInt16Fmt: UInt16Data
        {
            public override UInt16 Rgst
            {
                get
                {
                    if (_rgst == null)
                    {
                        return 0;
                    }
                    return (UInt16)_rgst;
                }
                set
                {
                    _rgst = value;
                    _value = value;
                }
            }
            public override UInt16 Value
            {
                get
                {
                    if (_value == null)
                    {
                        return 0;
                    }
                    return (UInt16)_value;
                }
                set
                {
                    _value = value;
                    _rgst = value;
                }
            }
        }
        /// <summary>
        /// Both sides share one bit pattern, read as unsigned for the register and signed for the
        /// value: setting Rgst to 0x8000 gives Value -32768, and setting Value to -1 gives Rgst
        /// 0xFFFF.
        /// </summary>
        public class SInt16Fmt: SInt16Data
        {
            public override UInt16 Rgst 
            { 
                get
                {
                    if (_rgst == null)
                    {
                        return 0;
                    }
                    return (UInt16)_rgst;
                }
                set
                {
                    _rgst = value;
                    _value = (Int16)value;
                }
            }

            public override Int16 Value 
            { 
                get
                {
                    if (_value == null)
                    {
                        return 0;
                    }
                    return (Int16)_value;
                }
                set
                {
                    _value = value;
                    _rgst = (UInt16)value;

                }
            }

        }
        /// <summary>
        /// 32-bit form of UInt16Fmt: each setter copies the number into the other field.
        /// </summary>
        public class UInt32Fmt: UInt32Data
        {
            public override UInt32 Rgst 
            { 
                get
                {
                    if (_rgst == null)
                    {
                        return 0;
                    }
                    return (UInt32)_rgst;
                }
                set
                {
                    _rgst = value;
                    _value = value;
                }
            }
            public override UInt32 Value 
            { 
                get
                {
                    if (_value == null)
                    {
                        return 0;
                    }
                    return (UInt32)_value;
                }
                set
                {
                    _value = value;
                    _rgst = value;
                }
            }
        }
        /// <summary>
        /// 32-bit form of SInt16Fmt: Rgst 0xFFFFFFFF reads as Value -1, and Value -2147483648
        /// stores Rgst 0x80000000.
        /// </summary>
        public class SInt32Fmt : SInt32Data
        {
            public override UInt32 Rgst
            {
                get
                {
                    if (_rgst == null)
                    {
                        return 0;
                    }
                    return (UInt32)_rgst;
                }
                set
                {
                    _rgst = value;
                    _value = (Int32)value;
                }
            }

            public override Int32 Value
            {
                get
                {
                    if (_value == null)
                    {
                        return 0;
                    }
                    return (Int32)_value;
                }
                set
                {
                    _value = value;
                    _rgst = (UInt32)value;

                }
            }
        }
        /// <summary>
        /// Signed Q format on a 16-bit register: the register is read as Int16 and turned into a
        /// Double by QFmt using Qnum, CoefA and CoefB. The register is the stored source. A
        /// coefficient change recomputes Value from it without touching the register, while writing
        /// Value computes a new register.
        /// </summary>
        public class SQ16Fmt : SDouble16Data, IQData
        {
            /// <summary>
            /// Created in the constructor and never replaced, so the coefficients survive Clear.
            /// </summary>
            private QData _qData;
            public Boolean CoefValid 
            { 
                get
                {
                    return _qData.CoefValid;
                }
            }
            /// <summary>
            /// Each coefficient setter recomputes Value at once, so a change takes effect without
            /// rewriting the register.
            /// </summary>
            public UInt16 Qnum 
            { 
                get
                {
                    return _qData.Qnum;
                }
                set
                {
                    _qData.Qnum = value;
                    UpdateValue();
                }
            }
            public Double CoefA 
            { 
                get
                {
                    return _qData.CoefA;
                }
                set
                {
                    _qData.CoefA = value;
                    UpdateValue();
                }
            }
            public Double CoefB 
            { 
                get
                {
                    return _qData.CoefB;
                }
                set
                {
                    _qData.CoefB = value;
                    UpdateValue();
                }
            }

            /// <summary>
            /// qNum has no default, so passing null leaves CoefValid false until Qnum is set; CoefA
            /// and CoefB default to 1.0 and 0.0.
            /// </summary>
            public SQ16Fmt(Nullable<UInt16> qNum, Nullable<Double> coefA = 1.0, Nullable<Double> coefB = 0.0)
            {
                _qData = new QData(qNum, coefA, coefB);
            }
            /// <summary>
            /// Removing any coefficient makes CoefValid false, so UpdateValue nulls the value while
            /// the register stays set.
            /// </summary>
            public void ClearCoefA()
            {
                _qData.ClearCoefA();
                UpdateValue();
            }

            public void ClearCoefB()
            {
                _qData.ClearCoefB();
                UpdateValue();
            }

            public void ClearQnum()
            {
                _qData.ClearQnum();
                UpdateValue();
            }

            public override UInt16 Rgst 
            { 
                get
                {
                    if (_rgst == null)
                    {
                        return 0;
                    }
                    return (UInt16)_rgst;
                }
                // The register is stored first and UpdateValue then brings the value side into
                // step with it, or sets it to null when the coefficients are incomplete.
                set
                {
                    _rgst = value;
                    UpdateValue();
                }
            }
            public override Double Value 
            { 
                get
                {
                    if (_value == null)
                    {
                        return 0.0;
                    }
                    return (Double)_value;
                }
                // Without complete coefficients the assignment is ignored, and both fields keep
                // their previous contents. Otherwise the register is computed first and the value
                // is stored only after that succeeds; if QFmt throws, Clear empties both fields so
                // they never disagree.
                set
                {
                    if(_qData.CoefValid)
                    {
                        try
                        {
                            // The result is cast to UInt16 for storage, and UpdateValue reads the
                            // word back as Int16. _value keeps the caller's number, not one
                            // recomputed from the new register.
                            _rgst = (UInt16)QFmt.CalValueToQint16(value, _qData.Qnum, _qData.CoefA, _qData.CoefB);
                            _value = value;
                        }
                        catch
                        {
                            Clear();
                        }
                    }
                }
            }
            /// <summary>
            /// Runs after every register or coefficient change and passes ROUND_VALUE to QFmt
            /// unchanged.
            /// </summary>
            private void UpdateValue()
            {
                if (_rgst != null && _qData.CoefValid)
                {
                    _value = QFmt.CalQint16ToValue((Int16)_rgst, _qData.Qnum, _qData.CoefA, _qData.CoefB, ROUND_VALUE);
                }
                else
                {
                    _value = null;
                }
            }
        }
        /// <summary>
        /// Unsigned Q format on a 16-bit register: it follows the same rules as SQ16Fmt, but the
        /// register is read as UInt16 and converted with the unsigned QFmt functions.
        /// </summary>
        public class UQ16Fmt:UDouble16Data, IQData
        {
            private QData _qData;
            public Boolean CoefValid 
            { 
                get
                {
                    return _qData.CoefValid;
                }
            }
            public UInt16 Qnum 
            { 
                get
                {
                    return _qData.Qnum;
                }
                set
                {
                    _qData.Qnum = value;
                    UpdateValue();
                }
            }

            public Double CoefA 
            { 
                get
                {
                    return _qData.CoefA;
                }
                set
                {
                    _qData.CoefA = value;
                    UpdateValue();
                }
            }

            public Double CoefB 
            { 
                get
                {
                    return _qData.CoefB;
                }
                set
                {
                    _qData.CoefB = value;
                    UpdateValue();
                }
            }

            /// <summary>
            /// As in SQ16Fmt, a null qNum leaves the format unable to convert until Qnum is set.
            /// </summary>
            public UQ16Fmt(Nullable<UInt16> qNum, Nullable<Double> coefA = 1.0, Nullable<Double> coefB = 0.0)
            {
                _qData = new QData(qNum, coefA, coefB);
            }

            public void ClearCoefA()
            {
                _qData.ClearCoefA();
                UpdateValue();
            }

            public void ClearCoefB()
            {
                _qData.ClearCoefB();
                UpdateValue();
            }

            public void ClearQnum()
            {
                _qData.ClearQnum();
                UpdateValue();
            }

            public override UInt16 Rgst 
            { 
                get
                {
                    if (_rgst == null)
                    {
                        return 0;
                    }
                    return (UInt16)_rgst;
                }
                set
                {
                    _rgst = value;
                    UpdateValue();
                }
            }
            public override Double Value 
            { 
                get
                {
                    if (_value == null)
                    {
                        return 0;
                    }
                    return (Double)_value;
                }
                // Ignored without complete coefficients; if QFmt throws, both fields are cleared
                // rather than left partly set.
                set
                {
                    if(_qData.CoefValid)
                    {
                        try
                        {
                            _rgst = QFmt.CalValueToQuint16(value, _qData.Qnum, _qData.CoefA, _qData.CoefB);
                            _value = value;
                        }
                        catch
                        {
                            Clear();
                        }
                    }
                }
            }
            /// <summary>
            /// Recomputes the value from the unsigned register whenever the register or a
            /// coefficient changes, and nulls it otherwise.
            /// </summary>
            private void UpdateValue()
            {
                if (_rgst != null && _qData.CoefValid)
                {
                    _value = QFmt.CalQuint16ToValue((UInt16)_rgst, _qData.Qnum, _qData.CoefA, _qData.CoefB, ROUND_VALUE);
                }
                else
                {
                    _value = null;
                }
            }
        }
        /// <summary>
        /// Signed Q format on a 32-bit register: the stored word is read as Int32 for QFmt, and a
        /// value written through Value is converted back and kept as unsigned bits.
        /// </summary>
        public class SQ32Fmt : SDouble32Data, IQData
        {
            private QData _qData;
            public Boolean CoefValid 
            { 
                get
                {
                    return _qData.CoefValid;
                }
            }

            public UInt16 Qnum 
            { 
                get
                {
                    return _qData.Qnum;
                }
                set
                {
                    _qData.Qnum = value;
                    UpdateValue();
                }
            }

            public Double CoefA 
            { 
                get
                {
                    return _qData.CoefA;
                }
                set
                {
                    _qData.CoefA = value;
                    UpdateValue();
                }
            }

            public Double CoefB 
            { 
                get
                {
                    return _qData.CoefB;
                }
                set
                {
                    _qData.CoefB = value;
                    UpdateValue();
                }
            }

            public SQ32Fmt(Nullable<UInt16> qNum, Nullable<Double> coefA = 1.0, Nullable<Double> coefB = 0.0)
            {
                _qData = new QData(qNum, coefA, coefB);
            }

            public void ClearCoefA()
            {
                _qData.ClearCoefA();
                UpdateValue();
            }

            public void ClearCoefB()
            {
                _qData.ClearCoefB();
                UpdateValue();
            }

            public void ClearQnum()
            {
                _qData.ClearQnum();
                UpdateValue();
            }

            public override UInt32 Rgst 
            { 
                get
                {
                    if (_rgst == null)
                    {
                        return 0;
                    }
                    return (UInt32)_rgst;
                }
                // Any 32-bit word is accepted; whether it maps to a value depends only on
                // CoefValid.
                set
                {
                    _rgst = value;
                    UpdateValue();
                }
            }
            public override Double Value 
            { 
                get
                {
                    if (_value == null)
                    {
                        return 0;
                    }
                    return (Double)_value;
                }
                set
                {
                    // As in the 16-bit forms, incomplete coefficients write nothing.
                    if(_qData.CoefValid)
                    {
                        try
                        {
                            // As in SQ16Fmt, the result is cast to UInt32 for storage and read
                            // back as Int32 in UpdateValue.
                            _rgst = (UInt32)QFmt.CalValueToQint32(value, _qData.Qnum, _qData.CoefA, _qData.CoefB);
                            _value = value;
                        }
                        catch
                        {
                            Clear();
                        }
                    }
                }
            }
            private void UpdateValue()
            {
                if (_rgst != null && _qData.CoefValid)
                {
                    _value = QFmt.CalQint32ToValue((Int32)_rgst, _qData.Qnum, _qData.CoefA, _qData.CoefB, ROUND_VALUE);
                }
                else
                {
                    _value = null;
                }
            }
        }
        /// <summary>
        /// Unsigned Q format on a 32-bit register, converted with the unsigned 32-bit QFmt
        /// functions.
        /// </summary>
        public class UQ32Fmt:UDouble32Data, IQData
        {
            private QData _qData;
            public Boolean CoefValid 
            { 
                get
                {
                    return _qData.CoefValid;
                }
            }
            public UInt16 Qnum 
            { 
                get
                {
                    return _qData.Qnum;
                }
                set
                {
                    _qData.Qnum = value;
                    UpdateValue();
                }
            }
            public Double CoefA 
            { 
                get
                {
                    return _qData.CoefA;
                }
                set
                {
                    _qData.CoefA = value;
                    UpdateValue();
                }
            }

            public Double CoefB 
            { 
                get
                {
                    return _qData.CoefB;
                }
                set
                {
                    _qData.CoefB = value;
                    UpdateValue();
                }
            }
            public UQ32Fmt(Nullable<UInt16> qNum, Nullable<Double> coefA = 1.0, Nullable<Double> coefB = 0.0)
            {
                _qData = new QData(qNum, coefA, coefB);
            }

            public void ClearCoefA()
            {
                _qData.ClearCoefA();
                UpdateValue();
            }

            public void ClearCoefB()
            {
                _qData.ClearCoefB();
                UpdateValue();
            }

            public void ClearQnum()
            {
                _qData.ClearQnum();
                UpdateValue();
            }

            public override UInt32 Rgst 
            { 
                get
                {
                    if (_rgst == null)
                    {
                        return 0;
                    }
                    return (UInt32)_rgst;
                }
                set
                {
                    _rgst = value;
                    UpdateValue();
                }
            }
            public override Double Value 
            { 
                get
                {
                    if (_value == null)
                    {
                        return 0;
                    }
                    return (Double)_value;
                }
                set
                {
                    // Follows the same rules as the other Q formats: ignored without coefficients,
                    // and both fields cleared if QFmt throws.
                    if(_qData.CoefValid)
                    {
                        try
                        {
                            _rgst = QFmt.CalValueToQuint32(value, _qData.Qnum, _qData.CoefA, _qData.CoefB);
                            _value = value;
                        }
                        catch
                        {
                            Clear();
                        }
                    }
                }
            }
            private void UpdateValue()
            {
                if (_rgst != null && _qData.CoefValid)
                {
                    _value = QFmt.CalQuint32ToValue((UInt32)_rgst, _qData.Qnum, _qData.CoefA, _qData.CoefB, ROUND_VALUE);
                }
                else
                {
                    _value = null;
                }
            }
        }
        /// <summary>
        /// Text and index contract for formats whose value side is a zero-based index; SetIndex and
        /// ToIndex take the place of the value-string members of IDataAccessor.
        /// </summary>
        public interface IIndexAccessor
        {
            String ToRgstString(Boolean hex = true, String invalidStr = "");
            Boolean SetRgstString(String str, Boolean hex = true);
            Int32 ToIndex();
            Boolean SetIndex(Int32 index);
            Boolean RgstValid { get; }
            Boolean ValueValid { get; }
            void Clear();
        }
        /// <summary>
        /// Register text handling matches U16Data, while the value side is an Int32 index.
        /// </summary>
        public abstract class UIndex16Data: Data<UInt16, Int32>, IIndexAccessor
        {
            public String ToRgstString(Boolean hex = true, String invalidStr = "")
            {
                if (RgstValid)
                {
                    if (hex)
                    {
                        return Rgst.ToHexString();
                    }
                    return Rgst.ToString();
                }
                return invalidStr;
            }

            public Boolean SetRgstString(String str, Boolean hex = true)
            {
                Clear();
                if (str != "")
                {
                    if (hex)
                    {
                        if (str.IsHex(4))
                        {
                            Rgst = str.ToHexUshort();
                        }
                    }
                    else
                    {
                        try
                        {
                            Rgst = UInt16.Parse(str);
                        }
                        catch
                        {
                            // Nothing to do.
                        }
                    }
                }
                return RgstValid;
            }

            /// <summary>
            /// Returns whether the index was accepted. With UIndex16Fmt, an out-of-range index
            /// clears both sides, so false also means the register was dropped.
            /// </summary>
            public Boolean SetIndex(Int32 index)
            {
                Value = index;
                return ValueValid;
            }

            /// <summary>
            /// Returns -1 when no valid index exists, the same as UIndex16Fmt's Value getter, so -1
            /// is never a real index.
            /// </summary>
            public Int32 ToIndex()
            {
                if (ValueValid)
                {
                    return Value;
                }
                return -1;
            }
        }
        /// <summary>
        /// Maps register words _min.._max onto indexes 0.._max-_min. With min 10 and max 13,
        /// register 12 gives index 2 and index 3 gives register 13.
        /// </summary>
        public class UIndex16Fmt: UIndex16Data
        {
            readonly UInt16 _min;
            readonly UInt16 _max;
            public override UInt16 Rgst
            {
                get
                {
                    if (_rgst == null)
                    {
                        return 0;
                    }
                    return (UInt16)_rgst;
                }
                set
                {
                    // A register outside the range is still stored, so RgstValid can be true while
                    // ValueValid is false: with min 10 and max 13, Rgst 14 keeps 14 and nulls the
                    // index.
                    if (_min <= value && value <= _max)
                    {
                        _value = value - _min;
                    }
                    else
                    {
                        _value = null;
                    }
                    _rgst = value;
                }
            }

            public override int Value
            {
                get
                {
                    if (_value == null)
                    {
                        return -1;
                    }
                    return (Int32)_value;
                }
                set
                {
                    // Unlike the register setter, an out-of-range index clears both fields. _max -
                    // _min is computed as Int32, so if min exceeds max the range is empty and no
                    // index or register maps to a value.
                    if (0 <= value && value <= (_max - _min))
                    {
                        _value = value;
                        // Here value + _min is at most _max, so the cast to UInt16 cannot wrap.
                        _rgst = (UInt16)(value + _min);
                    }
                    else
                    {
                        _rgst = null;
                        _value = null;
                    }
                }
            }
            /// <summary>
            /// The bounds are fixed for the object's lifetime, and both are inclusive.
            /// </summary>
            public UIndex16Fmt(UInt16 min, UInt16 max)
            {
                _min = min;
                _max = max;
            }
        }
        /// <summary>
        /// Reads single bits of a UInt16Fmt register. An unset register reads as 0, so every bit
        /// reports false.
        /// </summary>
        public class Bit16Fmt: UInt16Fmt
        {
            public Boolean Bit(Int32 index)
            {
                // Index 0 is the least significant bit. C# masks an int shift count to its low
                // five bits, so indexes 16 to 31 give false for a 16-bit word and index 32 tests
                // bit 0 again.
                return (Rgst & (1 << index)) != 0;
            }
        }
        /// <summary>
        /// 32-bit form of Bit16Fmt.
        /// </summary>
        public class Bit32Fmt: UInt32Fmt
        {
            public Boolean Bit(Int32 index)
            {
                // Rgst and the int mask are both widened to long, so index 31, whose mask is
                // negative as an int, still tests the top bit correctly.
                return (Rgst & (1 << index)) != 0;
            }
        }
        #endregion

        /// <summary>
        /// Text-only contract of every 16- and 32-bit number format, reached through I16Data and
        /// I32Data, so a caller can read and edit any of them as strings.
        /// </summary>
        public interface IDataAccessor
        {
            String ToRgstString(Boolean hex = true, String invalidStr = "");
            Boolean SetRgstString(String str, Boolean hex = true);
            String ToValueString(String invalidStr = "");
            Boolean SetValueString(String str);
            Boolean RgstValid { get; }
            Boolean ValueValid { get; }
            void Clear();
        }
        /// <summary>
        /// Typed contract implemented by Data; RGST and VALUE are a format's register and value
        /// types.
        /// </summary>
        public interface IData<RGST, VALUE>
        {
            RGST Rgst { get; set; }
            VALUE Value { get; set; }
            Boolean RgstValid { get; }
            Boolean ValueValid { get; }
            void Clear();
        }

        /// <summary>
        /// Coefficient contract implemented by the four Q formats; each setter or clear there also
        /// recomputes the value from the register.
        /// </summary>
        public interface IQData
        {
            Double CoefA { get; set; }
            Double CoefB { get; set; }
            UInt16 Qnum { get; set; }
            Boolean CoefValid { get; }
            void ClearCoefA();
            void ClearCoefB();
            void ClearQnum();
        }
    }
}
