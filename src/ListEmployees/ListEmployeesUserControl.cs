/*
 * Lists every iiko user marked as an employee and not deleted. Each row sits beside a drop-down of
 * tip recipient names taken from all admins in SettingsLoader.AdminsTips. A link is kept as
 * IikoGuid on the shared TipUser objects, and FillRow reads it back by matching the employee's Id.
 * A click on a row's Sync button unlinks, creates or links one recipient, then saves through
 * Controller and rebuilds the grid. The save button instead syncs admins with the API, copies
 * every chosen recipient from the grid, rebuilds and saves.
 */
using LormeDor.Back.Tips.ClientApi;
using LormeDor.Back.Tips.ClientApi.DTOs;
using LormeDor.Back.Tips.DTOs;
using LormeDor.Back.Tips.Settings;
using LormeDor.Back.Tips.WPFs.InputNumberUser;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Windows.Forms;

namespace LormeDor.Back.Tips.ListEmployees
{
    /// <summary>
    /// Страница сотрудников из iiko.
    /// </summary>
    public class ListEmployeesUserControl : UserControl
    {
        /// <summary>
        /// Cells are addressed by column name. The hidden IdEmployee and Phone columns carry each
        /// employee's iiko Id and phone for the row actions.
        /// </summary>
        protected DataGridView _grid;
        private Button _updateButton;
        private Button _saveButton;
        /// <summary>
        /// A flat list of every admin's users. It holds the same TipUser objects as the admins' own
        /// lists, so setting IikoGuid through it changes the settings that get saved.
        /// </summary>
        private List<TipUser> _adminPointUsers;

        protected FlowLayoutPanel _panel;
        /// <summary>
        /// Its values are recipient names, not objects, so every action maps a choice back to a
        /// TipUser by FullName. If two recipients share a name, the first one wins.
        /// </summary>
        private DataGridViewComboBoxColumn _userTips;

        public TipsController Controller { get; }

        /// <summary>
        /// Конструктор класса.
        /// </summary>
        public ListEmployeesUserControl()
        {
            Controller = new TipsController(this);
            Initialize();
        }

        /// <summary>
        /// Инициализирует контроллы на странице.
        /// </summary>
        private void Initialize()
        {
            // Must be non-null before FillGrid runs below, since FillGrid starts by clearing this
            // list.
            _adminPointUsers = SettingsLoader.AdminsTips.SelectMany(s => s.Users).ToList();

            _panel = new FlowLayoutPanel
            {
                Dock = DockStyle.Top,
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink,
                WrapContents = true,
                FlowDirection = FlowDirection.LeftToRight,
            };

            _updateButton = new Button
            {
                Text = "↻"
            };

            // The refresh button reloads the recipient names as well as the rows.
            _updateButton.Click += FillHierarchyTable;

            _saveButton = new Button
            {
                Text = "🖫"
            };

            _saveButton.Click += SaveDataClick;

            _panel.Controls.Add(_updateButton);
            _panel.Controls.Add(_saveButton);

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

            _grid.Columns.Add(new DataGridViewTextBoxColumn
            {
                Name = "IikoEmployee",
                HeaderText = "Сотрудник в iiko",
                ReadOnly = true
            });

            // With no admins, the drop-down gets an empty array and lists no recipients.
            var userTipsArr = new List<string>();

            if (SettingsLoader.AdminsTips.Count != 0)
            {
                userTipsArr = SettingsLoader.AdminsTips.SelectMany(s => s.Users).Select(s => s.FullName).ToList();
            }

            _userTips = new DataGridViewComboBoxColumn
            {
                Name = "TipsEmployee",
                HeaderText = "Получатель в Я. Чаевых",
                DataSource = userTipsArr.ToArray(),
            };

            // Handling the event at all stops the grid's default error dialog. That dialog
            // appears, for example, when a row's recipient name is missing from the drop-down's
            // current list.
            _grid.DataError += _grid_DataError;

            _grid.Columns.Add(_userTips);

            _grid.Columns.Add(new DataGridViewTextBoxColumn
            {
                Name = "PaymentLink",
                HeaderText = "Платежная ссылка",
                ReadOnly = true
            });

            _grid.Columns.Add(new DataGridViewTextBoxColumn
            {
                Name = "IdEmployee",
                Visible = false
            });

            _grid.Columns.Add(new DataGridViewTextBoxColumn
            {
                Name = "Phone",
                Visible = false
            });

            // The caption FillRow writes into each row's cell decides which action a click runs.
            _grid.Columns.Add(new DataGridViewButtonColumn
            {
                Name = "Sync",
                HeaderText = "Создать/Привязать/Отвязать"
            });

            _grid.Columns.Add(new DataGridViewCheckBoxColumn
            {
                Name = "Synced",
                HeaderText = "Cинхронизирован",
                ReadOnly = true
            });

            _grid.CellContentClick += grid_CellContentClick;

            // The first fill happens at construction, from whatever settings are loaded at that
            // moment.
            FillGrid(SettingsLoader.AdminsTips);

            // The grid is added before the panel, so the top-docked panel takes its space first
            // and the filled grid gets the rest.
            this.Controls.Add(_grid);
            this.Controls.Add(_panel);
            this.Dock = DockStyle.Fill;
        }

        private void _grid_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
        }

        private void grid_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                // Clicks on the column header row come with index -1.
                if (e.RowIndex < 0)
                {
                    return;
                }
                else if (SettingsLoader.AdminsTips.Count == 0)
                {
                    MessageBox.Show("В системе нет авторизированных администраторов.", "Я. Чаевые", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                }

                // Only the "Sync" column's action saves and rebuilds the grid, so a click into a
                // recipient cell leaves the pick in progress.
                if (e.ColumnIndex == _grid.Columns["Sync"].Index)
                {
                    // Linked rows carry the caption "Отвязать" and are unlinked. An unlinked row
                    // with no recipient chosen creates a new one. Otherwise the chosen existing
                    // recipient is linked.
                    if (_grid["Sync", e.RowIndex].Value.ToString() == "Отвязать")
                    {
                        DeleteUser(e.RowIndex);
                    }
                    else if (_grid["TipsEmployee", e.RowIndex].Value == null || string.IsNullOrEmpty(_grid["TipsEmployee", e.RowIndex].Value.ToString()))
                    {
                        CreateUser(e.RowIndex);
                    }
                    else
                    {
                        SyncUser(e.RowIndex);
                    }

                    // The action saves and rebuilds the grid, so row indexes are not valid after
                    // this point.
                    Controller.SaveData();
                    FillGrid(SettingsLoader.AdminsTips);
                }
            }
            catch (Exception ex)
            {
                // Any failure in the actions, such as First finding no matching name, ends here as
                // a message, and the save and rebuild are skipped.
                MessageBox.Show(ex.Message, "Я. Чаевые", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }

        /// <summary>
        /// Отвязывает сотрудника от iiko.
        /// </summary>
        private void DeleteUser(int index)
        {
            // Every admin's users are searched, as the combo box lists them; First throws if no
            // user has the selected name, and the catch in the caller shows the message.
            var tipUsers = SettingsLoader.AdminsTips.SelectMany(s => s.Users);

            var nameUser = _grid["TipsEmployee", index].Value.ToString();
            // With IikoGuid cleared, FillRow finds no match, so after the caller rebuilds the grid
            // the row shows "Создать/Привязать" again.
            tipUsers.First(f => f.FullName == nameUser).IikoGuid = null;

            MessageBox.Show(string.Format("{0} успешно отвязан.", _grid["IikoEmployee", index].Value), "Я. Чаевые", MessageBoxButtons.OK);
        }

        /// <summary>
        /// Синхронизирует выбранного сотрудника.
        /// </summary>
        private void SyncUser(int index)
        {
            var tipUsers = SettingsLoader.AdminsTips.SelectMany(s => s.Users);

            var nameUser = _grid["TipsEmployee", index].Value.ToString();
            // Each lookup runs across all admins' recipients, matching the name shown in the row.
            var user = tipUsers.First(f => f.FullName == nameUser);

            // IdEmployee holds the iiko user Id written by FillRow, round-tripped through its
            // string form.
            var iikoGuid = new Guid(_grid["IdEmployee", index].Value.ToString());

            // A recipient holds only one IikoGuid, so linking it to employee B after employee A
            // moves the link, and A's row shows as unlinked after the rebuild.
            user.IikoGuid = iikoGuid;

            MessageBox.Show(string.Format("Сотрудник {0} связан с получателем чаевых {1}.", _grid["IikoEmployee", index].Value, _grid["TipsEmployee", index].Value), "Я. Чаевые", MessageBoxButtons.OK);
        }

        /// <summary>
        /// Создает и синхронизирует сотрудника.
        /// </summary>
        private void CreateUser(int index)
        {
            string phone = "";

            var iikoPhone = _grid["Phone", index].Value;

            // The iiko phone is used only if the row has one and the user answers Yes. Otherwise
            // the number comes from the input popup.
            if (iikoPhone != null && DialogResult.Yes == MessageBox.Show(string.Format("Использовать номер телефона указанный в iiko - {0} ?", iikoPhone), "Я. Чаевые", MessageBoxButtons.YesNo, MessageBoxIcon.Question))
            {
                phone = iikoPhone.ToString();
            }

            if (string.IsNullOrEmpty(phone))
            {
                ShowInputNumberUserWPF.Number = "";
                phone = ShowInputNumberUserWPF.ShowPopup();
            }

            // An empty number, from the popup as well, cancels creation before any request is
            // sent.
            if (string.IsNullOrEmpty(phone))
            {
                return;
            }

            // The user is created under the last admin and stored in its list.
            var requestAddUserToAdmins = new RequestAddNewUserToAdmin()
            {
                UserCode = SettingsLoader.AdminsTips.Last().UserCode,
                Phone = phone,
                FullName = _grid["IikoEmployee", index].Value.ToString(),
            };

            // OK leads to fetching and linking the new recipient. Any other status is read as an
            // error body below.
            var responce = ClientApiMethods.AddNewUserToAdmin(requestAddUserToAdmins, SettingsLoader.Token);

            if (responce.StatusCode == HttpStatusCode.OK)
            {
                // Reading Result blocks the UI thread until the recipient list has arrived.
                var usersContent = ClientApiMethods.GetAdminPointUsers(SettingsLoader.AdminsTips.Last().UserCode, SettingsLoader.Token).Content
               .ReadAsStringAsync();

                // The fetched recipients are mapped to TipUser with no IikoGuid, so only the one
                // picked below gets linked.
                var haveUsers = Newtonsoft.Json.JsonConvert.DeserializeObject<List<AdminPointUser>>(usersContent.Result).Select(s => new TipUser(s.IsActive, s.Id, s.FullName, s.Code, s.PayUrl)).ToList();
                // The new recipient is found by the iiko name it was created with, among those not
                // yet in the list, so a service-side name change makes First throw.
                var user = haveUsers.First(f => f.FullName == _grid["IikoEmployee", index].Value.ToString() && !_adminPointUsers.Exists(e => e.Code == f.Code));

                user.IikoGuid = new Guid(_grid["IdEmployee", index].Value.ToString());
                // The new recipient is added to the same admin it was created under, then saved at
                // once. The caller saves again and rebuilds.
                SettingsLoader.AdminsTips.Last().Users.Add(user);

                Controller.SaveData();

                MessageBox.Show(string.Format("{0} успешно добавлен в систему чаевых.", _grid["IikoEmployee", index].Value), "Я. Чаевые", MessageBoxButtons.OK);

                return;
            }

            // The error body's Errors are joined with ", " into a single message.
            var model = Newtonsoft.Json.JsonConvert.DeserializeObject<ResponceError>(responce.Content.ReadAsStringAsync().Result);

            MessageBox.Show(string.Join(", ", model.Errors), "Я. Чаевые", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        private void SaveDataClick(object sender, EventArgs e)
        {
            try
            {
                // Admins are synced with the API first. The grid's choices must then be copied by
                // SyncData before FillGrid clears the rows they are read from, and only after that
                // is the result saved.
                TipsController.SyncAdminWithApi(null, null);
                SyncData();
                FillGrid(SettingsLoader.AdminsTips);
                Controller.SaveData();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Я. Чаевые", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Синхронизирует связь iiko и получателя в "Я. Чаевые".
        /// </summary>
        private void SyncData()
        {
            foreach (DataGridViewRow row in _grid.Rows)
            {
                // Rows with no chosen recipient are skipped.
                if (row.Cells["TipsEmployee"].Value == null)
                    continue;
                // A name missing from the cached recipients leaves that row unlinked.
                var tipUser = _adminPointUsers.FirstOrDefault(f => f.FullName == row.Cells["TipsEmployee"].Value.ToString());
                // If two rows pick the same recipient, the later row's employee wins, because each
                // match overwrites IikoGuid.
                if (tipUser != null) tipUser.IikoGuid = new Guid(row.Cells["IdEmployee"].Value.ToString());
            }
        }

        /// <summary>
        /// Заполняет таблицу сотрудников.
        /// </summary>
        public void FillGrid(List<AdminTips> adminsTips)
        {
            // The cache is rebuilt from the argument, so FillRow matches against the current
            // settings rather than an older snapshot.
            _adminPointUsers.Clear();

            foreach (var admin in adminsTips)
            {
                _adminPointUsers.AddRange(admin.Users.ToList());
            }
            try
            {
                var users = Resto.Framework.Data.EntityManager.INSTANCE.GetAll<Resto.Data.User>().Where(u => u.Employee && !u.Deleted).ToList();
                Resto.Framework.Data.EntityManager.ResetInstance();
                // The rows are built from this second read, taken after ResetInstance.
                var usersAfter = Resto.Framework.Data.EntityManager.INSTANCE.GetAll<Resto.Data.User>().Where(u => u.Employee && !u.Deleted).ToList();

                _grid.Rows.Clear();

                foreach (var user in usersAfter)
                {
                    _grid.Rows.Add();
                    // Each new row is last in the grid, so Count - 1 is its index.
                    var index = _grid.Rows.Count - 1;

                    FillRow(user, _grid.Rows[index]);
                }
            }
            catch (Exception)
            {
                // Rethrowing lets each caller's handler show the message.
                throw;
            }
        }

        private void FillHierarchyTable(object sender, EventArgs e)
        {
            try
            {
                // The cache and the drop-down names are both refreshed before the rows are
                // refilled.
                _adminPointUsers = SettingsLoader.AdminsTips.SelectMany(s => s.Users).ToList();
                var userTipsArr = new List<string>();

                if (SettingsLoader.AdminsTips.Count != 0)
                {
                    userTipsArr = SettingsLoader.AdminsTips.SelectMany(s => s.Users).Select(s => s.FullName).ToList();
                }

                // The new names must be in place before FillGrid sets row values, or rows whose
                // recipient is absent would raise DataError.
                _userTips.DataSource = userTipsArr.ToArray();

                FillGrid(SettingsLoader.AdminsTips);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Я. Чаевые", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void FillRow(Resto.Data.User user, DataGridViewRow dataGridViewRow)
        {
            // A recipient with a null IikoGuid never matches, so only linked recipients fill the
            // tips columns.
            var tipUser = _adminPointUsers.FirstOrDefault(f => f.IikoGuid == user.Id);

            if (tipUser != null)
            {
                dataGridViewRow.Cells["Synced"].Value = true;

                // Each row shows its own caption, since the column's own text is not set.
                dataGridViewRow.Cells["Sync"].Value = "Отвязать";

                dataGridViewRow.Cells["PaymentLink"].Value = tipUser.PayUrl;
                dataGridViewRow.Cells["TipsEmployee"].Value = tipUser.FullName;
            }
            else
            {
                // Unlinked rows keep empty recipient, link and Synced cells, which CreateUser's
                // branch relies on.
                dataGridViewRow.Cells["Sync"].Value = "Создать/Привязать";
            }

            // These three cells are set for every row, linked or not, since the actions read the
            // name, phone and Id from them.
            dataGridViewRow.Cells["IikoEmployee"].Value = user.ChildName;
            dataGridViewRow.Cells["Phone"].Value = user.Phone;
            dataGridViewRow.Cells["IdEmployee"].Value = user.Id;
        }
    }
}
