/*
 * Shows a read-only dialog for one record, with its fields copied from a MainForm in the
 * constructor. On Load, mode 0 or 1 enables and checks the matching radio button and then shows
 * the owner's message and status. Any other mode shows only a fixed status text. A link opens
 * AboutForm as a modal dialog and disposes it once that dialog closes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Diagnostics;
using System.Windows.Forms;

public sealed class DetailsForm : Form
{
    private int recordId;
    /// <summary>
    /// Picks which radio button Load enables and checks. Only 0 and 1 have their own branch.
    /// </summary>
    private int mode;
    private string dateText;
    private IContainer components;
    private Label statusValueLabel;
    private Label statusCaptionLabel;
    private Label messageCaptionLabel;
    private Label dateValueLabel;
    private Label nameValueLabel;
    private Label dateCaptionLabel;
    private Label modeCaptionLabel;
    private Label nameCaptionLabel;
    private RadioButton firstModeRadioButton;
    private RadioButton secondModeRadioButton;
    private TextBox messageTextBox;
    private LinkLabel aboutLinkLabel;
    private string nameText = string.Empty;
    private string statusText = string.Empty;
    private string messageText = ResourceStrings.LookupString(-139070003);
    [DebuggerNonUserCode()]
    internal DetailsForm(MainForm owner)
    {
        InitializeComponent();
        nameText = owner.detailsName;
        recordId = owner.detailsRecordId;
        dateText = owner.detailsDate;
        messageText = owner.detailsMessage;
        statusText = owner.detailsStatus;
        mode = owner.detailsMode;
    }

    private void DetailsForm_Load(object sender, EventArgs e)
    {
        nameValueLabel.Text = nameText;
        dateValueLabel.Text = dateText;
        if (mode == 0)
        {
            firstModeRadioButton.Enabled = true;
            firstModeRadioButton.Checked = true;
        }
        else if (mode == 1)
        {
            secondModeRadioButton.Enabled = true;
            secondModeRadioButton.Checked = true;
            statusValueLabel.Text = ResourceStrings.LookupString(-139088226);
        }
        else
        {
            statusValueLabel.Text = ResourceStrings.LookupString(-139069986);
            // Returning here skips the message and status assignments below, so the message box
            // stays empty in this case.
            return;
        }
        messageTextBox.Text = messageText;
        statusValueLabel.Text = statusText;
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
        statusValueLabel = new Label();
        statusCaptionLabel = new Label();
        messageCaptionLabel = new Label();
        dateValueLabel = new Label();
        nameValueLabel = new Label();
        dateCaptionLabel = new Label();
        modeCaptionLabel = new Label();
        nameCaptionLabel = new Label();
        firstModeRadioButton = new RadioButton();
        secondModeRadioButton = new RadioButton();
        messageTextBox = new TextBox();
        aboutLinkLabel = new LinkLabel();
        SuspendLayout();
        statusValueLabel.AutoSize = true;
        statusValueLabel.ForeColor = Color.RoyalBlue;
        statusValueLabel.Location = new Point(116, 123);
        statusValueLabel.Margin = new Padding(4, 0, 4, 0);
        statusValueLabel.Name = ResourceStrings.LookupString(-139069971);
        statusValueLabel.Size = new Size(80, 18);
        statusValueLabel.TabIndex = 22;
        statusValueLabel.Text = ResourceStrings.LookupString(-139069986);
        statusCaptionLabel.AutoSize = true;
        statusCaptionLabel.ForeColor = Color.RoyalBlue;
        statusCaptionLabel.Location = new Point(18, 123);
        statusCaptionLabel.Margin = new Padding(4, 0, 4, 0);
        statusCaptionLabel.Name = ResourceStrings.LookupString(-139069954);
        statusCaptionLabel.Size = new Size(98, 18);
        statusCaptionLabel.TabIndex = 21;
        statusCaptionLabel.Text = ResourceStrings.LookupString(-139070965);
        messageCaptionLabel.AutoSize = true;
        messageCaptionLabel.ForeColor = Color.RoyalBlue;
        messageCaptionLabel.Location = new Point(18, 188);
        messageCaptionLabel.Margin = new Padding(4, 0, 4, 0);
        messageCaptionLabel.Name = ResourceStrings.LookupString(-139096941);
        messageCaptionLabel.Size = new Size(98, 18);
        messageCaptionLabel.TabIndex = 20;
        messageCaptionLabel.Text = ResourceStrings.LookupString(-139070944);
        dateValueLabel.AutoSize = true;
        dateValueLabel.ForeColor = Color.RoyalBlue;
        dateValueLabel.Location = new Point(116, 88);
        dateValueLabel.Margin = new Padding(4, 0, 4, 0);
        dateValueLabel.Name = ResourceStrings.LookupString(-139070927);
        dateValueLabel.Size = new Size(98, 18);
        dateValueLabel.TabIndex = 19;
        dateValueLabel.Text = ResourceStrings.LookupString(-139070910);
        nameValueLabel.AutoSize = true;
        nameValueLabel.ForeColor = Color.RoyalBlue;
        nameValueLabel.Location = new Point(112, 14);
        nameValueLabel.Margin = new Padding(4, 0, 4, 0);
        nameValueLabel.Name = ResourceStrings.LookupString(-139070893);
        nameValueLabel.Size = new Size(53, 18);
        nameValueLabel.TabIndex = 18;
        nameValueLabel.Text = ResourceStrings.LookupString(-139070874);
        dateCaptionLabel.AutoSize = true;
        dateCaptionLabel.ForeColor = Color.RoyalBlue;
        dateCaptionLabel.Location = new Point(18, 88);
        dateCaptionLabel.Margin = new Padding(4, 0, 4, 0);
        dateCaptionLabel.Name = ResourceStrings.LookupString(-139096796);
        dateCaptionLabel.Size = new Size(98, 18);
        dateCaptionLabel.TabIndex = 17;
        dateCaptionLabel.Text = ResourceStrings.LookupString(-139070862);
        modeCaptionLabel.AutoSize = true;
        modeCaptionLabel.ForeColor = Color.RoyalBlue;
        modeCaptionLabel.Location = new Point(18, 51);
        modeCaptionLabel.Margin = new Padding(4, 0, 4, 0);
        modeCaptionLabel.Name = ResourceStrings.LookupString(-139095317);
        modeCaptionLabel.Size = new Size(98, 18);
        modeCaptionLabel.TabIndex = 16;
        modeCaptionLabel.Text = ResourceStrings.LookupString(-139070845);
        nameCaptionLabel.AutoSize = true;
        nameCaptionLabel.ForeColor = Color.RoyalBlue;
        nameCaptionLabel.Location = new Point(18, 14);
        nameCaptionLabel.Margin = new Padding(4, 0, 4, 0);
        nameCaptionLabel.Name = ResourceStrings.LookupString(-139096881);
        nameCaptionLabel.Size = new Size(98, 18);
        nameCaptionLabel.TabIndex = 15;
        nameCaptionLabel.Text = ResourceStrings.LookupString(-139070828);
        firstModeRadioButton.AutoSize = true;
        firstModeRadioButton.Enabled = false;
        firstModeRadioButton.ForeColor = Color.RoyalBlue;
        firstModeRadioButton.Location = new Point(116, 48);
        firstModeRadioButton.Margin = new Padding(4, 4, 4, 4);
        firstModeRadioButton.Name = ResourceStrings.LookupString(-139070809);
        firstModeRadioButton.Size = new Size(69, 22);
        firstModeRadioButton.TabIndex = 24;
        firstModeRadioButton.TabStop = true;
        firstModeRadioButton.Text = ResourceStrings.LookupString(-139070795);
        firstModeRadioButton.UseVisualStyleBackColor = true;
        secondModeRadioButton.AutoSize = true;
        secondModeRadioButton.Enabled = false;
        secondModeRadioButton.ForeColor = Color.RoyalBlue;
        secondModeRadioButton.Location = new Point(195, 48);
        secondModeRadioButton.Margin = new Padding(4, 4, 4, 4);
        secondModeRadioButton.Name = ResourceStrings.LookupString(-139070784);
        secondModeRadioButton.Size = new Size(69, 22);
        secondModeRadioButton.TabIndex = 25;
        secondModeRadioButton.TabStop = true;
        secondModeRadioButton.Text = ResourceStrings.LookupString(-139070769);
        secondModeRadioButton.UseVisualStyleBackColor = true;
        messageTextBox.BackColor = Color.White;
        messageTextBox.ForeColor = Color.Tomato;
        messageTextBox.Location = new Point(124, 160);
        messageTextBox.Margin = new Padding(4, 4, 4, 4);
        messageTextBox.Multiline = true;
        messageTextBox.Name = ResourceStrings.LookupString(-139070758);
        messageTextBox.ReadOnly = true;
        messageTextBox.Size = new Size(400, 142);
        messageTextBox.TabIndex = 26;
        aboutLinkLabel.AutoSize = true;
        aboutLinkLabel.Location = new Point(290, 50);
        aboutLinkLabel.Name = ResourceStrings.LookupString(-139096980);
        aboutLinkLabel.Size = new Size(143, 18);
        aboutLinkLabel.TabIndex = 27;
        aboutLinkLabel.TabStop = true;
        aboutLinkLabel.Text = ResourceStrings.LookupString(-139070745);
        aboutLinkLabel.LinkClicked += new LinkLabelLinkClickedEventHandler((sender, e) =>
        {
            AboutForm aboutForm = new AboutForm();
            aboutForm.ShowDialog();
            aboutForm.Dispose();
        }
        );
        AutoScaleDimensions = new SizeF(144f, 144f);
        AutoScaleMode = AutoScaleMode.Dpi;
        BackColor = Color.Honeydew;
        ClientSize = new Size(544, 349);
        Controls.Add(aboutLinkLabel);
        Controls.Add(messageTextBox);
        Controls.Add(secondModeRadioButton);
        Controls.Add(firstModeRadioButton);
        Controls.Add(statusValueLabel);
        Controls.Add(statusCaptionLabel);
        Controls.Add(messageCaptionLabel);
        Controls.Add(dateValueLabel);
        Controls.Add(nameValueLabel);
        Controls.Add(dateCaptionLabel);
        Controls.Add(modeCaptionLabel);
        Controls.Add(nameCaptionLabel);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        Margin = new Padding(4, 4, 4, 4);
        MaximizeBox = false;
        Name = ResourceStrings.LookupString(-139070722);
        StartPosition = FormStartPosition.CenterScreen;
        Text = ResourceStrings.LookupString(-139079352);
        Load += new EventHandler(DetailsForm_Load);
        ResumeLayout(false);
        PerformLayout();
    }
}
