/*
 * Turns each message reported by the com observer into a log row, with the start time, the
 * duration, the status, and the sent and received frames as space-separated hex. The rows go into
 * an observable list capped at a configured length. The same message also updates the Tx/Rx text
 * and the status bar. Copy and export hand the row count and MakeItemStr to ViewModelUtil, which
 * builds one line per row; clear empties the list, and close only asks the view to hide the
 * dialog. The auto-scroll choice is written to DefaultValue, and the constructor reads it back.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Communicator.Model;
using Communicator.Model.Message;
using Communicator.Parameter;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Win32;

namespace Communicator.ViewModel
{
    public class DialogCommandLogViewModel : ViewModelBaseEx
    {
        /// <summary>
        /// All fields are stored as text already formatted at receive time, so copy and export only
        /// join them.
        /// </summary>
        public class ComlogItem
        {
            public string Time { get; set; }
            public string Duration { get; set; }
            public string Status { get; set; }
            public string Send { get; set; }
            public string Receive { get; set; }
        }

        #region Field

        private string _txText = "";
        private string _rxText = "";
        private string _statusText = "";
        private Brush _statusColor;

        private bool _autoScrollIsChecked;

        /// <summary>
        /// Read once in the constructor; 0 disables the row cap.
        /// </summary>
        private readonly int _logLineNum;

        #endregion

        #region Binding Properties

        public string TxText
        {
            get { return _txText; }
            set
            {
                Set(ref _txText, value);
            }
        }

        public string RxText
        {
            get { return _rxText; }
            set
            {
                Set(ref _rxText, value);
            }
        }

        public string StatusText
        {
            get { return _statusText; }
            set
            {
                Set(ref _statusText, value);
            }
        }

        public Brush StatusColor
        {
            get { return _statusColor; }
            set
            {
                Set(ref _statusColor, value);
            }
        }

        public ObservableCollection<ComlogItem> ComlogList { get; } = new ObservableCollection<ComlogItem>();

        public bool AutoScrollIsChecked
        {
            get { return _autoScrollIsChecked; }
            set
            {
                Set(ref _autoScrollIsChecked, value);
                // Persisting the value lets the next instance start with the same choice, because
                // the constructor reads VIEW_LOG_SCROLL.
                DefaultValue.VIEW_LOG_SCROLL.Bool = value;
            }
        }

        /// <summary>
        /// These are plain auto-properties, so a later assignment raises no change notification.
        /// </summary>
        public bool LogCopyIsEnable { get; set; } = true;
        public bool LogExportIsEnable { get; set; } = true;
        public bool LogClearIsEnable { get; set; } = true;

        #endregion

        #region RelayCommand

        public RelayCommand SendCommand { get; private set; }
        public RelayCommand LogCopyCommand { get; private set; }
        public RelayCommand LogExportCommand { get; private set; }
        public RelayCommand LogClearCommand { get; private set; }
        public RelayCommand DialogCloseCommand { get; private set; }
        #endregion

        #region Constructor
        public DialogCommandLogViewModel(Model.ICom com, Parameter.IParameter param)
            : base(com, param)
        {
            _logLineNum = DefaultValue.VIEW_LOG_LINENUM.Int;
            _autoScrollIsChecked = DefaultValue.VIEW_LOG_SCROLL.Bool;
            StatusColor = WHITE;

            // オブザーバ登録
            _com.AddObserver(OnReceive);

            // When WriteClipBoard returns false, an error dialog is requested through the
            // messenger.
            LogCopyCommand = new RelayCommand(async () =>
            {
                if (!await ViewModelUtil.WriteClipBoard(ComlogList.Count, MakeItemStr))
                {
                    Messenger.Default.Send(new NotificationMessage(MessengerId.SHOW_DLG_COMLOG_COPY_ERROR));
                }
            }
            );
            LogExportCommand = new RelayCommand(async () =>
            {
                // The dialog starts in the process working directory. CheckFileExists is false, so
                // a new file name can be chosen.
                var dialog = new SaveFileDialog()
                {
                    InitialDirectory = Directory.GetCurrentDirectory(),
                    Filter = "cmdlog file|*.txt",
                    DefaultExt = "txt",
                    CheckFileExists = false
                };
                var result = dialog.ShowDialog();
                // ShowDialog returns a nullable bool, and both cancel (false) and null skip the
                // export.
                if (result == true)
                {
                    if (!await ViewModelUtil.WriteFile(dialog.FileName, ComlogList.Count, MakeItemStr))
                    {
                        Messenger.Default.Send(new NotificationMessage(MessengerId.SHOW_DLG_COMLOG_FILE_ERROR));
                    }
                }
            }
            );
            LogClearCommand = new RelayCommand(() =>
            {
                // Only the rows are removed; TxText, RxText and the status bar keep the last
                // message.
                ComlogList.Clear();
            }
            );
            DialogCloseCommand = new RelayCommand(() =>
            {
                // Sends a hide request rather than a close, and the observer stays registered, so
                // rows keep arriving while the dialog is hidden.
                Messenger.Default.Send(new NotificationMessage(MessengerId.HIDE_DLG_CMDLOG));
            }
            );
        }

        ~DialogCommandLogViewModel()
        {
            // Unregisters the receive handler when the instance is finalized.
            _com.RemoveObserver(OnReceive);
        }
        #endregion

        /// <summary>
        /// ログデータ文字列化
        /// </summary>
        /// <param name="i"></param>
        /// <returns></returns>
        private string MakeItemStr(int i)
        {
            // ElementAt reads the row at position i of the current list, so i must be below
            // ComlogList.Count. Example: a row with Send "01 03" and Receive "01 83" becomes "…
            // Tx[ 01 03 ] Rx[ 01 83 ]".
            ComlogItem l = ComlogList.ElementAt(i);
            return $"{l.Time} {l.Duration} {l.Status} Tx[ {l.Send.Replace("-", " ")} ] Rx[ {l.Receive.Replace("-", " ")} ]";
        }

        /// <summary>
        /// メッセージ受信時の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="message"></param>
        private void OnReceive(object sender, Model.Message.IMessage message)
        {
            string start = message.Time.Start.ToString();
            // The duration is End minus Start, formatted with the ToString of the resulting value.
            string duration = ((message.Time.End) - (message.Time.Start)).ToString();
            string status = message.Status.ToString();

            // BitConverter renders {0x01, 0x03} as "01-03", which is stored as "01 03". A null
            // send frame gives an empty string, and the receive side also gives one for a
            // zero-length frame.
            TxText = message.SendAdu != null ? BitConverter.ToString(message.SendAdu).Replace('-', ' ') : "";
            RxText = (message.RcvAdu != null && message.RcvAdu.Length > 0) ? BitConverter.ToString(message.RcvAdu).Replace('-', ' ') : "";

            // Add runs before the cap check, so the list briefly holds one extra row.
            ComlogList.Add(new ComlogItem
            {
                Time = start,
                Duration = duration,
                Status = status,
                Send = TxText,
                Receive = RxText
            });

            // テキストエリア行数制限
            if ((_logLineNum != 0) && (ComlogList.Count > _logLineNum)) ComlogList.RemoveAt(0);

            // テキストエリア最終行表示
            if (_autoScrollIsChecked) Messenger.Default.Send(new NotificationMessage(MessengerId.SCROLL_BUTTOM_LIST_CMDLOG));

            // ステータスバー情報更新
            StatusText = message.Status.ToString();
            StatusColor = GetStatusColor(message.Status);
        }

        /// <summary>
        /// Parses space-separated hex tokens, so "01 0A" gives {0x01, 0x0A}. If any token fails to
        /// convert, the whole result is null.
        /// </summary>
        private byte[] StringToBytes(string str)
        {
            try { return str.Split(' ').Select(hex => Convert.ToByte(hex, 16)).ToArray(); }
            catch { return null; }
        }
    }
}
