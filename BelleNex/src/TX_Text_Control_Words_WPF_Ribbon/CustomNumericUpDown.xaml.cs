using System;
using System.Windows;
using System.Windows.Controls;

namespace TX_Text_Control_Words_WPF_Ribbon
{
    /// <summary>
    /// Interaction logic for CustomNumericUpDown.xaml: a whole-number up-down box whose Value is
    /// kept between 1 and Maximum (default 100).
    /// </summary>
    public partial class CustomNumericUpDown : UserControl
    {
        private const decimal Minimum = 1;
        private decimal maximum = 100;
        private decimal value;

        public CustomNumericUpDown()
        {
            InitializeComponent();
            Value = Minimum;
        }

        public decimal Maximum
        {
            get { return maximum; }
            set { maximum = value; Value = this.value; }
        }

        public decimal Value
        {
            get { return value; }
            set { this.value = Clamp(value); textBox.Text = this.value.ToString(); }
        }

        private decimal Clamp(decimal number)
        {
            return Math.Max(Minimum, Math.Min(maximum, decimal.Truncate(number)));
        }

        // Typed numbers count at once (OK may be pressed without leaving the box); leaving the box
        // shows the clamped value again.
        private void textBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            decimal number;
            if (decimal.TryParse(textBox.Text, out number))
                value = Clamp(number);
        }

        private void textBox_LostFocus(object sender, RoutedEventArgs e)
        {
            Value = value;
        }

        private void buttonUp_Click(object sender, RoutedEventArgs e)
        {
            Value = value + 1;
        }

        private void buttonDown_Click(object sender, RoutedEventArgs e)
        {
            Value = value - 1;
        }
    }
}
