using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;

namespace Seltevel.Jobs
{
    /// <summary>
    /// Interaction logic for JobsListView.xaml
    /// </summary>
    public partial class JobsListView : UserControl
    {
        public JobsListView()
        {
            InitializeComponent();
        }
    }

    public class NewJobOption
    {
        public string Name { get; set; }
        public string Label { get; set; }
        public long Id { get; set; }
    }
}
