/*
 * Code-behind of the TabProductInfoView page; it only loads its markup content.
 */
using System.Windows.Controls;

namespace Communicator.View
{
	/// <summary>
	/// TabProductInfoView.xaml の相互作用ロジック
	/// </summary>
	public partial class TabProductInfoView : Page
	{
		public TabProductInfoView()
		{
			this.InitializeComponent();
		}
	}
}
