/*
 * Hands this control's two data grids to its MergeTallyViewModel as each grid finishes loading,
 * and copies the control's visibility into that view model whenever it changes. Each handler reads
 * the view model from DataContext, so a MergeTallyViewModel must be assigned there before the
 * grids load.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using Brimeto.Identity;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Net.Http.Formatting;
using Newtonsoft.Json;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.NetworkInformation;

using Brimeto.Connect.Client.Models;
using Brimeto.Connect.Client.Common;
using Brimeto.Connect.Client;

namespace Seltevel.Pipelines
{
    public partial class MergeTallyView : System.Windows.Controls.UserControl
    {
        public MergeTallyView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs on the grid's Loaded event, so the view model receives the grid only once it is in
        /// the visual tree.
        /// </summary>
        private void JointsDataGrid_Loaded(object sender, RoutedEventArgs e)
        {
            (this.DataContext as MergeTallyViewModel).JointsDataGrid = JointsDataGrid;
        }

        private void JointMappingDataGrid_Loaded(object sender, RoutedEventArgs e)
        {
            (this.DataContext as MergeTallyViewModel).JointMappingDataGrid = JointMappingDataGrid;
        }
        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            (this.DataContext as MergeTallyViewModel).IsVisible = this.IsVisible;
        }
    }
}
