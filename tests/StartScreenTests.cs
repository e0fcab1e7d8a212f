/*
 * Drives the start screen and its dialogs: Startup's pictures and its buttons when unlicensed, the
 * task description shown on hover, a poToolButton passing its DialogResult to its form, and a key
 * that fails validation. Call invokes private event handlers through reflection instead of
 * simulating mouse input. The key test puts back the LicenseKey value that was there under the
 * local machine hive before it ran.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace porecovery.Tests
{
    public class StartScreenTests
    {
        private const string KeyPath = @"Software\GarvaRo\DranoRenRecovery";

        /// <summary>
        /// Invokes a private instance handler with the target as sender and empty event arguments.
        /// If no method has that name, GetMethod returns null and the call throws.
        /// </summary>
        private static void Call(object target, string method)
        {
            target.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(target, new object[] { target, EventArgs.Empty });
        }

        [Fact]
        public void StartupOpensWithItsPicturesAndUnlicensedShowsBuyNowAndEnterKey()
        {
            using (Startup startup = new Startup())
            {
                startup.Show();
                Application.DoEvents();

                Assert.NotNull(startup.BackgroundImage);
                // The drive picture must load at 310 by 51 pixels.
                Assert.Equal(new Size(310, 51), ((PictureBox)startup.Controls["pbxRecoveryDrive"]).Image.Size);
                Assert.False(startup.m_bLicensedKey);
                Assert.True(startup.Controls["btnBuyNow"].Visible);
                Assert.True(startup.Controls["btnEnterKey"].Visible);
            }
        }

        [Fact]
        public void HoveringATaskDescribesItAndLeavingRestoresTheHint()
        {
            using (Startup startup = new Startup())
            {
                startup.Show();
                Control description = startup.Controls["lblDesc"];

                // Entering the task sets a description, and leaving it sets the fixed hint.
                Call(startup, "pbxDiskImage_MouseEnter");
                Assert.StartsWith("Create a disk image file", description.Text);

                Call(startup, "pbxDiskImage_MouseLeave");
                Assert.Equal("Select a task from the right pane.", description.Text);
            }
        }

        [Fact]
        public void AToolButtonClickedGivesItsFormItsDialogResult()
        {
            using (Form form = new Form())
            {
                poButton.poToolButton cancel = new poButton.poToolButton();
                cancel.DialogResult = DialogResult.Cancel;
                form.Controls.Add(cancel);
                form.CancelButton = cancel;
                form.Show();

                // The click alone must set the form's DialogResult; it does not go through the
                // CancelButton key handling.
                cancel.PerformClick();

                Assert.Equal(DialogResult.Cancel, form.DialogResult);
            }
        }

        [Fact]
        public void AFailingKeyConfirmedInEnterKeyLeavesStartupUnlicensed()
        {
            // The value is read first so the finally block can restore it; writing under the local
            // machine hive needs the rights to do so.
            RegistryKey existing = Registry.LocalMachine.OpenSubKey(KeyPath);
            object before = existing == null ? null : existing.GetValue("LicenseKey");
            try
            {
                using (Startup startup = new Startup())
                {
                    startup.Show();
                    // The Windows Forms timer ticks on the UI thread while the EnterKey dialog is
                    // open, so it is started before the click that opens the dialog. It types a
                    // key and presses OK.
                    Timer typist = new Timer();
                    typist.Interval = 200;
                    typist.Tick += delegate
                    {
                        foreach (Form form in Application.OpenForms)
                        {
                            if (form is EnterKey && form.Visible)
                            {
                                // Stopping first keeps later ticks from typing into the dialog
                                // again.
                                typist.Stop();
                                form.Controls["txtKey"].Text = "NOT-A-VALID-KEY-0000";
                                ((poButton.poToolButton)form.Controls["btnOK"]).PerformClick();
                                return;
                            }
                        }
                    };
                    typist.Start();

                    // The assertions run after this returns, so by then the dialog has been
                    // confirmed and closed.
                    Call(startup, "btnEnterKey_ButtonClicked");

                    // The failing key is still stored and can be read back, but Startup must stay
                    // unlicensed with both buttons showing.
                    Assert.Equal("NOT-A-VALID-KEY-0000", new ValidateKey().readKey());
                    Assert.False(startup.m_bLicensedKey);
                    Assert.True(startup.Controls["btnBuyNow"].Visible);
                    Assert.True(startup.Controls["btnEnterKey"].Visible);
                }
            }
            finally
            {
                // If the key path did not exist before, the whole subkey is removed. Otherwise the
                // old value is written back, or deleted if there was none.
                if (existing == null)
                    Registry.LocalMachine.DeleteSubKeyTree(KeyPath, false);
                else
                {
                    RegistryKey key = Registry.LocalMachine.CreateSubKey(KeyPath);
                    if (before == null)
                        key.DeleteValue("LicenseKey", false);
                    else
                        key.SetValue("LicenseKey", before);
                    key.Close();
                }
            }
        }
    }
}
