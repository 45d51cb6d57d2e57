namespace LormeDor.Back.Tips.WPFs.AdminEdit
{
    /// <summary>
    /// Shows the admin edit dialog modally and reports whether the caller should save the settings.
    /// </summary>
    public class AdminEditForm
    {
        /// <summary>
        /// Static and shared by every dialog; cleared when one opens and set by AdminEditWPF before
        /// it closes.
        /// </summary>
        public static bool IsNeedSave = false;
        public static bool ShowPopup(DTOs.AdminTips adminTips)
        {
            IsNeedSave = false;
            // The dialog is created through the UI dispatcher; the flag is read after this call
            // returns.
            UiDispatcher.DispatcherCallback(() =>
            {
                var view = new AdminEditWPF(adminTips)
                {
                    AllowsTransparency = true,
                    Owner = null,
                    Topmost = true
                };
                view.ShowDialog();
            });
            return IsNeedSave;
        }
    }
}
