namespace LormeDor.Back.Tips.WPFs.InputNumber
{
    public class ShowInputNumberWPF
    {
        /// <summary>
        /// Static flag that CheckSmsCodeWPF sets once a code is confirmed; cleared when the sign-in
        /// opens.
        /// </summary>
        public static bool IsAuth;
        public static bool AuthShowPopup()
        {
            IsAuth = false;
            UiDispatcher.DispatcherCallback(() =>
            {
                var inputNumber = new InputNumberWPF()
                {
                    AllowsTransparency = true,
                    Owner = null,
                    Topmost = true
                };
                inputNumber.ShowDialog();
            });
            // Invoke blocks until the dialog closes, so this reads the flag after the whole
            // sign-in flow, including the nested SMS dialog.
            return IsAuth;
        }
    }
}
