/*
 * Asks for a recipient's phone number and hands it back through the static
 * ShowInputNumberUserWPF.Number rather than through the window itself.
 */
using System.Text.RegularExpressions;
using System.Windows;

namespace LormeDor.Back.Tips.WPFs.InputNumberUser
{
    /// <summary>
    /// Логика взаимодействия для InputNumberUserWPF.xaml
    /// </summary>
    public partial class InputNumberUserWPF : Window
    {
        public InputNumberUserWPF()
        {
            InitializeComponent();
        }

        private void BtnLogin_Click(object sender, RoutedEventArgs e)
        {
            var number = numberBox.Text.Replace("-", "").Replace("(", "").Replace(")", "");
            if (IsPhoneNumber(number))
            {
                errorMessage.Visibility = Visibility.Hidden;
                // Number is written only here, already stripped of dashes and brackets, and only
                // after the same check used for the sign-in number passes.
                ShowInputNumberUserWPF.Number = number;
                Close();
            }
            else
            {
                errorMessage.Visibility = Visibility.Visible;
            }
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private static bool IsPhoneNumber(string number)
        {
            return Regex.Match(number, @"^(\+[0-9]{11})$").Success ||
                   Regex.Match(number, @"^([0-9]{10})$").Success ||
                   Regex.Match(number, @"^([0-9]{11})$").Success;
        }
    }
}
