/*
 * Dialog that edits one AdminTips record through a bound clone and sends the changes to the tips
 * service. Save first sends the general admin details. A changed email or phone is then requested
 * without a code; on a 200 reply this reveals a code box and holds the window open. The matching
 * submit button resends the value with the typed code and allows closing again. Once the requests
 * pass, the clone replaces the original in SettingsLoader.AdminsTips, and AdminEditForm.IsNeedSave
 * tells the caller to persist.
 */
using System;
using System.Windows;
using System.Net;
using LormeDor.Back.Tips.ClientApi;
using LormeDor.Back.Tips.ClientApi.DTOs;
using LormeDor.Back.Tips.DTOs;
using Newtonsoft.Json;

namespace LormeDor.Back.Tips.WPFs.AdminEdit
{
    public partial class AdminEditWPF : Window
    {
        /// <summary>
        /// Record the dialog was opened with. Its Email, Phone and UserCode are the baseline for
        /// change checks, and after a commit it points at the edited copy.
        /// </summary>
        private AdminTips _adminTips;
        /// <summary>
        /// Value waiting for code confirmation, set only after the server has accepted the first
        /// step.
        /// </summary>
        private string _email;
        private string _phone;

        /// <summary>
        /// False while any code is awaited. Only Save checks it; Cancel closes regardless.
        /// </summary>
        bool _canClose = true;

        public AdminEditWPF(AdminTips adminTips)
        {
            _adminTips = adminTips;
            // Binding to a clone keeps edits off the original until Save commits, so Cancel needs
            // no undo.
            DataContext = _adminTips.Clone();
            InitializeComponent();
        }

        private void SaveBtn_Click(object sender, RoutedEventArgs e)
        {

            try
            {
                var temporaryAdminTips = DataContext as AdminTips;

                // The request's FullName is filled from OrgName, and NameSmall from FullName.
                var response = ClientApiMethods.EditAdminInfo(new RequestEditAdminInfo
                {
                    Address = temporaryAdminTips.Address,
                    UserCode = temporaryAdminTips.UserCode,
                    City = temporaryAdminTips.City,
                    FullName = temporaryAdminTips.OrgName,
                    NameSmall = temporaryAdminTips.FullName
                }, Settings.SettingsLoader.Token);
                // Result blocks the UI thread until the reply body is read.
                var body = response.Content.ReadAsStringAsync().Result;
                // Any status other than 200 counts as failure, and the body is parsed as a
                // ResponceError whose messages are joined for display.
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    var error = JsonConvert.DeserializeObject<ResponceError>(body);
                    MessageBox.Show(string.Join(", ", error.Errors), "Я. Чаевые", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                if (temporaryAdminTips.Email != _adminTips.Email)
                {
                    // A null code asks the service to start the change; the code is entered later
                    // and sent by SumbitEmailBtn.
                    var responseEmail = ClientApiMethods.EditEmail(temporaryAdminTips.Email, null, _adminTips.UserCode, Settings.SettingsLoader.Token);

                    var bodyEmail = responseEmail.Content.ReadAsStringAsync().Result;
                    if (responseEmail.StatusCode == HttpStatusCode.OK)
                    {

                        _email = temporaryAdminTips.Email;
                        
                        LabelCodeEmail.Visibility = Visibility.Visible;
                        CodeEmailTextBox.Visibility = Visibility.Visible;
                        sumbitEmailBtn.Visibility = Visibility.Visible;
                        // Keeps Save from closing the window, so the code can still be entered.
                        _canClose = false;
                        
                    }
                    else
                    {
                        var error = JsonConvert.DeserializeObject<ResponceError>(bodyEmail);
                        MessageBox.Show(string.Join(", ", error.Errors), "Я. Чаевые", MessageBoxButton.OK, MessageBoxImage.Error);
                        // Returning here skips the phone step and the commit, even though the
                        // admin details were already accepted.
                        return;
                    }

                }
                if (temporaryAdminTips.Phone != _adminTips.Phone)

                {

                    // Same two-step flow as for email; both changes can be pending at once.
                    var responsePhone = ClientApiMethods.EditPhone(temporaryAdminTips.Phone, null, _adminTips.UserCode, Settings.SettingsLoader.Token);
                    var bodyPhone = responsePhone.Content.ReadAsStringAsync().Result;
                    if (responsePhone.StatusCode == HttpStatusCode.OK)
                    {
                        
                        _phone = temporaryAdminTips.Phone;
                        LabelCodePhone.Visibility = Visibility.Visible;
                        CodePhoneTextBox.Visibility = Visibility.Visible;
                        sumbitPhoneBtn.Visibility = Visibility.Visible;
                        _canClose = false;
                        
                        
                    }
                    else
                    {
                        var error = JsonConvert.DeserializeObject<ResponceError>(bodyPhone);
                        MessageBox.Show(string.Join(", ", error.Errors), "Я. Чаевые", MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }

                }
                
                // The committed copy takes the original's place in the settings, and is the same
                // instance still bound to the form, so further edits before closing also reach it.
                var admins = Settings.SettingsLoader.AdminsTips;
                // If _adminTips is not in the list, IndexOf gives -1, the indexer throws and the
                // catch below shows the message.
                admins[admins.IndexOf(_adminTips)] = temporaryAdminTips;
                _adminTips = temporaryAdminTips;
                // Set even while a code is pending, so the edit counts as needing a save unless
                // Cancel clears it.
                AdminEditForm.IsNeedSave = true;
                if (_canClose)
                {
                    Close();
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Я. Чаевые", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void SumbitEmailBtn(object sender, RoutedEventArgs e)
        {
            try
            {
                // Second step: the stored _email goes out with the code typed in the box, under
                // the admin's UserCode.
                var response = ClientApiMethods.EditEmail(_email, CodeEmailTextBox.Text, _adminTips.UserCode, Settings.SettingsLoader.Token);
                var body = response.Content.ReadAsStringAsync().Result;
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    MessageBox.Show("Почта изменена на -" + _email, "Я. Чаевые", MessageBoxButton.OK, MessageBoxImage.Information);
                    LabelCodeEmail.Visibility = Visibility.Hidden;
                    CodeEmailTextBox.Visibility = Visibility.Hidden;
                    sumbitEmailBtn.Visibility = Visibility.Hidden;
                    // Closing is allowed again, but the window stays open until Save or Cancel is
                    // pressed.
                    _canClose = true;
                }
                else
                {
                    var error = JsonConvert.DeserializeObject<ResponceError>(body);
                    // On failure the code box stays visible, so another code can be tried.
                    MessageBox.Show(string.Join(", ", error.Errors), "Я. Чаевые", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Я. Чаевые", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void SumbitPhoneBtn(object sender, RoutedEventArgs e)
        {
            try
            {
                // Phone counterpart of the email confirmation, using _phone and the phone code
                // box.
                var response = ClientApiMethods.EditPhone(_phone, CodePhoneTextBox.Text, _adminTips.UserCode, Settings.SettingsLoader.Token);
                var body = response.Content.ReadAsStringAsync().Result;
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    MessageBox.Show("Телефон изменена на -" + _phone, "Я. Чаевые", MessageBoxButton.OK, MessageBoxImage.Information);
                    LabelCodePhone.Visibility = Visibility.Hidden;
                    CodePhoneTextBox.Visibility = Visibility.Hidden;
                    sumbitPhoneBtn.Visibility = Visibility.Hidden;
                    _canClose = true;
                }
                else
                {
                    var error = JsonConvert.DeserializeObject<ResponceError>(body);
                    MessageBox.Show(string.Join(", ", error.Errors), "Я. Чаевые", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Я. Чаевые", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void CanselBtn_Click(object sender, RoutedEventArgs e)
        {
            // Reset here because a Save that still awaits a code has already set the flag.
            AdminEditForm.IsNeedSave = false;
            Close();
        }
    }
}
