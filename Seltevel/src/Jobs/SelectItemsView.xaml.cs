/*
 * Code-behind for a window that only runs InitializeComponent to build the layout declared in its
 * XAML.
 */
using Seltevel.Common;
using System.Net.Sockets;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Seltevel.Jobs
{
	/// <summary>
	/// Interaction logic for SelectItemsView.xaml
	/// </summary>
	public partial class SelectItemsView : Window
	{
		public SelectItemsView()
		{
			InitializeComponent();
		}
	}
}
