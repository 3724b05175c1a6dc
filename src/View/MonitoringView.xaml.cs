/*
 * Code-behind of the MonitoringView page; it only loads its markup content.
 */
using System.Windows.Controls;

namespace Communicator.View
{
	/// <summary>
	/// MonitoringView.xaml の相互作用ロジック
	/// </summary>
	public partial class MonitoringView : Page
	{
		public MonitoringView()
		{
			this.InitializeComponent();
		}
	}
}
