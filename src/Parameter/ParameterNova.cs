/*
 * Builds, for one device on a Modbus link, a request/response pair for every register it
 * exchanges, plus the shared values those responses decode into. The constructor binds each pair
 * to this object and a Reg. Responses reach the private measurement fields and _rated through
 * _parent, so a block read such as BasicInfo_R and a single read such as Vo_R update the same
 * objects. Each parse of a rated register refreshes _rated and then calls UpdateRatedValue. That
 * call pushes the rated voltage and current into the measurement scales and the two target-write
 * requests, and only then notifies rated observers. ExecForceDefault and ExecAutoSlaveId drive an
 * ICom through multi-step sequences that resend one write under changing serial settings or
 * addresses.
 */
using Communicator.Model;
using Communicator.Model.Message;
using Communicator.Model.Message.Pdu;
using Communicator.Util;
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Threading.Tasks;
using Io = Communicator.Model.Io;

namespace Communicator.Parameter
{
    /// <summary>
    /// Novaシリーズのパラメータクラス
    /// </summary>
    public class ParameterNova : Parameter
    {
        /// <summary>
        /// Observer signature. The three flags are the current IsValidRatedVoltage,
        /// IsValidRatedCurrent and IsValidRatedWattage values. UpdateRatedValue passes them after
        /// every rated-register parse, whether that parse succeeded or failed.
        /// </summary>
        public delegate void RatedChanged(object sender, bool voltage, bool current, bool wattage);
        /// <summary>
        /// Multicast observer chain. It stays null while no handler is registered, which is why
        /// UpdateRatedValue invokes it through ?.Invoke.
        /// </summary>
        private RatedChanged _ratedChanged;

        /// <summary>
        /// ハンドラを追加する。追加順にOnRatedChangedでコールされます。
        /// </summary>
        /// <param name="handler"></param>
        public void AddRatedObserver(RatedChanged handler)
        {
            // Delegate combination appends to the invocation list, so a handler added twice is
            // called twice for each notification.
            _ratedChanged += handler;
        }

        /// <summary>
        /// ハンドラを削除する。
        /// </summary>
        /// <param name="handler"></param>
        public void RemoveRatedObserver(RatedChanged handler)
        {
            // Delegate removal takes out the last matching occurrence. A handler that was never
            // added leaves the chain unchanged, and removing the only remaining handler sets the
            // field back to null.
            _ratedChanged -= handler;
        }
        #region Control Disignate
        /// <summary>
        /// すべての値のスケール
        /// </summary>
        private const double COMMON_SCALE = 4000.0;
        /// <summary>
        /// チャタリングqカウントの最大値(ms)
        /// </summary>
        public const int CHATTER_MAX_MS = 100;
        /// <summary>
        /// RiseTimeインデックスの最大値
        /// </summary>
        public const ushort RISETIME_INDEX_MAX = 15;
        /// <summary>
        /// スレーブアドレスの最小。１は自アドレスとは応答不可の扱い。
        /// </summary>
        public const byte SLAVEAADR_MIN = 1;
        /// <summary>
        /// スレーブアドレス最大。248以上は予約済み。
        /// </summary>
        public const byte SLAVEADDR_MAX = 247;
        /// <summary>
        /// オートスレーブアドレスの最小。
        /// </summary>
        public const byte AUTOSLAVEAADR_MIN = 2;
        /// <summary>
        /// オートスレーブアドレスでの、最大デバイス数
        /// </summary>
        public const byte AUTOSLAVEAADR_DEVICENUM_MAX = 246;
        /// <summary>
        /// アンサーバックレスディレイ(ms)の最短
        /// </summary>
        public const ushort RES_DELAY_MIN = 0;
        /// <summary>
        /// アンサーバックレスディレイ(ms)の最長
        /// </summary>
        public const ushort RES_DELAY_MAX = 99;
        /// <summary>
        /// 自動アドレスの開始アドレス
        /// </summary>
        public byte StartAdr { get; set; }
        /// <summary>
        /// 繰り返す数(機器数)
        /// </summary>
        public byte DeviceNum { get; set; }
        /// <summary>
        /// 定格電圧値が有効であれば真
        /// </summary>
        public bool IsValidRatedVoltage { get { return _rated.Voltage.ValueValid; } }
        /// <summary>
        /// 定格電流値が有効であれば真
        /// </summary>
        public bool IsValidRatedCurrent { get { return _rated.Current.ValueValid; } }
        /// <summary>
        /// 定格電力値が有効であれば真
        /// </summary>
        public bool IsValidRatedWattage { get { return _rated.Wattage.ValueValid; } }
        /// <summary>
        /// 定格情報のインターフェイス
        /// </summary>
        public interface IRatedInfo
        {
            /// <summary>
            /// 定格電圧
            /// </summary>
            ValueNova.UNova32Fmt Voltage { get; }
            /// <summary>
            /// 定格電流
            /// </summary>
            ValueNova.UNova32Fmt Current { get; }
            /// <summary>
            /// 定格電力
            /// </summary>
            ValueNova.UNova32Fmt Wattage { get; }
        }
        /// <summary>
        /// 定格値更新該当レジスタの定格値を更新する。
        /// </summary>
        /// <param name="rated"></param>
        private void UpdateRatedValue(IRatedInfo rated)
        {
            // Order matters here. The shared measurement scales and the two target-write requests
            // are rescaled first, so observers notified on the last line already see the new
            // coefficients. Vo_R, Io_R, TargetV_R and TargetI_R need no separate call: their
            // responses expose the same _vo, _io, _targetV and _targetI objects that BasicInfo_R's
            // response adjusts.
            BasicInfo_R.Response.UpdateRatedValue(rated);
            // This request takes only the voltage part of rated, and the next line takes only the
            // current part. Nothing is scaled by wattage, so a wattage change shows up only in the
            // observer flag.
            ComTargetCv_W.Request.UpdateRatedValue(rated);
            ComTargetCc_W.Request.UpdateRatedValue(rated);
            // The flags are read from _rated rather than from the argument. Every caller in this
            // class passes an IRatedInfo that views _rated, so the two always agree.
            _ratedChanged?.Invoke(this, IsValidRatedVoltage, IsValidRatedCurrent, IsValidRatedWattage);
        }
        #endregion
        #region Regiter
        /// <summary>
        /// Modbus Read(Input register)リクエスト
        /// </summary>
        /// <typeparam name="TResponse">レスポンスタイプパラメタ</typeparam>
        public class ReadInputReg<TResponse> : Pdu<ReqReadInputReg<ParameterNova>, TResponse> where TResponse : IResponse
        {
            /// <summary>
            /// Read-input pair whose response type is supplied by the caller. This lets a
            /// specialized ResReadInputReg_* class decode the register block into the shared
            /// values.
            /// </summary>
            public ReadInputReg(ParameterNova param, Reg reg)
            {
                // Request and response are built from the same param and reg, so both sides
                // address the same register block.
                this.Request = Generics.Construct<ReqReadInputReg<ParameterNova>, ParameterNova, Reg>(param, reg);
                this.Response = Generics.Construct<TResponse, ParameterNova, Reg>(param, reg);
            }
        }

        /// <summary>
        /// Modbus Read(Input register)リクエスト
        /// </summary>
        public class ReadInputReg : Pdu<ReqReadInputReg<ParameterNova>, ResReadInputReg<ParameterNova>>
        {
            /// <summary>
            /// Non-generic form, fixed to the base ResReadInputReg&lt;ParameterNova&gt; response,
            /// to which this class adds no decoding of its own.
            /// </summary>
            public ReadInputReg(ParameterNova param, Reg reg)
            {
                this.Request = Generics.Construct<ReqReadInputReg<ParameterNova>, ParameterNova, Reg>(param, reg);
                this.Response = Generics.Construct<ResReadInputReg<ParameterNova>, ParameterNova, Reg>(param, reg);
            }
        }
        /// <summary>
        /// Input Register (RO)
        /// </summary>
        public ReadInputReg<ResReadInputReg_BasicInfo> BasicInfo_R { get; }
        /// <summary>
        /// Status_R through DelayOcpsum_R decode one value each into the same private fields that
        /// BasicInfo_R fills. Whichever of the two reads ran last, successful or failed, determines
        /// what the shared object holds.
        /// </summary>
        public ReadInputReg<ResReadInputReg_Status> Status_R { get; }
        public ReadInputReg<ResReadInputReg_Warning> Warning_R { get; }
        public ReadInputReg<ResReadInputReg_Vo> Vo_R { get; }
        public ReadInputReg<ResReadInputReg_Io> Io_R { get; }
        public ReadInputReg<ResReadInputReg_Ta> Ta_R { get; }
        public ReadInputReg<ResReadInputReg_OutputTime> OutputTime_R { get; }
        public ReadInputReg<ResReadInputReg_ActiveTime> ActiveTime_R { get; }
        public ReadInputReg<ResReadInputReg_TargetV> TargetV_R { get; }
        public ReadInputReg<ResReadInputReg_TargetI> TargetI_R { get; }
        public ReadInputReg<ResReadInputReg_CapLifeTime> CapLifeTime_R { get; }
        public ReadInputReg<ResReadInputReg_FanLifeTime> FanLifeTime_R { get; }
        public ReadInputReg<ResReadInputReg_Vaux> Vaux_R { get; }
        public ReadInputReg<ResReadInputReg_DelayOcpsum> DelayOcpsum_R { get; }
        public ReadInputReg<ResReadInputReg_ModelName> ModelName_R { get; }
        public ReadInputReg<ResReadInputReg_Serial> Serial_R { get; }
        public ReadInputReg<ResReadInputReg_Lot> Lot_R { get; }
        /// <summary>
        /// RatedInfo_R, RatedV_R, RatedI_R and RatedW_R all write into the single _rated object.
        /// Each of their parses ends with UpdateRatedValue, so scaling and observers follow
        /// whichever rated read ran last.
        /// </summary>
        public ReadInputReg<ResReadInputReg_RatedInfo> RatedInfo_R { get; }
        public ReadInputReg<ResReadInputReg_RatedV> RatedV_R { get; }
        public ReadInputReg<ResReadInputReg_RatedI> RatedI_R { get; }
        public ReadInputReg<ResReadInputReg_RatedW> RatedW_R { get; }
        /// <summary>
        /// The system version is kept on the response object itself as a SystemVerFmt, not in a
        /// shared field, so it is read through SystemVer_R.Response.
        /// </summary>
        public ReadInputReg<ResReadInputReg_SystemVer> SystemVer_R { get; }
        public ReadInputReg<ResReadInputReg_LogAlarmLight> LogAlarmLight_R { get; }
        public ReadInputReg<ResReadInputReg_LogAlarmLight> LogAlarmHeavy_R { get; }

        /// <summary>
        /// Modbus Read(Hold register)リクエスト
        /// </summary>
        /// <typeparam name="TResponse">レスポンスタイプパラメタ</typeparam>
        public class ReadHoldReg<TResponse> : Pdu<ReqReadHoldReg<ParameterNova>, TResponse> where TResponse : IResponse
        {
            /// <summary>
            /// Hold-register read pair that also takes a response type parameter, although every
            /// hold read declared below uses the non-generic form.
            /// </summary>
            public ReadHoldReg(ParameterNova param, Reg reg)
            {
                this.Request = Generics.Construct<ReqReadHoldReg<ParameterNova>, ParameterNova, Reg>(param, reg);
                this.Response = Generics.Construct<TResponse, ParameterNova, Reg>(param, reg);
            }
        }
        /// <summary>
        /// Modbus Read(Hold register)リクエスト
        /// </summary>
        public class ReadHoldReg : Pdu<ReqReadHoldReg<ParameterNova>, ResReadHoldReg<ParameterNova>>
        {
            public ReadHoldReg(ParameterNova param, Reg reg)
            {
                this.Request = Generics.Construct<ReqReadHoldReg<ParameterNova>, ParameterNova, Reg>(param, reg);
                this.Response = Generics.Construct<ResReadHoldReg<ParameterNova>, ParameterNova, Reg>(param, reg);
            }
        }
        /// <summary>
        /// Hold Register (RW)
        /// </summary>
        public ReadHoldReg RcOn_R { get; }
        /// <summary>
        /// None of the hold-register reads below has a decoding class in this file, so their
        /// results stay in the base ResReadHoldReg response, apart from the shared measurement and
        /// rated state.
        /// </summary>
        public ReadHoldReg RcConfig_R { get; }
        public ReadHoldReg RcSource_R { get; }
        public ReadHoldReg ComCntSave_R { get; }
        public ReadHoldReg ChatteringCount_R { get; }
        public ReadHoldReg RcInvLogic_R { get; }
        public ReadHoldReg TargetSource_R { get; }
        public ReadHoldReg TargetCvSource_R { get; }
        public ReadHoldReg TargetCcSource_R { get; }
        public ReadHoldReg ComTarget_R { get; }
        public ReadHoldReg ComTargetCv_R { get; }
        public ReadHoldReg ComTargetCc_R { get; }
        public ReadHoldReg SlewRateRise_R { get; }
        public ReadHoldReg SlewRateRiseVo_R { get; }
        public ReadHoldReg SlewRateRiseIo_R { get; }
        public ReadHoldReg SlewRateRsp_R { get; }
        public ReadHoldReg SlewRateRspVo_R { get; }
        public ReadHoldReg SlewRateRspIo_R { get; }
        public ReadHoldReg ProtectMode_R { get; }
        public ReadHoldReg ProtectModeOvp_R { get; }
        public ReadHoldReg ProtectModeOcp_R { get; }
        public ReadHoldReg PfMode_R { get; }
        public ReadHoldReg CvPfMode_R { get; }
        public ReadHoldReg CcPfMode_R { get; }
        public ReadHoldReg PfCount_R { get; }
        public ReadHoldReg CvPfThresh_R { get; }
        public ReadHoldReg CvPfTrackingThresh_R { get; }
        public ReadHoldReg CvPfFixThresh_R { get; }
        public ReadHoldReg CcPfThresh_R { get; }
        public ReadHoldReg CcPfTrackingThresh_R { get; }
        public ReadHoldReg CcPfFixThresh_R { get; }
        public ReadHoldReg PfHysteresis_R { get; }
        public ReadHoldReg CvPfHysteresis_R { get; }
        public ReadHoldReg CcPfHysteresis_R { get; }
        public ReadHoldReg UnvslSelect_R { get; }
        public ReadHoldReg UnvslSelect1_R { get; }
        public ReadHoldReg UnvslSelect2_R { get; }
        public ReadHoldReg UnvslOutput_R { get; }
        public ReadHoldReg UnvslOutput1_R { get; }
        public ReadHoldReg UnvslOutput2_R { get; }
        public ReadHoldReg ModbusConfig_R { get; }
        public ReadHoldReg SlaveAddr_R { get; }
        public ReadHoldReg BaudRate_R { get; }
        public ReadHoldReg Parity_R { get; }
        public ReadHoldReg ResDelay_R { get; }
        public ReadHoldReg ScratchPad1_R { get; }
        public ReadHoldReg ScratchPad2_R { get; }
        /// <summary>
        /// Write Single Register(Hold)リクエスト
        /// </summary>
        /// <typeparam name="TRequest">送信する</typeparam>
        public class WriteSingleReg<TRequest> : Pdu<TRequest, ResPresetSingleReg<ParameterNova>> where TRequest : IRequest
        {
            /// <summary>
            /// Single-register write pair whose request type carries the value to send. Unlike the
            /// read pairs and the multi-register write pair, its response is built from param
            /// alone, without reg.
            /// </summary>
            public WriteSingleReg(ParameterNova param, Reg reg)
            {
                this.Request = Generics.Construct<TRequest, ParameterNova, Reg>(param, reg);
                this.Response = Generics.Construct<ResPresetSingleReg<ParameterNova>, ParameterNova>(param);
            }
        }
        /// <summary>
        /// Write Single Register(Hold)リクエスト
        /// </summary>
        public class WriteSingleReg : Pdu<ReqPresetSingleReg<ParameterNova>, ResPresetSingleReg<ParameterNova>>
        {
            /// <summary>
            /// Non-generic form using the base ReqPresetSingleReg request, which has no typed value
            /// field in this class.
            /// </summary>
            public WriteSingleReg(ParameterNova param, Reg reg)
            {
                this.Request = Generics.Construct<ReqPresetSingleReg<ParameterNova>, ParameterNova, Reg>(param, reg);
                this.Response = Generics.Construct<ResPresetSingleReg<ParameterNova>, ParameterNova>(param);
            }
        }
        /// <summary>
        /// Hold Register (RW)
        /// </summary>
        public WriteSingleReg<ReqWriteSingleReg_RCOn> RcOn_W { get; }
        public WriteSingleReg<ReqWriteSingleReg_RCSource> RcSource_W { get; }
        public WriteSingleReg<ReqWriteSingleReg_ComCNTSave> ComCntSave_W { get; }
        /// <summary>
        /// ChatteringCount_W and the other writes below each pair a typed request with a register.
        /// The value is set on the request's format object before sending, and each Serialize
        /// override copies it into Data.
        /// </summary>
        public WriteSingleReg<ReqWriteSingleReg_ChatteringCount> ChatteringCount_W { get; }
        public WriteSingleReg<ReqWriteSingleReg_RCInverseLogic> RcInvLogic_W { get; }
        public WriteSingleReg<ReqWriteSingleReg_TargetCvSource> TargetCvSource_W { get; }
        public WriteSingleReg<ReqWriteSingleReg_TargetCcSource> TargetCcSource_W { get; }
        /// <summary>
        /// UpdateRatedValue rescales these two requests whenever a rated register is parsed,
        /// reaching them through these properties. Their Param coefficients therefore follow the
        /// most recent rated read.
        /// </summary>
        public WriteSingleReg<ReqWriteSingleReg_ComTargetCv> ComTargetCv_W { get; }
        public WriteSingleReg<ReqWriteSingleReg_ComTargetCc> ComTargetCc_W { get; }
        public WriteSingleReg AdjustableOVPth_W { get; }
        public WriteSingleReg AdjustableOCPth_W { get; }
        /// <summary>
        /// One RiseTime request type serves four registers. Each instance has its own RiseTime
        /// index object, so setting one leaves the others unchanged.
        /// </summary>
        public WriteSingleReg<ReqWriteSingleReg_RiseTime> SlewRateRiseVo_W { get; }
        public WriteSingleReg<ReqWriteSingleReg_RiseTime> SlewRateRiseIo_W { get; }
        public WriteSingleReg<ReqWriteSingleReg_RiseTime> SlewRateRspVo_W { get; }
        public WriteSingleReg<ReqWriteSingleReg_RiseTime> SlewRateRspIo_W { get; }
        public WriteSingleReg<ReqWriteSingleReg_PfMode> CvPfMode_W { get; }
        public WriteSingleReg<ReqWriteSingleReg_PfMode> CcPfMode_W { get; }
        /// <summary>
        /// The four threshold writes share the request type but not the instance, so each keeps its
        /// own Thresh value.
        /// </summary>
        public WriteSingleReg<ReqWriteSingleReg_PfThresh> CvPfTrackingThresh_W { get; }
        public WriteSingleReg<ReqWriteSingleReg_PfThresh> CvPfFixThresh_W { get; }
        public WriteSingleReg<ReqWriteSingleReg_PfThresh> CcPfTrackingThresh_W { get; }
        public WriteSingleReg<ReqWriteSingleReg_PfThresh> CcPfFixThresh_W { get; }
        public WriteSingleReg<ReqWriteSingleReg_IntU16> PfCount_W { get; }
        public WriteSingleReg<ReqWriteSingleReg_PfHysteresis> CvPfHysteresis_W { get; }
        public WriteSingleReg<ReqWriteSingleReg_PfHysteresis> CcPfHysteresis_W { get; }
        public WriteSingleReg<ReqWriteSingleReg_UnvslSelect> UnvslSelect1_W { get; }
        public WriteSingleReg<ReqWriteSingleReg_UnvslSelect> UnvslSelect2_W { get; }
        public WriteSingleReg<ReqWriteSingleReg_UnvslOutput> UnvslOutput1_W { get; }
        public WriteSingleReg<ReqWriteSingleReg_UnvslOutput> UnvslOutput2_W { get; }
        /// <summary>
        /// ExecForceDefault sends ComDefault_W once for every rate and framing combination it
        /// tries.
        /// </summary>
        public WriteSingleReg<ReqWriteSingleReg_ForceDefault> ComDefault_W { get; }
        /// <summary>
        /// AutoSlave_W and SlaveAddr_W share the request type and its 1 to 247 address range but
        /// target different registers. ExecAutoSlaveId sends only through AutoSlave_W.
        /// </summary>
        public WriteSingleReg<ReqWriteSingleReg_SlaveAddr> AutoSlave_W { get; }
        public WriteSingleReg<ReqWriteSingleReg_SlaveAddr> SlaveAddr_W { get; }
        public WriteSingleReg<ReqWriteSingleReg_BaudRate> BaudRate_W { get; }
        public WriteSingleReg<ReqWriteSingleReg_Parity> Parity_W { get; }
        public WriteSingleReg<ReqWriteSingleReg_ResDelay> ResDelay_W { get; }
        public WriteSingleReg<ReqWriteSingleReg_ProtectionModeUser> ProtectModeOvp_W { get; }
        public WriteSingleReg<ReqWriteSingleReg_ProtectionModeUser> ProtectModeOcp_W { get; }
        /// <summary>
        /// FactoryReset_W, LogIndexReset_W and ComDefault_W each serialize the constant 1. No value
        /// has to be set on them before sending.
        /// </summary>
        public WriteSingleReg<ReqWriteSingleReg_FactoryReset> FactoryReset_W { get; }
        public WriteSingleReg<ReqWriteSingleReg_LogIndexReset> LogIndexReset_W { get; }

        /// <summary>
        /// Modbus Write Multiple Register(Hold)リクエスト
        /// </summary>
        /// <typeparam name="TRequest">送信先</typeparam>
        public class WriteMultiReg<TRequest> : Pdu<TRequest, ResPresetMultiReg<ParameterNova>> where TRequest : IRequest
        {
            /// <summary>
            /// Multi-register write pair. Both sides receive reg, so the response is built for the
            /// same register block that is written.
            /// </summary>
            public WriteMultiReg(ParameterNova param, Reg reg)
            {
                this.Request = Generics.Construct<TRequest, ParameterNova, Reg>(param, reg);
                this.Response = Generics.Construct<ResPresetMultiReg<ParameterNova>, ParameterNova, Reg>(param, reg);
            }
        }
        /// <summary>
        /// Modbus Write Multiple Register(Hold)リクエスト
        /// </summary>
        public class WriteMultiReg : Pdu<ReqPresetMultiReg<ParameterNova>, ResPresetMultiReg<ParameterNova>>
        {
            public WriteMultiReg(ParameterNova param, Reg reg)
            {
                this.Request = Generics.Construct<ReqPresetMultiReg<ParameterNova>, ParameterNova, Reg>(param, reg);
                this.Response = Generics.Construct<ResPresetMultiReg<ParameterNova>, ParameterNova, Reg>(param, reg);
            }
        }
        /// <summary>
        /// The scratch pads use the base ReqPresetMultiReg request, so the data sent comes from
        /// that request's own members; no typed request for them exists here.
        /// </summary>
        public WriteMultiReg ScratchPad1_W { get; }
        public WriteMultiReg ScratchPad2_W { get; }
        #endregion

        #region com diag
        /// <summary>
        /// 診断レジスタ
        /// </summary>
        public Diagnostics Diag { get; }
        /// <summary>
        /// ガジェット診断レジスタ
        /// </summary>
        public class Diagnostics : Pdu<ReqDiagnostics<ParameterNova>, ResDiagnostics<ParameterNova>>
        {
            /// <summary>
            /// Declared as UInt16Data but created as UInt16Fmt. The Tx values are read at send time
            /// and the Rx values are written on an acknowledged reply, so all four live on the
            /// Diagnostics object rather than on the messages.
            /// </summary>
            public Value.UInt16Data TxSubCode { get; } = new Value.UInt16Fmt();
            public Value.UInt16Data TxData { get; } = new Value.UInt16Fmt();
            public Value.UInt16Data RxSubCode { get; } = new Value.UInt16Fmt();
            public Value.UInt16Data RxData { get; } = new Value.UInt16Fmt();
            /// <summary>
            /// 診断レジスタ送信メッセージ
            /// </summary>
            public class ReqDiagnostics : ReqDiagnostics<ParameterNova>
            {
                /// <summary>
                /// 所属する診断レジスタクラス
                /// </summary>
                private Diagnostics _diag;
                /// <summary>
                /// Inside Diagnostics this nested name hides the generic
                /// ReqDiagnostics&lt;ParameterNova&gt;, so the Diagnostics constructor creates this
                /// subclass. The diag link gives Serialize access to the owner's Tx values.
                /// </summary>
                public ReqDiagnostics(ParameterNova parent, Diagnostics diag) : base(parent) => _diag = diag;

                /// <summary>
                /// 診断レジスタの送信値を設定してシリアライズする
                /// </summary>
                /// <returns></returns>
                public override byte[] Serialize()
                {
                    // The values are copied on each Serialize call rather than once. Changing
                    // TxSubCode or TxData between sends therefore takes effect without rebuilding
                    // the request. The copy must come before base.Serialize, which builds the
                    // bytes.
                    SubCode = _diag.TxSubCode.Rgst;
                    Data = _diag.TxData.Rgst;
                    return base.Serialize();
                }
            }
            /// <summary>
            /// 診断レジスタ送信メッセージに対する応答メッセージクラス
            /// </summary>
            public class ResDiagnostics : ResDiagnostics<ParameterNova>
            {
                /// <summary>
                /// 所属する診断レジスタクラス
                /// </summary>
                private Diagnostics _diag;
                /// <summary>
                /// Mirrors the request class: the diag link lets Parse store the reply into the
                /// owner's Rx values.
                /// </summary>
                public ResDiagnostics(ParameterNova parent, Diagnostics diag) : base(parent) => _diag = diag;
                /// <summary>
                /// 応答
                /// </summary>
                /// <param name="pduOffset">pdu開始オフセット</param>
                /// <param name="adu">応答生データ</param>
                /// <returns>応答のステータス</returns>
                public override Status Parse(int pduOffset, byte[] adu)
                {
                    // On any status other than ACK, RxSubCode and RxData keep what the last
                    // acknowledged reply stored. This differs from the measurement responses in
                    // this class, which clear their values on failure.
                    Status status = base.Parse(pduOffset, adu);
                    if (status == Status.ACK)
                    {
                        _diag.RxSubCode.Rgst = this.SubCode;
                        _diag.RxData.Rgst = this.Data;
                    }
                    return status;
                }
            }
            /// <summary>
            /// コンストラクタ
            /// </summary>
            /// <param name="param">所属するParamater</param>
            public Diagnostics(ParameterNova param)
            {
                // Request and Response are assigned directly rather than through
                // Generics.Construct. Both nested constructors need this Diagnostics instance as a
                // second argument, so that Serialize and Parse can reach the Tx and Rx values.
                Request = new ReqDiagnostics(param, this);
                Response = new ResDiagnostics(param, this);
            }
        }
        #endregion

        #region 計測値
        /// <summary>
        /// Shared measurement state. Each object is written both by BasicInfo_R's response and by
        /// the matching single-register response, and read back through their getters. Field
        /// initializers run before the constructor body, so these objects exist before any response
        /// that refers to them is created.
        /// </summary>
        private Value.Bit16Fmt _st = new Value.Bit16Fmt();
        private Value.Bit16Fmt _warning = new Value.Bit16Fmt();
        /// <summary>
        /// Vo, Io and the two targets start with COMMON_SCALE only. UpdateRatedValue later sets or
        /// clears their CoefA from the rated voltage or current.
        /// </summary>
        private ValueNova.SScale16Fmt _vo = new ValueNova.SScale16Fmt(COMMON_SCALE);
        private ValueNova.SScale16Fmt _io = new ValueNova.SScale16Fmt(COMMON_SCALE);
        private ValueNova.SScale16Fmt _targetV = new ValueNova.SScale16Fmt(COMMON_SCALE);
        private ValueNova.SScale16Fmt _targetI = new ValueNova.SScale16Fmt(COMMON_SCALE);
        /// <summary>
        /// Vaux is given rated: 5 at construction, and UpdateRatedValue never touches it, so its
        /// scaling does not follow the rated registers.
        /// </summary>
        private ValueNova.SScale16Fmt _vaux = new ValueNova.SScale16Fmt(COMMON_SCALE, rated: 5);
        /// <summary>
        /// Temperature and the counters below are never rescaled. They take their raw register
        /// values as parsed.
        /// </summary>
        private Value.SQ16Fmt _ta = new Value.SQ16Fmt(4, 1.0, 0.0);
        private Value.UInt32Fmt _outputTime = new Value.UInt32Fmt();
        private Value.UInt32Fmt _activeTime = new Value.UInt32Fmt();
        private Value.UInt16Fmt _capLifeTime = new Value.UInt16Fmt();
        private Value.UInt16Fmt _fanLifeTime = new Value.UInt16Fmt();
        private Value.UInt16Fmt _delayOcpsum = new Value.UInt16Fmt();
        #endregion

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ParameterNova()
        {
            // Every response object is created with `this`. Response classes reach shared values
            // through _parent, so they must not outlive or be moved to another parameter object.
            BasicInfo_R = new ReadInputReg<ResReadInputReg_BasicInfo>(this, Reg.BASIC_INFO);
            // Each type argument fixes how that register block is decoded and which shared field
            // it writes. The Reg value fixes which block is read.
            Status_R = new ReadInputReg<ResReadInputReg_Status>(this, Reg.STATUS);
            Warning_R = new ReadInputReg<ResReadInputReg_Warning>(this, Reg.WARNING);
            Vo_R = new ReadInputReg<ResReadInputReg_Vo>(this, Reg.VO);
            Io_R = new ReadInputReg<ResReadInputReg_Io>(this, Reg.IO);
            Ta_R = new ReadInputReg<ResReadInputReg_Ta>(this, Reg.TA);
            OutputTime_R = new ReadInputReg<ResReadInputReg_OutputTime>(this, Reg.OUTPUT_TIME);
            ActiveTime_R = new ReadInputReg<ResReadInputReg_ActiveTime>(this, Reg.ACTIVE_TIME);
            TargetV_R = new ReadInputReg<ResReadInputReg_TargetV>(this, Reg.TARGET_V);
            TargetI_R = new ReadInputReg<ResReadInputReg_TargetI>(this, Reg.TARGET_I);
            CapLifeTime_R = new ReadInputReg<ResReadInputReg_CapLifeTime>(this, Reg.CAP_LIFETIME);
            FanLifeTime_R = new ReadInputReg<ResReadInputReg_FanLifeTime>(this, Reg.FAN_LIFETIME);
            Vaux_R = new ReadInputReg<ResReadInputReg_Vaux>(this, Reg.VAUX);
            DelayOcpsum_R = new ReadInputReg<ResReadInputReg_DelayOcpsum>(this, Reg.DELAYOCP_SUM);
            ModelName_R = new ReadInputReg<ResReadInputReg_ModelName>(this, Reg.MODEL_NAME);
            Serial_R = new ReadInputReg<ResReadInputReg_Serial>(this, Reg.SERIAL);
            Lot_R = new ReadInputReg<ResReadInputReg_Lot>(this, Reg.LOT);
            RatedInfo_R = new ReadInputReg<ResReadInputReg_RatedInfo>(this, Reg.RATED_INFO);
            RatedV_R = new ReadInputReg<ResReadInputReg_RatedV>(this, Reg.RATED_V);
            RatedI_R = new ReadInputReg<ResReadInputReg_RatedI>(this, Reg.RATED_I);
            RatedW_R = new ReadInputReg<ResReadInputReg_RatedW>(this, Reg.RATED_W);
            SystemVer_R = new ReadInputReg<ResReadInputReg_SystemVer>(this, Reg.SYSTEMVER);
            LogAlarmLight_R = new ReadInputReg<ResReadInputReg_LogAlarmLight>(this, Reg.LOG_ALARM_LIGHT);
            LogAlarmHeavy_R = new ReadInputReg<ResReadInputReg_LogAlarmLight>(this, Reg.LOG_ALARM_HEAVY);
            // Hold-register reads all use the non-generic ReadHoldReg, so only the base response
            // is attached to them.
            RcOn_R = new ReadHoldReg(this, Reg.RC_ON);
            RcConfig_R = new ReadHoldReg(this, Reg.RC_CONFIG_INFO);
            RcSource_R = new ReadHoldReg(this, Reg.RC_SOURCE);
            ComCntSave_R = new ReadHoldReg(this, Reg.CNT_SAVE);
            ChatteringCount_R = new ReadHoldReg(this, Reg.CHATTER_COUNT);
            RcInvLogic_R = new ReadHoldReg(this, Reg.INVERSE_LOGIC);
            TargetSource_R = new ReadHoldReg(this, Reg.TARGET_SOURCE_INFO);
            TargetCvSource_R = new ReadHoldReg(this, Reg.TARGET_CV_SOURCE);
            TargetCcSource_R = new ReadHoldReg(this, Reg.TARGET_CC_SOURCE);
            ComTarget_R = new ReadHoldReg(this, Reg.COM_TARGET_INFO);
            ComTargetCv_R = new ReadHoldReg(this, Reg.COM_TARGET_CV);
            ComTargetCc_R = new ReadHoldReg(this, Reg.COM_TARGET_CC);
            SlewRateRise_R = new ReadHoldReg(this, Reg.SLEWRATE_RISE_INFO);
            SlewRateRiseVo_R = new ReadHoldReg(this, Reg.SLEWRATE_RISE_VO);
            SlewRateRiseIo_R = new ReadHoldReg(this, Reg.SLEWRATE_RISE_IO);
            SlewRateRsp_R = new ReadHoldReg(this, Reg.SLEWRATE_RSP_INFO);
            SlewRateRspVo_R = new ReadHoldReg(this, Reg.SLEWRATE_RSP_VO);
            SlewRateRspIo_R = new ReadHoldReg(this, Reg.SLEWRATE_RSP_IO);
            ProtectMode_R = new ReadHoldReg(this, Reg.PROTECT_MODE_INFO);
            ProtectModeOvp_R = new ReadHoldReg(this, Reg.PROTECT_MODE_OVP);
            ProtectModeOcp_R = new ReadHoldReg(this, Reg.PROTECT_MODE_OCP);
            PfMode_R = new ReadHoldReg(this, Reg.PF_MODE);
            CvPfMode_R = new ReadHoldReg(this, Reg.PF_MODE_CV);
            CcPfMode_R = new ReadHoldReg(this, Reg.PF_MODE_CC);
            PfCount_R = new ReadHoldReg(this, Reg.PF_COUNT);
            CvPfThresh_R = new ReadHoldReg(this, Reg.PF_THRESH_CV);
            CvPfTrackingThresh_R = new ReadHoldReg(this, Reg.PF_THRESH_CV_TRACKING);
            CvPfFixThresh_R = new ReadHoldReg(this, Reg.PF_THRESH_CV_FIX);
            CcPfThresh_R = new ReadHoldReg(this, Reg.PF_THRESH_CC);
            CcPfTrackingThresh_R = new ReadHoldReg(this, Reg.PF_THRESH_CC_TRACKING);
            CcPfFixThresh_R = new ReadHoldReg(this, Reg.PF_THRESH_CC_FIX);
            PfHysteresis_R = new ReadHoldReg(this, Reg.PF_HYSTERESIS);
            CvPfHysteresis_R = new ReadHoldReg(this, Reg.PF_HYSTERESIS_CV);
            CcPfHysteresis_R = new ReadHoldReg(this, Reg.PF_HYSTERESIS_CC);
            UnvslSelect_R = new ReadHoldReg(this, Reg.UNIVERSAL_SELECT);
            UnvslSelect1_R = new ReadHoldReg(this, Reg.UNIVERSAL_SELECT1);
            UnvslSelect2_R = new ReadHoldReg(this, Reg.UNIVERSAL_SELECT2);
            UnvslOutput_R = new ReadHoldReg(this, Reg.UNIVERSAL_OUTPUT);
            UnvslOutput1_R = new ReadHoldReg(this, Reg.UNIVERSAL_OUTPUT1);
            UnvslOutput2_R = new ReadHoldReg(this, Reg.UNIVERSAL_OUTPUT2);
            ModbusConfig_R = new ReadHoldReg(this, Reg.COM_CONFIG_INFO);
            SlaveAddr_R = new ReadHoldReg(this, Reg.COM_SLAVE_ADDR);
            BaudRate_R = new ReadHoldReg(this, Reg.COM_BAUDRATE);
            Parity_R = new ReadHoldReg(this, Reg.COM_PARITY);
            ResDelay_R = new ReadHoldReg(this, Reg.COM_RES_DELAY);
            ScratchPad1_R = new ReadHoldReg(this, Reg.SCRATCH_PAD1);
            ScratchPad2_R = new ReadHoldReg(this, Reg.SCRATCH_PAD2);
            // The write pairs reuse the Reg values of the matching reads. For example, RcOn_R and
            // RcOn_W both address Reg.RC_ON, each through its own request and response objects.
            RcOn_W = new WriteSingleReg<ReqWriteSingleReg_RCOn>(this, Reg.RC_ON);
            RcSource_W = new WriteSingleReg<ReqWriteSingleReg_RCSource>(this, Reg.RC_SOURCE);
            ComCntSave_W = new WriteSingleReg<ReqWriteSingleReg_ComCNTSave>(this, Reg.CNT_SAVE);
            ChatteringCount_W = new WriteSingleReg<ReqWriteSingleReg_ChatteringCount>(this, Reg.CHATTER_COUNT);
            RcInvLogic_W = new WriteSingleReg<ReqWriteSingleReg_RCInverseLogic>(this, Reg.INVERSE_LOGIC);
            TargetCvSource_W = new WriteSingleReg<ReqWriteSingleReg_TargetCvSource>(this, Reg.TARGET_CV_SOURCE);
            TargetCcSource_W = new WriteSingleReg<ReqWriteSingleReg_TargetCcSource>(this, Reg.TARGET_CC_SOURCE);
            ComTargetCv_W = new WriteSingleReg<ReqWriteSingleReg_ComTargetCv>(this, Reg.COM_TARGET_CV);
            ComTargetCc_W = new WriteSingleReg<ReqWriteSingleReg_ComTargetCc>(this, Reg.COM_TARGET_CC);
            // The four rise and response-time writes share ReqWriteSingleReg_RiseTime, but each
            // gets its own instance and register.
            SlewRateRiseVo_W = new WriteSingleReg<ReqWriteSingleReg_RiseTime>(this, Reg.SLEWRATE_RISE_VO);
            SlewRateRiseIo_W = new WriteSingleReg<ReqWriteSingleReg_RiseTime>(this, Reg.SLEWRATE_RISE_IO);
            SlewRateRspVo_W = new WriteSingleReg<ReqWriteSingleReg_RiseTime>(this, Reg.SLEWRATE_RSP_VO);
            SlewRateRspIo_W = new WriteSingleReg<ReqWriteSingleReg_RiseTime>(this, Reg.SLEWRATE_RSP_IO);
            ProtectModeOvp_W = new WriteSingleReg<ReqWriteSingleReg_ProtectionModeUser>(this, Reg.PROTECT_MODE_OVP);
            ProtectModeOcp_W = new WriteSingleReg<ReqWriteSingleReg_ProtectionModeUser>(this, Reg.PROTECT_MODE_OCP);
            CvPfMode_W = new WriteSingleReg<ReqWriteSingleReg_PfMode>(this, Reg.PF_MODE_CV);
            CcPfMode_W = new WriteSingleReg<ReqWriteSingleReg_PfMode>(this, Reg.PF_MODE_CC);
            PfCount_W = new WriteSingleReg<ReqWriteSingleReg_IntU16>(this, Reg.PF_COUNT);
            CvPfTrackingThresh_W = new WriteSingleReg<ReqWriteSingleReg_PfThresh>(this, Reg.PF_THRESH_CV_TRACKING);
            CvPfFixThresh_W = new WriteSingleReg<ReqWriteSingleReg_PfThresh>(this, Reg.PF_THRESH_CV_FIX);
            CcPfTrackingThresh_W = new WriteSingleReg<ReqWriteSingleReg_PfThresh>(this, Reg.PF_THRESH_CC_TRACKING);
            CcPfFixThresh_W = new WriteSingleReg<ReqWriteSingleReg_PfThresh>(this, Reg.PF_THRESH_CC_FIX);
            CvPfHysteresis_W = new WriteSingleReg<ReqWriteSingleReg_PfHysteresis>(this, Reg.PF_HYSTERESIS_CV);
            CcPfHysteresis_W = new WriteSingleReg<ReqWriteSingleReg_PfHysteresis>(this, Reg.PF_HYSTERESIS_CC);
            UnvslSelect1_W = new WriteSingleReg<ReqWriteSingleReg_UnvslSelect>(this, Reg.UNIVERSAL_SELECT1);
            UnvslSelect2_W = new WriteSingleReg<ReqWriteSingleReg_UnvslSelect>(this, Reg.UNIVERSAL_SELECT2);
            UnvslOutput1_W = new WriteSingleReg<ReqWriteSingleReg_UnvslOutput>(this, Reg.UNIVERSAL_OUTPUT1);
            UnvslOutput2_W = new WriteSingleReg<ReqWriteSingleReg_UnvslOutput>(this, Reg.UNIVERSAL_OUTPUT2);
            SlaveAddr_W = new WriteSingleReg<ReqWriteSingleReg_SlaveAddr>(this, Reg.COM_SLAVE_ADDR);
            BaudRate_W = new WriteSingleReg<ReqWriteSingleReg_BaudRate>(this, Reg.COM_BAUDRATE);
            Parity_W = new WriteSingleReg<ReqWriteSingleReg_Parity>(this, Reg.COM_PARITY);
            ResDelay_W = new WriteSingleReg<ReqWriteSingleReg_ResDelay>(this, Reg.COM_RES_DELAY);
            // ComDefault_W and AutoSlave_W address registers that have no read pair in this class.
            ComDefault_W = new WriteSingleReg<ReqWriteSingleReg_ForceDefault>(this, Reg.COM_DEFAULT);
            AutoSlave_W = new WriteSingleReg<ReqWriteSingleReg_SlaveAddr>(this, Reg.COM_AUTO_SLAVE);
            // Scratch pad writes use the multi-register pair, while the matching reads use
            // ReadHoldReg.
            ScratchPad1_W = new WriteMultiReg(this, Reg.SCRATCH_PAD1);
            ScratchPad2_W = new WriteMultiReg(this, Reg.SCRATCH_PAD2);
            FactoryReset_W = new WriteSingleReg<ReqWriteSingleReg_FactoryReset>(this, Reg.FACTORY_RESET);
            LogIndexReset_W = new WriteSingleReg<ReqWriteSingleReg_LogIndexReset>(this, Reg.LOG_INDEX_RESET);
            // Built last. Its constructor takes no Reg, and its messages link back to the
            // Diagnostics object rather than to a register constant.
            Diag = new Diagnostics(this);
        }

        #region Forceデフォルト
        /// <summary>
        /// 強制デフォルト(ボーレート、パリティ、ストップビットそれぞれの組み合わせで能う区と通信できる状態を作りました。)
        /// </summary>
        public async Task<Status> ExecForceDefault(ICom com, Action progress)
        {
            // The method returns this DISCONNECTED value if the sweep never reaches a round,
            // because the check after the inner loop then ends the outer loop at once.
            Status status = Status.DISCONNECTED;

            // Connected is cleared and SlaveId zeroed before the sweep. From here on, Connected is
            // set again only from the result of the final reconnect.
            Connected = false;       
            SlaveId = 0;
            // Enum.GetValues returns the members sorted by underlying value. Rates are therefore
            // tried from the lowest upward, and the comparison below skips every member above
            // BAUDRATE_115200.
            foreach (Io.Baudrate baudrate in Enum.GetValues(typeof(Io.Baudrate)))
            {

                if (baudrate <= Io.Baudrate.BAUDRATE_115200)
                {
                    // Every accepted rate is paired with all three ConfigTable entries, so the
                    // write is sent under each rate and framing combination in turn. With N rates
                    // at or below BAUDRATE_115200, a full sweep makes 3N connect-and-send rounds
                    // and 3N progress calls.
                    foreach (var pair in ConfigTable)
                    {
                        // Disconnect comes before the settings change and Connect after it, so
                        // each round opens the port with that round's rate, parity and stop bits.
                        await com.Disconnect();
                        com.ConfigSerial.Baudrate = baudrate;
                        com.ConfigSerial.Parity = pair.Parity;
                        com.ConfigSerial.StopBits = pair.StopBits;

                        status = await com.Connect(com.ComPort);
                        // A failed connect leaves its status in status and stops the inner loop.
                        // The check after that loop then ends the outer loop too, because the
                        // status is not ACK.
                        if (status != Status.CONNECTED)
                        {
                            break;
                        }
                        // Only the reply status is kept from Send. Any value other than ACK ends
                        // both loops in the same way a failed connect does.
                        status = (await com.Send<ReqWriteSingleReg_ForceDefault, ResPresetSingleReg<ParameterNova>>(ComDefault_W)).Status;
                        if (status != Status.ACK)
                        {
                            break;
                        }
                        // A 30 ms blocking pause follows each acknowledged write, then progress is
                        // reported once for that round.
                        System.Threading.Thread.Sleep(30);
                        progress();
                    }
                }
                //ループ中に接続が失敗した場合
                if (status != Status.ACK)
                {
                    // This break can also come from a skipped rate above BAUDRATE_115200. But
                    // status then still holds the ACK of the last round, so the loop continues and
                    // simply passes over the remaining higher members.
                    break;
                }
            }
            // Success and failure both lead here. The port is reconfigured with the DefaultValue
            // rate, parity and stop bits and reopened, whatever the sweep's outcome.
            await com.Disconnect();
            com.ConfigSerial.Baudrate = DefaultValue.DEFAULT_MODBUS_BAUDRATE;
            com.ConfigSerial.Parity = DefaultValue.DEFAULT_MODBUS_PARITY;
            com.ConfigSerial.StopBits = DefaultValue.DEFAULT_MODBUS_STOPBIT;

            var conStatus = await com.Connect(com.ComPort);
            // Connected reflects only this reconnect, regardless of how the sweep ended.
            Connected = conStatus == Status.CONNECTED;
            // COMPLETE needs both an ACK from the last round and a successful reconnect. A sweep
            // failure returns the failing Connect or Send status. A successful sweep followed by a
            // failed reconnect returns ACK rather than COMPLETE.
            if(status == Status.ACK && conStatus == Status.CONNECTED)
            {
                status = Status.COMPLETE;
            }
            return status;
        }
        /// <summary>
        /// The three parity and stop-bit combinations tried at every rate. Array order is the order
        /// of attempts within one rate.
        /// </summary>
        public static readonly SerialConfigTable[] ConfigTable = new SerialConfigTable[] {
                    new SerialConfigTable(Parity.None, StopBits.Two),
                    new SerialConfigTable(Parity.Odd, StopBits.One),
                    new SerialConfigTable(Parity.Even, StopBits.One) };
        /// <summary>
        /// Pair of serial framing settings. Both values are fixed at construction and have no
        /// setters.
        /// </summary>
        public class SerialConfigTable
        {
            public Parity Parity { get; }
            public StopBits StopBits { get; }
            public SerialConfigTable(Parity parity, StopBits stopBits)
            {
                this.Parity = parity;
                this.StopBits = stopBits;

            }
        }
        #endregion
        /// <summary>
        /// スレーブID set時
        /// 　　　　開始アドレス　デバイス数
        /// COMにフォード
        /// </summary>
        public async Task<Status> ExecAutoSlaveId(ICom com, Action progress)
        {

            // SlaveId is cleared before addressing starts and set to StartAdr only after every
            // write is acknowledged, so any failure leaves it at 0.
            this.SlaveId = 0;

            // The whole sequence runs inside Task.Run, and its result is the status of the last
            // write attempted.
            Status status = await Task.Run(async () =>
            {
                // IO_ERROR is what comes back when DeviceNum is 0, because the loop body never
                // runs.
                Status autoAddrStatus = Status.IO_ERROR;
                // endAdr is an int and exclusive. StartAdr 2 with DeviceNum 3 gives endAdr 5, so
                // addresses 2, 3 and 4 are written in that order, with three progress calls.
                var endAdr = StartAdr + DeviceNum;
                for (byte autoAdr = StartAdr; autoAdr < endAdr; autoAdr++)
                {
                    // The same request object is reused for every device. Its address is set just
                    // before each send, so the serialized message carries the current autoAdr.
                    AutoSlave_W.Request.SlaveAddr.Rgst = autoAdr;
                    autoAddrStatus = (await com.Send<ReqWriteSingleReg_SlaveAddr, ResPresetSingleReg<ParameterNova>>(AutoSlave_W)).Status;
                    // The first non-ACK reply stops the sequence. Addresses after it are not sent,
                    // and that status becomes the method's result.
                    if (autoAddrStatus != Status.ACK)
                    {
                        break;
                    }
                    // A CHATTER_MAX_MS pause of 100 ms follows each acknowledged write, before
                    // progress is reported.
                    await Task.Delay(CHATTER_MAX_MS);
                    progress();
                }
                return autoAddrStatus;
            });
            // On success, a further 500 ms blocking wait comes before StartAdr is recorded as
            // SlaveId and COMPLETE is returned. Any other status is returned unchanged.
            if (status == Status.ACK)
            {
                System.Threading.Thread.Sleep(500);
                this.SlaveId = StartAdr;
                status = Status.COMPLETE;
            }
            return status;
        }

        #region CoomonMessage

        /// <summary>
        /// パラメタから定格情報を求める
        /// </summary>
        public class RatedInfo : IRatedInfo
        {
            /// <summary>
            /// Plain holder of the three rated values. The single instance in _rated is the store
            /// that all four rated responses read and write.
            /// </summary>
            public ValueNova.UNova32Fmt Voltage { get; } = new ValueNova.UNova32Fmt();
            public ValueNova.UNova32Fmt Current { get; } = new ValueNova.UNova32Fmt();
            public ValueNova.UNova32Fmt Wattage { get; } = new ValueNova.UNova32Fmt();
        }

        /// <summary>
        /// Response for the combined rated block. Its properties are views of _parent._rated, not
        /// copies, so parsing into them changes what every other rated response and the
        /// IsValidRated* properties see.
        /// </summary>
        public class ResReadInputReg_RatedInfo : ResReadInputReg<ParameterNova>, IRatedInfo
        {
            public ValueNova.UNova32Fmt Voltage { get { return _parent._rated.Voltage; } }
            public ValueNova.UNova32Fmt Current { get { return _parent._rated.Current; } }
            public ValueNova.UNova32Fmt Wattage { get { return _parent._rated.Wattage; } }
            public ResReadInputReg_RatedInfo(ParameterNova parent, Reg reg)
               : base(parent, reg) { }
            public override Status Parse(int pduOffset, byte[] adu)
            {
                Status status = base.Parse(pduOffset, adu);
                if (status == Status.ACK)
                {
                    // Each value is taken with BigEndianUint at its own Reg offset, so voltage,
                    // current and wattage come from fixed positions within one block.
                    Voltage.Rgst = UshortExtension.BigEndianUint(Data, Reg.OFS_RATED_V);
                    Current.Rgst = UshortExtension.BigEndianUint(Data, Reg.OFS_RATED_I);
                    Wattage.Rgst = UshortExtension.BigEndianUint(Data, Reg.OFS_RATED_W);
                }
                else
                {
                    // On failure all three shared values are cleared, and UpdateRatedValue then
                    // receives the cleared state.
                    Voltage.Clear();
                    Current.Clear();
                    Wattage.Clear();
                }
                // This runs after success and failure alike, so coefficients and observers follow
                // the outcome of the latest read.
                _parent.UpdateRatedValue(this);
                return status;
            }
        }
        /// <summary>
        /// Rated voltage alone. It writes only Voltage in _rated and leaves current and wattage as
        /// earlier reads set them.
        /// </summary>
        public class ResReadInputReg_RatedV : ResReadInputReg<ParameterNova>
        {
            public ValueNova.UNova32Fmt Voltage { get { return _parent._rated.Voltage; } }
            public ResReadInputReg_RatedV(ParameterNova parent, Reg reg)
               : base(parent, reg) { }
            public override Status Parse(int pduOffset, byte[] adu)
            {
                Status status = base.Parse(pduOffset, adu);
                if (status == Status.ACK)
                {
                    // Offset 0, because this register block holds only the voltage value.
                    Voltage.Rgst = UshortExtension.BigEndianUint(Data, 0);
                }
                else
                {
                    Voltage.Clear();
                }
                // RatedInfo_R.Response is passed because it views all three _rated values.
                // UpdateRatedValue thus gets the combined current state, not just the voltage just
                // read.
                _parent.UpdateRatedValue(_parent.RatedInfo_R.Response);
                return status;
            }
        }
        /// <summary>
        /// Same pattern as the rated voltage response, applied to the rated current.
        /// </summary>
        public class ResReadInputReg_RatedI : ResReadInputReg<ParameterNova>
        {
            public ValueNova.UNova32Fmt Current { get { return _parent._rated.Current; } }
            public ResReadInputReg_RatedI(ParameterNova parent, Reg reg)
               : base(parent, reg) { }
            public override Status Parse(int pduOffset, byte[] adu)
            {
                Status status = base.Parse(pduOffset, adu);
                if (status == Status.ACK)
                {
                    Current.Rgst = UshortExtension.BigEndianUint(Data, 0);
                }
                else
                {
                    Current.Clear();
                }
                _parent.UpdateRatedValue(_parent.RatedInfo_R.Response);
                return status;
            }
        }
        /// <summary>
        /// Same pattern for rated wattage. A wattage change alone alters only the observer flag,
        /// because UpdateRatedValue scales nothing by wattage.
        /// </summary>
        public class ResReadInputReg_RatedW : ResReadInputReg<ParameterNova>
        {
            public ValueNova.UNova32Fmt Wattage { get { return _parent._rated.Wattage; } }
            public ResReadInputReg_RatedW(ParameterNova parent, Reg reg)
               : base(parent, reg) { }
            public override Status Parse(int pduOffset, byte[] adu)
            {
                Status status = base.Parse(pduOffset, adu);
                if (status == Status.ACK)
                {
                    Wattage.Rgst = UshortExtension.BigEndianUint(Data, 0);
                }
                else
                {
                    Wattage.Clear();
                }
                _parent.UpdateRatedValue(_parent.RatedInfo_R.Response);
                return status;
            }
        }

        /// <summary>
        /// 定格情報を持つ
        /// </summary>
        private RatedInfo _rated = new RatedInfo();

        /// <summary>
        /// One alarm log entry. Data keeps the four raw registers, while Time, St and Warning are
        /// decoded from them.
        /// </summary>
        public abstract class LogCommon
        {
            public uint Time { get; set; }
            public List<ushort> Data { get; } = new List<ushort>();
            public Value.Bit16Fmt St { get; set; } = new Value.Bit16Fmt();
            public Value.Bit16Fmt Warning { get; set; } = new Value.Bit16Fmt();

        }

        /// <summary>
        /// Generic log response. The new() constraint lets it create its own LOG record, which
        /// stays the same object across parses.
        /// </summary>
        public abstract class ResReadInputReg_LogAlarmT<LOG> : ResReadInputReg<ParameterNova>
            where LOG : LogCommon, new()
        {
            public LOG Log { get; private set; } = new LOG();
            public ResReadInputReg_LogAlarmT(ParameterNova parent, Reg reg)
               : base(parent, reg) { }
            public override Status Parse(int pduOffset, byte[] adu)
            {
                // Data is cleared before parsing. After a failed parse it is empty, while Time, St
                // and Warning keep the values from the last successful parse.
                Log.Data.Clear();
                Status status = base.Parse(pduOffset, adu);
                if (status == Status.ACK)
                {
                    // Exactly the first four registers are copied, matching the four fields
                    // decoded below.
                    for (int i = 0; i < 4; i++)
                    {
                        Log.Data.Add(Data[i]);
                    }
                    // Data[0] gives the upper 16 bits and Data[1] the lower 16. For example,
                    // 0x0001 and 0x0002 give Time 0x00010002, which is 65538.
                    Log.Time = ((uint)Data[0] << 16) | Data[1];
                    Log.St.Rgst = Data[2];
                    Log.Warning.Rgst = Data[3];
                }
                return status;
            }
        }

        public class LogLight : LogCommon
        {
        }
        /// <summary>
        /// LogLight adds nothing to LogCommon. The type argument only chooses which record class
        /// Log holds.
        /// </summary>
        public class ResReadInputReg_LogAlarmLight : ResReadInputReg_LogAlarmT<LogLight>
        {
            public ResReadInputReg_LogAlarmLight(ParameterNova parent, Reg reg)
               : base(parent, reg)
            { }
            /// <summary>
            /// Forwards to the generic Parse unchanged.
            /// </summary>
            public override Status Parse(int pduOffset, byte[] adu) => base.Parse(pduOffset, adu);
        }
        #endregion

        #region Read Input Registers
        /// <summary>
        ///システムバージョンのレスポンスメッセージ
        /// </summary>
        public class ResReadInputReg_SystemVer : ResReadInputReg<ParameterNova>
        {
            /// <summary>
            /// Replaced by a new SystemVerFmt on each acknowledged parse. On failure it is left as
            /// before, which is null until the first success.
            /// </summary>
            public SystemVerFmt SystemVer { get; private set; }
            public ResReadInputReg_SystemVer(ParameterNova parent, Reg reg)
               : base(parent, reg) { }
            public override Status Parse(int pduOffset, byte[] adu)
            {
                var retval = base.Parse(pduOffset, adu);
                if (retval == Status.ACK)
                {
                    SystemVer = new SystemVerFmt(this.Data);
                }
                return retval;
            }
            public class SystemVerFmt
            {
                public ushort Rgst1 { get; private set; }
                public ushort Rgst2 { get; private set; }
                public string Str { get; private set; }
                /// <summary>
                /// Uses the first two registers of Data and keeps both raw. Str concatenates
                /// ToHexString of h() then l() for register 0, then the same for register 1, with
                /// no separator.
                /// </summary>
                public SystemVerFmt(ushort[] rgst)
                {
                    Rgst1 = rgst[0];
                    Rgst2 = rgst[1];
                    Str = rgst[0].h().ToHexString() + rgst[0].l().ToHexString()
                       + rgst[1].h().ToHexString() + rgst[1].l().ToHexString();
                }
            }
        }
        #endregion

        #region Read Hold Registerのレスポンスメッセージ
        /// <summary>
        /// FWバージョンのレスポンスメッセージ
        /// </summary>
        public class ResReadInputReg_FWVer : ResReadInputReg<ParameterNova>
        {
            /// <summary>
            /// Sized from reg.Num in the constructor and filled one element per register of Data on
            /// an acknowledged parse.
            /// </summary>
            public FwVerFmt[] FwVer;
            public ResReadInputReg_FWVer(ParameterNova parent, Reg reg)
               : base(parent, reg)
            {
                FwVer = new FwVerFmt[reg.Num];
            }
            public override Status Parse(int pduOffset, byte[] adu)
            {
                var retval = base.Parse(pduOffset, adu);
                if (retval == Status.ACK)
                {
                    for (int i = 0; i < Data.Length; i++)
                    {
                        FwVer[i] = new FwVerFmt(Data[i]);
                    }
                }
                return retval;
            }
            public class FwVerFmt
            {
                public ushort Rgst { get; private set; }
                public string Str { get; private set; }
                public FwVerFmt(ushort rgst)
                {
                    Rgst = rgst;
                    // Str joins ToHexString of h() and l() of the one register with a dot between
                    // them.
                    Str = rgst.h().ToHexString() + "." + rgst.l().ToHexString();
                }
            }
        }
        #endregion

        #region Read Input Registerのレスポンスメッセージ
        /// <summary>
        /// 拡張基本情報のレスポンスメッセージ
        /// </summary>
        public class ResReadInputReg_BasicInfo : ResReadInputReg<ParameterNova>
        {
            #region interface
            /// <summary>
            /// These getters return the parent's shared fields. Values decoded here are the same
            /// objects that the single-register responses read and write.
            /// </summary>
            public Value.Bit16Fmt St { get { return _parent._st; } }
            public Value.Bit16Fmt Warning { get { return _parent._warning; } }
            public ValueNova.SScale16Fmt Vo { get { return _parent._vo; } }
            public ValueNova.SScale16Fmt Io { get { return _parent._io; } }
            public ValueNova.SScale16Fmt TargetV { get { return _parent._targetV; } }
            public ValueNova.SScale16Fmt TargetI { get { return _parent._targetI; } }
            public ValueNova.SScale16Fmt Vaux { get { return _parent._vaux; } }
            public Value.SQ16Fmt Ta { get { return _parent._ta; } }
            public Value.UInt32Fmt OutputTime { get { return _parent._outputTime; } }
            public Value.UInt32Fmt ActiveTime { get { return _parent._activeTime; } }
            public Value.UInt16Fmt CapLifeTime { get { return _parent._capLifeTime; } }
            public Value.UInt16Fmt FanLifeTime { get { return _parent._fanLifeTime; } }
            public Value.UInt16Fmt DelayOcpsum { get { return _parent._delayOcpsum; } }
            public ResReadInputReg_BasicInfo(ParameterNova parent, Reg reg)
               : base(parent, reg) { }
            #endregion
            #region impl
            public override Status Parse(int pduOffset, byte[] adu)
            {
                var status = base.Parse(pduOffset, adu);
                if (status == Status.ACK)
                {
                    // Each field comes from a fixed Reg offset in the one block. The two time
                    // counters combine two registers through BigEndianUint, and the rest use one
                    // register each.
                    this.St.Rgst = Data[Reg.OFS_STATUS];
                    this.Warning.Rgst = Data[Reg.OFS_WARNING];
                    this.Vo.Rgst = Data[Reg.OFS_VO];
                    this.Io.Rgst = Data[Reg.OFS_IO];
                    this.Ta.Rgst = Data[Reg.OFS_TA];
                    this.OutputTime.Rgst = UshortExtension.BigEndianUint(Data, Reg.OFS_OUTPUT_TIME);
                    this.ActiveTime.Rgst = UshortExtension.BigEndianUint(Data, Reg.OFS_ACTIVE_TIME);
                    this.TargetV.Rgst = Data[Reg.OFS_TARGET_V];
                    this.TargetI.Rgst = Data[Reg.OFS_TARGET_I];
                    this.CapLifeTime.Rgst = Data[Reg.OFS_CAP_LIFETIME];
                    this.FanLifeTime.Rgst = Data[Reg.OFS_FAN_LIFETIME];
                    this.Vaux.Rgst = Data[Reg.OFS_VAUX];
                    this.DelayOcpsum.Rgst = Data[Reg.OFS_DELAYOCP_SUM];
                    return status;
                }
                else
                {
                    // Any non-ACK status clears every shared measurement, including values last
                    // set by the single-register responses.
                    this.St.Clear();
                    this.Warning.Clear();
                    this.Vo.Clear();
                    this.Io.Clear();
                    this.Ta.Clear();
                    this.OutputTime.Clear();
                    this.ActiveTime.Clear();
                    this.TargetV.Clear();
                    this.TargetI.Clear();
                    this.CapLifeTime.Clear();
                    this.FanLifeTime.Clear();
                    this.Vaux.Clear();
                    this.DelayOcpsum.Clear();
                    return status;
                }
            }
            #endregion
            #region definition
            /// <summary>
            /// A valid rated voltage becomes CoefA for output and target voltage, and a valid rated
            /// current does the same for output and target current. When a rated value is not
            /// valid, ClearCoefA runs instead, so no coefficient from an earlier read remains.
            /// </summary>
            public void UpdateRatedValue(IRatedInfo rated)
            {
                if (rated.Voltage.ValueValid)
                {
                    this.Vo.CoefA = rated.Voltage.Value;
                    this.TargetV.CoefA = rated.Voltage.Value;
                }
                else
                {
                    this.Vo.ClearCoefA();
                    this.TargetV.ClearCoefA();
                }
                if (rated.Current.ValueValid)
                {
                    this.Io.CoefA = rated.Current.Value;
                    this.TargetI.CoefA = rated.Current.Value;
                }
                else
                {
                    this.Io.ClearCoefA();
                    this.TargetI.ClearCoefA();
                }
            }
            #endregion
        }
        /// <summary>
        /// ステータスレジスタのレスポンスメッセージ
        /// </summary>
        public class ResReadInputReg_Status : ResReadInputReg<ParameterNova>
        {
			/// <summary>
			/// Writes the shared _st, which BasicInfo_R's response also writes. Either read
			/// replaces what the other stored.
			/// </summary>
			public Value.Bit16Fmt St { get { return _parent._st; } }
			public ResReadInputReg_Status(ParameterNova parent, Reg reg)
               : base(parent, reg) { }
            public override Status Parse(int pduOffset, byte[] adu)
            {
                var status = base.Parse(pduOffset, adu);
                if (status == Status.ACK)
                {
                    this.St.Rgst = Data[0];
                    return status;
                }
                else
                {
                    // Failure clears the shared status, and the cleared value is also what
                    // BasicInfo_R.Response.St now returns.
                    this.St.Clear();
                    return status;
                }
            }
        }
        /// <summary>
        /// ワーニングのレスポンスメッセージ
        /// </summary>
        public class ResReadInputReg_Warning : ResReadInputReg<ParameterNova>
        {
			/// <summary>
			/// Shares _warning with BasicInfo_R's response in the same way that the status response
			/// shares _st.
			/// </summary>
			public Value.Bit16Fmt Warning { get { return _parent._warning; } }
			public ResReadInputReg_Warning(ParameterNova parent, Reg reg)
               : base(parent, reg) { }
            public override Status Parse(int pduOffset, byte[] adu)
            {
                var status = base.Parse(pduOffset, adu);
                if (status == Status.ACK)
                {
                    this.Warning.Rgst = Data[0];
                    return status;
                }
                else
                {
                    this.Warning.Clear();
                    return status;
                }
            }
        }
        /// <summary>
        /// 出力電圧のレスポンスメッセージ
        /// </summary>
        public class ResReadInputReg_Vo : ResReadInputReg<ParameterNova>
        {
            /// <summary>
            /// Data[0] becomes the raw register of the shared _vo. UpdateRatedValue keeps that
            /// object's CoefA in step with the rated voltage.
            /// </summary>
            public ValueNova.SScale16Fmt Vo { get { return _parent._vo; } }
            public ResReadInputReg_Vo(ParameterNova parent, Reg reg)
               : base(parent, reg) { }
            public override Status Parse(int pduOffset, byte[] adu)
            {
                var status = base.Parse(pduOffset, adu);
                if (status == Status.ACK)
                {
                    this.Vo.Rgst = Data[0];
                    return status;
                }
                else
                {
                    this.Vo.Clear();
                    return status;
                }
            }
        }
        /// <summary>
        /// 出力電流のレスポンスメッセージ
        /// </summary>
        public class ResReadInputReg_Io : ResReadInputReg<ParameterNova>
        {
            /// <summary>
            /// Same as the voltage response, except that the shared _io follows the rated current.
            /// </summary>
            public ValueNova.SScale16Fmt Io { get { return _parent._io; } }
            public ResReadInputReg_Io(ParameterNova parent, Reg reg)
               : base(parent, reg) { }
            public override Status Parse(int pduOffset, byte[] adu)
            {
                var status = base.Parse(pduOffset, adu);
                if (status == Status.ACK)
                {
                    this.Io.Rgst = Data[0];
                    return status;
                }
                else
                {
                    this.Io.Clear();
                    return status;
                }
            }
        }
        /// <summary>
        /// 温度のレスポンスメッセージ
        /// </summary>
        public class ResReadInputReg_Ta : ResReadInputReg<ParameterNova>
        {
            /// <summary>
            /// Writes the shared _ta, which rated values never rescale.
            /// </summary>
            public Value.SQ16Fmt Ta { get { return _parent._ta; } }
            public ResReadInputReg_Ta(ParameterNova parent, Reg reg)
               : base(parent, reg) { }
            public override Status Parse(int pduOffset, byte[] adu)
            {
                var status = base.Parse(pduOffset, adu);
                if (status == Status.ACK)
                {
                    this.Ta.Rgst = Data[0];
                    return status;
                }
                else
                {
                    this.Ta.Clear();
                    return status;
                }
            }
        }
        /// <summary>
        /// 出力積算時間のレスポンスメッセージ
        /// </summary>
        public class ResReadInputReg_OutputTime : ResReadInputReg<ParameterNova>
        {
            /// <summary>
            /// Two registers from offset 0 are combined by BigEndianUint into the shared 32-bit
            /// counter.
            /// </summary>
            public Value.UInt32Fmt OutputTime { get { return _parent._outputTime; } }
            public ResReadInputReg_OutputTime(ParameterNova parent, Reg reg)
               : base(parent, reg) { }
            public override Status Parse(int pduOffset, byte[] adu)
            {
                var status = base.Parse(pduOffset, adu);
                if (status == Status.ACK)
                {
                    this.OutputTime.Rgst = UshortExtension.BigEndianUint(Data, 0);
                    return status;
                }
                else
                {
                    this.OutputTime.Clear();
                    return status;
                }
            }
        }
        /// <summary>
        /// 稼働積算時間のレスポンスメッセージ
        /// </summary>
        public class ResReadInputReg_ActiveTime : ResReadInputReg<ParameterNova>
        {
            /// <summary>
            /// Same two-register decoding as the output time, into the shared _activeTime.
            /// </summary>
            public Value.UInt32Fmt ActiveTime { get { return _parent._activeTime; } }
            public ResReadInputReg_ActiveTime(ParameterNova parent, Reg reg)
               : base(parent, reg) { }
            public override Status Parse(int pduOffset, byte[] adu)
            {
                var status = base.Parse(pduOffset, adu);
                if (status == Status.ACK)
                {
                    this.ActiveTime.Rgst = UshortExtension.BigEndianUint(Data, 0);
                    return status;
                }
                else
                {
                    this.ActiveTime.Clear();
                    return status;
                }
            }
        }
        /// <summary>
        /// 目標電圧のレスポンスメッセージ
        /// </summary>
        public class ResReadInputReg_TargetV : ResReadInputReg<ParameterNova>
        {
            /// <summary>
            /// The shared _targetV takes its coefficient from the rated voltage, like _vo.
            /// </summary>
            public ValueNova.SScale16Fmt TargetV { get { return _parent._targetV; } }
            public ResReadInputReg_TargetV(ParameterNova parent, Reg reg)
               : base(parent, reg) { }
            public override Status Parse(int pduOffset, byte[] adu)
            {
                var status = base.Parse(pduOffset, adu);
                if (status == Status.ACK)
                {
                    this.TargetV.Rgst = Data[0];
                    return status;
                }
                else
                {
                    this.TargetV.Clear();
                    return status;
                }
            }
        }
        /// <summary>
        /// ターゲット電流のレスポンスメッセージ
        /// </summary>
        public class ResReadInputReg_TargetI : ResReadInputReg<ParameterNova>
        {
            /// <summary>
            /// The shared _targetI takes its coefficient from the rated current, like _io.
            /// </summary>
            public ValueNova.SScale16Fmt TargetI { get { return _parent._targetI; } }
            public ResReadInputReg_TargetI(ParameterNova parent, Reg reg)
               : base(parent, reg) { }
            public override Status Parse(int pduOffset, byte[] adu)
            {
                var status = base.Parse(pduOffset, adu);
                if (status == Status.ACK)
                {
                    this.TargetI.Rgst = Data[0];
                    return status;
                }
                else
                {
                    this.TargetI.Clear();
                    return status;
                }
            }
        }

        /// <summary>
        ///コンデンサ寿命のレスポンスメッセージ
        /// </summary>
        public class ResReadInputReg_CapLifeTime : ResReadInputReg<ParameterNova>
        {
            /// <summary>
            /// One raw register into the shared _capLifeTime, with no scaling applied.
            /// </summary>
            public Value.UInt16Fmt CapLifeTime { get { return _parent._capLifeTime; } }
            public ResReadInputReg_CapLifeTime(ParameterNova parent, Reg reg)
               : base(parent, reg) { }
            public override Status Parse(int pduOffset, byte[] adu)
            {
                var status = base.Parse(pduOffset, adu);
                if (status == Status.ACK)
                {
                    this.CapLifeTime.Rgst = Data[0];
                    return status;
                }
                else
                {
                    this.CapLifeTime.Clear();
                    return status;
                }
            }
        }
        /// <summary>
        /// ファン動作時間のレスポンスメッセージ
        /// </summary>
        public class ResReadInputReg_FanLifeTime : ResReadInputReg<ParameterNova>
        {
            public Value.UInt16Fmt FanLifeTime { get { return _parent._fanLifeTime; } }
            public ResReadInputReg_FanLifeTime(ParameterNova parent, Reg reg)
               : base(parent, reg) { }
            public override Status Parse(int pduOffset, byte[] adu)
            {
                var status = base.Parse(pduOffset, adu);
                if (status == Status.ACK)
                {
                    this.FanLifeTime.Rgst = Data[0];
                    return status;
                }
                else
                {
                    this.FanLifeTime.Clear();
                    return status;
                }
            }
        }
        /// <summary>
        /// 補助電圧のレスポンスメッセージ
        /// </summary>
        public class ResReadInputReg_Vaux : ResReadInputReg<ParameterNova>
        {
            /// <summary>
            /// The shared _vaux keeps the rated: 5 given at construction, whatever the rated
            /// registers report.
            /// </summary>
            public ValueNova.SScale16Fmt Vaux { get { return _parent._vaux; } }
            public ResReadInputReg_Vaux(ParameterNova parent, Reg reg)
               : base(parent, reg) { }
            public override Status Parse(int pduOffset, byte[] adu)
            {
                var status = base.Parse(pduOffset, adu);
                if (status == Status.ACK)
                {
                    this.Vaux.Rgst = Data[0];
                    return status;
                }
                else
                {
                    this.Vaux.Clear();
                    return status;
                }
            }
        }
        public class ResReadInputReg_DelayOcpsum : ResReadInputReg<ParameterNova>
        {
            public Value.UInt16Fmt DelayOcpsum { get { return _parent._delayOcpsum; } }
            public ResReadInputReg_DelayOcpsum(ParameterNova parent, Reg reg)
               : base(parent, reg) { }
            public override Status Parse(int pduOffset, byte[] adu)
            {
                var status = base.Parse(pduOffset, adu);
                if (status == Status.ACK)
                {
                    this.DelayOcpsum.Rgst = Data[0];
                    return status;
                }
                else
                {
                    this.DelayOcpsum.Clear();
                    return status;
                }
            }
        }
        /// <summary>
        /// モデル名のレスポンスメッセージ
        /// </summary>
        public class ResReadInputReg_ModelName : ResReadInputReg<ParameterNova>
        {
            /// <summary>
            /// Starts as an empty string and is rebuilt from scratch on every parse.
            /// </summary>
            public string Model
            {
                get;
                private set;
            } = "";
            public ResReadInputReg_ModelName(ParameterNova parent, Reg reg)
               : base(parent, reg) { }
            public override Status Parse(int pduOffset, byte[] adu)
            {
                var status = base.Parse(pduOffset, adu);
                if (status == Status.ACK)
                {
                    // Reset before appending, so repeated parses do not accumulate text. Each of
                    // Reg.MODEL_NAME.Num registers adds two characters, h() first, so N registers
                    // give a string of 2N characters.
                    Model = "";
                    for (int i = 0; i < Reg.MODEL_NAME.Num; ++i)
                    {
                        Model += Data[i].h().ToAscii();
                        Model += Data[i].l().ToAscii();
                    }
                }
                else
                {
                    // A failed read leaves the model empty rather than keeping the earlier text.
                    Model = "";
                }
                return status;
            }
        }
        /// <summary>
        /// シリアルナンバーのレスポンスメッセージ
        /// </summary>
        public class ResReadInputReg_Serial : ResReadInputReg<ParameterNova>
        {
            public string Serial
            {
                get;
                private set;
            } = "";
            public ResReadInputReg_Serial(ParameterNova parent, Reg reg)
               : base(parent, reg) { }
            public override Status Parse(int pduOffset, byte[] adu)
            {
                var status = base.Parse(pduOffset, adu);
                if (status == Status.ACK)
                {
                    Serial = "";
                    // The loop bound comes from the static Reg.SERIAL, not from the reg passed to
                    // the constructor.
                    for (int i = 0; i < Reg.SERIAL.Num; ++i)
                    {
                        Serial += Data[i].h().ToAscii();
                        Serial += Data[i].l().ToAscii();
                    }
                }
                else
                {
                    Serial = "";
                }
                return status;
            }
        }
        /// <summary>
        /// ロットのレスポンスメッセージ
        /// </summary>
        public class ResReadInputReg_Lot : ResReadInputReg<ParameterNova>
        {
            public string Lot
            {
                get;
                private set;
            } = "";
            public ResReadInputReg_Lot(ParameterNova parent, Reg reg)
               : base(parent, reg) { }
            public override Status Parse(int pduOffset, byte[] adu)
            {
                var status = base.Parse(pduOffset, adu);

                if (status == Status.ACK)
                {
                    Lot = "";
                    // Same construction as the model name, with two characters per register of
                    // Reg.LOT.
                    for (int i = 0; i < Reg.LOT.Num; ++i)
                    {
                        Lot += Data[i].h().ToAscii();
                        Lot += Data[i].l().ToAscii();
                    }
                }
                else
                {
                    Lot = "";
                }
                return status;
            }
        }

        #endregion

        #region Hold Register
        #region Request message
        /// <summary>
        /// 起動スイッチのリクエストメッセージ
        /// </summary>
        public class ReqWriteSingleReg_UnvslSelect : ReqPresetSingleReg<ParameterNova>
        {
            /// <summary>
            /// Select holds an index into this enum, from CVPF at 0 upward, with its upper bound
            /// taken from GetMaxIndex.
            /// </summary>
            public enum UnvslSelect { CVPF, CCPF, LIFETIME, USER1, USER2, LATCH_STOP }
            public Value.UIndex16Fmt Select { get; } = new Value.UIndex16Fmt(0, (ushort)EnumExtension.GetMaxIndex<UnvslSelect>());
            public ReqWriteSingleReg_UnvslSelect(ParameterNova parent, Reg reg) : base(parent, reg) { }
            /// <summary>
            /// Each request in this region copies its value object's Rgst into Data just before
            /// base.Serialize. Whatever was set last on that object is what gets sent.
            /// </summary>
            public override byte[] Serialize()
            {
                this.Data = Select.Rgst;
                return base.Serialize();
            }
        }
        /// <summary>
        /// 起動スイッチ出力のリクエストメッセージ
        /// </summary>
        public class ReqWriteSingleReg_UnvslOutput : ReqPresetSingleReg<ParameterNova>
        {
            /// <summary>
            /// L_SHORT is index 0 and H_OPEN is index 1, in enum order.
            /// </summary>
            public enum OutputMode { L_SHORT, H_OPEN }
            public Value.UIndex16Fmt Output { get; } = new Value.UIndex16Fmt(0, (ushort)EnumExtension.GetMaxIndex<OutputMode>());
            public ReqWriteSingleReg_UnvslOutput(ParameterNova parent, Reg reg) : base(parent, reg) { }
            public override byte[] Serialize()
            {
                this.Data = Output.Rgst;
                return base.Serialize();
            }
        }
        /// <summary>
        /// 出力のオン・オフのリクエストメッセージ
        /// </summary>
        public class ReqWriteSingleReg_RCOn : ReqPresetSingleReg<ParameterNova>
        {
            /// <summary>
            /// OFF is index 0 and ON is index 1, in enum order.
            /// </summary>
            public enum RcCnt { OFF, ON }
            public Value.UIndex16Fmt Cnt { get; } = new Value.UIndex16Fmt(0, (ushort)EnumExtension.GetMaxIndex<RcCnt>());
            public ReqWriteSingleReg_RCOn(ParameterNova parent, Reg reg) : base(parent, reg) { }
            public override byte[] Serialize()
            {
                this.Data = Cnt.Rgst;
                return base.Serialize();
            }
        }
        /// <summary>
        /// RC入力時のリクエストメッセージ
        /// </summary>
        public class ReqWriteSingleReg_RCSource : ReqPresetSingleReg<ParameterNova>
        {
            /// <summary>
            /// RC is 0, COM is 1 and RC_AND_COM is 2, in enum order.
            /// </summary>
            public enum CntMode { RC, COM, RC_AND_COM }
            public Value.UIndex16Fmt Mode { get; } = new Value.UIndex16Fmt(0, (ushort)EnumExtension.GetMaxIndex<CntMode>());
            public ReqWriteSingleReg_RCSource(ParameterNova parent, Reg reg) : base(parent, reg) { }
            public override byte[] Serialize()
            {
                this.Data = Mode.Rgst;
                return base.Serialize();
            }
        }
        /// <summary>
        /// COM入力時、OFF時の出力オン・オフ状態保持設定のリクエストメッセージ
        /// </summary>
        public class ReqWriteSingleReg_ComCNTSave : ReqPresetSingleReg<ParameterNova>
        {
            /// <summary>
            /// VOLATILE is 0 and NON_VOLATILE is 1.
            /// </summary>
            public enum SaveMode { VOLATILE, NON_VOLATILE }
            public Value.UIndex16Fmt Mode { get; } = new Value.UIndex16Fmt(0, (ushort)EnumExtension.GetMaxIndex<SaveMode>());
            public ReqWriteSingleReg_ComCNTSave(ParameterNova parent, Reg reg) : base(parent, reg) { }
            public override byte[] Serialize()
            {
                this.Data = Mode.Rgst;
                return base.Serialize();
            }
        }
        /// <summary>
        /// RC入力のチャタリング防止時間設定のリクエストメッセージ
        /// </summary>
        public class ReqWriteSingleReg_ChatteringCount : ReqPresetSingleReg<ParameterNova>
        {
            /// <summary>
            /// チャタリングの数。0～101
            /// </summary>
            public Value.UIndex16Fmt Count { get; set; } = new Value.UIndex16Fmt(0, 101);
            /// <summary>
            /// Count is created with the range 0 to 101. Its public setter lets a caller replace
            /// the whole value object, and Serialize sends whichever object is current.
            /// </summary>
            public ReqWriteSingleReg_ChatteringCount(ParameterNova parent, Reg reg) : base(parent, reg) { }
            public override byte[] Serialize()
            {
                this.Data = Count.Rgst;
                return base.Serialize();
            }
        }
        /// <summary>
        /// RC入力の反転設定のリクエストメッセージ
        /// </summary>
        public class ReqWriteSingleReg_RCInverseLogic : ReqPresetSingleReg<ParameterNova>
        {
            /// <summary>
            /// Wraps one register as two flags: bit 0 is InvLogic and bit 15 is Lock. Both setters
            /// preserve all other bits.
            /// </summary>
            public class InvLogicFmt : Value.UInt16Fmt
            {
                public bool InvLogic
                {
                    get { return (Rgst & 0x1) != 0; }
                    // Example: with Rgst 0x8001, InvLogic and Lock both read true. Setting
                    // InvLogic false clears only bit 0 and leaves 0x8000.
                    set { Rgst = (ushort)((Rgst & ~0x1) | ((value) ? 1 : 0)); }
                }
                public bool Lock
                {
                    get { return (Rgst & 0x8000) != 0; }
                    // Clears bit 15 with ~0x8000, then sets it again if value is true. Bits 0 to
                    // 14 are unchanged.
                    set { Rgst = (ushort)((Rgst & ~0x8000) | ((value) ? 0x8000 : 0)); }
                }
            }
            /// <summary>
            /// Serialize sends Param.Rgst, so both flags travel together in one register write.
            /// </summary>
            public InvLogicFmt Param { get; set; } = new InvLogicFmt();
            public ReqWriteSingleReg_RCInverseLogic(ParameterNova parent, Reg reg) : base(parent, reg) { }
            public override byte[] Serialize()
            {
                this.Data = Param.Rgst;
                return base.Serialize();
            }
        }

        /// <summary>
        /// CV制御時のターゲット値オペレーションモードのリクエストメッセージ
        /// </summary>
        public class ReqWriteSingleReg_TargetCvSource : ReqPresetSingleReg<ParameterNova>
        {
            /// <summary>
            /// VR_or_TARMINAL is 0, TERMINAL is 1 and COM is 2.
            /// </summary>
            public enum TargetCvSource { VR_or_TARMINAL, TERMINAL, COM }
            public Value.UIndex16Fmt Source { get; } = new Value.UIndex16Fmt(0, (ushort)EnumExtension.GetMaxIndex<TargetCvSource>());
            public ReqWriteSingleReg_TargetCvSource(ParameterNova parent, Reg reg) : base(parent, reg) { }
            public override byte[] Serialize()
            {
                this.Data = Source.Rgst;
                return base.Serialize();
            }
        }
        /// <summary>
        /// CC制御時のターゲット値オペレーションモードのリクエストメッセージ
        /// </summary>
        public class ReqWriteSingleReg_TargetCcSource : ReqPresetSingleReg<ParameterNova>
        {
            /// <summary>
            /// DROOP_or_TERMINAL is 0, TERMINAL is 1 and COM is 2.
            /// </summary>
            public enum TargetCcSource { DROOP_or_TERMINAL, TERMINAL, COM }
            public Value.UIndex16Fmt Source { get; } = new Value.UIndex16Fmt(0, (ushort)EnumExtension.GetMaxIndex<TargetCcSource>());
            public ReqWriteSingleReg_TargetCcSource(ParameterNova parent, Reg reg) : base(parent, reg) { }
            public override byte[] Serialize()
            {
                this.Data = Source.Rgst;
                return base.Serialize();
            }
        }
        /// <summary>
        /// COM入力時の目標電圧値設定のリクエストメッセージ
        /// </summary>
        public class ReqWriteSingleReg_ComTargetCv : ReqPresetSingleReg<ParameterNova>
        {
            /// <summary>
            /// The getter returns one persistent object. UpdateRatedValue changes its CoefA, and
            /// Serialize sends its Rgst.
            /// </summary>
            public ValueNova.SScale16Fmt Param { get; private set; } = new ValueNova.SScale16Fmt(COMMON_SCALE);
            public ReqWriteSingleReg_ComTargetCv(ParameterNova parent, Reg reg) : base(parent, reg) {
            }
            /// <summary>
            /// Only the voltage part of rated is used. An invalid voltage clears the coefficient
            /// instead of leaving the old one.
            /// </summary>
            public void UpdateRatedValue(IRatedInfo rated)
            {
                if (rated.Voltage.ValueValid)
                {
                    Param.CoefA = rated.Voltage.Value;
                }
                else
                {
                    Param.ClearCoefA();
                }
            }
            public override byte[] Serialize()
            {
                this.Data = Param.Rgst;
                return base.Serialize();
            }
        }
        /// <summary>
        /// COM入力時の目標電流値設定のリクエストメッセージ
        /// </summary>
        public class ReqWriteSingleReg_ComTargetCc : ReqPresetSingleReg<ParameterNova>
        {
            public ValueNova.SScale16Fmt Param { get; private set; } = new ValueNova.SScale16Fmt(COMMON_SCALE);
            public ReqWriteSingleReg_ComTargetCc(ParameterNova parent, Reg reg) : base(parent, reg)
            {
            }
            /// <summary>
            /// Only the current part of rated is used. An invalid current clears the coefficient.
            /// </summary>
            public void UpdateRatedValue(IRatedInfo rated)
            {
                if (rated.Current.ValueValid)
                {
                    Param.CoefA = rated.Current.Value;
                }
                else
                {
                    Param.ClearCoefA();
                }
            }
            public override byte[] Serialize()
            {
                this.Data = Param.Rgst;
                return base.Serialize();
            }
        }
        /// <summary>
        /// 立上り時間・立下り時間・速応性向上時間のリクエストメッセージ
        /// </summary>
        public class ReqWriteSingleReg_RiseTime : ReqPresetSingleReg<ParameterNova>
        {
            /// <summary>
            /// Index from 0 to RISETIME_INDEX_MAX, which is 15.
            /// </summary>
            public Value.UIndex16Fmt RiseTime { get; } = new Value.UIndex16Fmt(0, RISETIME_INDEX_MAX);
            public ReqWriteSingleReg_RiseTime(ParameterNova parent, Reg reg) : base(parent, reg) { }
            public override byte[] Serialize()
            {
                this.Data = RiseTime.Rgst;
                return base.Serialize();
            }
        }
        /// <summary>
        /// Plus-Finalモードのリクエストメッセージ
        /// </summary>
        public class ReqWriteSingleReg_PfMode : ReqPresetSingleReg<ParameterNova>
        {
            /// <summary>
            /// Tracking is 0 and Fix is 1.
            /// </summary>
            public enum PfMode { Tracking, Fix }
            public Value.UIndex16Fmt Mode { get; } = new Value.UIndex16Fmt(0, (ushort)EnumExtension.GetMaxIndex<PfMode>());
            public ReqWriteSingleReg_PfMode(ParameterNova parent, Reg reg) : base(parent, reg) { }
            public override byte[] Serialize()
            {
                this.Data = Mode.Rgst;
                return base.Serialize();
            }
        }
        /// <summary>
        /// Plus-Finalのしきい値設定のリクエストメッセージ
        /// </summary>
        public class ReqWriteSingleReg_PfThresh : ReqPresetSingleReg<ParameterNova>
        {
            /// <summary>
            /// Threshold and hysteresis both use COMMON_SCALE with rated: 100, and UpdateRatedValue
            /// never changes either.
            /// </summary>
            public ValueNova.SScale16Fmt Thresh { get; } = new ValueNova.SScale16Fmt(COMMON_SCALE, rated: 100);
            public ReqWriteSingleReg_PfThresh(ParameterNova parent, Reg reg) : base(parent, reg) { }
            public override byte[] Serialize()
            {
                this.Data = Thresh.Rgst;
                return base.Serialize();
            }
        }
        /// <summary>
        /// Plus-Finalのヒステリシス設定のリクエストメッセージ
        /// </summary>
        public class ReqWriteSingleReg_PfHysteresis : ReqPresetSingleReg<ParameterNova>
        {
            public ValueNova.SScale16Fmt Hysteresis { get; } = new ValueNova.SScale16Fmt(COMMON_SCALE, rated: 100);
            public ReqWriteSingleReg_PfHysteresis(ParameterNova parent, Reg reg) : base(parent, reg) { }
            public override byte[] Serialize()
            {
                this.Data = Hysteresis.Rgst;
                return base.Serialize();
            }
        }
        /// <summary>
        /// 16ビット整数値設定のリクエストメッセージ
        /// </summary>
        public class ReqWriteSingleReg_IntU16 : ReqPresetSingleReg<ParameterNova>
        {
            /// <summary>
            /// A public field rather than a property. PfCount_W is the only write here that uses
            /// this raw unsigned request.
            /// </summary>
            public Value.UInt16Fmt Param = new Value.UInt16Fmt();
            public ReqWriteSingleReg_IntU16(ParameterNova parent, Reg reg) : base(parent, reg)
            {
            }
            public override byte[] Serialize()
            {
                this.Data = Param.Rgst;
                return base.Serialize();
            }
        }
        /// <summary>
        /// ログインデックスリセットのリクエストメッセージ
        /// </summary>
        public class ReqWriteSingleReg_LogIndexReset : ReqPresetSingleReg<ParameterNova>
        {
            public ReqWriteSingleReg_LogIndexReset(ParameterNova parent, Reg reg) : base(parent, reg)
            {
            }
            public override byte[] Serialize()
            {
                // Sends 1 every time, so there is nothing to set before sending.
                this.Data = 1;
                return base.Serialize();
            }
        }
        /// <summary>
        /// 強制デフォルトのリクエストメッセージ
        /// </summary>
        public class ReqWriteSingleReg_ForceDefault : ReqPresetSingleReg<ParameterNova>
        {
            public ReqWriteSingleReg_ForceDefault(ParameterNova parent, Reg reg) : base(parent, reg)
            {
            }
            public override byte[] Serialize()
            {
                // Sends 1 every time. ExecForceDefault relies on this when it resends the same
                // request in every round.
                this.Data = 1;
                return base.Serialize();
            }
        }
        /// <summary>
        /// スレーブアドレス設定のリクエストメッセージ
        /// </summary>
        public class ReqWriteSingleReg_SlaveAddr : ReqPresetSingleReg<ParameterNova>
        {
            /// <summary>
            /// Range SLAVEAADR_MIN to SLAVEADDR_MAX, which is 1 to 247. ExecAutoSlaveId writes into
            /// this object before each send.
            /// </summary>
            public Value.UIndex16Fmt SlaveAddr { get; } = new Value.UIndex16Fmt(SLAVEAADR_MIN, SLAVEADDR_MAX);
            public ReqWriteSingleReg_SlaveAddr(ParameterNova parent, Reg reg) : base(parent, reg) { }
            public override byte[] Serialize()
            {
                this.Data = SlaveAddr.Rgst;
                return base.Serialize();
            }
        }
        /// <summary>
        /// ボーレート設定のリクエストメッセージ
        /// </summary>
        public class ReqWriteSingleReg_BaudRate : ReqPresetSingleReg<ParameterNova>
        {
            /// <summary>
            /// MASK is the last member, and the upper bound is GetMaxIndex minus one. When
            /// GetMaxIndex gives MASK's position, the usable indexes run from BPS_2400 at 0 to
            /// BPS_115200 at 6.
            /// </summary>
            public enum BaudRate { BPS_2400, BPS_4800, BPS_9600, BPS_19200, BPS_38400, BPS_57600, BPS_115200, MASK }
            public Value.UIndex16Fmt BaudRateIndex { get; } = new Value.UIndex16Fmt(0, (ushort)(EnumExtension.GetMaxIndex<BaudRate>() - 1));
            public ReqWriteSingleReg_BaudRate(ParameterNova parent, Reg reg) : base(parent, reg) { }
            public override byte[] Serialize()
            {
                this.Data = BaudRateIndex.Rgst;
                return base.Serialize();
            }
        }
        /// <summary>
        /// パリティ設定のリクエストメッセージ
        /// </summary>
        public class ReqWriteSingleReg_Parity : ReqPresetSingleReg<ParameterNova>
        {
            /// <summary>
            /// Uses the same minus-one bound as the baud rate, which keeps the trailing MASK member
            /// out of the range.
            /// </summary>
            public enum Parity { None, Odd, Even, MASK }
            public Value.UIndex16Fmt ParityIndex { get; } = new Value.UIndex16Fmt(0, (ushort)(EnumExtension.GetMaxIndex<Parity>() - 1));
            public ReqWriteSingleReg_Parity(ParameterNova parent, Reg reg) : base(parent, reg) { }
            public override byte[] Serialize()
            {
                this.Data = ParityIndex.Rgst;
                return base.Serialize();
            }
        }
        /// <summary>
        /// Modbus応答遅延設定のリクエストメッセージ
        /// </summary>
        public class ReqWriteSingleReg_ResDelay : ReqPresetSingleReg<ParameterNova>
        {
            /// <summary>
            /// Range RES_DELAY_MIN to RES_DELAY_MAX, which is 0 to 99.
            /// </summary>
            public Value.UIndex16Fmt MsecIndex { get; } = new Value.UIndex16Fmt(RES_DELAY_MIN, RES_DELAY_MAX);
            public ReqWriteSingleReg_ResDelay(ParameterNova parent, Reg reg) : base(parent, reg) { }
            public override byte[] Serialize()
            {
                this.Data = MsecIndex.Rgst;
                return base.Serialize();
            }
        }
        /// <summary>
        /// 過電圧・過電流保護動作モードのリクエストメッセージ
        /// </summary>
        public class ReqWriteSingleReg_ProtectionModeUser : ReqPresetSingleReg<ParameterNova>
        {
            /// <summary>
            /// RECOVER is 0, LATCH is 1 and PROTECT is 2, in enum order.
            /// </summary>
            public enum ProtectionMode { RECOVER, LATCH, PROTECT }
            public Value.UIndex16Fmt Mode { get; } = new Value.UIndex16Fmt(0, (ushort)EnumExtension.GetMaxIndex<ProtectionMode>());
            public ReqWriteSingleReg_ProtectionModeUser(ParameterNova parent, Reg reg) : base(parent, reg) { }
            public override byte[] Serialize()
            {
                this.Data = Mode.Rgst;
                return base.Serialize();
            }
        }
        /// <summary>
        /// 工場出荷状態の復帰のリクエストメッセージ
        /// </summary>
        public class ReqWriteSingleReg_FactoryReset : ReqPresetSingleReg<ParameterNova>
        {
            public ReqWriteSingleReg_FactoryReset(ParameterNova parent, Reg reg) : base(parent, reg)
            {
            }
            public override byte[] Serialize()
            {
                // Sends 1 every time, like the force-default and log-index-reset requests.
                this.Data = 1;
                return base.Serialize();
            }
        }
        #endregion
        #endregion
    }
}
