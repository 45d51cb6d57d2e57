/*
 * Second sign-in step: the user enters the code sent to the phone shown in the window, and a valid
 * code yields a token that completes the admin's setup.
 */
using System;
using System.Net;
using System.Windows;
using LormeDor.Back.Tips.ClientApi;
using LormeDor.Back.Tips.ClientApi.DTOs;
using LormeDor.Back.Tips.Settings;
using Newtonsoft.Json;

namespace LormeDor.Back.Tips.WPFs.CheckSmsCode
{
    /// <summary>
    /// Логика взаимодействия для CheckSmsCodeWPF.xaml
    /// </summary>
    public partial class CheckSmsCodeWPF : Window
    {
        public CheckSmsCodeWPF(string number)
        {
            InitializeComponent();
            phoneBox.Text = number;
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void BtnCheckSms_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                error_message.Visibility = Visibility.Hidden;
                var response = ClientApiMethods.CheckSms(new RequestSms
                {
                    Phone = phoneBox.Text,
                    Code = code.Text
                });
                var responseContent = response.Content.ReadAsStringAsync().Result;

                // The token is stored before SyncAdminWithApi because that call reads
                // SettingsLoader.Token; IsAuth is set only after the sync, so a failed sync leaves
                // IsAuth false, shows the message and keeps the window open.
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    var data = JsonConvert.DeserializeObject<ResponseSms>(responseContent);

                    SettingsLoader.Token = data.Token;

                    TipsController.SyncAdminWithApi(data.UserCode, phoneBox.Text);
                    InputNumber.ShowInputNumberWPF.IsAuth = true;

                    Close();
                }
                else
                {
                    // On a non-OK answer the window stays open so another code can be tried.
                    var error = JsonConvert.DeserializeObject<ResponceError>(responseContent);
                    MessageBox.Show(string.Join(", ", error.Errors), "Я. Чаевые",
                        MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Я. Чаевые",
                    MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
