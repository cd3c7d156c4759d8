/*
 * Overlay that walks through a fixed list of steps. Each step moves a circular highlight on
 * CircleShader to a new position and radius while a dialog shows the step's title and text.
 * Position and Radius are dependency properties so they can be animated, and their change
 * callbacks push each value into the shader. Every dialog submit calls next, and after the last
 * step the control removes itself from its parent Grid.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace FenreVo.Components
{
    /// <summary>
    /// Data for one step: dialog title and text, plus the highlight centre and radius.
    /// </summary>
    internal class TutorialStep
    {
        public string Title;
        public string Text;
        public Vector Position;
        public float Radius;

        public TutorialStep(string title, string text, Vector position, float radius)
        {
            this.Title = title;
            this.Text = text;
            this.Position = position;
            this.Radius = radius;
        }
    }
    public partial class Tutorial : UserControl
    {

        public static DependencyProperty PositionProperty = DependencyProperty.Register(
            "Position",
            typeof(Vector),
            typeof(Tutorial),
            new PropertyMetadata(OnPositionChanged)
        );

        /// <summary>
        /// Called on every animated frame, so the shader follows the animation.
        /// </summary>
        private static void OnPositionChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs eventArgs)
        {
            (dependencyObject as Tutorial).CircleShader.Position = (Vector)eventArgs.NewValue;
        }

        public static DependencyProperty RadiusProperty = DependencyProperty.Register(
            "Radius",
            typeof(double),
            typeof(Tutorial),
            new PropertyMetadata(OnRadiusChanged)
        );

        /// <summary>
        /// Unboxed as double, then cast to float for the shader's radius.
        /// </summary>
        private static void OnRadiusChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs eventArgs)
        {
            (dependencyObject as Tutorial).CircleShader.Radius = (float)(double)eventArgs.NewValue;
        }

        /// <summary>
        /// Four steps shown in order; the last uses a larger radius of 150.
        /// </summary>
        private TutorialStep[] steps = new TutorialStep[] {
            new TutorialStep("Tutorial", "1", new Vector(109, 240), 100),
            new TutorialStep("Tutorial", "2", new Vector(129, 327), 100),
            new TutorialStep("Tutorial", "3", new Vector(147, 414), 100),
            new TutorialStep("Tutorial", "4", new Vector(1309, 853), 150)
         };

        Dialog dialog;

        public Tutorial()
        {
            InitializeComponent();

            this.dialog = new Dialog();
            // Keeps the dialog open after a submit so it can show the next step.
            this.dialog.HideOnSubmit = false;
            this.dialog.SubmitButton.Content = "Weiter";
            this.dialog.OnSubmit += (s, e) => {
                this.next();
            };

            this.Container.Children.Add(this.dialog);

            // Shows the first step as soon as the control is created.
            this.next();
        }

        private int index;

        void next()
        {
            if (index < this.steps.Length)
            {
                var step = this.steps[this.index];

                this.dialog.Title.Text = step.Title;
                this.dialog.Text.Text = step.Text;

                // Both animations start from the shader's current values, so each step moves on
                // from the previous highlight.
                VectorAnimation vector = new VectorAnimation(this.CircleShader.Position, step.Position, TimeSpan.FromSeconds(0.5));
                vector.EasingFunction = new SineEase();
                this.BeginAnimation(PositionProperty, vector);
                this.BeginAnimation(RadiusProperty, Helper.CreateDoubleAnimation(this.CircleShader.Radius, step.Radius, 0.5));

                // On the last step the button text changes to mark the end.
                if (index == this.steps.Length-1)
                {
                    this.dialog.SubmitButton.Content = "Fertig";
                }
            } else
            {
                (this.Parent as Grid).Children.Remove(this);
            }

            // Increments in both branches: with four steps, calls one to four show steps 0 to 3,
            // and the fifth call removes the control.
            index++;
        }

        private void UserControl_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Writes the click position, relative to this control, to the console.
            Console.WriteLine(e.GetPosition(this).ToString());
        }
    }
}
