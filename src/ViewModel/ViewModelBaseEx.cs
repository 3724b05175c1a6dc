/*
 * Serves as the shared base for view models that show Modbus register data. It keeps the injected
 * ICom and the parameter set, plus display brushes and the "---" error text. UiText and UiIndex
 * each bundle one on-screen item: its register text, value text or list index, an enabled flag,
 * and the property names to notify. The SetUi overloads move received data into these items. On an
 * ACK status they store the registers and format them; on any other status they clear the data and
 * show the error text. SetRgst, SetValue and SetIndex work the other way, parsing user input into
 * the data object. Every path ends by raising change notices for the item's listed property names.
 */
using System;
using GalaSoft.MvvmLight;
using Communicator.Model;
using static Communicator.Parameter.Value;
using Communicator.Parameter;
using System.Windows.Media;

namespace Communicator.ViewModel
{
    /// <summary>
    /// ViewModelの基底クラス
    /// </summary>
    public abstract class ViewModelBaseEx : ViewModelBase
    {
        /// <summary>
        /// Injected through the constructor; derived view models use it to send requests.
        /// </summary>
        protected readonly ICom _com;
        /// <summary>
        /// Holds the parameter set cast to its concrete type; its RadixHex flag selects hex or
        /// decimal register text in the receive paths.
        /// </summary>
        protected readonly ParameterNova _param;
        /// <summary>
        /// These are instance fields, so each view model builds its own brushes; GetStatusColor
        /// returns WHITE, GREEN and RED.
        /// </summary>
        public readonly Brush WHITE = new SolidColorBrush(Colors.White);
        public readonly Brush GREEN = new SolidColorBrush(Colors.LawnGreen);
        public readonly Brush RED = new SolidColorBrush(Colors.OrangeRed);
        public readonly Brush BLUE = new SolidColorBrush(Colors.Blue);
        public readonly Brush BLACK = new SolidColorBrush(Colors.Black);
        /// <summary>
        /// Shown in place of register and value text whenever a read did not end in ACK.
        /// </summary>
        public readonly string ERRTEXT = "---";
        /// <summary>
        /// UI系統データ
        /// </summary>
        protected class UiText
        {
            /// <summary>
            /// Stays null only when the constructor is given a null array. Called with no names,
            /// the params array is empty, so notices are skipped without error.
            /// </summary>
            public string[] PropertyNames { get; }
            public bool Enable { get; set; }
            /// <summary>
            /// Starts empty until the first SetUi, SetRgst or SetValue call fills it.
            /// </summary>
            public string RgstText = "";
            public string ValueText = "";
            public UiText(params string[] propertyNames)
            {
                if (propertyNames != null)
                {
                    PropertyNames = propertyNames;
                }
            }
        }
        /// <summary>
        /// UI系統データ
        /// </summary>
        protected class UiIndex
        {
            public string[] PropertyNames { get; }
            public bool Enable { get; set; }
            public string RgstText = "";
            /// <summary>
            /// -1 is the "no valid index" mark; SetUi writes it back on every non-ACK status.
            /// </summary>
            public int Index = -1;
            public UiIndex(params string[] propertyNames)
            {
                if (propertyNames != null)
                {
                    PropertyNames = propertyNames;
                }
            }
        }

        /// <summary>
        /// コンストラクタ (DI)
        /// </summary>
        /// <param name="com">Modbus IO</param>
        /// <param name="param">パラメータ</param>
        protected ViewModelBaseEx(ICom com, IParameter param)
        {
            _com = com;
            // The cast means an IParameter that is not a ParameterNova throws InvalidCastException
            // while the view model is being built.
            _param = (ParameterNova)param;
        }

        /// <summary>
        /// レジスタテキストを更新する (受信データを格納した後に使用するメソッド)
        /// </summary>
        /// <param name="status">ModbusIOから取得したステータス</param>
        /// <param name="data">データ格納先</param>
        /// <param name="rdata">受信データ</param>
        /// <param name="offset">受信データのオフセット</param>
        /// <returns>レジスタテキスト</returns>
        protected string UpdateRgstText(Status status, I16Data data, ushort[] rdata, int offset = 0)
        {
            // On ACK, the single register at rdata[offset] becomes the stored value. Example:
            // rdata {0x0010, 0x0020} with offset 1 stores 0x0020. On any other status rdata is
            // never read, so it may be null there.
            if (status == Status.ACK)
            {
                data.Rgst = rdata[offset];
            }
            else
            {
                data.Clear();
            }
            // ERRTEXT is passed together with the radix flag, and the result is returned instead
            // of being stored in a UI item, so no change notice is raised.
            return data.ToRgstString(_param.RadixHex, ERRTEXT);
        }
        /// <summary>
        /// レジスタテキストを更新する (受信データを格納した後に使用するメソッド)
        /// </summary>
        /// <param name="status">ModbusIOから取得したステータス</param>
        /// <param name="data">データ格納先</param>
        /// <param name="rdata">受信データ</param>
        /// <param name="offset">受信データのオフセット</param>
        /// <returns>レジスタテキスト</returns>
        protected string UpdateRgstText(Status status, UIndex16Data data, ushort[] rdata, int offset = 0)
        {
            if (status == Status.ACK)
            {
                data.Rgst = rdata[offset];
            }
            else
            {
                data.Clear();
            }
            return data.ToRgstString(_param.RadixHex, ERRTEXT);
        }
        /// <summary>
        /// UIデータ「I16_Data」を受信データで更新する
        /// </summary>
        /// <param name="status">通信ステータス</param>
        /// <param name="ui">UIデータ</param>
        /// <param name="data">受信データ</param>
        protected void SetUi(Status status, UiText ui, I16Data data)
        {
            // Expects data to have been filled already and only formats it; on failure the data
            // object is left as it is, unlike the overload that takes rdata.
            if (status == Status.ACK)
            {
                ui.RgstText = data.ToRgstString(_param.RadixHex);
                ui.ValueText = data.ToValueString();
                ui.Enable = true;
            }
            else
            {
                ui.RgstText = ERRTEXT;
                ui.ValueText = ERRTEXT;
                ui.Enable = false;
            }
            RisePropertyChanged(ui);
        }
        /// <summary>
        /// UIデータ「I16_Data」を受信データで更新する
        /// </summary>
        /// <param name="status">通信ステータス</param>
        /// <param name="ui">UIデータ</param>
        /// <param name="data">受信データ</param>
        /// <param name="offset">オフセット</param>
        protected void SetUi(Status status, UiText ui, I16Data data, ushort[] rdata, int offset = 0)
        {
            // Stores rdata[offset] and formats it in one step; on a non-ACK status the data is
            // cleared as well as the UI text, so stale values do not survive.
            if (status == Status.ACK)
            {
                data.Rgst = rdata[offset];
                ui.RgstText = data.ToRgstString(_param.RadixHex);
                ui.ValueText = data.ToValueString();
                ui.Enable = true;
            }
            else
            {
                data.Clear();
                ui.RgstText = ERRTEXT;
                ui.ValueText = ERRTEXT;
                ui.Enable = false;
            }
            RisePropertyChanged(ui);
        }
        /// <summary>
        /// UIデータ「I32_Data」を受信データで更新する
        /// </summary>
        /// <param name="status">通信ステータス</param>
        /// <param name="ui">UIデータ</param>
        /// <param name="data">受信データ</param>
        protected void SetUi(Status status, UiText ui, I32Data data)
        {
            if (status == Status.ACK)
            {
                ui.RgstText = data.ToRgstString(_param.RadixHex);
                ui.ValueText = data.ToValueString();
                ui.Enable = true;
            }
            else
            {
                ui.RgstText = ERRTEXT;
                ui.ValueText = ERRTEXT;
                ui.Enable = false;
            }
            RisePropertyChanged(ui);
        }
        /// <summary>
        /// UIデータ「I32_Data」を受信データで更新する
        /// </summary>
        /// <param name="status">通信ステータス</param>
        /// <param name="ui">UIデータ</param>
        /// <param name="data">受信データ</param>
        /// <param name="offset">オフセット</param>
        protected void SetUi(Status status, UiText ui, I32Data param, ushort[] data, int offset = 0)
        {
            if (status == Status.ACK)
            {
                // Two registers form one 32-bit value, high word first. Example:
                // data[offset]=0x0001 and data[offset+1]=0x0002 give 0x00010002 (65538). The uint
                // cast keeps a high word of 0x8000 from turning negative. The array must hold
                // offset+1.
                param.Rgst = ((uint)data[offset]) << 16 | data[offset + 1];
                ui.RgstText = param.ToRgstString(_param.RadixHex);
                ui.ValueText = param.ToValueString();
                ui.Enable = true;
            }
            else
            {
                param.Clear();
                ui.RgstText = ERRTEXT;
                ui.ValueText = ERRTEXT;
                ui.Enable = false;
            }
            RisePropertyChanged(ui);
        }
        /// <summary>
        /// UIデータ「UIndex16Data」を受信データで更新する
        /// </summary>
        /// <param name="status">通信ステータス</param>
        /// <param name="ui">UIデータ</param>
        /// <param name="data">受信データ</param>
        protected void SetUi(Status status, UiIndex ui, UIndex16Data data)
        {
            // Same pattern for list items: an ACK sets the index from the stored value, and any
            // other status sets -1 and disables the item.
            if (status == Status.ACK)
            {
                ui.RgstText = data.ToRgstString(_param.RadixHex);
                ui.Index = data.ToIndex();
                ui.Enable = true;
            }
            else
            {
                ui.RgstText = ERRTEXT;
                ui.Index = -1;
                ui.Enable = false;
            }
            RisePropertyChanged(ui);
        }
        /// <summary>
        /// UIデータ「UIndex16Data」を受信データで更新する
        /// </summary>
        /// <param name="status">通信ステータス</param>
        /// <param name="ui">UIデータ</param>
        /// <param name="data">受信データ</param>
        /// <param name="offset">オフセット</param>
        protected void SetUi(Status status, UiIndex ui, UIndex16Data param, ushort[] data, int offset = 0)
        {
            if (status == Status.ACK)
            {
                // Reads a single register at offset, as the I16 overload does.
                param.Rgst = data[offset];
                ui.RgstText = param.ToRgstString(_param.RadixHex);
                ui.Index = param.ToIndex();
                ui.Enable = true;
            }
            else
            {
                param.Clear();
                ui.RgstText = ERRTEXT;
                ui.Index = -1;
                ui.Enable = false;
            }
            RisePropertyChanged(ui);
        }
        /// <summary>
        /// UIデータにレジスタテキストを設定する
        /// </summary>
        /// <param name="data">パラメータ</param>
        /// <param name="value">レジスタテキスト</param>
        /// <param name="hex">進数指定 (true:HEX)</param>
        protected void SetRgst(UiText ui, IDataAccessor data, string value, bool hex)
        {
            // Keeps the user's raw text as typed even if parsing fails; Enable shows whether
            // SetRgstString accepted it, and the value text is always rebuilt from the data
            // object.
            ui.RgstText = value;
            ui.Enable = data.SetRgstString(value, hex);
            ui.ValueText = data.ToValueString();
            RisePropertyChanged(ui);
        }
        /// <summary>
        /// UIデータに値テキストを設定する
        /// </summary>
        /// <param name="data">パラメータ</param>
        /// <param name="value">値テキスト</param>
        protected void SetValue(UiText ui, IDataAccessor data, string value, bool hex)
        {
            // Works the other way from SetRgst: the typed value text is kept, and the register
            // text is regenerated in the radix given by hex, not from _param.
            ui.ValueText = value;
            ui.Enable = data.SetValueString(value);
            ui.RgstText = data.ToRgstString(hex);
            RisePropertyChanged(ui);
        }
        /// <summary>
        /// UIデータにパラメータのインデックステキストを設定する
        /// </summary>
        /// <param name="data">パラメータ</param>
        /// <param name="value">インデックステキスト</param>
        protected void SetRgst(UiIndex ui, IIndexAccessor data, string value, bool hex)
        {
            ui.RgstText = value;
            ui.Enable = data.SetRgstString(value, hex);
            ui.Index = data.ToIndex();
            RisePropertyChanged(ui);
        }
        /// <summary>
        /// UIデータにインデックステキストを設定する
        /// </summary>
        /// <param name="data">パラメータ</param>
        /// <param name="value">インデックステキスト</param>
        protected void SetIndex(UiIndex ui, IIndexAccessor data, int value, bool hex)
        {
            // The typed index is shown even when SetIndex rejects it; Enable records the
            // rejection.
            ui.Index = value;
            ui.Enable = data.SetIndex(value);
            ui.RgstText = data.ToRgstString(hex);
            RisePropertyChanged(ui);
        }
        /// <summary>
        /// UIデータを進数表示を設定に併せて更新する (パラメータの進数モードを強制的に切り替えた際に使用するメソッド)
        /// </summary>
        /// <param name="ui">UIデータ</param>
        /// <param name="data">パラメータ</param>
        protected void UpdateRadix(UiText ui, IDataAccessor data, bool hex)
        {
            // Only valid registers are reformatted; otherwise the item keeps its current text,
            // such as ERRTEXT. Value text and Enable are not touched.
            if (data.RgstValid)
            {
                ui.RgstText = data.ToRgstString(hex);
                if (ui.PropertyNames != null)
                {
                    // Only the first listed name is raised here; any other names listed for the
                    // item get no notice from a radix change.
                    base.RaisePropertyChanged(ui.PropertyNames[0]);
                }
            }
        }
        /// <summary>
        /// UIデータを進数表示を設定に併せて更新する (パラメータの進数モードを強制的に切り替えた際に使用するメソッド)
        /// </summary>
        /// <param name="ui">UIデータ</param>
        /// <param name="data">パラメータ</param>
        protected void UpdateRadix(UiIndex ui, IIndexAccessor data, bool hex)
        {
            if (data.RgstValid)
            {
                ui.RgstText = data.ToRgstString(hex);
                if (ui.PropertyNames != null)
                {
                    base.RaisePropertyChanged(ui.PropertyNames[0]);
                }
            }
        }
        /// <summary>
        /// プロパティの変更通知を行う (UiText版)
        /// </summary>
        /// <param name="ui">UIデータ</param>
        protected void RisePropertyChanged(UiText ui)
        {
            // Raises each listed name in order, so one item can refresh several bound properties.
            if (ui.PropertyNames != null)
            {
                foreach (var name in ui.PropertyNames)
                {
                    base.RaisePropertyChanged(name);
                }
            }
        }
        /// <summary>
        /// プロパティの変更通知を行う (UiIndex版)
        /// </summary>
        /// <param name="ui">UIデータ</param>
        protected void RisePropertyChanged(UiIndex ui)
        {
            if (ui.PropertyNames != null)
            {
                foreach (var name in ui.PropertyNames)
                {
                    base.RaisePropertyChanged(name);
                }
            }
        }
        /// <summary>
        /// 通信ステータスから文字色を取得する
        /// </summary>
        /// <param name="status">通信ステータス</param>
        /// <returns>通信ステータスの文字色</returns>
        protected Brush GetStatusColor(Status status)
        {
            // Connection and run states show white, ACK and COMPLETE show green.
            switch (status)
            {
                case Status.DISCONNECTED:
                case Status.CONNECTING:
                case Status.CONNECTED:
                case Status.BUSY:
                case Status.RUNNING:
                case Status.STOP:
                    return WHITE;
                case Status.ACK:
                case Status.COMPLETE:
                    return GREEN;
                // Any other status, including values outside the listed members, falls through to
                // red.
                default:
                    return RED;
            }
        }
    }
}
