/*
 * Code-behind of the TabProtectionView page; it only loads its markup content.
 */
using System.Windows.Controls;

namespace Communicator.View
{
	/// <summary>
	/// TabProtectionView.xaml の相互作用ロジック
	/// </summary>
	public partial class TabProtectionView : Page
	{
		public TabProtectionView()
		{
			this.InitializeComponent();
		}
	}
}
