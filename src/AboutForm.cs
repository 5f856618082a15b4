/*
 * Shows a fixed-size, centered dialog with the running assembly's version, a clickable website
 * link and a read-only license text read from the form's resources. InitializeComponent builds the
 * controls and hooks Load, and the Load handler then writes the version into the window caption
 * and the version label.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;

public sealed class AboutForm : Form
{
    private IContainer components;
    private LinkLabel websiteLinkLabel;
    private Label websiteCaptionLabel;
    private Label versionValueLabel;
    private Label versionCaptionLabel;
    private TextBox licenseTextBox;
    private Label footerLabel;
    [DebuggerNonUserCode()]
    public AboutForm()
    {
        InitializeComponent();
    }

    private void AboutForm_Load(object sender, EventArgs e)
    {
        var version     = Assembly.GetExecutingAssembly().GetName().Version;
        Text    = ResourceStrings.LookupString(-139097001) + version.ToString();
        versionValueLabel.Text = version.ToString();
    }

    [DebuggerNonUserCode()]
    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    [DebuggerStepThrough()]
    private void InitializeComponent()
    {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AboutForm));
        this.websiteLinkLabel = new LinkLabel();
        this.websiteCaptionLabel = new Label();
        this.versionValueLabel = new Label();
        this.versionCaptionLabel = new Label();
        this.licenseTextBox = new TextBox();
        this.footerLabel = new Label();
        this.SuspendLayout();
        websiteLinkLabel.AutoSize = true;
        websiteLinkLabel.Location = new global::System.Drawing.Point(378, 18);
        websiteLinkLabel.Name = ResourceStrings.LookupString(-139096980);
        websiteLinkLabel.Size = new global::System.Drawing.Size(95, 12);
        websiteLinkLabel.TabIndex = 7;
        websiteLinkLabel.TabStop = true;
        websiteLinkLabel.Text = ResourceStrings.LookupString(-139096963);
        websiteLinkLabel.LinkClicked += new LinkLabelLinkClickedEventHandler((sender, e) =>
        {
            Process.Start(websiteLinkLabel.Text);
        }
        );

        websiteCaptionLabel.AutoSize = true;
        websiteCaptionLabel.Location = new global::System.Drawing.Point(308, 18);
        websiteCaptionLabel.Name = ResourceStrings.LookupString(-139096941);
        websiteCaptionLabel.Size = new global::System.Drawing.Size(77, 12);
        websiteCaptionLabel.TabIndex = 6;
        websiteCaptionLabel.Text = ResourceStrings.LookupString(-139096928);

        versionValueLabel.AutoSize = true;
        versionValueLabel.Location = new global::System.Drawing.Point(155, 18);
        versionValueLabel.Name = ResourceStrings.LookupString(-139096909);
        versionValueLabel.Size = new global::System.Drawing.Size(23, 12);
        versionValueLabel.TabIndex = 5;
        versionValueLabel.Text = ResourceStrings.LookupString(-139096891);

        versionCaptionLabel.AutoSize = true;
        versionCaptionLabel.Location = new global::System.Drawing.Point(12, 18);
        versionCaptionLabel.Name = ResourceStrings.LookupString(-139096881);
        versionCaptionLabel.Size = new global::System.Drawing.Size(137, 12);
        versionCaptionLabel.TabIndex = 4;
        versionCaptionLabel.Text = ResourceStrings.LookupString(-139096868);

        licenseTextBox.Anchor = global::System.Windows.Forms.AnchorStyles.Top | global::System.Windows.Forms.AnchorStyles.Bottom
                | global::System.Windows.Forms.AnchorStyles.Left
                | global::System.Windows.Forms.AnchorStyles.Right;
        licenseTextBox.BackColor = global::System.Drawing.Color.White;
        licenseTextBox.ForeColor = global::System.Drawing.Color.Black;
        licenseTextBox.Location = new global::System.Drawing.Point(12, 33);
        licenseTextBox.Multiline = true;
        licenseTextBox.Name = ResourceStrings.LookupString(-139096831);
        licenseTextBox.ReadOnly = true;
        licenseTextBox.ScrollBars = global::System.Windows.Forms.ScrollBars.Both;
        licenseTextBox.Size = new global::System.Drawing.Size(461, 198);
        licenseTextBox.TabIndex = 8;
        licenseTextBox.Text = resources.GetString(ResourceStrings.LookupString(-139096816));
        this.footerLabel.AutoSize = true;
        this.footerLabel.Location = new global::System.Drawing.Point(181, 234);
        this.footerLabel.Name = ResourceStrings.LookupString(-139096796);
        this.footerLabel.Size = new global::System.Drawing.Size(107, 12);
        this.footerLabel.TabIndex = 9;
        this.footerLabel.Text = ResourceStrings.LookupString(-139096783);
        this.AutoScaleDimensions = new global::System.Drawing.SizeF(6F, 12F);
        this.AutoScaleMode = global::System.Windows.Forms.AutoScaleMode.Font;
        this.ClientSize = new System.Drawing.Size(493, 255);
        this.Controls.Add(this.footerLabel);
        this.Controls.Add(this.licenseTextBox);
        this.Controls.Add(this.websiteLinkLabel);
        this.Controls.Add(this.websiteCaptionLabel);
        this.Controls.Add(this.versionValueLabel);
        this.Controls.Add(this.versionCaptionLabel);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
        this.Name = ResourceStrings.LookupString(-139096752);
        this.StartPosition = global::System.Windows.Forms.FormStartPosition.CenterScreen;
        this.Text = ResourceStrings.LookupString(-139096740);
        this.Load += new global::System.EventHandler(this.AboutForm_Load);
        this.ResumeLayout(false);
        this.PerformLayout();
    }
}
