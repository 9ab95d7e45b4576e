/*
 * Connects the dashboard's view model to its UI: when the joints grid and the joint-mapping grid
 * each raise Loaded, that grid is stored on the PipelineDashboardViewModel, and each visibility
 * change updates the view model's IsVisible flag. The handlers cast DataContext to that view
 * model, so it must be set before these events fire.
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
    public partial class PipelineDashboardView : System.Windows.Controls.UserControl
    {
        public PipelineDashboardView()
        {
            InitializeComponent();
        }

        private void JointsDataGrid_Loaded(object sender, RoutedEventArgs e)
        {
            (this.DataContext as PipelineDashboardViewModel).JointsDataGrid = JointsDataGrid;
        }

        private void JointMappingDataGrid_Loaded(object sender, RoutedEventArgs e)
        {
            (this.DataContext as PipelineDashboardViewModel).JointMappingDataGrid = JointMappingDataGrid;
        }
        /// <summary>
        /// Reads IsVisible from the control itself, which already holds the new value when this
        /// event is raised.
        /// </summary>
        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            (this.DataContext as PipelineDashboardViewModel).IsVisible = this.IsVisible;
        }
    }
}
