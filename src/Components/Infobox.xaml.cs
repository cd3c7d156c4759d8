/*
 * Defines a user control whose Text dependency property turns escaped line breaks into real ones.
 */
using System.Windows;
using System.Windows.Controls;

namespace FenreVo.Components
{
    public partial class Infobox : UserControl
    {
        public Infobox()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The coerce callback swaps each literal backslash-n pair for Environment.NewLine, so a
        /// XAML string can carry line breaks; null stays null.
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            "Text",
            typeof(string),
            typeof(Infobox),
            new PropertyMetadata(null, null, (d, value) => ((string)value)?.Replace("\\n", System.Environment.NewLine))
        );

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }
    }
}
