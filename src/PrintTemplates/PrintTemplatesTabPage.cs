/*
 * Tab page for the print-template settings. It creates the PrintTemplatesUserControl, keeps that
 * control's TipsController and forwards LoadData to it.
 */
using System.Windows.Forms;


namespace LormeDor.Back.Tips.PrintTemplates
{
    public class PrintTemplatesTabPage : Resto.BackApi.Core.PluginTabPageBase
    {

        TipsController _controller;

        public PrintTemplatesTabPage(string baseTabName) : base(baseTabName)
        {
            tabHelpIndex = 2052;
        }

        public override UserControl CreateControl()
        {
            var tipsUserControl = new PrintTemplatesUserControl();
            _controller = tipsUserControl.Controller;
            return tipsUserControl;
        }

        public override bool LoadData(UserControl control)
        {
            // Calling this before CreateControl has set _controller throws a
            // NullReferenceException; otherwise the result is always true.
            _controller.OnLoadData();
            return true;
        }


        public override string GetTabPageId()
        {
            return tabBaseName;
        }

        public override bool Closed(UserControl control)
        {
            return base.Closed(control);
        }
    }
}
