/*
 * Tests saving and loading settings against the real current-user registry. Each test starts by
 * deleting the program's settings key and reloading. It then drives frmSettings through its
 * private controls via reflection and checks both the registry and Program's static fields.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace FastVideoConvertor.Tests
{
    public class SettingsTests
    {
        private static readonly string sKey = String.Format("Software\\{0}\\{1}", Program.sApplicationCompany, Program.sApplicationProduct);
        private const string sRunKey = @"Software\Microsoft\Windows\CurrentVersion\Run";

        public SettingsTests()
        {
            // Passing false means no exception when the key is absent. sLanguageCode is reset by
            // hand because LoadSettings keeps its previous value when nothing is saved.
            Registry.CurrentUser.DeleteSubKeyTree(sKey, false);
            Program.sLanguageCode = "en";
            Program.LoadSettings();
        }

        [Fact]
        public void Save_WritesTheRegistry_AndLoadSettingsReadsItBack()
        {
            // Makes sure the Run key exists so that the startup option has somewhere to be
            // written.
            Registry.CurrentUser.CreateSubKey(sRunKey).Close();
            string sFolder = TestHelpers.NewFolder();
            using (frmSettings oForm = new frmSettings())
            {
                oForm.Show();
                TestHelpers.Field<TextBox>(oForm, "txtLocation").Text = sFolder;
                TestHelpers.Field<CheckBox>(oForm, "chkUpdateAutomaticaly").Checked = false;
                TestHelpers.Field<CheckBox>(oForm, "chkStartup").Checked = true;

                // No message box may open, and a successful save hides the form.
                Assert.Empty(TestHelpers.ClickAndCloseMessages(oForm, "btnSave"));
                Assert.False(oForm.Visible);
            }

            using (RegistryKey oKey = Registry.CurrentUser.OpenSubKey(sKey))
            {
                Assert.Equal(sFolder, oKey.GetValue("Location"));
                Assert.Equal("en", oKey.GetValue("Language"));
            }
            Assert.Equal(sFolder, Program.sLocation);
            Assert.False(Program.bAutoUpdate);
            Assert.True(Program.bLaunchAtStartup);
            Assert.Equal("en", Program.sLanguageCode);
        }

        [Fact]
        public void Save_RefusesAnEmptyOrMissingFolder()
        {
            foreach (string sLocation in new string[] { string.Empty, Path.Combine(TestHelpers.NewFolder(), "missing") })
            {
                using (frmSettings oForm = new frmSettings())
                {
                    oForm.Show();
                    TestHelpers.Field<TextBox>(oForm, "txtLocation").Text = sLocation;

                    // Each refusal shows exactly one message box captioned with the application
                    // name, keeps the form open and creates no settings key.
                    Assert.Equal(new string[] { Program.sApplicationName }, TestHelpers.ClickAndCloseMessages(oForm, "btnSave"));
                    Assert.True(oForm.Visible);
                }
                Assert.Null(Registry.CurrentUser.OpenSubKey(sKey));
            }
        }

        [Fact]
        public void UnknownSavedLanguage_KeepsTheLanguage_AndTheDialogShowsEnglish()
        {
            using (RegistryKey oKey = Registry.CurrentUser.CreateSubKey(sKey))
            {
                oKey.SetValue("Language", "xx");
            }
            Program.LoadSettings();
            Assert.Equal("en", Program.sLanguageCode);

            // Sets an unsupported code directly, which LoadSettings never would, to check the
            // dialog's fallback selection.
            Program.sLanguageCode = "xx";
            using (frmSettings oForm = new frmSettings())
            {
                oForm.Show();
                Assert.Equal("en", TestHelpers.Field<ComboBox>(oForm, "cmbLanguage").SelectedValue);
            }
        }
    }
}
