/*
 * Builds a fixed-size dialog with an account box and a masked password box whose text GetAccount()
 * and GetPassword() return, so the caller reads them after ShowDialog() returns OK.
 */
using System.Windows.Forms;

namespace CertificateSelector {
  /// <summary>
  /// Asks for the account whose stores are listed and its password: GetAccount() the
  /// account, GetPassword() the password.
  /// </summary>
  internal class UserChangeDialog : System.Windows.Forms.Form {
    protected System.Windows.Forms.Label accountLabel;
    protected System.Windows.Forms.TextBox accountTextBox;
    protected System.Windows.Forms.Label passwordLabel;
    protected System.Windows.Forms.TextBox passwordTextBox;
    protected System.Windows.Forms.Button okButton;
    protected System.Windows.Forms.Button cancelButton;
    private System.Resources.ResourceManager resourceManager;

    public UserChangeDialog() {
      InitializeComponent();
    }

    public string GetAccount() { return accountTextBox.Text; }

    public string GetPassword() { return passwordTextBox.Text; }

    /// <summary>Takes the caller's resource manager, which may be null.</summary>
    public void SetResourceManager(System.Resources.ResourceManager resourceManager) { this.resourceManager = resourceManager; }

    /// <summary>
    /// The tab order runs account, password, OK, Cancel; Enter presses OK and Escape presses
    /// Cancel, and each closes the dialog with its own DialogResult.
    /// </summary>
    private void InitializeComponent() {
      accountLabel = new System.Windows.Forms.Label();
      accountTextBox = new System.Windows.Forms.TextBox();
      passwordLabel = new System.Windows.Forms.Label();
      passwordTextBox = new System.Windows.Forms.TextBox();
      okButton = new System.Windows.Forms.Button();
      cancelButton = new System.Windows.Forms.Button();
      this.SuspendLayout();
      // 
      // accountLabel
      // 
      accountLabel.Location = new System.Drawing.Point(12, 15);
      accountLabel.Size = new System.Drawing.Size(70, 13);
      accountLabel.Text = "Account:";
      // 
      // accountTextBox
      // 
      accountTextBox.Location = new System.Drawing.Point(88, 12);
      accountTextBox.Size = new System.Drawing.Size(200, 20);
      accountTextBox.TabIndex = 0;
      // 
      // passwordLabel
      // 
      passwordLabel.Location = new System.Drawing.Point(12, 41);
      passwordLabel.Size = new System.Drawing.Size(70, 13);
      passwordLabel.Text = "Password:";
      // 
      // passwordTextBox
      // 
      passwordTextBox.Location = new System.Drawing.Point(88, 38);
      passwordTextBox.Size = new System.Drawing.Size(200, 20);
      passwordTextBox.TabIndex = 1;
      passwordTextBox.UseSystemPasswordChar = true;
      // 
      // okButton
      // 
      okButton.DialogResult = DialogResult.OK;
      okButton.Location = new System.Drawing.Point(132, 70);
      okButton.Size = new System.Drawing.Size(75, 23);
      okButton.TabIndex = 2;
      okButton.Text = "OK";
      // 
      // cancelButton
      // 
      cancelButton.DialogResult = DialogResult.Cancel;
      cancelButton.Location = new System.Drawing.Point(213, 70);
      cancelButton.Size = new System.Drawing.Size(75, 23);
      cancelButton.TabIndex = 3;
      cancelButton.Text = "Cancel";
      // 
      // UserChangeDialog
      // 
      AcceptButton = okButton;
      CancelButton = cancelButton;
      ClientSize = new System.Drawing.Size(300, 105);
      this.Controls.Add(accountLabel);
      this.Controls.Add(accountTextBox);
      this.Controls.Add(passwordLabel);
      this.Controls.Add(passwordTextBox);
      this.Controls.Add(okButton);
      this.Controls.Add(cancelButton);
      FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.Name = "UserChangeDialog";
      StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "Change User";
      this.ResumeLayout(false);
      this.PerformLayout();
    }
  }
}
