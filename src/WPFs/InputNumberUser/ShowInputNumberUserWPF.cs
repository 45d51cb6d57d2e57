namespace LormeDor.Back.Tips.WPFs.InputNumberUser
{
    public class ShowInputNumberUserWPF
    {
        /// <summary>
        /// Never reset between calls, so after a cancel the previous number is returned.
        /// </summary>
        public static string Number = "";
        public static string ShowPopup()
        {
            UiDispatcher.DispatcherCallback(() =>
            {
                var inputNumber = new InputNumberUserWPF()
                {
                    AllowsTransparency = true,
                    Owner = null,
                    Topmost = true
                };
                inputNumber.ShowDialog();
                // The lambda's value is discarded by the Action overload; the read after Invoke
                // returns the number.
                return Number;
            });
            return Number;
        }
    }
}
