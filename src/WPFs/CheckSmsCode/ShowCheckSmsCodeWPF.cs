/*
 * Opens the code window as a modal dialog on the shared WPF thread and returns only after it
 * closes; nothing opens if no WPF application is running.
 */
namespace LormeDor.Back.Tips.WPFs.CheckSmsCode
{
    public class ShowCheckSmsCodeWPF
    {
        public static void ShowPopup(string number)
        {
            UiDispatcher.DispatcherCallback(() =>
            {
                var checkSmsCode = new CheckSmsCodeWPF(number)
                {
                    AllowsTransparency = true,
                    Owner = null,
                    Topmost = true
                };
                checkSmsCode.ShowDialog();
            });
        }
    }
}
