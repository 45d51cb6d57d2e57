/*
 * Shows the locally stored Tips administrators in a read-only grid and lets the user authorize a
 * new one, refresh from the API, edit or unlink an entry. Every action works on the shared list
 * SettingsLoader.AdminsTips and then rebuilds the grid from it with FillGrid. Changes are
 * persisted through Controller.SaveData. The authorization button stays disabled while the list is
 * non-empty; deleting an entry turns it back on.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using LormeDor.Back.Tips.DTOs;
using LormeDor.Back.Tips.Settings;
using LormeDor.Back.Tips.WPFs.AdminEdit;
using LormeDor.Back.Tips.WPFs.InputNumber;

namespace LormeDor.Back.Tips.Admin
{
    public class AdminControl : UserControl
    {
        #region Свойства и поля
        /// <summary>
        /// Created in the constructor with this control as its argument. SaveData is called after
        /// every successful authorization, edit and delete.
        /// </summary>
        public TipsController Controller { get; }
        /// <summary>
        /// Top-docked, auto-sizing strip that holds the authorization and refresh buttons and wraps
        /// them when the control is narrow.
        /// </summary>
        protected FlowLayoutPanel _panel;
        /// <summary>
        /// Kept as a field because its Enabled state is switched at startup, after authorization
        /// and after a delete.
        /// </summary>
        private Button _authBtn;
        /// <summary>
        /// Each instance of this control has its own grid, made by its Initialize.
        /// </summary>
        protected DataGridView _grid;
        #endregion

        #region Конструктор и методы
        public AdminControl()
        {
            Controller = new TipsController(this);
            Initialize();
        }
        private void Initialize()
        {
            //панелька кнопок
            _panel = new FlowLayoutPanel
            {
                Dock = DockStyle.Top,
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink,
                WrapContents = true,
                FlowDirection = FlowDirection.LeftToRight,
            };

            //таблица
            _grid = new DataGridView
            {
                Dock = DockStyle.Fill,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                BackgroundColor = SystemColors.Control,
                ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize,
                Margin = new Padding(3, 100, 3, 3),
            };
            // ReadOnly blocks cell editing, but the button cells still raise CellContentClick,
            // which drives editing and deleting.
            _grid.ReadOnly = true;
            // Column Names are the keys that FillRow and the click handlers use to read and write
            // cells, so renaming one means changing those lookups too.
            _grid.Columns.Add(new DataGridViewTextBoxColumn
            {
                Name = "CodeTip",
                HeaderText = "Код в Чаевых",
            });
            _grid.Columns.Add(new DataGridViewTextBoxColumn
            {
                Name = "FullName",
                HeaderText = "Имя администратора",
            });
            _grid.Columns.Add(new DataGridViewTextBoxColumn
            {
                Name = "NameInstitution",
                HeaderText = "Название заведения",
            });
            // UseColumnTextForButtonValue makes every row's button show the column's Text instead
            // of a cell value.
            _grid.Columns.Add(new DataGridViewButtonColumn
            {
                Name = "ChangeButton",
                HeaderText = "Изменить",
                Text = "🖉",
                UseColumnTextForButtonValue = true
            });
            _grid.Columns.Add(new DataGridViewButtonColumn
            {
                Name = "DeleteButton",
                HeaderText = "Удалить",
                Text = "🗑",
                UseColumnTextForButtonValue = true
            });
            _grid.CellContentClick += Grid_CellContentClick;


            //кнопка авторизации
            _authBtn = new Button
            {
                Text = "Авторизация"
            };
            _authBtn.Width = 150;
            _authBtn.Click += AuthShowPopupHandler;

            //кнопка обновить
            Button updBtn = new Button
            {
                Text = "↻"
            };
            updBtn.Width = 150;
            updBtn.Click += UpdateClick;

            //отключение авторизации если админы показаны
            if (SettingsLoader.AdminsTips.Count != 0)
            {
                // Only DeleteClick enables the button again, once an entry has been removed.
                _authBtn.Enabled = false;
            }
            //соединяем с окном
            //только не удалять, важна позиция кнопок
            _panel.Controls.Add(_authBtn);
            _panel.Controls.Add(updBtn);

            // The grid is added before the panel because WinForms docks controls from the end of
            // the collection. The Top panel is laid out first, and the Fill grid then takes only
            // the space that is left instead of sitting under the buttons.
            this.Controls.Add(_grid);
            this.Controls.Add(_panel);
            this.Dock = DockStyle.Fill;
            FillGrid(SettingsLoader.AdminsTips);
        }

        /// <summary>
        /// SaveData runs and the button is disabled only when the popup returns true. The grid is
        /// refilled whatever the result.
        /// </summary>
        private void AuthShowPopupHandler(object sender, EventArgs e)
        {
            //открывать активной вкладкой окно авторизации
            //в случаи успеха окно учетных данных
            if (ShowInputNumberWPF.AuthShowPopup() == true)
            {
                Controller.SaveData();
                _authBtn.Enabled = false;
            }
            FillGrid(SettingsLoader.AdminsTips);
        }

        private void UpdateClick(object sender, EventArgs e)
        {
            // Without at least one stored administrator there is nothing to sync with, so the user
            // is warned and no API call is made.
            if (SettingsLoader.AdminsTips.Count == 0)
            {
                MessageBox.Show("В системе нет авторизированных администраторов.",
                    "Я. Чаевые",
                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            // Null code and phone make the sync use the first stored administrator's.
            TipsController.SyncAdminWithApi(null, null);
            FillGrid(SettingsLoader.AdminsTips);
        }

        private void Grid_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                // A row index of -1 means the header was clicked, and that has no button.
                if (e.RowIndex < 0)
                {
                    return;
                }
                else
                {
                    // The two checks are independent. A click in any other column matches neither
                    // and does nothing.
                    if (e.ColumnIndex == _grid.Columns["DeleteButton"].Index)
                    {
                        DeleteClick(e.RowIndex);
                    }
                    if (e.ColumnIndex == _grid.Columns["ChangeButton"].Index)
                    {
                        ChangeClick(e.RowIndex);
                    }
                }
            }
            catch (Exception er )
            {
                // Any exception raised by the delete or change path, including the popup, sync and
                // save, is shown to the user here instead of leaving the event handler.
                MessageBox.Show(er.Message, "Я. Чаевые", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
            
        }

        private void DeleteClick(int index)
        {
            if (DialogResult.Yes == MessageBox.Show(
                $"Разорвать связь с администратором Я. Чаевых {_grid["FullName", index].Value} заведение {_grid["NameInstitution", index].Value}.\n" +
                "После разрыва связи, QR-коды получателей закрепленных за администратором печататься не будут!",
                "Я. Чаевые",MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation))
            {
                //перемещение данных
                string adminCode = _grid["CodeTip", index].Value.ToString();
                // The entry is found by the code read from the row. Rows are built from this list,
                // so each row's code matches a list entry unless the list changed without FillGrid
                // being called.
                AdminTips user = SettingsLoader.AdminsTips.FirstOrDefault(f => f.UserCode == adminCode);
                SettingsLoader.AdminsTips.Remove(user);
                FillGrid(SettingsLoader.AdminsTips);
                Controller.SaveData();
                // Removing an entry leaves room for a new authorization.
                _authBtn.Enabled = true;//разрешение авторизации нового пользователя
            }

        }

        private void ChangeClick(int index)
        {
            string adminCode = _grid["CodeTip", index].Value.ToString();
            // The edit popup receives the list entry whose code matches the clicked row. Only on a
            // true result is the data synced with the API, shown again and saved.
            bool isSucces = AdminEditForm.ShowPopup(SettingsLoader.AdminsTips.FirstOrDefault(f => f.UserCode == adminCode));
            if (isSucces == true)
            {
                TipsController.SyncAdminWithApi(null, null);
                FillGrid(SettingsLoader.AdminsTips);
                Controller.SaveData();
            }            
        }

        /// <summary>
        /// Rebuilds the grid from scratch in list order. With two administrators it clears the
        /// rows, then fills row 0 from the first entry and row 1 from the second.
        /// </summary>
        public void FillGrid(List<AdminTips> AdminsTips)
        {
            //заполнение таблицы
            _grid.Rows.Clear();
            foreach (AdminTips user in AdminsTips)
            {
                _grid.Rows.Add();
                // AllowUserToAddRows is false, so there is no trailing new-row placeholder and
                // Count - 1 is the row just added.
                int lastIndex = _grid.Rows.Count - 1;
                FillRow(user, _grid.Rows[lastIndex]);
            }
        }

        private void FillRow(AdminTips user, DataGridViewRow dataGridViewRow)
        {
            dataGridViewRow.Cells["CodeTip"].Value = user.UserCode;
            dataGridViewRow.Cells["FullName"].Value = user.FullName;
            dataGridViewRow.Cells["NameInstitution"].Value = user.OrgName;
        }
        #endregion
    }
}
