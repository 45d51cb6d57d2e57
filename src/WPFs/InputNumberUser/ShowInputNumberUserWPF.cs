namespace LormeDor.Back.Tips.WPFs.InputNumberUser
{
    public class ShowInputNumberUserWPF
    {
        /// <summary>
        /// Not reset by ShowPopup, so its caller clears it first; else a cancel would return the
        /// previous number.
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
                // The lambda's value goes through the Func overload and is discarded; the read
                // after Invoke returns the number.
                return Number;
            });
            return Number;
        }
    }
}
