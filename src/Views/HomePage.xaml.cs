/*
 * Code-behind for a user control that only builds its XAML content.
 */
using System.Windows.Controls;

namespace FenreVo.Views
{
    public partial class HomePage : UserControl
    {
        public HomePage()
        {
            InitializeComponent();
        }
    }
}
