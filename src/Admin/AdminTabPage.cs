/*
 * Adds a plugin tab to the Resto back office. CreateControl must run before LoadData, because it
 * builds the AdminControl and keeps that control's TipsController, which LoadData then asks to
 * load data. The tab id is the base tab name passed to the constructor.
 */
using Resto.BackApi.Core;
using System.Windows.Forms;

namespace LormeDor.Back.Tips.Admin
{
    internal class AdminTabPage : PluginTabPageBase
    {
        private TipsController _controller;

        public AdminTabPage(string baseTabName) : base(baseTabName)
        {
            tabHelpIndex = 2050;
        }

        public override UserControl CreateControl()
        {
            var adminControl = new AdminControl();
            _controller = adminControl.Controller;
            return adminControl;
        }

        public override bool LoadData(UserControl control)
        {
            // _controller is null until CreateControl has run, so loading before the control
            // exists would throw.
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
