/*
 * User control exposing two string dependency properties, a header and a subheader, for its XAML
 * to display.
 */
using System.Windows;
using System.Windows.Controls;

namespace FenreVo.Components
{
    public partial class SessionHeaderLabel : UserControl
    {
        /// <summary>
        /// Both accessors go through the dependency property, so bindings and code see the same
        /// value.
        /// </summary>
        public string SessionHeader
        {
            get { return (string)this.GetValue(SessionHeaderProperty); }
            set { this.SetValue(SessionHeaderProperty, value); }
        }

        /// <summary>
        /// Registered with no metadata, so the default value is null.
        /// </summary>
        public static readonly DependencyProperty SessionHeaderProperty =
            DependencyProperty.Register("SessionHeader", typeof(string), typeof(SessionHeaderLabel));

        public string SessionSubHeader
        {
            get { return (string)this.GetValue(SessionSubHeaderProperty); }
            set { this.SetValue(SessionSubHeaderProperty, value); }
        }

        public static readonly DependencyProperty SessionSubHeaderProperty =
            DependencyProperty.Register("SessionSubHeader", typeof(string), typeof(SessionHeaderLabel));

        public SessionHeaderLabel()
        {
            InitializeComponent();
        }
    }
}
