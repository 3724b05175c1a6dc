/*
 * Code-behind for a WPF page that only builds its XAML-defined controls.
 */
using System.Windows.Controls;

namespace Communicator.View
{
	/// <summary>
	/// TabTargetRCView.xaml の相互作用ロジック
	/// </summary>
	public partial class TabTargetRCView : Page
	{
		public TabTargetRCView()
		{
			this.InitializeComponent();
		}
	}
}
