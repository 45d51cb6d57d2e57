/*
 * Tab page that hosts the employee list control and hands data loading to that control's
 * TipsController. CreateControl must run before LoadData, because only CreateControl fills
 * _controller; LoadData always reports success.
 */
using System.Windows.Forms;
using Resto.BackApi.Core;


namespace LormeDor.Back.Tips.ListEmployees
{
    // ReSharper disable once ClassNeverInstantiated.Global
    class ListEmployeesTabPage : PluginTabPageBase
    {
        TipsController _controller;

        public ListEmployeesTabPage(string baseTabName) : base(baseTabName)
        {
            tabHelpIndex = 2051;
        }

        public override UserControl CreateControl()
        {
            var tipsUserControl = new ListEmployeesUserControl();
            // Keeps the control's own controller, so LoadData drives the same instance that the
            // control shows.
            _controller = tipsUserControl.Controller;
            return tipsUserControl;
        }

        public override bool LoadData(UserControl control)
        {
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
