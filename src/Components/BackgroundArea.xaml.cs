/*
 * Code-behind for a user control holding only an empty grid; the constructor just loads its XAML.
 */
using System.Windows.Controls;

namespace FenreVo.Components
{
    /// <summary>
    /// Interaction logic for BackgroundArea.xaml
    /// </summary>
    public partial class BackgroundArea : UserControl
    {
        public BackgroundArea()
        {
            InitializeComponent();
        }
    }
}
