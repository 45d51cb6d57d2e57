/*
 * First sign-in step: validates the phone number, asks the API to log in as administrator and, on
 * success, replaces itself with the code window.
 */
using System;
using System.Net;
using System.Text.RegularExpressions;
using System.Windows;
using LormeDor.Back.Tips.ClientApi;
using LormeDor.Back.Tips.ClientApi.DTOs;
using LormeDor.Back.Tips.WPFs.CheckSmsCode;
using Newtonsoft.Json;

namespace LormeDor.Back.Tips.WPFs.InputNumber
{
    /// <summary>
    /// Логика взаимодействия для InputNumberWPF.xaml
    /// </summary>
    public partial class InputNumberWPF : Window
    {
        public InputNumberWPF()
        {
            InitializeComponent();
        }

        private void BtnLogin_Click(object sender, RoutedEventArgs e)
        {
            // Only dashes and brackets are stripped, so spaces fail the check; e.g.
            // "(123)456-78-90" becomes "1234567890", ten digits, and passes.
            var number = numberBox.Text.Replace("-", "").Replace("(", "").Replace(")", "");
            if (IsPhoneNumber(number))
            {
                error_message.Visibility = Visibility.Hidden;
                try
                {
                    var response = ClientApiMethods.Login(new RequestLogin
                    {
                        Phone = number,
                        UserType = RequestLogin.UserTypes.Administrator
                    });
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        // This handler runs on the dispatcher thread, so ShowPopup's Invoke runs
                        // the code window nested here; the ShowDialog in AuthShowPopup returns
                        // only after that window closes, by which time IsAuth holds the outcome.
                        Close();

                        ShowCheckSmsCodeWPF.ShowPopup(number);
                    }
                    else
                    {
                        var error = JsonConvert.DeserializeObject<ResponceError>
                            (response.Content.ReadAsStringAsync().Result);
                        MessageBox.Show(string.Join(", ", error.Errors), "Ошибка",
                            MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
                catch (Exception exception)
                {
                    MessageBox.Show(exception.Message, "Ошибка",
                        MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            else
            {
                error_message.Visibility = Visibility.Visible;
            }
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Accepts a plus followed by 11 digits, or exactly 10 or 11 digits.
        /// </summary>
        private static bool IsPhoneNumber(string number)
        {
            return Regex.Match(number, @"^(\+[0-9]{11})$").Success ||
                   Regex.Match(number, @"^([0-9]{10})$").Success ||
                   Regex.Match(number, @"^([0-9]{11})$").Success;
        }
    }
}
