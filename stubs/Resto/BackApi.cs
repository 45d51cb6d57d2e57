// Stand-in for the back-office program's plug-in API (Resto.BackApi.*): the menu and tab-page
// types a navigation-bar plug-in gives its host, and the background task helper.
using System;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using Resto.BackApi.Core.BackgroundTask;

namespace Resto.BackApi.Core
{
    /// <summary>
    /// A page that the host opens in a tab: CreateControl, then LoadData; Closed when the tab closes.
    /// </summary>
    public abstract class PluginTabPageBase
    {
        protected string tabBaseName;
        protected int tabHelpIndex;

        protected PluginTabPageBase(string baseTabName)
        {
            tabBaseName = baseTabName;
        }

        public abstract UserControl CreateControl();

        public abstract bool LoadData(UserControl control);

        public abstract string GetTabPageId();

        public virtual bool Closed(UserControl control)
        {
            control.Dispose();
            return true;
        }
    }

    public abstract class BaseMenuItem
    {
    }

    public class MenuItem : BaseMenuItem
    {
        public MenuItem(PluginTabPageBase tabPage, string qualifyingId)
        {
            TabPage = tabPage;
            QualifyingId = qualifyingId;
        }

        public PluginTabPageBase TabPage { get; }

        public string QualifyingId { get; }
    }

    public class MenuGroup
    {
        public MenuGroup(string name, BaseMenuItem[] items, string id, Color? color)
        {
            Name = name;
            Items = items;
        }

        public string Name { get; }

        public BaseMenuItem[] Items { get; }
    }
}

namespace Resto.BackApi.Core.Plugin
{
    public interface IPluginAdapter
    {
    }

    public interface INavBarPlugin
    {
        MenuGroup MenuGroup { get; }

        void SetAdapter(IPluginAdapter adapter);
    }
}

namespace Resto.BackApi.Core.BackgroundTask
{
    public class BackgroundTaskContext
    {
        public bool UiCancellation { get; private set; } = true;

        /// <summary>
        /// The task can no longer be cancelled from the host's progress bar.
        /// </summary>
        public void DisableUiCancellation()
        {
            UiCancellation = false;
        }
    }
}

namespace Resto.BackApi.Core.BackgroundTask.Extensions
{
    public static class BackgroundTaskExtensions
    {
        /// <summary>
        /// Runs the action off the UI thread of the control that starts it.
        /// </summary>
        public static void StartBackgroundTask(this Control control, Action<BackgroundTaskContext> action)
        {
            Task.Run(() => action(new BackgroundTaskContext()));
        }
    }
}
