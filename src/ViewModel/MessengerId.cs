/*
 * Notification keys for MVVM Light's Messenger, compared by string value. Senders and receivers
 * only need the same constant, so each value must simply be unique. Being abstract, the class
 * cannot be instantiated and serves only as a holder for these constants.
 */
using GalaSoft.MvvmLight.Messaging;

namespace Communicator.ViewModel
{
	abstract class MessengerId
	{
		// Dialog Control
		public const string SHOW_DLG_COMCOMFIG = "ShowDialogComConfigView";
		public const string CLOSE_DLG_COMCOMFIG = "ColseDialogComConfigView";
		/// <summary>
		/// Senders use this key to toggle the command log; its text is only an identifier.
		/// </summary>
		public const string TOGGLE_DLG_CMDLOG = "ShowDialogCommandLogView";
		public const string HIDE_DLG_CMDLOG = "HideDialogCommandLogView";
		public const string CLOSE_DLG_CMDLOG = "CloseDialogCommandLogView";
		public const string SCROLL_BUTTOM_LIST_CMDLOG = "ScrollListDialogCommandLogView";

		public const string CONFIMATION_OK = "ComfimationOk";
		public const string CONFIMATION_CANCEL = "ComfimationCancel";

		/// <summary>
		/// Within each dialog group, HIDE asks the view to hide the dialog, HIDDEN is sent back
		/// once it is hidden so that the view model resets, and EXEC and FINISH bracket a run.
		/// </summary>
		public const string COMDEFAULT_SHOW = "ComDefaultShow";
		public const string COMDEFAULT_HIDE = "ComDefaultHide";
		public const string COMDEFAULT_HIDDEN = "ComDefaultHidden";
		public const string COMDEFAULT_EXEC = "ComDefaultExec";
		public const string COMDEFAULT_FINISH = "ComDefaultFinish";
		public const string COMDEFAULT_CLOSE = "ComDefaultClose";

		public const string AUTOSLAVEID_SHOW = "AutoSlaveIdShow";
		public const string AUTOSLAVEID_HIDE = "AutoSlaveIdHide";
		public const string AUTOSLAVEID_HIDDEN = "AutoSlaveIdHidden";
		public const string AUTOSLAVEID_EXEC = "AutoSlaveIdExec";
		public const string AUTOSLAVEID_FINISH = "AutoSlaveIdFinish";
		public const string AUTOSLAVEID_CLOSE = "AutoSlaveIdClose";

		// Message Box Control
		public const string SHOW_DLG_COMLOG_FILE_ERROR = "ShowDialogCommandLogFileError";
		public const string SHOW_DLG_COMLOG_COPY_ERROR = "ShowDialogCommandLogCopyError";
		public const string SHOW_DLG_ALERMLOG_FILE_ERROR = "ShowDialogAlermLogFileError";
		public const string SHOW_DLG_ALERMLOG_COPY_ERROR = "ShowDialogAlermLogCopyError";
		public const string WINDOW_EXIT = "WindowExit";
		public const string WINDOW_EXIT_CANCEL = "WindowExitCancel";
	}
}
