/*
 * A tab view model for viewing and writing a device's protection settings over a register-based
 * link. These settings are the OVP and OCP protection modes, two universal select and output
 * channels, and the CV and CC PF mode, count, thresholds and hysteresis. Each setting has a read
 * command, which sends a holding-register read through _com and passes the response data to SetUi.
 * Each also has a write command, which sends the matching single-register write request held in
 * _param. Bound properties read and edit per-setting UiIndex or UiText fields, and the setters
 * route through the same write-request value objects that the write commands send. A radix
 * observer and an enable observer registered on _param keep the text and button states current.
 */
using System;
using System.Threading.Tasks;

using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

using Communicator.Parameter;
using Communicator.Properties;

namespace Communicator.ViewModel
{
	/// <summary>
	/// Every command body runs only when _param.SetBusy() returns true, and it ends by storing the
	/// Model.Status of its last exchange in _param.Status. Each setting is tied to a pair of _R and
	/// _W request objects in _param, plus one UI field here.
	/// </summary>
	public class TabProtectionViewModel : ViewModelBaseEx
	{
		//--------------------------------------------------
		// Constructors
		//--------------------------------------------------

		public TabProtectionViewModel(Model.ICom com, IParameter param)
			: base(com, param)
		{
			// Observer
			_param.AddEnableObserver(OnEnableChanged);
			// The radix handler re-renders the unit label and all fifteen fields when the
			// hex/decimal flag changes. The enable handler re-raises every button-enable property.
			// Both handlers are removed again in the finalizer.
			_param.AddRadixObserver(OnRadixChange);

			//--------------------------------------------------
			// Status Bar
			//--------------------------------------------------

			UnitText = _param.RadixHex ? Resources.String_Unit_Hex : Resources.String_Unit_Dec;

			//--------------------------------------------------
			// Command
			//--------------------------------------------------
			OvpModeWriteCommand = new RelayCommand(async () =>
			{
				// Write pattern used by all write commands: when SetBusy refuses, nothing is sent
				// and Status is left alone. Otherwise the request object ProtectModeOvp_W is sent
				// as it currently stands, and its status is stored. That object is the same Mode
				// holder the OVP properties edit through SetRgst and SetIndex.
				if (_param.SetBusy()) _param.Status = (await _com.Send<ParameterNova.ReqWriteSingleReg_ProtectionModeUser, Model.Message.Pdu.ResPresetSingleReg<ParameterNova>>(_param.ProtectModeOvp_W)).Status;
			});
			// Same as OVP but sends ProtectModeOcp_W, whose Mode is edited by the three OCP option
			// properties.
			OcpModeWriteCommand = new RelayCommand(async () =>
			{
				if (_param.SetBusy()) _param.Status = (await _com.Send<ParameterNova.ReqWriteSingleReg_ProtectionModeUser, Model.Message.Pdu.ResPresetSingleReg<ParameterNova>>(_param.ProtectModeOcp_W)).Status;
			});

			//--------------------------------------------------
			OvpModeReadCommand = new RelayCommand(async () =>
			{
				// Read pattern used by all single-setting read commands: guard with SetBusy, send
				// the read request, hand the response words to SetUi, then publish the status.
				if(_param.SetBusy())
				{
					// Only the Status is kept from the awaited result; the register words are
					// taken afterwards from the request object's own Response.
					var sts = (await _com.Send<Model.Message.Pdu.ReqReadHoldReg<ParameterNova>, Model.Message.Pdu.ResReadHoldReg<ParameterNova>>(_param.ProtectModeOvp_R)).Status;
					// Data is read even when the status is not ACK. SetUi receives the status as
					// well and can decide from it how to use the data.
					var data = _param.ProtectModeOvp_R.Response.Data;

					// The write request's Mode object is passed alongside the data, so the value
					// read and the value the write command later sends share one holder. Offset 0
					// takes the first word of this response. ExecReadAll instead reads the
					// ProtectMode_R block and picks the OVP word out at Reg.OFS_PROTECT_MODE_OVP.
					SetUi(sts, _ovpMode, _param.ProtectModeOvp_W.Request.Mode, data, 0);

					// Status is assigned only after SetUi has run, so anything reacting to Status
					// sees the fields already refreshed.
					_param.Status = sts;
				}
			});
			// OCP counterpart of the OVP read, using ProtectModeOcp_R and offset 0.
			OcpModeReadCommand = new RelayCommand(async () =>
			{
				if(_param.SetBusy())
				{
					var sts = (await _com.Send<Model.Message.Pdu.ReqReadHoldReg<ParameterNova>, Model.Message.Pdu.ResReadHoldReg<ParameterNova>>(_param.ProtectModeOcp_R)).Status;
					var data = _param.ProtectModeOcp_R.Response.Data;

					SetUi(sts, _ocpMode, _param.ProtectModeOcp_W.Request.Mode, data, 0);

					_param.Status = sts;
				}
			});

			//--------------------------------------------------
			UnvslSelect1WriteCommand = new RelayCommand(async () =>
			{
				// Universal select 1 and 2 share the request type ReqWriteSingleReg_UnvslSelect
				// but send separate request objects, UnvslSelect1_W and UnvslSelect2_W.
				if (_param.SetBusy()) _param.Status = (await _com.Send<ParameterNova.ReqWriteSingleReg_UnvslSelect, Model.Message.Pdu.ResPresetSingleReg<ParameterNova>>(_param.UnvslSelect1_W)).Status;
			});
			// Universal outputs are written with ReqWriteSingleReg_UnvslOutput; output 2 below
			// follows the same shape with UnvslOutput2_W.
			UnvslOutput1WriteCommand = new RelayCommand(async () =>
			{
				if (_param.SetBusy()) _param.Status = (await _com.Send<ParameterNova.ReqWriteSingleReg_UnvslOutput, Model.Message.Pdu.ResPresetSingleReg<ParameterNova>>(_param.UnvslOutput1_W)).Status;
			});
			UnvslSelect2WriteCommand = new RelayCommand(async () =>
			{
				if (_param.SetBusy()) _param.Status = (await _com.Send<ParameterNova.ReqWriteSingleReg_UnvslSelect, Model.Message.Pdu.ResPresetSingleReg<ParameterNova>>(_param.UnvslSelect2_W)).Status;
			});
			UnvslOutput2WriteCommand = new RelayCommand(async () =>
			{
				if (_param.SetBusy()) _param.Status = (await _com.Send<ParameterNova.ReqWriteSingleReg_UnvslOutput, Model.Message.Pdu.ResPresetSingleReg<ParameterNova>>(_param.UnvslOutput2_W)).Status;
			});

			//--------------------------------------------------
			UnvslSelect1ReadCommand = new RelayCommand(async () =>
			{
				// Reads universal select 1 alone. The Select object of UnvslSelect1_W receives the
				// value alongside _unvslSelect1.
				if(_param.SetBusy())
				{
					var sts = (await _com.Send<Model.Message.Pdu.ReqReadHoldReg<ParameterNova>, Model.Message.Pdu.ResReadHoldReg<ParameterNova>>(_param.UnvslSelect1_R)).Status;
					var data = _param.UnvslSelect1_R.Response.Data;

					// Offset 0 here, versus Reg.OFS_UNIVERSAL_SELECT1 when the same setting is
					// taken from the shared UnvslSelect_R block in ExecReadAll.
					SetUi(sts, _unvslSelect1, _param.UnvslSelect1_W.Request.Select, data, 0);

					_param.Status = sts;
				}
			});

			//--------------------------------------------------
			UnvslOutput1ReadCommand = new RelayCommand(async () =>
			{
				if(_param.SetBusy())
				{
					var sts = (await _com.Send<Model.Message.Pdu.ReqReadHoldReg<ParameterNova>, Model.Message.Pdu.ResReadHoldReg<ParameterNova>>(_param.UnvslOutput1_R)).Status;
					var data = _param.UnvslOutput1_R.Response.Data;

					// Output values land in the Output object of UnvslOutput1_W; the High and Low
					// properties map them to index 1 and index 0.
					SetUi(sts, _unvslOutput1, _param.UnvslOutput1_W.Request.Output, data, 0);

					_param.Status = sts;
				}
			});

			//--------------------------------------------------
			UnvslSelect2ReadCommand = new RelayCommand(async () =>
			{
				if(_param.SetBusy())
				{
					var sts = (await _com.Send<Model.Message.Pdu.ReqReadHoldReg<ParameterNova>, Model.Message.Pdu.ResReadHoldReg<ParameterNova>>(_param.UnvslSelect2_R)).Status;
					var data = _param.UnvslSelect2_R.Response.Data;

					SetUi(sts, _unvslSelect2, _param.UnvslSelect2_W.Request.Select, data, 0);

					_param.Status = sts;
				}
			});

			//--------------------------------------------------
			UnvslOutput2ReadCommand = new RelayCommand(async () =>
			{
				if(_param.SetBusy())
				{
					var sts = (await _com.Send<Model.Message.Pdu.ReqReadHoldReg<ParameterNova>, Model.Message.Pdu.ResReadHoldReg<ParameterNova>>(_param.UnvslOutput2_R)).Status;
					var data = _param.UnvslOutput2_R.Response.Data;

					SetUi(sts, _unvslOutput2, _param.UnvslOutput2_W.Request.Output, data, 0);

					_param.Status = sts;
				}
			});

			//--------------------------------------------------
			CvPfModeWriteCommand = new RelayCommand(async () =>
			{
				// CV and CC PF modes use one request type, ReqWriteSingleReg_PfMode, with separate
				// request objects.
				if (_param.SetBusy()) _param.Status = (await _com.Send<ParameterNova.ReqWriteSingleReg_PfMode, Model.Message.Pdu.ResPresetSingleReg<ParameterNova>>(_param.CvPfMode_W)).Status;
			});
			CcPfModeWriteCommand = new RelayCommand(async () =>
			{
				if (_param.SetBusy()) _param.Status = (await _com.Send<ParameterNova.ReqWriteSingleReg_PfMode, Model.Message.Pdu.ResPresetSingleReg<ParameterNova>>(_param.CcPfMode_W)).Status;
			});

			//--------------------------------------------------
			CvPfModeReadCommand = new RelayCommand(async () =>
			{
				if(_param.SetBusy())
				{
					var sts = (await _com.Send<Model.Message.Pdu.ReqReadHoldReg<ParameterNova>, Model.Message.Pdu.ResReadHoldReg<ParameterNova>>(_param.CvPfMode_R)).Status;
					var data = _param.CvPfMode_R.Response.Data;

					// CV PF mode read; ExecReadAll reads the same word at Reg.OFS_PF_MODE_CV
					// within PfMode_R.
					SetUi(sts, _cvpfMode, _param.CvPfMode_W.Request.Mode, data, 0);

					_param.Status = sts;
				}
			});
			CcPfModeReadCommand = new RelayCommand(async () =>
			{
				if(_param.SetBusy())
				{
					var sts = (await _com.Send<Model.Message.Pdu.ReqReadHoldReg<ParameterNova>, Model.Message.Pdu.ResReadHoldReg<ParameterNova>>(_param.CcPfMode_R)).Status;
					var data = _param.CcPfMode_R.Response.Data;

					SetUi(sts, _ccpfMode, _param.CcPfMode_W.Request.Mode, data, 0);

					_param.Status = sts;
				}
			});

			//--------------------------------------------------
			PfCountWriteCommand = new RelayCommand(async () =>
			{
				// PF count is written with the generic ReqWriteSingleReg_IntU16 request; its value
				// object is exposed as Request.Param rather than a named field.
				if (_param.SetBusy()) _param.Status = (await _com.Send<ParameterNova.ReqWriteSingleReg_IntU16, Model.Message.Pdu.ResPresetSingleReg<ParameterNova>>(_param.PfCount_W)).Status;
			});

			//--------------------------------------------------
			PfCountReadCommand = new RelayCommand(async () =>
			{
				if(_param.SetBusy())
				{
					var sts = (await _com.Send<Model.Message.Pdu.ReqReadHoldReg<ParameterNova>, Model.Message.Pdu.ResReadHoldReg<ParameterNova>>(_param.PfCount_R)).Status;
					var data = _param.PfCount_R.Response.Data;

					// PF count is the only setting whose ExecReadAll step reuses this same
					// single-setting request, PfCount_R, with offset 0.
					SetUi(sts, _pfCount, _param.PfCount_W.Request.Param, data, 0);

					_param.Status = sts;
				}
			});

			//--------------------------------------------------
			CvPfTrackingThWriteCommand = new RelayCommand(async () =>
			{
				// The four threshold writes share ReqWriteSingleReg_PfThresh. CV and CC, and
				// tracking and fixed, are told apart only by which _W object is sent.
				if (_param.SetBusy()) _param.Status = (await _com.Send<ParameterNova.ReqWriteSingleReg_PfThresh, Model.Message.Pdu.ResPresetSingleReg<ParameterNova>>(_param.CvPfTrackingThresh_W)).Status;
			});
			CvPfFixThWriteCommand = new RelayCommand(async () =>
			{
				if (_param.SetBusy()) _param.Status = (await _com.Send<ParameterNova.ReqWriteSingleReg_PfThresh, Model.Message.Pdu.ResPresetSingleReg<ParameterNova>>(_param.CvPfFixThresh_W)).Status;
			});
			CcPfTrackingThWriteCommand = new RelayCommand(async () =>
			{
				if (_param.SetBusy()) _param.Status = (await _com.Send<ParameterNova.ReqWriteSingleReg_PfThresh, Model.Message.Pdu.ResPresetSingleReg<ParameterNova>>(_param.CcPfTrackingThresh_W)).Status;
			});
			CcPfFixThWriteCommand = new RelayCommand(async () =>
			{
				if (_param.SetBusy()) _param.Status = (await _com.Send<ParameterNova.ReqWriteSingleReg_PfThresh, Model.Message.Pdu.ResPresetSingleReg<ParameterNova>>(_param.CcPfFixThresh_W)).Status;
			});

			//--------------------------------------------------
			CvPfTrackingThReadCommand = new RelayCommand(async () =>
			{
				if(_param.SetBusy())
				{
					var sts = (await _com.Send<Model.Message.Pdu.ReqReadHoldReg<ParameterNova>, Model.Message.Pdu.ResReadHoldReg<ParameterNova>>(_param.CvPfTrackingThresh_R)).Status;
					var data = _param.CvPfTrackingThresh_R.Response.Data;

					// CV tracking threshold read. In ExecReadAll this word comes from the
					// CvPfThresh_R block at Reg.OFS_PF_THRESH_CV_TRACKING, next to the CV fixed
					// threshold.
					SetUi(sts, _cvpfTrackingTh, _param.CvPfTrackingThresh_W.Request.Thresh, data, 0);

					_param.Status = sts;
				}
			});
			CcPfTrackingThReadCommand = new RelayCommand(async () =>
			{
				if(_param.SetBusy())
				{
					var sts = (await _com.Send<Model.Message.Pdu.ReqReadHoldReg<ParameterNova>, Model.Message.Pdu.ResReadHoldReg<ParameterNova>>(_param.CcPfTrackingThresh_R)).Status;
					var data = _param.CcPfTrackingThresh_R.Response.Data;

					SetUi(sts, _ccpfTrackingTh, _param.CcPfTrackingThresh_W.Request.Thresh, data, 0);

					_param.Status = sts;
				}
			});
			CvPfFixThReadCommand = new RelayCommand(async () =>
			{
				if(_param.SetBusy())
				{
					var sts = (await _com.Send<Model.Message.Pdu.ReqReadHoldReg<ParameterNova>, Model.Message.Pdu.ResReadHoldReg<ParameterNova>>(_param.CvPfFixThresh_R)).Status;
					var data = _param.CvPfFixThresh_R.Response.Data;

					SetUi(sts, _cvpfFixTh, _param.CvPfFixThresh_W.Request.Thresh, data, 0);

					_param.Status = sts;
				}
			});
			CcPfFixThReadCommand = new RelayCommand(async () =>
			{
				if(_param.SetBusy())
				{
					var sts = (await _com.Send<Model.Message.Pdu.ReqReadHoldReg<ParameterNova>, Model.Message.Pdu.ResReadHoldReg<ParameterNova>>(_param.CcPfFixThresh_R)).Status;
					var data = _param.CcPfFixThresh_R.Response.Data;

					SetUi(sts, _ccpfFixTh, _param.CcPfFixThresh_W.Request.Thresh, data, 0);

					_param.Status = sts;
				}
			});

			//--------------------------------------------------
			CvPfHysWriteCommand = new RelayCommand(async () =>
			{
				// CV and CC hysteresis writes share ReqWriteSingleReg_PfHysteresis.
				if (_param.SetBusy()) _param.Status = (await _com.Send<ParameterNova.ReqWriteSingleReg_PfHysteresis, Model.Message.Pdu.ResPresetSingleReg<ParameterNova>>(_param.CvPfHysteresis_W)).Status;
			});
			CcPfHysWriteCommand = new RelayCommand(async () =>
			{
				if (_param.SetBusy()) _param.Status = (await _com.Send<ParameterNova.ReqWriteSingleReg_PfHysteresis, Model.Message.Pdu.ResPresetSingleReg<ParameterNova>>(_param.CcPfHysteresis_W)).Status;
			});

			//--------------------------------------------------
			CvPfHysReadCommand = new RelayCommand(async () =>
			{
				if(_param.SetBusy())
				{
					var sts = (await _com.Send<Model.Message.Pdu.ReqReadHoldReg<ParameterNova>, Model.Message.Pdu.ResReadHoldReg<ParameterNova>>(_param.CvPfHysteresis_R)).Status;
					var data = _param.CvPfHysteresis_R.Response.Data;

					// CV hysteresis read; ExecReadAll takes it from PfHysteresis_R at
					// Reg.OFS_PF_HYSTERESIS_CV.
					SetUi(sts, _cvpfHys, _param.CvPfHysteresis_W.Request.Hysteresis, data, 0);

					_param.Status = sts;
				}
			});
			CcPfHysReadCommand = new RelayCommand(async () =>
			{
				if(_param.SetBusy())
				{
					var sts = (await _com.Send<Model.Message.Pdu.ReqReadHoldReg<ParameterNova>, Model.Message.Pdu.ResReadHoldReg<ParameterNova>>(_param.CcPfHysteresis_R)).Status;
					var data = _param.CcPfHysteresis_R.Response.Data;

					SetUi(sts, _ccpfHys, _param.CcPfHysteresis_W.Request.Hysteresis, data, 0);

					_param.Status = sts;
				}
			});

			//--------------------------------------------------
			// All command
			//--------------------------------------------------

			AllReadCommand = new RelayCommand(async () =>
			{
				// One SetBusy check covers the whole sequence of up to eight reads in ExecReadAll.
				// Only its final status is stored, once, at the end.
				if(_param.SetBusy())
				{
					_param.Status = await ExecReadAll();
				}
			});
		}

		/// <summary>
		/// Reads every setting on the tab in eight grouped requests, splitting each response into
		/// one or two fields with the Reg offsets. A request is attempted only while the previous
		/// status is ACK. For example, if PfMode_R fails, the PF count, threshold, hysteresis and
		/// universal output reads are skipped. Their fields keep their old contents, and the
		/// PfMode_R status is returned.
		/// </summary>
		private async Task<Model.Status> ExecReadAll()
		{
			// The first request is always sent; its two SetUi calls run whatever the status, like
			// those of every later block that is actually sent.
			var sts = (await _com.Send<Model.Message.Pdu.ReqReadHoldReg<ParameterNova>, Model.Message.Pdu.ResReadHoldReg<ParameterNova>>(_param.ProtectMode_R)).Status;
			var data = _param.ProtectMode_R.Response.Data;

			// Both protection modes come from one response, at Reg.OFS_PROTECT_MODE_OVP and
			// Reg.OFS_PROTECT_MODE_OCP. Each value goes to the same write-request Mode object as
			// in the single reads.
			SetUi(sts, _ovpMode, _param.ProtectModeOvp_W.Request.Mode, data, Reg.OFS_PROTECT_MODE_OVP);
			SetUi(sts, _ocpMode, _param.ProtectModeOcp_W.Request.Mode, data, Reg.OFS_PROTECT_MODE_OCP);

			// Each gate tests the status of the step before it, so a single non-ACK stops all
			// remaining steps.
			if (sts == Model.Status.ACK)
			{
				sts = (await _com.Send<Model.Message.Pdu.ReqReadHoldReg<ParameterNova>, Model.Message.Pdu.ResReadHoldReg<ParameterNova>>(_param.UnvslSelect_R)).Status;
				data = _param.UnvslSelect_R.Response.Data;

				SetUi(sts, _unvslSelect1, _param.UnvslSelect1_W.Request.Select, data, Reg.OFS_UNIVERSAL_SELECT1);
				SetUi(sts, _unvslSelect2, _param.UnvslSelect2_W.Request.Select, data, Reg.OFS_UNIVERSAL_SELECT2);
			}

			if (sts == Model.Status.ACK)
			{
				sts = (await _com.Send<Model.Message.Pdu.ReqReadHoldReg<ParameterNova>, Model.Message.Pdu.ResReadHoldReg<ParameterNova>>(_param.PfMode_R)).Status;
				data = _param.PfMode_R.Response.Data;

				SetUi(sts, _cvpfMode, _param.CvPfMode_W.Request.Mode, data, Reg.OFS_PF_MODE_CV);
				SetUi(sts, _ccpfMode, _param.CcPfMode_W.Request.Mode, data, Reg.OFS_PF_MODE_CC);
			}

			if (sts == Model.Status.ACK)
			{
				// PF count has no grouped request here; the single-setting PfCount_R is reused
				// with offset 0.
				sts = (await _com.Send<Model.Message.Pdu.ReqReadHoldReg<ParameterNova>, Model.Message.Pdu.ResReadHoldReg<ParameterNova>>(_param.PfCount_R)).Status;
				data = _param.PfCount_R.Response.Data;

				SetUi(sts, _pfCount, _param.PfCount_W.Request.Param, data, 0);
			}

			if (sts == Model.Status.ACK)
			{
				// CV thresholds are read together, then the CC thresholds in the next step, each
				// split by its tracking and fixed offsets.
				sts = (await _com.Send<Model.Message.Pdu.ReqReadHoldReg<ParameterNova>, Model.Message.Pdu.ResReadHoldReg<ParameterNova>>(_param.CvPfThresh_R)).Status;
				data = _param.CvPfThresh_R.Response.Data;

				SetUi(sts, _cvpfTrackingTh, _param.CvPfTrackingThresh_W.Request.Thresh, data, Reg.OFS_PF_THRESH_CV_TRACKING);
				SetUi(sts, _cvpfFixTh, _param.CvPfFixThresh_W.Request.Thresh, data, Reg.OFS_PF_THRESH_CV_FIX);
			}

			if (sts == Model.Status.ACK)
			{
				sts = (await _com.Send<Model.Message.Pdu.ReqReadHoldReg<ParameterNova>, Model.Message.Pdu.ResReadHoldReg<ParameterNova>>(_param.CcPfThresh_R)).Status;
				data = _param.CcPfThresh_R.Response.Data;

				SetUi(sts, _ccpfTrackingTh, _param.CcPfTrackingThresh_W.Request.Thresh, data, Reg.OFS_PF_THRESH_CC_TRACKING);
				SetUi(sts, _ccpfFixTh, _param.CcPfFixThresh_W.Request.Thresh, data, Reg.OFS_PF_THRESH_CC_FIX);
			}

			if (sts == Model.Status.ACK)
			{
				sts = (await _com.Send<Model.Message.Pdu.ReqReadHoldReg<ParameterNova>, Model.Message.Pdu.ResReadHoldReg<ParameterNova>>(_param.PfHysteresis_R)).Status;
				data = _param.PfHysteresis_R.Response.Data;

				SetUi(sts, _cvpfHys, _param.CvPfHysteresis_W.Request.Hysteresis, data, Reg.OFS_PF_HYSTERESIS_CV);
				SetUi(sts, _ccpfHys, _param.CcPfHysteresis_W.Request.Hysteresis, data, Reg.OFS_PF_HYSTERESIS_CC);
			}

			// Universal outputs are read last, after the hysteresis block, even though they are
			// grouped with the selects elsewhere in this class.
			if (sts == Model.Status.ACK)
			{
				sts = (await _com.Send<Model.Message.Pdu.ReqReadHoldReg<ParameterNova>, Model.Message.Pdu.ResReadHoldReg<ParameterNova>>(_param.UnvslOutput_R)).Status;
				data = _param.UnvslOutput_R.Response.Data;

				SetUi(sts, _unvslOutput1, _param.UnvslOutput1_W.Request.Output, data, Reg.OFS_UNIVERSAL_OUTPUT1);
				SetUi(sts, _unvslOutput2, _param.UnvslOutput2_W.Request.Output, data, Reg.OFS_UNIVERSAL_OUTPUT2);
			}

			// This is the status of the last request sent. It is ACK only when all eight
			// succeeded.
			return sts;
		}

		/// <summary>
		/// Unregisters the two handlers added in the constructor. As a finalizer this runs only
		/// when the garbage collector finalizes the object, on the finalizer thread.
		/// </summary>
		~TabProtectionViewModel()
		{
			// Remove observer
			_param.RemoveEnableObserver(OnEnableChanged);
			_param.RemoveRadixObserver(OnRadixChange);
		}

		/// <summary>
		/// Radix observer: the hex flag picks the unit label and is passed to UpdateRadix for each
		/// of the fifteen UI fields, paired with the same write-request value object its properties
		/// use.
		/// </summary>
		private void OnRadixChange(object sender, bool hex)
		{
			// StatusBar
			UnitText = hex ? Resources.String_Unit_Hex : Resources.String_Unit_Dec;

			// Tab Contents
			UpdateRadix(_ovpMode, _param.ProtectModeOvp_W.Request.Mode, hex);
			// The order of these calls is free; each call touches only its own field and value
			// object.
			UpdateRadix(_ocpMode, _param.ProtectModeOcp_W.Request.Mode, hex);
			UpdateRadix(_unvslSelect1, _param.UnvslSelect1_W.Request.Select, hex);
			UpdateRadix(_unvslSelect2, _param.UnvslSelect2_W.Request.Select, hex);
			UpdateRadix(_unvslOutput1, _param.UnvslOutput1_W.Request.Output, hex);
			UpdateRadix(_unvslOutput2, _param.UnvslOutput2_W.Request.Output, hex);
			UpdateRadix(_cvpfMode, _param.CvPfMode_W.Request.Mode, hex);
			UpdateRadix(_ccpfMode, _param.CcPfMode_W.Request.Mode, hex);
			UpdateRadix(_pfCount, _param.PfCount_W.Request.Param, hex);
			UpdateRadix(_cvpfTrackingTh, _param.CvPfTrackingThresh_W.Request.Thresh, hex);
			UpdateRadix(_cvpfFixTh, _param.CvPfFixThresh_W.Request.Thresh, hex);
			UpdateRadix(_ccpfTrackingTh, _param.CcPfTrackingThresh_W.Request.Thresh, hex);
			UpdateRadix(_ccpfFixTh, _param.CcPfFixThresh_W.Request.Thresh, hex);
			UpdateRadix(_cvpfHys, _param.CvPfHysteresis_W.Request.Hysteresis, hex);
			UpdateRadix(_ccpfHys, _param.CcPfHysteresis_W.Request.Hysteresis, hex);

		}

		/// <summary>
		/// Enable observer. The connection flag and slave id passed in are not used, because every
		/// enable getter reads _param.Connected and _param.ReadIsEnable live.
		/// </summary>
		private void OnEnableChanged(object sender, bool connected, byte slaveId)
		{
			// Raising the change makes bindings re-query ReadIsEnable, which drives the read
			// buttons and the read-all button.
			RaisePropertyChanged(nameof(ReadIsEnable));
			
			// Each write-enable property combines its field's Enable with _param.Connected. All
			// fifteen are raised so that every write button re-evaluates after a connection
			// change.
			RaisePropertyChanged(nameof(OvpModeWriteIsEnable));
			RaisePropertyChanged(nameof(OcpModeWriteIsEnable));

			RaisePropertyChanged(nameof(UnvslSelect1WriteIsEnable));
			RaisePropertyChanged(nameof(UnvslOutput1WriteIsEnable));
			RaisePropertyChanged(nameof(UnvslSelect2WriteIsEnable));
			RaisePropertyChanged(nameof(UnvslOutput2WriteIsEnable));

			RaisePropertyChanged(nameof(CvPfModeWriteIsEnable));
			RaisePropertyChanged(nameof(CcPfModeWriteIsEnable));
			RaisePropertyChanged(nameof(PfCountWriteIsEnable));
			RaisePropertyChanged(nameof(CvPfTrackingThWriteIsEnable));
			RaisePropertyChanged(nameof(CvPfFixThWriteIsEnable));
			RaisePropertyChanged(nameof(CcPfTrackingThWriteIsEnable));
			RaisePropertyChanged(nameof(CcPfFixThWriteIsEnable));
			RaisePropertyChanged(nameof(CvPfHysWriteIsEnable));
			RaisePropertyChanged(nameof(CcPfHysWriteIsEnable));
		}

		/// <summary>
		/// The field starts with the hex unit, but the constructor immediately replaces it
		/// according to _param.RadixHex.
		/// </summary>
		private string _unitText = Resources.String_Unit_Hex;
		/// <summary>
		/// Unit label for the status bar. It is set in the constructor and in OnRadixChange.
		/// </summary>
		public string UnitText
		{
			get
			{
				return _unitText;
			}

			set
			{
				// MvvmLight Set raises PropertyChanged for UnitText only when the value actually
				// changes.
				Set(ref _unitText, value);
			}
		}

		// Protect Mode
		private UiIndex _ovpMode = new UiIndex(nameof(OvpModeRgstText), nameof(OvpModeRecover), nameof(OvpModeLatch), nameof(OvpModeWriteIsEnable));
		/// <summary>
		/// Raw register text for OVP mode. Edits go through SetRgst with the current radix into the
		/// same Mode object that OvpModeWriteCommand sends.
		/// </summary>
		public string OvpModeRgstText
		{
			get
			{
				return _ovpMode.RgstText;
			}
			set
			{
				SetRgst(_ovpMode, _param.ProtectModeOvp_W.Request.Mode, value, _param.RadixHex);
			}
		}
		/// <summary>
		/// The mode is shown as radio options over _ovpMode.Index: 0 is recover and 1 is latch. A
		/// false assignment is ignored, so only the newly checked option changes the index.
		/// </summary>
		public bool OvpModeRecover
		{
			get
			{
				return _ovpMode.Index == 0;
			}
			set
			{
				if (value) SetIndex(_ovpMode, _param.ProtectModeOvp_W.Request.Mode, 0, _param.RadixHex);
			}
		}
		public bool OvpModeLatch
		{
			get
			{
				return _ovpMode.Index == 1;
			}
			set
			{
				if (value) SetIndex(_ovpMode, _param.ProtectModeOvp_W.Request.Mode, 1, _param.RadixHex);
			}
		}
		/// <summary>
		/// True only while the field is enabled and the link is connected. OnEnableChanged raises
		/// this property when the connection changes.
		/// </summary>
		public bool OvpModeWriteIsEnable
		{
			get
			{
				return _ovpMode.Enable && _param.Connected;
			}
			// Assignments are discarded; the value is always derived in the getter.
			set
			{
			}
		}
		/// <summary>
		/// Unlike OVP, this field is built with three option property names, since OCP mode adds a
		/// third option at index 2.
		/// </summary>
		private UiIndex _ocpMode = new UiIndex(nameof(OcpModeRgstText), nameof(OcpModeRecover), nameof(OcpModeLatch), nameof(OcpModeProtect), nameof(OcpModeWriteIsEnable));
		public string OcpModeRgstText
		{
			get
			{
				return _ocpMode.RgstText;
			}
			set
			{
				SetRgst(_ocpMode, _param.ProtectModeOcp_W.Request.Mode, value, _param.RadixHex);
			}
		}
		public bool OcpModeRecover
		{
			get
			{
				return _ocpMode.Index == 0;
			}
			set
			{
				if (value) SetIndex(_ocpMode, _param.ProtectModeOcp_W.Request.Mode, 0, _param.RadixHex);
			}
		}
		public bool OcpModeLatch
		{
			get
			{
				return _ocpMode.Index == 1;
			}
			set
			{
				if (value) SetIndex(_ocpMode, _param.ProtectModeOcp_W.Request.Mode, 1, _param.RadixHex);
			}
		}
		/// <summary>
		/// OCP protect option: checked when Index is 2. Like the other options, setting true
		/// selects it and setting false does nothing.
		/// </summary>
		public bool OcpModeProtect
		{
			get
			{
				return _ocpMode.Index == 2;
			}
			set
			{
				if (value) SetIndex(_ocpMode, _param.ProtectModeOcp_W.Request.Mode, 2, _param.RadixHex);
			}
		}
		public bool OcpModeWriteIsEnable
		{
			get
			{
				return _ocpMode.Enable && _param.Connected;
			}
			set
			{
			}
		}

		// Unviersal Selection
		private UiIndex _unvslSelect1 = new UiIndex(nameof(UnvslSelect1RgstText), nameof(UnvslSelect1SelectedIndex), nameof(UnvslSelect1WriteIsEnable));
		/// <summary>
		/// Register text for universal select 1, edited with SetRgst through UnvslSelect1_W's
		/// Select object.
		/// </summary>
		public string UnvslSelect1RgstText
		{
			get
			{
				return _unvslSelect1.RgstText;
			}
			set
			{
				SetRgst(_unvslSelect1, _param.UnvslSelect1_W.Request.Select, value, _param.RadixHex);
			}
		}
		/// <summary>
		/// Select uses a plain selected index instead of radio flags, so every assigned value,
		/// including a deselection value, is passed to SetIndex.
		/// </summary>
		public int UnvslSelect1SelectedIndex
		{
			get
			{
				return _unvslSelect1.Index;
			}
			set
			{
				SetIndex(_unvslSelect1, _param.UnvslSelect1_W.Request.Select, value, _param.RadixHex);
			}
		}
		public bool UnvslSelect1WriteIsEnable
		{
			get
			{
				return _unvslSelect1.Enable && _param.Connected;
			}
			set
			{
			}
		}
		/// <summary>
		/// Universal select 2 mirrors select 1 but is backed by UnvslSelect2_W.
		/// </summary>
		private UiIndex _unvslSelect2 = new UiIndex(nameof(UnvslSelect2RgstText), nameof(UnvslSelect2SelectedIndex), nameof(UnvslSelect2WriteIsEnable));
		public string UnvslSelect2RgstText
		{
			get
			{
				return _unvslSelect2.RgstText;
			}
			set
			{
				SetRgst(_unvslSelect2, _param.UnvslSelect2_W.Request.Select, value, _param.RadixHex);
			}
		}
		public int UnvslSelect2SelectedIndex
		{
			get
			{
				return _unvslSelect2.Index;
			}
			set
			{
				SetIndex(_unvslSelect2, _param.UnvslSelect2_W.Request.Select, value, _param.RadixHex);
			}
		}
		public bool UnvslSelect2WriteIsEnable
		{
			get
			{
				return _unvslSelect2.Enable && _param.Connected;
			}
			set
			{
			}
		}

		// Unviersal Output
		private UiIndex _unvslOutput1 = new UiIndex(nameof(UnvslOutput1RgstText), nameof(UnvslOutput1High), nameof(UnvslOutput1Low), nameof(UnvslOutput1WriteIsEnable));
		/// <summary>
		/// Register text for universal output 1, edited through UnvslOutput1_W's Output object.
		/// </summary>
		public string UnvslOutput1RgstText
		{
			get
			{
				return _unvslOutput1.RgstText;
			}
			set
			{
				SetRgst(_unvslOutput1, _param.UnvslOutput1_W.Request.Output, value, _param.RadixHex);
			}
		}
		/// <summary>
		/// High maps to index 1 and Low to index 0. This is the reverse of the order in which their
		/// names are given to the UiIndex constructor.
		/// </summary>
		public bool UnvslOutput1High
		{
			get
			{
				return _unvslOutput1.Index == 1;
			}
			set
			{
				if (value) SetIndex(_unvslOutput1, _param.UnvslOutput1_W.Request.Output, 1, _param.RadixHex);
			}
		}
		public bool UnvslOutput1Low
		{
			get
			{
				return _unvslOutput1.Index == 0;
			}
			set
			{
				if (value) SetIndex(_unvslOutput1, _param.UnvslOutput1_W.Request.Output, 0, _param.RadixHex);
			}
		}
		public bool UnvslOutput1WriteIsEnable
		{
			get
			{
				return _unvslOutput1.Enable && _param.Connected;
			}
			set
			{
			}
		}

		/// <summary>
		/// Universal output 2 mirrors output 1, with High at index 1 and Low at index 0, backed by
		/// UnvslOutput2_W.
		/// </summary>
		private UiIndex _unvslOutput2 = new UiIndex(nameof(UnvslOutput2RgstText), nameof(UnvslOutput2High), nameof(UnvslOutput2Low), nameof(UnvslOutput2WriteIsEnable));
		public string UnvslOutput2RgstText
		{
			get
			{
				return _unvslOutput2.RgstText;
			}
			set
			{
				SetRgst(_unvslOutput2, _param.UnvslOutput2_W.Request.Output, value, _param.RadixHex);
			}
		}
		public bool UnvslOutput2High
		{
			get
			{
				return _unvslOutput2.Index == 1;
			}
			set
			{
				if (value) SetIndex(_unvslOutput2, _param.UnvslOutput2_W.Request.Output, 1, _param.RadixHex);
			}
		}

		/// <summary>
		/// Checked when Index is 0; setting false is ignored.
		/// </summary>
		public bool UnvslOutput2Low
		{
			get
			{
				return _unvslOutput2.Index == 0;
			}
			set
			{
				if (value) SetIndex(_unvslOutput2, _param.UnvslOutput2_W.Request.Output, 0, _param.RadixHex);
			}
		}
		public bool UnvslOutput2WriteIsEnable
		{
			get
			{
				return _unvslOutput2.Enable && _param.Connected;
			}
			set
			{
			}
		}

		// CV PF
		private UiIndex _cvpfMode = new UiIndex(nameof(CvPfModeRgstText), nameof(CvPfModeTracking), nameof(CvPfModeFix), nameof(CvPfModeWriteIsEnable));
		/// <summary>
		/// Register text for CV PF mode, edited through CvPfMode_W's Mode object.
		/// </summary>
		public string CvPfModeRgstText
		{
			get
			{
				return _cvpfMode.RgstText;
			}
			set
			{
				SetRgst(_cvpfMode, _param.CvPfMode_W.Request.Mode, value, _param.RadixHex);
			}
		}
		/// <summary>
		/// CV PF mode options: tracking is index 0 and fix is index 1.
		/// </summary>
		public bool CvPfModeTracking
		{
			get
			{
				return _cvpfMode.Index == 0;
			}
			set
			{
				if (value) SetIndex(_cvpfMode, _param.CvPfMode_W.Request.Mode, 0, _param.RadixHex);
			}
		}
		public bool CvPfModeFix
		{
			get
			{
				return _cvpfMode.Index == 1;
			}
			set
			{
				if (value) SetIndex(_cvpfMode, _param.CvPfMode_W.Request.Mode, 1, _param.RadixHex);
			}
		}
		public bool CvPfModeWriteIsEnable
		{
			get
			{
				return _cvpfMode.Enable && _param.Connected;
			}
			set
			{
			}
		}
		// CC PF
		private UiIndex _ccpfMode = new UiIndex(nameof(CcPfModeRgstText), nameof(CcPfModeTracking), nameof(CcPfModeFix), nameof(CcPfModeWriteIsEnable));
		/// <summary>
		/// CC PF mode mirrors CV PF mode, with tracking at 0 and fix at 1, backed by CcPfMode_W.
		/// </summary>
		public string CcPfModeRgstText
		{
			get
			{
				return _ccpfMode.RgstText;
			}
			set
			{
				SetRgst(_ccpfMode, _param.CcPfMode_W.Request.Mode, value, _param.RadixHex);
			}
		}
		public bool CcPfModeTracking
		{
			get
			{
				return _ccpfMode.Index == 0;
			}
			set
			{
				if (value) SetIndex(_ccpfMode, _param.CcPfMode_W.Request.Mode, 0, _param.RadixHex);
			}
		}
		public bool CcPfModeFix
		{
			get
			{
				return _ccpfMode.Index == 1;
			}
			set
			{
				if (value) SetIndex(_ccpfMode, _param.CcPfMode_W.Request.Mode, 1, _param.RadixHex);
			}
		}
		public bool CcPfModeWriteIsEnable
		{
			get
			{
				return _ccpfMode.Enable && _param.Connected;
			}
			set
			{
			}
		}
		// CV PF Tracking Thresh
		private UiText _cvpfTrackingTh = new UiText(nameof(CvPfTrackingThRgstText), nameof(CvPfTrackingThText), nameof(CvPfTrackingThWriteIsEnable));
		/// <summary>
		/// Threshold fields are UiText and have two text forms. This is the raw register text,
		/// edited with SetRgst.
		/// </summary>
		public string CvPfTrackingThRgstText
		{
			get
			{
				return _cvpfTrackingTh.RgstText;
			}
			set
			{
				SetRgst(_cvpfTrackingTh, _param.CvPfTrackingThresh_W.Request.Thresh, value, _param.RadixHex);
			}
		}

		/// <summary>
		/// Value text for the CV tracking threshold. It is edited with SetValue into the same
		/// Thresh object as the register text, using the current radix.
		/// </summary>
		public string CvPfTrackingThText
		{
			get
			{
				return _cvpfTrackingTh.ValueText;
			}
			set
			{
				SetValue(_cvpfTrackingTh, _param.CvPfTrackingThresh_W.Request.Thresh, value, _param.RadixHex);
			}
		}
		/// <summary>
		/// Enabled only while _cvpfTrackingTh is enabled and the link is connected.
		/// </summary>
		public bool CvPfTrackingThWriteIsEnable
		{
			get
			{
				return _cvpfTrackingTh.Enable && _param.Connected;
			}
			set
			{
			}
		}

		// CV PF Fix
		private UiText _cvpfFixTh = new UiText(nameof(CvPfFixThRgstText), nameof(CvPfFixThText), nameof(CvPfFixThWriteIsEnable));
		/// <summary>
		/// CV fixed threshold, backed by CvPfFixThresh_W's Thresh and read in ExecReadAll at
		/// Reg.OFS_PF_THRESH_CV_FIX.
		/// </summary>
		public string CvPfFixThRgstText
		{
			get
			{
				return _cvpfFixTh.RgstText;
			}
			set
			{
				SetRgst(_cvpfFixTh, _param.CvPfFixThresh_W.Request.Thresh, value, _param.RadixHex);
			}
		}

		/// <summary>
		/// Value-text form of the CV fixed threshold, written with SetValue.
		/// </summary>
		public string CvPfFixThText
		{
			get
			{
				return _cvpfFixTh.ValueText;
			}
			set
			{
				SetValue(_cvpfFixTh, _param.CvPfFixThresh_W.Request.Thresh, value, _param.RadixHex);
			}
		}
		public bool CvPfFixThWriteIsEnable
		{
			get
			{
				return _cvpfFixTh.Enable && _param.Connected;
			}
			set
			{
			}
		}

		// CC PF Tracking Thresh
		private UiText _ccpfTrackingTh = new UiText(nameof(CcPfTrackingThRgstText), nameof(CcPfTrackingThText), nameof(CcPfTrackingThWriteIsEnable));
		/// <summary>
		/// CC tracking threshold, backed by CcPfTrackingThresh_W and read in ExecReadAll at
		/// Reg.OFS_PF_THRESH_CC_TRACKING.
		/// </summary>
		public string CcPfTrackingThRgstText
		{
			get
			{
				return _ccpfTrackingTh.RgstText;
			}
			set
			{
				SetRgst(_ccpfTrackingTh, _param.CcPfTrackingThresh_W.Request.Thresh, value, _param.RadixHex);
			}
		}

		public string CcPfTrackingThText
		{
			get
			{
				return _ccpfTrackingTh.ValueText;
			}
			set
			{
				SetValue(_ccpfTrackingTh, _param.CcPfTrackingThresh_W.Request.Thresh, value, _param.RadixHex);
			}
		}
		public bool CcPfTrackingThWriteIsEnable
		{
			get
			{
				return _ccpfTrackingTh.Enable && _param.Connected;
			}
			set
			{
			}
		}

		// CC PF Fix
		private UiText _ccpfFixTh = new UiText(nameof(CcPfFixThRgstText), nameof(CcPfFixThText), nameof(CcPfFixThWriteIsEnable));
		/// <summary>
		/// CC fixed threshold, backed by CcPfFixThresh_W and read at Reg.OFS_PF_THRESH_CC_FIX.
		/// </summary>
		public string CcPfFixThRgstText
		{
			get
			{
				return _ccpfFixTh.RgstText;
			}
			set
			{
				SetRgst(_ccpfFixTh, _param.CcPfFixThresh_W.Request.Thresh, value, _param.RadixHex);
			}
		}

		public string CcPfFixThText
		{
			get
			{
				return _ccpfFixTh.ValueText;
			}
			set
			{
				SetValue(_ccpfFixTh, _param.CcPfFixThresh_W.Request.Thresh, value, _param.RadixHex);
			}
		}
		public bool CcPfFixThWriteIsEnable
		{
			get
			{
				return _ccpfFixTh.Enable && _param.Connected;
			}
			set
			{
			}
		}

		/// <summary>
		/// PF count field. Its register text and value text both edit PfCount_W's Param object,
		/// which is what PfCountWriteCommand sends.
		/// </summary>
		private UiText _pfCount= new UiText(nameof(PfCountRgstText), nameof(PfCountText), nameof(PfCountWriteIsEnable));
		public string PfCountRgstText
		{
			get
			{
				return _pfCount.RgstText;
			}
			set
			{
				SetRgst(_pfCount, _param.PfCount_W.Request.Param, value, _param.RadixHex);
			}
		}

		/// <summary>
		/// Value-text form of the PF count, written with SetValue and the current radix.
		/// </summary>
		public string PfCountText
		{
			get
			{
				return _pfCount.ValueText;
			}
			set
			{
				SetValue(_pfCount, _param.PfCount_W.Request.Param, value, _param.RadixHex);
			}
		}
		public bool PfCountWriteIsEnable
		{
			get
			{
				return _pfCount.Enable && _param.Connected;
			}
			set
			{
			}
		}

		// CV PF Hysteresis
		private UiText _cvpfHys = new UiText(nameof(CvPfHysRgstText), nameof(CvPfHysText), nameof(CvPfHysWriteIsEnable));
		/// <summary>
		/// CV hysteresis register text, backed by CvPfHysteresis_W's Hysteresis object.
		/// </summary>
		public string CvPfHysRgstText
		{
			get
			{
				return _cvpfHys.RgstText;
			}
			set
			{
				SetRgst(_cvpfHys, _param.CvPfHysteresis_W.Request.Hysteresis, value, _param.RadixHex);
			}
		}

		public string CvPfHysText
		{
			get
			{
				return _cvpfHys.ValueText;
			}
			set
			{
				SetValue(_cvpfHys, _param.CvPfHysteresis_W.Request.Hysteresis, value, _param.RadixHex);
			}
		}
		public bool CvPfHysWriteIsEnable
		{
			get
			{
				return _cvpfHys.Enable && _param.Connected;
			}
			set
			{
			}
		}

		// CC PF Hysteresis
		private UiText _ccpfHys = new UiText(nameof(CcPfHysRgstText), nameof(CcPfHysText), nameof(CcPfHysWriteIsEnable));
		/// <summary>
		/// CC hysteresis register text, backed by CcPfHysteresis_W and read at
		/// Reg.OFS_PF_HYSTERESIS_CC.
		/// </summary>
		public string CcPfHysRgstText
		{
			get
			{
				return _ccpfHys.RgstText;
			}
			set
			{
				SetRgst(_ccpfHys, _param.CcPfHysteresis_W.Request.Hysteresis, value, _param.RadixHex);
			}
		}

		public string CcPfHysText
		{
			get
			{
				return _ccpfHys.ValueText;
			}
			set
			{
				SetValue(_ccpfHys, _param.CcPfHysteresis_W.Request.Hysteresis, value, _param.RadixHex);
			}
		}
		public bool CcPfHysWriteIsEnable
		{
			get
			{
				return _ccpfHys.Enable && _param.Connected;
			}
			set
			{
			}
		}
		//--------------------------------------------------
		// Read/Write Button Enable
		//--------------------------------------------------
		public bool ReadIsEnable
		{
			// Passes _param.ReadIsEnable through unchanged; OnEnableChanged raises it so the bound
			// read buttons refresh.
			get
			{
				return _param.ReadIsEnable;
			}
			// Assignments are discarded.
			set
			{
			}
		}

		//--------------------------------------------------
		// Command
		//--------------------------------------------------
		public RelayCommand OvpModeReadCommand { get; private set; }
		/// <summary>
		/// Every command is assigned once in the constructor, and its private setter raises no
		/// change notification.
		/// </summary>
		public RelayCommand OcpModeReadCommand { get; private set; }
		public RelayCommand OvpModeWriteCommand { get; private set; }
		public RelayCommand OcpModeWriteCommand { get; private set; }

		/// <summary>
		/// The universal select and output commands come in read and write pairs for channels 1 and
		/// 2.
		/// </summary>
		public RelayCommand UnvslSelect1ReadCommand { get; private set; }
		public RelayCommand UnvslOutput1ReadCommand { get; private set; }
		public RelayCommand UnvslSelect2ReadCommand { get; private set; }
		public RelayCommand UnvslOutput2ReadCommand { get; private set; }
		public RelayCommand UnvslSelect1WriteCommand { get; private set; }
		public RelayCommand UnvslOutput1WriteCommand { get; private set; }
		public RelayCommand UnvslSelect2WriteCommand { get; private set; }
		public RelayCommand UnvslOutput2WriteCommand { get; private set; }

		/// <summary>
		/// The PF commands come in read and write pairs per setting, split into CV and CC.
		/// </summary>
		public RelayCommand CvPfModeReadCommand { get; private set; }
		public RelayCommand CcPfModeReadCommand { get; private set; }
		public RelayCommand CvPfModeWriteCommand { get; private set; }
		public RelayCommand CcPfModeWriteCommand { get; private set; }
		public RelayCommand PfCountReadCommand { get; private set; }
		public RelayCommand PfCountWriteCommand { get; private set; }
		public RelayCommand CvPfTrackingThReadCommand { get; private set; }
		public RelayCommand CvPfFixThReadCommand { get; private set; }
		public RelayCommand CvPfTrackingThWriteCommand { get; private set; }
		public RelayCommand CvPfFixThWriteCommand { get; private set; }
		public RelayCommand CcPfTrackingThReadCommand { get; private set; }
		public RelayCommand CcPfFixThReadCommand { get; private set; }
		public RelayCommand CcPfTrackingThWriteCommand { get; private set; }
		public RelayCommand CcPfFixThWriteCommand { get; private set; }
		public RelayCommand CvPfHysReadCommand { get; private set; }
		public RelayCommand CcPfHysReadCommand { get; private set; }
		public RelayCommand CvPfHysWriteCommand { get; private set; }
		public RelayCommand CcPfHysWriteCommand { get; private set; }

		/// <summary>
		/// This command runs ExecReadAll under a single busy guard.
		/// </summary>
		public RelayCommand AllReadCommand { get; private set; }
	}
}
