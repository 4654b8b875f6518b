using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using FtpServerUI;
using GalraNex.FtpServer.Data;
using Xunit;

namespace GalraNex.FtpServer.Tests
{
    /// <summary>
    /// The manager's forms, shown on the display (Xvfb) and driven through their own controls.
    /// </summary>
    public class FormsTests
    {
        /// <summary>
        /// This looks up a private instance field on the object's own runtime type. Private fields
        /// of a base class are not found this way.
        /// </summary>
        static T Field<T>(object o, string name) => (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);

        /// <summary>
        /// Changes a control as a user does, and leaves it: leaving validates it, which pushes its bound value.
        /// </summary>
        static void Edit<T>(Form form, string control, Action<T> change) where T : Control
        {
            T c = Field<T>(form, control);
            change(c);
            // Writing each binding does what leaving the control would. Without it, the bound
            // record would still hold the old value when OK is clicked.
            foreach (Binding binding in c.DataBindings)
                binding.WriteValue();
        }

        static void Set(Form form, string control, string text) => Edit<Control>(form, control, c => c.Text = text);

        static void Click(Form form, string button) => Field<Button>(form, button).PerformClick();

        static Timer boxTimer;
        static List<string> boxTexts;
        static DialogResult[] boxAnswers;

        /// <summary>
        /// From now on answers the message boxes with the answers in turn, the last one from then on,
        /// and collects their texts.
        /// </summary>
        public static List<string> AnswerMessageBoxes(params DialogResult[] answers)
        {
            boxTexts = new List<string>();
            boxAnswers = answers;
            // The timer is made once and kept. Later calls only swap the list and the answers,
            // which its handler reads afresh on every tick.
            if (boxTimer == null)
            {
                boxTimer = new Timer { Interval = 50 };
                // A WinForms timer ticks on the UI thread, and does so even while a modal message
                // box runs its own message loop.
                boxTimer.Tick += (sender, e) =>
                {
                    foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToArray())
                    {
                        boxTexts.Add(Field<string>(box, "msgbox_text"));
                        // With answers {OK, Cancel}, the first box gets OK and every later one
                        // gets Cancel. An empty answer list gives index -1 and throws.
                        box.DialogResult = boxAnswers[Math.Min(boxTexts.Count, boxAnswers.Length) - 1];
                    }
                };
                boxTimer.Start();
            }
            return boxTexts;
        }

        static FtpServerMainForm ShowMainForm()
        {
            FtpServerMainForm main = new FtpServerMainForm();
            main.Show();
            return main;
        }

        static void AddAndEditUsers(string expectHome)
        {
            FtpServerMainForm main = ShowMainForm();
            IUsers users = Field<IUsers>(main, "users");
            IGroups groups = Field<IGroups>(main, "groups");
            // Each OK click below with bad input shows one message box, answered OK, in the order
            // the final check lists.
            List<string> messages = AnswerMessageBoxes(DialogResult.OK);
            EditUserForm add = new EditUserForm("", users, groups);
            add.Show();
            Click(add, "okButton");
            Set(add, "userNameTextBox", "ann");
            Click(add, "okButton");
            Set(add, "homeDirectoryTextBox", DataFolder.Path + "/missing");
            Click(add, "okButton");
            Set(add, "homeDirectoryTextBox", expectHome);
            Click(add, "okButton");
            Edit<ComboBox>(add, "groupComboBox", c => c.SelectedItem = "Power Users");
            Set(add, "passwordTextBox", "pw");
            Click(add, "okButton");
            Set(add, "confirmPasswordTextBox", "pw");
            Click(add, "okButton");
            Assert.Equal(DialogResult.OK, add.DialogResult);
            // The group "Power Users" gives the new user write and delete rights.
            Assert.True(users.GetUserRecord("ann").CanWrite && users.GetUserRecord("ann").CanDelete);
            EditUserForm again = new EditUserForm("", users, groups);
            again.Show();
            // This name differs only in case, yet it counts as a duplicate.
            Set(again, "userNameTextBox", "ANN");
            Set(again, "homeDirectoryTextBox", expectHome);
            Set(again, "passwordTextBox", "x");
            Set(again, "confirmPasswordTextBox", "x");
            Click(again, "okButton");
            Assert.Equal(new[] { "Please specify the user name", "Please specify home directory", "Home directory does not exist",
                "Please specify a password", "Password and confirm password do not match", "User \"ANN\" already exists" }, messages);

            EditUserForm edit = new EditUserForm("ann", users, groups);
            edit.Show();
            Edit<ComboBox>(edit, "groupComboBox", c => c.SelectedItem = "Administrators");
            // Choosing Administrators takes that group's rights and disables the rights box.
            Assert.True(Field<CheckBox>(edit, "canSiteDosCheckBox").Checked);
            Assert.False(Field<GroupBox>(edit, "rightsGroupBox").Enabled);
            Click(edit, "okButton");
            UserRecord ann = users.GetUserRecord("ann");
            Assert.Equal(new object[] { "Administrators", true, expectHome }, new object[] { ann.GroupName, ann.CanSiteDos, ann.HomeDirectory });
            // The edit form left the password empty, so the old one still holds.
            Assert.True(users.PasswordOK("ann", "pw"));
            main.Close();
        }

        [Fact]
        public void EditUserFormAddsAndEditsUsersAndRefusesBadInput()
        {
            using (new DataFolder())
            {
                AddAndEditUsers(DataFolder.Path);
                Assert.Contains("<UserName>ann</UserName>", File.ReadAllText(DataFolder.Path + "/Users.xml"));
            }
            using (DataFolder folder = new DataFolder())
            {
                // Creating the settings stores them. The main form below then uses the SQLite
                // database, and no Users.xml appears.
                new XmlServerSettings { ConnectionString = folder.CreateSQLiteDb(), SqLite = true };
                AddAndEditUsers(DataFolder.Path);
                Assert.False(File.Exists(DataFolder.Path + "/Users.xml"));
            }
        }

        static IServerOptions ChangeOptions(string connString)
        {
            List<string> messages = AnswerMessageBoxes(DialogResult.OK);
            OptionsForm form = new OptionsForm();
            form.Show();
            Edit<CheckBox>(form, "usePortRangesCheckBox", c => c.Checked = true);
            Edit<NumericUpDown>(form, "portNumericUpDown", c => c.Value = 2121);
            Edit<NumericUpDown>(form, "lowPortNumericUpDown", c => c.Value = 6000);
            Click(form, "okButton");
            // The high port still has its earlier value, which is below 6000.
            Assert.Equal(new[] { "Low port cannot be larger than high port" }, messages);
            Edit<NumericUpDown>(form, "highPortNumericUpDown", c => c.Value = 6010);
            Click(form, "okButton");
            Assert.Equal(DialogResult.OK, form.DialogResult);
            IServerOptions saved = connString == "" ? (IServerOptions)new XmlServerOptions() : new ServerOptions(true);
            saved.Load(connString);
            return saved;
        }

        [Fact]
        public void OptionsFormSavesOptionsAndRefusesALowPortAboveTheHighPort()
        {
            using (new DataFolder())
            {
                IServerOptions options = ChangeOptions("");
                Assert.Equal(new object[] { 2121, true, 6000, 6010 }, new object[] { options.Port, options.UsePortRanges, options.LowPort, options.HighPort });
            }
            using (DataFolder folder = new DataFolder())
            {
                string cs = folder.CreateSQLiteDb();
                new XmlServerSettings { ConnectionString = cs, SqLite = true };
                Assert.Equal(6010, ChangeOptions(cs).HighPort);
                Assert.False(File.Exists(DataFolder.Path + "/ServerOptions.xml"));
            }
        }

        static byte[] ImportRecord(string name, string password, string home)
        {
            byte[] record = new byte[1050];
            // Each text takes a length byte plus its ASCII bytes, in a 256-byte slot starting at
            // offset 1. Four slots end at 1 + 4 × 256 = 1025, where the three flags go, within the
            // 1050 bytes. A text over 255 characters would not fit its length byte.
            int pos = 1;
            foreach (string text in new[] { name, EncDec.Encrypt(password), home, "id" })
            {
                record[pos] = (byte)text.Length;
                Encoding.ASCII.GetBytes(text).CopyTo(record, pos + 1);
                pos += 256;
            }
            for (int flag = 0; flag < 3; flag++) record[pos + flag] = 1; // CanRead, CanWrite, CanList
            return record;
        }

        [Fact]
        public void MainFormListsDeletesImportsAndShowsTheScreenLog()
        {
            using (new DataFolder())
            {
                new XmlServerSettings { UsePipes = false };
                XmlUsers users = FtpTests.UsersWith(new UserRecord { UserName = "old" });
                FtpServerMainForm main = ShowMainForm();
                ListBox list = Field<ListBox>(main, "usersListBox");
                Assert.Equal(new object[] { "old" }, list.Items.Cast<object>().ToArray());

                List<string> questions = AnswerMessageBoxes(DialogResult.Yes);
                list.SelectedItem = "old";
                Click(main, "deleteButton");
                Assert.Equal(new[] { "Delete user \"old\"?" }, questions);
                Assert.Empty(list.Items);

                string file = DataFolder.Path + "/USERS.DAT";
                File.WriteAllBytes(file, ImportRecord("imp1", "one", "/tmp").Concat(ImportRecord("imp2", "two", "/srv")).ToArray());
                // ImportFile is private, so it is called by reflection.
                typeof(FtpServerMainForm).GetMethod("ImportFile", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(main, new object[] { file });
                Assert.Equal(new object[] { "imp1", "imp2" }, list.Items.Cast<object>().ToArray());
                Assert.True(users.PasswordOK("imp2", "two"));
                Assert.True(users.GetUserRecord("imp1").CanWrite);

                // The service writes to the main form's screen log. The loop below pumps events
                // for at most 100 × 20 ms = 2 s, until the log reports the service stopping.
                ServiceTests.RunService(new XmlServerOptions(), "", users);
                TextBox log = Field<TextBox>(main, "logTextBox");
                for (int i = 0; i < 100 && !log.Text.Contains("Service stopped..."); i++)
                {
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(20);
                }
                Assert.Contains("Importing user imp2, Home Dir /srv", log.Text);
                Assert.Contains("Service started.", log.Text);
                Assert.Contains("User bob logged in", log.Text);
                main.Close();
            }
        }
    }
}
