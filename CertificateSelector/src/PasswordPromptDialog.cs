/*
 * Builds a fixed-size password dialog whose masked text box GetPassword() reads after the dialog
 * closes; OK and Cancel set the dialog result, and Enter and Escape press them.
 */
using System.Windows.Forms;

namespace CertificateSelector {
  /// <summary>
  /// Asks for the password of a PFX file; GetPassword() gives what was typed.
  /// </summary>
  internal class PasswordPromptDialog : System.Windows.Forms.Form {
    protected System.Windows.Forms.Label passwordLabel;
    protected System.Windows.Forms.TextBox passwordTextBox;
    protected System.Windows.Forms.Button okButton;
    protected System.Windows.Forms.Button cancelButton;

    public PasswordPromptDialog() {
      InitializeComponent();
    }

    public string GetPassword() { return passwordTextBox.Text; }

    private void InitializeComponent() {
      passwordLabel = new System.Windows.Forms.Label();
      passwordTextBox = new System.Windows.Forms.TextBox();
      okButton = new System.Windows.Forms.Button();
      cancelButton = new System.Windows.Forms.Button();
      this.SuspendLayout();
      // 
      // passwordLabel
      // 
      passwordLabel.Location = new System.Drawing.Point(12, 15);
      passwordLabel.Size = new System.Drawing.Size(70, 13);
      passwordLabel.Text = "Password:";
      // 
      // passwordTextBox
      // 
      passwordTextBox.Location = new System.Drawing.Point(88, 12);
      passwordTextBox.Size = new System.Drawing.Size(200, 20);
      passwordTextBox.TabIndex = 0;
      passwordTextBox.UseSystemPasswordChar = true;
      // 
      // okButton
      // 
      okButton.DialogResult = DialogResult.OK;
      okButton.Location = new System.Drawing.Point(132, 44);
      okButton.Size = new System.Drawing.Size(75, 23);
      okButton.TabIndex = 1;
      okButton.Text = "OK";
      // 
      // cancelButton
      // 
      cancelButton.DialogResult = DialogResult.Cancel;
      cancelButton.Location = new System.Drawing.Point(213, 44);
      cancelButton.Size = new System.Drawing.Size(75, 23);
      cancelButton.TabIndex = 2;
      cancelButton.Text = "Cancel";
      // 
      // PasswordPromptDialog
      // 
      AcceptButton = okButton;
      CancelButton = cancelButton;
      ClientSize = new System.Drawing.Size(300, 79);
      this.Controls.Add(passwordLabel);
      this.Controls.Add(passwordTextBox);
      this.Controls.Add(okButton);
      this.Controls.Add(cancelButton);
      FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.Name = "PasswordPromptDialog";
      StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "Enter Password";
      this.ResumeLayout(false);
      this.PerformLayout();
    }
  }
}
