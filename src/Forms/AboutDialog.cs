/*
 * Shows the about box for the editor. InitializeComponent builds the controls, then the icon is
 * taken from the running executable and the version from the assembly. In a packaged install, the
 * download link is relabelled and opens the store page through AppPackage. Otherwise it asks for a
 * save path, downloads the installer with NetworkHelper and offers to run it. Icon failures are
 * ignored, while link and download failures are shown in message boxes.
 */
using NotepadSharp.Core;

namespace NotepadSharp.Forms;

internal class AboutDialog : Form
{
    /// <summary>
    /// Disposed in Dispose, but InitializeComponent never assigns it, so the null check is what
    /// keeps Dispose from failing.
    /// </summary>
    private System.ComponentModel.IContainer? components = null;

    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    private PictureBox _picIcon = null!;
    private Label _lblTitle = null!;
    private Label _lblVersion = null!;
    private Label _lblDescription = null!;
    private Label _lblTechStack = null!;
    private Label _lblCopyright = null!;
    private Button _btnOk = null!;
    private LinkLabel cmdOpenWebsite = null!;
    private LinkLabel cmdDownloadInstaller = null!;

    public AboutDialog()
    {
        // Must run first, because LoadIcon, LoadVersion and the relabel below write to controls
        // that are null until it creates them.
        InitializeComponent();
        LoadIcon();
        LoadVersion();
        if (AppPackage.IsPackaged)
        {
            // Matches cmdDownloadInstaller_LinkClicked, which opens the store page instead of
            // downloading when the app is packaged.
            cmdDownloadInstaller.Text = "Get updates from Microsoft Store";
        }
    }
    private void LoadIcon()
    {
        try
        {
            // Load application icon from the executable
            using var icon = Icon.ExtractAssociatedIcon(System.Windows.Forms.Application.ExecutablePath);
            if (icon != null)
            {
                // The Icon is disposed when the try block ends, and the bitmap made from it stays
                // on the PictureBox.
                _picIcon.Image = icon.ToBitmap();
            }
        }
        catch
        {
            // Icon extraction failed, leave blank
        }
    }

    private void LoadVersion()
    {
        var assembly = System.Reflection.Assembly.GetExecutingAssembly();
        var version = assembly.GetName().Version;
        _lblVersion.Text = version != null 
            ? $"Version {version.Major}.{version.Minor}.{version.Build}" 
            : "Version 1.0.0";
    }

    private void cmdOpenWebsite_LinkClicked(object? sender, LinkLabelLinkClickedEventArgs e)
    {
        try
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
            {
                FileName = "https://quavatia.com",
                UseShellExecute = true
            });
        }
        catch (Exception ex)
        {
            MessageBox.Show($"Unable to open website: {ex.Message}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }

    private void cmdDownloadInstaller_LinkClicked(object? sender, LinkLabelLinkClickedEventArgs e)
    {
        if (AppPackage.IsPackaged)
        {
            try { AppPackage.OpenStorePage(); }
            catch (Exception ex)
            {
                MessageBox.Show($"Unable to open the Microsoft Store: {ex.Message}", "Error",
                                MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            // Stops packaged installs from reaching the installer download below.
            return;
        }

        using var sfd = new SaveFileDialog();
        sfd.Filter = "Microsoft Installer Files (*.msi)|*.msi";
        sfd.FileName = "NotepadSharpSetup.msi";
        sfd.Title = "Download NotepadSharp Installer";

        // Cancelling the dialog leaves the method without downloading anything.
        if (sfd.ShowDialog() == DialogResult.OK)
        {
            var url = "https://f.quavatia.com/misc/NotepadSharpSetup.msi";
            var destinationPath = sfd.FileName;

            NetworkHelper networkHelper = new NetworkHelper();
            // Runs once the download task ends. A faulted task reports its innermost exception
            // through GetBaseException.
            networkHelper.DownloadFile(url, destinationPath).ContinueWith(t =>
            {
                if (t.IsFaulted)
                {
                    MessageBox.Show($"Download failed: {t.Exception?.GetBaseException().Message}", "Error",
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    if (MessageBox.Show("Download completed. Do you want to run the installer now?", "Download Complete",
                        MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    {
                        try
                        {
                            // Shell execution lets Windows open the saved .msi with its registered
                            // handler.
                            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
                            {
                                FileName = destinationPath,
                                UseShellExecute = true
                            });
                        }
                        catch (Exception ex)
                        {
                             MessageBox.Show($"Unable to start installer: {ex.Message}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    }
                }
            });
        }
    }

    /// <summary>
    /// Layout is suspended while the controls are configured and resumed at the end, and
    /// BeginInit/EndInit bracket the PictureBox setup.
    /// </summary>
    private void InitializeComponent()
    {
        _picIcon = new System.Windows.Forms.PictureBox();
        _lblTitle = new System.Windows.Forms.Label();
        _lblVersion = new System.Windows.Forms.Label();
        _lblDescription = new System.Windows.Forms.Label();
        _lblTechStack = new System.Windows.Forms.Label();
        _lblCopyright = new System.Windows.Forms.Label();
        _btnOk = new System.Windows.Forms.Button();
        cmdOpenWebsite = new System.Windows.Forms.LinkLabel();
        cmdDownloadInstaller = new System.Windows.Forms.LinkLabel();
        ((System.ComponentModel.ISupportInitialize)_picIcon).BeginInit();
        SuspendLayout();
        //
        // picIcon
        //
        _picIcon.Location = new System.Drawing.Point(24, 24);
        _picIcon.Name = "_picIcon";
        _picIcon.Size = new System.Drawing.Size(48, 48);
        _picIcon.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
        _picIcon.TabIndex = 0;
        _picIcon.TabStop = false;
        //
        // lblTitle
        //
        _lblTitle.AutoSize = true;
        _lblTitle.Font = new System.Drawing.Font("Segoe UI", 14F, System.Drawing.FontStyle.Bold);
        _lblTitle.Location = new System.Drawing.Point(88, 24);
        _lblTitle.Name = "_lblTitle";
        _lblTitle.Size = new System.Drawing.Size(187, 25);
        _lblTitle.TabIndex = 1;
        _lblTitle.Text = "NotepadSharp (N#)";
        //
        // lblVersion
        //
        _lblVersion.AutoSize = true;
        _lblVersion.Location = new System.Drawing.Point(90, 54);
        _lblVersion.Name = "_lblVersion";
        _lblVersion.Size = new System.Drawing.Size(72, 15);
        _lblVersion.TabIndex = 2;
        _lblVersion.Text = "Version 1.0.0";
        //
        // lblDescription
        //
        _lblDescription.AutoSize = true;
        _lblDescription.Location = new System.Drawing.Point(24, 92);
        _lblDescription.Name = "_lblDescription";
        _lblDescription.Size = new System.Drawing.Size(205, 15);
        _lblDescription.TabIndex = 3;
        _lblDescription.Text = "A lightweight text editor for Windows";
        //
        // lblTechStack
        //
        _lblTechStack.AutoSize = true;
        _lblTechStack.ForeColor = System.Drawing.SystemColors.GrayText;
        _lblTechStack.Location = new System.Drawing.Point(24, 116);
        _lblTechStack.Name = "_lblTechStack";
        _lblTechStack.Size = new System.Drawing.Size(243, 15);
        _lblTechStack.TabIndex = 4;
        _lblTechStack.Text = ".NET 10 | Scintilla5.NET | Markdig | WebView2";
        //
        // lblCopyright
        //
        _lblCopyright.AutoSize = true;
        _lblCopyright.Location = new System.Drawing.Point(24, 148);
        _lblCopyright.Name = "_lblCopyright";
        _lblCopyright.Size = new System.Drawing.Size(247, 15);
        _lblCopyright.TabIndex = 5;
        _lblCopyright.Text = "Copyright 2026. DORTALIA Lab. All rights reserved.";
        //
        // btnOk
        //
        _btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
        _btnOk.Location = new System.Drawing.Point(280, 180);
        _btnOk.Name = "_btnOk";
        _btnOk.Size = new System.Drawing.Size(80, 28);
        _btnOk.TabIndex = 6;
        _btnOk.Text = "OK";
        _btnOk.UseVisualStyleBackColor = true;
        //
        // cmdOpenWebsite
        //
        cmdOpenWebsite.AutoSize = true;
        cmdOpenWebsite.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
        cmdOpenWebsite.Location = new System.Drawing.Point(24, 180);
        cmdOpenWebsite.Name = "cmdOpenWebsite";
        cmdOpenWebsite.Size = new System.Drawing.Size(89, 15);
        cmdOpenWebsite.TabIndex = 7;
        cmdOpenWebsite.TabStop = true;
        cmdOpenWebsite.Text = "Project Website";
        cmdOpenWebsite.LinkClicked += cmdOpenWebsite_LinkClicked;
        //
        // cmdDownloadInstaller
        //
        cmdDownloadInstaller.AutoSize = true;
        cmdDownloadInstaller.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
        cmdDownloadInstaller.Location = new System.Drawing.Point(24, 198);
        cmdDownloadInstaller.Name = "cmdDownloadInstaller";
        cmdDownloadInstaller.Size = new System.Drawing.Size(127, 15);
        cmdDownloadInstaller.TabIndex = 8;
        cmdDownloadInstaller.TabStop = true;
        cmdDownloadInstaller.Text = "Download new version";
        cmdDownloadInstaller.LinkClicked += cmdDownloadInstaller_LinkClicked;
        //
        // AboutDialog
        //
        AcceptButton = _btnOk;
        AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
        AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        ClientSize = new System.Drawing.Size(380, 222);
        Controls.Add(cmdDownloadInstaller);
        Controls.Add(cmdOpenWebsite);
        Controls.Add(_picIcon);
        Controls.Add(_lblTitle);
        Controls.Add(_lblVersion);
        Controls.Add(_lblDescription);
        Controls.Add(_lblTechStack);
        Controls.Add(_lblCopyright);
        Controls.Add(_btnOk);
        FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "AboutDialog";
        ShowInTaskbar = false;
        StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
        Text = "About NotepadSharp";
        ((System.ComponentModel.ISupportInitialize)_picIcon).EndInit();
        ResumeLayout(false);
        PerformLayout();
    }
}
