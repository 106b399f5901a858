/*
 * A Windows Forms window that runs a driver installer executable, picked by process bitness, from
 * one of two subfolders of the working directory. Each install button starts a worker thread that
 * runs install, which launches the installer, waits for it to exit and treats a positive exit code
 * as success. The worker reports back through show and progressBar, which hand their updates to
 * the UI thread with BeginInvoke. After a success, the shared _updated flag turns the new-drivers
 * button into an OK button that closes the window.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using System.Diagnostics;
using System.IO;

namespace USB_INSTALL_DRIVERS
{
    public class mainForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// One Process and one ProcessStartInfo are created in the constructor and reused by every
		/// install call.
		/// </summary>
		private System.Diagnostics.Process process;
		private System.Diagnostics.ProcessStartInfo info;
        private System.Windows.Forms.Button btnInstallNew;
        private System.Windows.Forms.Label lblMsg;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.ProgressBar pBar;
        private System.Windows.Forms.Button btnInstallCurrent;
        private readonly string _msg_title = "USB Drivers Installation";
        private readonly string _msg_sucess = "The drivers has been sucessfuly installed.";
        private readonly string _msg_error = "A error occurred. The drivers has not been installed.";
        private readonly string _msg_ok = "OK";
        private readonly string _msg_cancel = "Cancel";
        private readonly string _msg_update = "Install New Drivers";
        private readonly string _msg_old_drivers = "Install Current Drivers";
        private readonly string _msg_wait = "Please wait, this operation can take several minutes.";
        private readonly string _msg_initial = "This program will install the required drivers to stablish a communication between computer and test equipment.";
        private readonly string _msg_optionA = "Click in \"Install Current Drivers\" BEFORE the firmware update.";
        private readonly string _msg_optionB = "Click in \"Install New Drivers\" AFTER the firmware update.";
        /// <summary>
        /// Written by install on the worker thread and read by the click handlers and by
        /// progressBar's UI-thread lambda.
        /// </summary>
        private bool _updated = false;

        private System.ComponentModel.IContainer components = null;

        public mainForm()
        {
            InitializeComponent();
            this.Text = _msg_title;
            // append adds "\n" before its text, so append("\n\n") puts three line breaks after the
            // intro, and each option then starts on its own line.
            show(_msg_initial);
            append("\n\n");
            append(_msg_optionA);
            append(_msg_optionB);
            btnCancel.Text = _msg_cancel;
            btnInstallNew.Text = _msg_update;
            btnInstallCurrent.Text = _msg_old_drivers;
            process = new System.Diagnostics.Process();
            info = new System.Diagnostics.ProcessStartInfo();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// IntPtr.Size gives the bitness of this process, not of Windows, so a 32-bit process on
        /// 64-bit Windows picks dpinst_32bits.exe. Any other size returns "", which the click
        /// handlers treat as no installer and do nothing.
        /// </summary>
        private string checkOS()
        {
            String installer_file = "";

            if (System.IntPtr.Size == 4)
            {
                installer_file = "dpinst_32bits.exe";

            }
            else if (System.IntPtr.Size == 8)
            {
                installer_file = "dpinst_64bits.exe";
            }
            return installer_file;
        }

        private void btnInstallNew_Click(object sender, EventArgs e)
        {
            if (!_updated)
            {
                string installer = checkOS();
                if (!installer.Equals(""))
                {
                    // Runs on a new thread so the window keeps responding while install blocks in
                    // WaitForExit.
                    new Thread(() => install("new_drivers", installer)).Start();
                }
            }
            else {
                // Once _updated is set, this button reads OK and clicking it closes the form.
                this.Close();
            }
        }

        private void btnInstallCurrent_Click(object sender, EventArgs e)
        {
            if (!_updated)
            {
                string installer = checkOS();
                if (!installer.Equals(""))
                {
                    new Thread(() => install("current-drivers", installer)).Start();
                }
            }
            else
            {
                this.Close();
            }
        }

        /// <summary>
        /// Controls change only inside the BeginInvoke branches, so this must be called from a
        /// thread other than the UI thread, as install is.
        /// </summary>
        public void progressBar(Boolean show) {
            if (pBar.InvokeRequired ){
                pBar.BeginInvoke((MethodInvoker)(() =>
                {
                    pBar.Visible = show;
                }));
            }

            if (btnInstallNew.InvokeRequired){
                btnInstallNew.BeginInvoke((MethodInvoker)(() =>
                {
                    if (_updated == true)
                    {
                        btnInstallNew.Text = _msg_ok;
                    }
                    else {
                        btnInstallNew.Text = _msg_update;
                    }
                    // Passing true disables both install buttons while the installer runs. After a
                    // success, Cancel and Install Current Drivers are hidden.
                    btnCancel.Visible = !_updated;
                    btnInstallCurrent.Visible = !_updated;
                    btnInstallCurrent.Enabled = !show;
                    btnInstallNew.Enabled = !show;
                }));
            }
        }

        public void show(String message) {
            if (lblMsg.InvokeRequired)
            {
                lblMsg.BeginInvoke((MethodInvoker) (()=> lblMsg.Text = message));
            }
            else
            {
                lblMsg.Text = message;
            }
        }

        public void append(String message)
        {
            if (lblMsg.InvokeRequired)
            {
                lblMsg.BeginInvoke((MethodInvoker)(() => lblMsg.Text = lblMsg.Text +"\n"+ message));
            }
            else
            {
                lblMsg.Text = lblMsg.Text + "\n" + message;
            }
        }

        private void install(String dir, String installer) {
            show(_msg_wait);
            progressBar(true);
            // Stays -1 if Start throws Win32Exception, for example when the file is missing, so
            // that case is reported as an error.
            int i = -1;
            // The path is built from the working directory, not the executable's folder. For
            // example, working directory C:\app, dir "new_drivers" and 64-bit gives
            // C:\app\new_drivers\dpinst_64bits.exe.
            info.FileName = Directory.GetCurrentDirectory() + "\\"+dir+"\\" + installer;
            process.StartInfo = info;
            try
            {
                process.Start();
                process.WaitForExit();
                i = process.ExitCode;
            }
            catch (System.ComponentModel.Win32Exception)
            {
            }
            Console.WriteLine("Exit Code:" + i);
            // Only a positive exit code counts as success. Zero or a negative code shows the error
            // message and clears _updated.
            if (i > 0)
            {
                show(_msg_sucess);
                _updated = true;
            }
            else
            {
                show(_msg_error);
                _updated = false;
            }
            progressBar(false);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The progress bar starts hidden and uses marquee style, so it shows activity without
        /// tracking real progress.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(mainForm));
            this.btnInstallNew = new System.Windows.Forms.Button();
            this.lblMsg = new System.Windows.Forms.Label();
            this.btnCancel = new System.Windows.Forms.Button();
            this.pBar = new System.Windows.Forms.ProgressBar();
            this.btnInstallCurrent = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // btnInstallNew
            // 
            this.btnInstallNew.Location = new System.Drawing.Point(293, 166);
            this.btnInstallNew.Name = "btnInstallNew";
            this.btnInstallNew.Size = new System.Drawing.Size(118, 29);
            this.btnInstallNew.TabIndex = 0;
            this.btnInstallNew.Text = "Install New Drivers";
            this.btnInstallNew.UseVisualStyleBackColor = true;
            this.btnInstallNew.Click += new System.EventHandler(this.btnInstallNew_Click);
            // 
            // lblMsg
            // 
            this.lblMsg.Location = new System.Drawing.Point(12, 20);
            this.lblMsg.Name = "lblMsg";
            this.lblMsg.Size = new System.Drawing.Size(399, 106);
            this.lblMsg.TabIndex = 1;
            this.lblMsg.Text = "label1";
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(12, 166);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(64, 29);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // pBar
            // 
            this.pBar.Location = new System.Drawing.Point(12, 136);
            this.pBar.MarqueeAnimationSpeed = 10;
            this.pBar.Name = "pBar";
            this.pBar.Size = new System.Drawing.Size(399, 23);
            this.pBar.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.pBar.TabIndex = 3;
            this.pBar.Visible = false;
            // 
            // btnInstallCurrent
            // 
            this.btnInstallCurrent.Location = new System.Drawing.Point(169, 166);
            this.btnInstallCurrent.Name = "btnInstallCurrent";
            this.btnInstallCurrent.Size = new System.Drawing.Size(118, 29);
            this.btnInstallCurrent.TabIndex = 4;
            this.btnInstallCurrent.Text = "Install Current Drivers";
            this.btnInstallCurrent.UseVisualStyleBackColor = true;
            this.btnInstallCurrent.Click += new System.EventHandler(this.btnInstallCurrent_Click);
            // 
            // mainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(423, 208);
            this.Controls.Add(this.btnInstallCurrent);
            this.Controls.Add(this.pBar);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.lblMsg);
            this.Controls.Add(this.btnInstallNew);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "mainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "mainForm";
            this.ResumeLayout(false);
        }
    }
}
