/*
 * Empty view model for a notice dialog, with no properties or commands.
 */
using GalaSoft.MvvmLight;

namespace Communicator.ViewModel
{
	public class DialogNoticeViewModel : ViewModelBase
	{
		public DialogNoticeViewModel()
		{
		}
	}
}
