using System.Windows.Controls;

namespace BraroVel.Views
{
    /// <summary>
    /// Interaction logic for NoData.xaml
    /// </summary>
    public partial class NoData : UserControl
    {
        /// <summary>
        /// Empty-state placeholder whose markup holds only an empty Grid.
        /// </summary>
        public NoData()
        {
            InitializeComponent();
        }
    }
}
