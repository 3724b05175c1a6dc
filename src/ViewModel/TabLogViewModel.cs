/*
 * Reads two alarm logs, light and heavy, from a device through ICom and fills two observable lists
 * with one display row per log entry. It also exports both lists as comma-separated lines to the
 * clipboard or to a text file. The read command first sends a log index reset write, then sends up
 * to 256 input-register reads per log, stopping at the first reply that is not ACK. Its final
 * status is stored on the shared ParameterNova object. Copy and save build the same output: a
 * title, a header row and item rows for the light log, a blank line, then the same for the heavy
 * log.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Communicator.Parameter;
using static Communicator.Parameter.Value;
using Communicator.Util;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Win32;
using Communicator.Model;
using Communicator.Model.Message.Pdu;
using Communicator.Properties;

namespace Communicator.ViewModel
{
    /// <summary>
    /// One display and export row; every field starts as an empty string so unset columns export as
    /// empty cells.
    /// </summary>
    public class LogCommonListItem
    {
        public string No { get; set; } = "";
        public string Time { get; set; } = "";
        public string Status { get; set; } = "";
        public string Warning { get; set; } = "";
        /// <summary>
        /// Register data words as hex text joined by single spaces; export turns each space into a
        /// column separator.
        /// </summary>
        public string Rgst { get; set; } = "";
    }

    public class TabLogViewModel : ViewModelBase
    {
        private readonly ICom        _com;
        private readonly ParameterNova _param;
        /// <summary>
        /// The setter ignores its value; the getter always reads _param, and OnEnableChanged raises
        /// the change notification.
        /// </summary>
        public bool ReadIsEnable { get => _param.ReadIsEnable; set { } }

        public ObservableCollection<LogCommonListItem> LogLightList { get; } =
            new ObservableCollection<LogCommonListItem>();

        public ObservableCollection<LogCommonListItem> LogHeavyList { get; } =
            new ObservableCollection<LogCommonListItem>();

        public RelayCommand StatusLogReadCommand { get; private set; }
        public bool          CopyIsEnable        { get; set; } = true;
        public RelayCommand CopyCommand { get; private set; }
        public bool         SaveIsEnable { get; set; } = true;
        public RelayCommand SaveCommand  { get; private set; }

        /// <summary>
        /// Indexed by bit number, so MakeStatusItemStr needs exactly 16 entries, one per bit 0 to
        /// 15.
        /// </summary>
        private readonly string[] StatusString =
        {
            Resources.String_Alm_Status_Bit00,
            Resources.String_Alm_Status_Bit01,
            Resources.String_Alm_Status_Bit02,
            Resources.String_Alm_Status_Bit03,
            Resources.String_Alm_Status_Bit04,
            Resources.String_Alm_Status_Bit05,
            Resources.String_Alm_Status_Bit06,
            Resources.String_Alm_Status_Bit07,
            Resources.String_Alm_Status_Bit08,
            Resources.String_Alm_Status_Bit09,
            Resources.String_Alm_Status_Bit10,
            Resources.String_Alm_Status_Bit11,
            Resources.String_Alm_Status_Bit12,
            Resources.String_Alm_Status_Bit13,
            Resources.String_Alm_Status_Bit14,
            Resources.String_Alm_Status_Bit15
        };

        private readonly string[] WarningString =
        {
            Resources.String_Alm_Warning_Bit00,
            Resources.String_Alm_Warning_Bit01,
            Resources.String_Alm_Warning_Bit02,
            Resources.String_Alm_Warning_Bit03,
            Resources.String_Alm_Warning_Bit04,
            Resources.String_Alm_Warning_Bit05,
            Resources.String_Alm_Warning_Bit06,
            Resources.String_Alm_Warning_Bit07,
            Resources.String_Alm_Warning_Bit08,
            Resources.String_Alm_Warning_Bit09,
            Resources.String_Alm_Warning_Bit10,
            Resources.String_Alm_Warning_Bit11,
            Resources.String_Alm_Warning_Bit12,
            Resources.String_Alm_Warning_Bit13,
            Resources.String_Alm_Warning_Bit14,
            Resources.String_Alm_Warning_Bit15
        };

        public TabLogViewModel(ICom com, IParameter param)
        {
            _com   = com;
            // The cast throws InvalidCastException when param is not a ParameterNova.
            _param = (ParameterNova)param;

            _param.AddEnableObserver(OnEnableChanged);

            StatusLogReadCommand = new RelayCommand(
                async () =>
                      {
                          // When SetBusy returns false the command ends here without sending
                          // anything or changing _param.Status.
                          if (!_param.SetBusy())
                              return;

                          var status = (await _com.Send<ParameterNova.ReqWriteSingleReg_LogIndexReset, ResPresetSingleReg<ParameterNova>
                                         >(_param.LogIndexReset_W)).Status;

                          // The lists are cleared only after the reset is acknowledged, so a
                          // failed reset leaves the previous rows on screen.
                          if (status == Status.ACK)
                          {
                              LogLightList.Clear();
                              LogHeavyList.Clear();

                              // Reads at most 0x100 (256) entries and numbers each row by the loop
                              // counter, not by anything in the reply; the first non-ACK status
                              // ends the loop and stays in status.
                              for (int addr = 0; addr < 0x100; addr++)
                              {
                                  status = (await _com.Send<ReqReadInputReg<ParameterNova>,
                                             ParameterNova.ResReadInputReg_LogAlarmLight>(_param.LogAlarmLight_R)).Status;
                                  if (status != Status.ACK)
                                      break;

                                  LogCommonListItem item = new LogCommonListItem();
                                  SetItemCommon(item, addr, _param.LogAlarmLight_R.Response.Log);
                                  LogLightList.Add(item);
                              }

                              // This loop runs whatever status the light loop ended with, and its
                              // own last status overwrites it.
                              for (int addr = 0; addr < 0x100; addr++)
                              {
                                  status = (await _com.Send<ReqReadInputReg<ParameterNova>, ParameterNova.ResReadInputReg_LogAlarmLight
                                                >(_param.LogAlarmHeavy_R)).Status;
                                  if (status != Status.ACK)
                                      break;

                                  LogCommonListItem item = new LogCommonListItem();
                                  SetItemCommon(item, addr, _param.LogAlarmHeavy_R.Response.Log);
                                  LogHeavyList.Add(item);
                              }

                              // NACK here is treated as the normal end of the log. For example, if
                              // light ends with NACK at addr 10 and heavy ends with NACK at addr
                              // 5, COMPLETE is stored. An ACK left after 256 heavy reads, or any
                              // other status, is kept unchanged.
                              if (status == Status.NACK)
                                  status = Status.COMPLETE;
                          }

                          // Also reached when the reset was not acknowledged, so that reset status
                          // is what gets stored.
                          _param.Status = status;
                      }
                );

            CopyCommand = new RelayCommand(
                async () =>
                      {
                          List<string> outlines = new List<string>();

                          //light
                          outlines.Add(Resources.String_Log_Light);
                          // The Reg value only supplies the register column headers; the rows come
                          // from the list contents.
                          ConvertCommonList(outlines, LogLightList, Reg.LOG_ALARM_LIGHT);

                          outlines.Add("");
                          //heavy
                          outlines.Add(Resources.String_Log_Heavy);
                          ConvertCommonList(outlines, LogHeavyList, Reg.LOG_ALARM_HEAVY);

                          // A false result from the clipboard write sends a notification asking
                          // the view to show the copy error dialog.
                          if (!(await ViewModelUtil.WriteClipBoard(outlines)))
                          {
                              Messenger.Default.Send(new NotificationMessage(MessengerId.SHOW_DLG_ALERMLOG_COPY_ERROR));
                          }
                }
            );

            SaveCommand = new RelayCommand(
                async () =>
                      {
                          SaveFileDialog dlg = new SaveFileDialog {
                                                                      Filter         = "alarmlog file|*.txt",
                                                                      DefaultExt     = "txt",
                                                                      CheckFileExists = false
                                                                  };

                          // ShowDialog returns a nullable bool, so cancelling or closing the
                          // dialog skips the export entirely.
                          if (dlg.ShowDialog() == true)
                          {
                              List<string> outlines = new List<string>();                              

                              //light
                              outlines.Add(Resources.String_Log_Light);
                              ConvertCommonList(outlines, LogLightList, Reg.LOG_ALARM_LIGHT);

                              outlines.Add("");
                              //heavy
                              outlines.Add(Resources.String_Log_Heavy);
                              ConvertCommonList(outlines, LogHeavyList, Reg.LOG_ALARM_HEAVY);

                              // A false result from the file write sends a notification for the
                              // file error dialog.
                              if (!(await ViewModelUtil.WriteFile(dlg.FileName, outlines)))
                              {
                                  Messenger.Default.Send(new NotificationMessage(MessengerId.SHOW_DLG_ALERMLOG_FILE_ERROR));
                              }
                          }
                      }
                );
        }

        /// <summary>
        /// Unregisters the enable observer added in the constructor.
        /// </summary>
        ~TabLogViewModel()
        {
            _param.RemoveEnableObserver(OnEnableChanged);
        }

        /// <summary>
        /// All arguments are ignored; the handler only re-raises ReadIsEnable so bindings re-read
        /// it from _param.
        /// </summary>
        private void OnEnableChanged(object sender, bool connected, byte slaveId)
        {
            RaisePropertyChanged(nameof(ReadIsEnable));
        }

        /// <summary>
        /// log.Data must hold at least one element, because Data[0] is read before the loop.
        /// </summary>
        private void SetItemCommon(LogCommonListItem item, int no, ParameterNova.LogCommon log)
        {
            item.No     = no.ToString();
            item.Time   = log.Time.ToString();
            item.Status = MakeStatusItemStr(log.St);
            item.Warning = MakWarningItemStr(log.Warning);

            // Builds the space-joined hex text. Two data words give their two hex strings with one
            // space between them.
            item.Rgst = log.Data[0].ToHexString();
            for (int i = 1; i < log.Data.Count; i++)
            {
                item.Rgst = item.Rgst + " " + log.Data[i].ToHexString();
            }
        }

        private const string SEPARATER = ",";

        private string MakeFileHeaderCommon()
        {
            return Resources.String_Log_No + SEPARATER +
                   Resources.String_Time_Operating + SEPARATER +
                   Resources.String_Mon_Status + SEPARATER +
                   Resources.String_Mon_Warning;
        }

        /// <summary>
        /// Ends with a separator, so the register values appended by MakeFileItemRegs start in the
        /// column after Warning.
        /// </summary>
        private string MakeFileItemCommon(LogCommonListItem item)
        {
            return item.No + SEPARATER +
                   item.Time + SEPARATER +
                   item.Status + SEPARATER +
                   item.Warning + SEPARATER;
        }

        /// <summary>
        /// Each register column begins with its own comma, matching MakeFileHeaderCommon, which has
        /// no trailing separator. A Num of 0 returns an empty string, leaving only the four common
        /// columns.
        /// </summary>
        private string MakeFileHeaderRegs(Reg reg)
        {
            string ret = "";

            for (int i = 0; i < reg.Num; i++)
            {
                ret += ",Input Reg : adr = " + (reg.Adr + i);
            }

            return ret;
        }

        /// <summary>
        /// Assumes Rgst uses single spaces as its only separators, as SetItemCommon builds it.
        /// </summary>
        private string MakeFileItemRegs(string regs)
        {
            return regs.Replace(" ", SEPARATER);
        }

        /// <summary>
        /// Writes one header line and then one line per item, in list order. An empty list still
        /// produces the header line.
        /// </summary>
        private void ConvertCommonList(List<string> dest, ObservableCollection<LogCommonListItem> src, Reg reg)
        {
            //header
            string line = MakeFileHeaderCommon();
            line += MakeFileHeaderRegs(reg);
            dest.Add(line);

            //body
            foreach (var item in src)
            {
                // The common part ends with a comma, so for two words the line reads No, Time,
                // Status, Warning, then the two hex values in their own columns.
                line  = MakeFileItemCommon(item);
                line += MakeFileItemRegs(item.Rgst);
                dest.Add(line);
            }
        }

        /// <summary>
        /// Walks from bit 15 down to 0, so higher bits are named first, joined by " | ". For
        /// example, bits 3 and 0 set give StatusString[3] + " | " + StatusString[0]. A value with
        /// no bits set gives an empty string.
        /// </summary>
        private string MakeStatusItemStr(Bit16Fmt rgst)
        {
            string ret = "";
            bool   cat = false;

            for (int i = 15; i >= 0; i--)
            {
                if (rgst.Bit(i))
                {
                    if (cat)
                        ret += " | ";
                    ret += StatusString[i];
                    cat =  true;
                }
            }

            return ret;
        }

        /// <summary>
        /// Same bit walk and joining as MakeStatusItemStr, but it takes the names from
        /// WarningString.
        /// </summary>
        private string MakWarningItemStr(Bit16Fmt rgst)
        {
            string ret = "";
            bool   cat = false;

            for (int i = 15; i >= 0; i--)
            {
                if (rgst.Bit(i))
                {
                    if (cat)
                        ret += " | ";
                    ret += WarningString[i];
                    cat =  true;
                }
            }

            return ret;
        }
    }
}
