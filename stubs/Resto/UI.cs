// Stand-in for the back-office program's UI services: the calls to its server (Resto.UI.Common),
// its tab manager (Resto.Framework.UI.Common) and its message boxes (Resto.UI.Common.Helpers).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Resto.BackApi.Core;
using Resto.Data;
using Resto.Framework.Data;

namespace Resto.UI.Common
{
    public interface IServiceMethodCall<T>
    {
        T Execute();
    }

    internal class ServiceMethodCall<T> : IServiceMethodCall<T>
    {
        private readonly Func<T> method;

        public ServiceMethodCall(Func<T> method)
        {
            this.method = method;
        }

        public T Execute()
        {
            return method();
        }
    }

    public class FrontUpdateService
    {
        public IServiceMethodCall<object> UpdatePluginSettings(List<ByValue<PluginSettings>> settings)
        {
            return new ServiceMethodCall<object>(() =>
            {
                EntityManager.INSTANCE.Update(settings.Select(s => s.Value));
                return null;
            });
        }
    }

    public static class ServiceClientFactory
    {
        public static FrontUpdateService FrontUpdateService { get; } = new FrontUpdateService();
    }

    /// <summary>
    /// Carries out a call to the server and returns its result.
    /// </summary>
    public class AsyncCallHelper<T>
    {
        public T Call(IServiceMethodCall<T> call)
        {
            return call.Execute();
        }
    }
}

namespace Resto.Framework.UI.Common
{
    /// <summary>
    /// The tabs of the host's window, where plug-in pages open.
    /// </summary>
    public class TabManager
    {
        public static readonly TabManager INSTANCE = new TabManager();

        public TabControl Tabs { get; set; }

        public void OpenTab(PluginTabPageBase page)
        {
            var open = Tabs.TabPages.Cast<TabPage>().FirstOrDefault(t => t.Name == page.GetTabPageId());
            if (open == null)
            {
                var control = page.CreateControl();
                open = new TabPage(page.GetTabPageId()) { Name = page.GetTabPageId(), Tag = page };
                open.Controls.Add(control);
                Tabs.TabPages.Add(open);
                page.LoadData(control);
            }
            Tabs.SelectedTab = open;
        }

        public void DeleteCurrentTab()
        {
            var tab = Tabs.SelectedTab;
            if (tab == null || !((PluginTabPageBase)tab.Tag).Closed((UserControl)tab.Controls[0]))
                return;
            Tabs.TabPages.Remove(tab);
            tab.Dispose();
        }
    }
}

namespace Resto.UI.Common.Helpers
{
    public static class GuiUtil
    {
        public static DialogResult ShowYesNoMessageBox(IWin32Window owner, string text)
        {
            return MessageBox.Show(owner, text, Application.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
        }
    }
}
