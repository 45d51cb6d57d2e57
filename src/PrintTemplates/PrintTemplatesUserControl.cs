/*
 * Form with three checkboxes that choose which printed documents get the QR code, loaded from and
 * saved to SettingsLoader.PrintingChecks. The constructor creates the TipsController before it
 * builds the layout, and the field initializers have already created the checkboxes and the button
 * by then. Saving replaces the whole PrintingChecks object and then asks the controller to persist
 * the settings. Either outcome is reported in a message box.
 */
using LormeDor.Back.Tips.Settings;
using System;
using System.Windows.Forms;

namespace LormeDor.Back.Tips.PrintTemplates
{
    public class PrintTemplatesUserControl : UserControl
    {
        private TableLayoutPanel _layoutPanel;
        public TipsController Controller { get; }

        public PrintTemplatesUserControl()
        {
            Controller = new TipsController(this);
            Initialize();
        }

        readonly CheckBox _guestBill = new CheckBox { Text = "Пречек", Width=300 };
        readonly CheckBox _receipt = new CheckBox { Text = "Чек" };
        readonly CheckBox _deleveryBill = new CheckBox { Text = "Накладная доставки", Width=400 };
        readonly Button _saveButton = new Button { Text = "Сохранить" };

        private void Initialize()
        {
            _layoutPanel = new TableLayoutPanel
            {
                Dock =DockStyle.Left,
                AutoSizeMode = AutoSizeMode.GrowOnly,
            };


            // When no print flags are stored, SettingsLoader returns a fresh PrintingChecks, so
            // every box starts unchecked.
            _receipt.Checked = SettingsLoader.PrintingChecks.Receipt;
            _guestBill.Checked = SettingsLoader.PrintingChecks.GuestBill;
            _saveButton.Click += SaveButton_Click;
            // Rows 0 to 4 of the single column stack the caption, the three options and the save
            // button, in that order.
            _layoutPanel.Controls.Add(new Label { Text = "В каких документах печатать QR-код получателей?",Width=600 }, 0, 0);
            _layoutPanel.Controls.Add(_guestBill, 0, 1);
            _layoutPanel.Controls.Add(_receipt, 0, 2);
            _layoutPanel.Controls.Add(_deleveryBill, 0, 3);
            _layoutPanel.Controls.Add(_saveButton, 0, 4);

            _receipt.Checked = SettingsLoader.PrintingChecks.Receipt;
            _guestBill.Checked = SettingsLoader.PrintingChecks.GuestBill;
            _deleveryBill.Checked = SettingsLoader.PrintingChecks.DeliveryInvoice;

            Controls.Add(_layoutPanel);
            Dock = DockStyle.Fill;
        }

        private void SaveButton_Click(object sender, EventArgs e)
        {
            try
            {
                // A new object is assigned rather than the getter's result being edited, because
                // the getter may hand back a default that is not stored.
                SettingsLoader.PrintingChecks = new PrintingChecks
                {
                    Receipt = _receipt.Checked,
                    GuestBill = _guestBill.Checked,
                    DeliveryInvoice = _deleveryBill.Checked
                };

                Controller.SaveData();
                MessageBox.Show("Шаблоны печати сохранены.", "Я. Чаевые", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Я. Чаевые", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
