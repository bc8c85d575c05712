/*
 * Runs a modal dialog that lets the user pick a certificate or key from the current user's or the
 * system's certificate stores, a PFX file, a PEM or PPK file, or pasted or loaded public key and
 * SSH key data. The store tabs go through one shared certificateStore object: OpenStore sets its
 * type, password and store, then listing calls back into the ICertificateSink methods, which fill
 * the storeNames and certificateItems buffers that the combo boxes and list views are built from.
 * The file and text tabs build a CertificateItem directly and show it. Every path ends by setting
 * selectedCertificate, which also drives whether OK and Clear are enabled. SetSelectedCertificate
 * runs the other way, switching to the tab for an item's store type and selecting it again.
 */
using System;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.Resources;
using System.Globalization;

using System.Collections.Generic;
using System.Runtime.InteropServices;


namespace CertificateSelector {
  /// <summary>
  /// Implements ICertificateSink so that certificateStore can report stores and certificates back
  /// to this form during its List calls; the form passes itself twice when it creates that store.
  /// </summary>
  internal class CertificateSelectorForm : System.Windows.Forms.Form, ICertificateSink {
    /// <summary>
    /// With no argument the dialog runs in full mode, so all seven tabs stay and certificates
    /// without a private key are listed too.
    /// </summary>
    public CertificateSelectorForm() : this(false) {}

    /// <summary>
    /// Invariant culture makes ParseExact read English month abbreviations the same way on any user
    /// locale.
    /// </summary>
    private static IFormatProvider invariantCulture = System.Globalization.CultureInfo.InvariantCulture;
    protected System.Windows.Forms.CheckBox showPasswordCheckBox;
    protected System.Windows.Forms.Button cancelButton;
    protected System.Windows.Forms.Button okButton;
    protected System.Windows.Forms.Button clearButton;
    protected System.Windows.Forms.TabControl mainTabControl;
    protected System.Windows.Forms.TabPage systemStoreTab;
    protected System.Windows.Forms.TabPage userStoreTab;
    protected System.Windows.Forms.TabPage pfxTab;
    protected System.Windows.Forms.TabPage pemTab;
    protected System.Windows.Forms.TabPage ppkTab;
    protected System.Windows.Forms.TabPage publicKeyTab;
    protected System.Windows.Forms.TabPage sshPublicKeyTab;
    protected System.Windows.Forms.GroupBox systemStoreGroup;
    protected System.Windows.Forms.GroupBox systemCertificatesGroup;
    protected System.Windows.Forms.ComboBox systemStoreComboBox;
    protected System.Windows.Forms.ListView systemCertificatesList;
    protected System.Windows.Forms.ColumnHeader systemIssuedToHeader;
    protected System.Windows.Forms.ColumnHeader systemIssuedByHeader;
    protected System.Windows.Forms.ColumnHeader systemExpirationHeader;
    protected System.Windows.Forms.GroupBox userCertificatesGroup;
    protected System.Windows.Forms.ListView userCertificatesList;
    protected System.Windows.Forms.ColumnHeader userIssuedToHeader;
    protected System.Windows.Forms.ColumnHeader userIssuedByHeader;
    protected System.Windows.Forms.ColumnHeader userExpirationHeader;
    protected System.Windows.Forms.GroupBox userStoreGroup;
    protected System.Windows.Forms.ComboBox userStoreComboBox;
    protected System.Windows.Forms.GroupBox userAccountGroup;
    protected System.Windows.Forms.GroupBox pfxCertificatesGroup;
    protected System.Windows.Forms.ListView pfxCertificatesList;
    protected System.Windows.Forms.ColumnHeader pfxIssuedToHeader;
    protected System.Windows.Forms.ColumnHeader pfxIssuedByHeader;
    protected System.Windows.Forms.ColumnHeader pfxExpirationHeader;
    protected System.Windows.Forms.GroupBox pfxFileGroup;
    protected System.Windows.Forms.Button pfxOpenButton;
    protected System.Windows.Forms.GroupBox pemKeyGroup;
    protected System.Windows.Forms.TextBox pemKeyTextBox;
    protected System.Windows.Forms.GroupBox ppkKeyGroup;
    protected System.Windows.Forms.TextBox ppkKeyTextBox;
    protected System.Windows.Forms.TextBox pfxPathTextBox;
    protected System.Windows.Forms.GroupBox publicKeyDataGroup;
    protected System.Windows.Forms.TextBox publicKeyDataTextBox;
    protected System.Windows.Forms.GroupBox publicKeyGroup;
    protected System.Windows.Forms.Button publicKeyOpenButton;
    protected System.Windows.Forms.Button publicKeyBrowseButton;
    protected System.Windows.Forms.TextBox publicKeyPathTextBox;
    protected System.Windows.Forms.OpenFileDialog fileOpenDialog;
    protected System.Windows.Forms.Label currentUserLabel;
    protected System.Windows.Forms.Button changeUserButton;
    protected System.Windows.Forms.Label pfxPasswordLabel;
    protected System.Windows.Forms.TextBox pfxPasswordTextBox;
    protected System.Windows.Forms.Label pfxLocationLabel;
    protected System.Windows.Forms.GroupBox pemFileGroup;
    protected System.Windows.Forms.Label pemPasswordLabel;
    protected System.Windows.Forms.TextBox pemPasswordTextBox;
    protected System.Windows.Forms.Label pemLocationLabel;
    protected System.Windows.Forms.Button pemOpenButton;
    protected System.Windows.Forms.TextBox pemPathTextBox;
    protected System.Windows.Forms.Button pemBrowseButton;
    protected System.Windows.Forms.GroupBox ppkFileGroup;
    protected System.Windows.Forms.Label ppkPasswordLabel;
    protected System.Windows.Forms.TextBox ppkPasswordTextBox;
    protected System.Windows.Forms.Label ppkLocationLabel;
    protected System.Windows.Forms.Button ppkOpenButton;
    protected System.Windows.Forms.TextBox ppkPathTextBox;
    protected System.Windows.Forms.Button ppkBrowseButton;
    protected System.Windows.Forms.GroupBox sshKeyDataGroup;
    protected System.Windows.Forms.TextBox sshKeyDataTextBox;
    protected System.Windows.Forms.GroupBox sshKeyGroup;
    protected System.Windows.Forms.Button sshOpenButton;
    protected System.Windows.Forms.Button sshBrowseButton;
    protected System.Windows.Forms.TextBox sshPathTextBox;
    private System.Resources.ResourceManager resourceManager;

    /// <summary>
    /// The text must match the pattern exactly, otherwise ParseExact throws a FormatException that
    /// leaves ListCertificates and reaches its caller; the result is the short date in the current
    /// UI culture.
    /// </summary>
    private static string FormatExpirationDate(string value) { return System.DateTime.ParseExact(value, "dd-MMM-yyyy HH:mm:ss", invariantCulture).ToShortDateString(); }

    /// <summary>
    /// The item the caller reads through GetSelectedCertificate; null means nothing is chosen, and
    /// each place that sets it to a non-null item also enables OK and Clear.
    /// </summary>
    private CertificateItem selectedCertificate = null;
    /// <summary>
    /// One store object serves every tab, so each OpenStore or LoadStoreNames overwrites its type,
    /// password and store, and its state always belongs to the tab used last.
    /// </summary>
    private CertificateStore certificateStore = null;
    private UserIdentity userIdentity = null;
    /// <summary>
    /// Filled only by FireCertList while certificateStore.ListCertificates() runs; it is empty
    /// between listings.
    /// </summary>
    private System.Collections.ArrayList certificateItems = new System.Collections.ArrayList();
    private System.Collections.ArrayList storeNames = new System.Collections.ArrayList();
    /// <summary>
    /// When true, the public key and SSH tabs are removed and FireCertList drops certificates that
    /// have no private key.
    /// </summary>
    private bool privateKeyMode = false;

    /// <summary>
    /// certificateStore must exist before OnTabChanged runs, because that call lists the user
    /// stores through it.
    /// </summary>
    public CertificateSelectorForm(bool privateKeyOnly) {
      privateKeyMode = privateKeyOnly;
      InitializeComponent();
      certificateStore = new CertificateStore(this, this);
      userIdentity = new UserIdentity();
      // The two removed tabs are the only ones that take public-only data, which leaves the store,
      // PFX, PEM and PPK tabs.
      if (privateKeyMode) {
        this.Name = "PrivateKeySelectorForm";
        this.Text = "Select a Private Key";
        mainTabControl.TabPages.Remove(publicKeyTab);
        mainTabControl.TabPages.Remove(sshPublicKeyTab);
      }
      mainTabControl.SelectedTab = userStoreTab;
      // Called directly so the user stores load even when setting SelectedTab raises no
      // SelectedIndexChanged event.
      OnTabChanged(null, null);
    }

    /// <summary>
    /// Builds the control tree with layout suspended, so the many property changes cause one layout
    /// pass at the end. systemStoreTab is added first, so it is tab index 0. The PFX "Open" button
    /// is wired to OnBrowseClick, so it browses and loads in one step; the PEM, PPK, public key and
    /// SSH "Open" buttons go to OnOpenClick instead, and their "Browse..." buttons only fill the
    /// path box.
    /// </summary>
    private void InitializeComponent() {
      cancelButton = new System.Windows.Forms.Button();
      okButton = new System.Windows.Forms.Button();
      clearButton = new System.Windows.Forms.Button();
      this.fileOpenDialog = new System.Windows.Forms.OpenFileDialog();
      mainTabControl = new System.Windows.Forms.TabControl();
      userStoreTab = new System.Windows.Forms.TabPage();
      userAccountGroup = new System.Windows.Forms.GroupBox();
      currentUserLabel = new System.Windows.Forms.Label();
      this.changeUserButton = new System.Windows.Forms.Button();
      userCertificatesGroup = new System.Windows.Forms.GroupBox();
      userCertificatesList = new System.Windows.Forms.ListView();
      userIssuedToHeader = new System.Windows.Forms.ColumnHeader();
      userIssuedByHeader = new System.Windows.Forms.ColumnHeader();
      userExpirationHeader = new System.Windows.Forms.ColumnHeader();
      userStoreGroup = new System.Windows.Forms.GroupBox();
      userStoreComboBox = new System.Windows.Forms.ComboBox();
      systemStoreTab = new System.Windows.Forms.TabPage();
      systemCertificatesGroup = new System.Windows.Forms.GroupBox();
      this.systemCertificatesList = new System.Windows.Forms.ListView();
      systemIssuedToHeader = new System.Windows.Forms.ColumnHeader();
      this.systemIssuedByHeader = new System.Windows.Forms.ColumnHeader();
      systemExpirationHeader = new System.Windows.Forms.ColumnHeader();
      this.systemStoreGroup = new System.Windows.Forms.GroupBox();
      systemStoreComboBox = new System.Windows.Forms.ComboBox();
      pfxTab = new System.Windows.Forms.TabPage();
      pfxCertificatesGroup = new System.Windows.Forms.GroupBox();
      pfxCertificatesList = new System.Windows.Forms.ListView();
      pfxIssuedToHeader = new System.Windows.Forms.ColumnHeader();
      pfxIssuedByHeader = new System.Windows.Forms.ColumnHeader();
      pfxExpirationHeader = new System.Windows.Forms.ColumnHeader();
      pfxFileGroup = new System.Windows.Forms.GroupBox();
      showPasswordCheckBox = new System.Windows.Forms.CheckBox();
      pfxPasswordLabel = new System.Windows.Forms.Label();
      pfxPathTextBox = new System.Windows.Forms.TextBox();
      this.pfxPasswordTextBox = new System.Windows.Forms.TextBox();
      pfxOpenButton = new System.Windows.Forms.Button();
      pfxLocationLabel = new System.Windows.Forms.Label();
      this.pemTab = new System.Windows.Forms.TabPage();
      this.pemFileGroup = new System.Windows.Forms.GroupBox();
      pemPasswordLabel = new System.Windows.Forms.Label();
      this.pemPasswordTextBox = new System.Windows.Forms.TextBox();
      this.pemLocationLabel = new System.Windows.Forms.Label();
      pemOpenButton = new System.Windows.Forms.Button();
      pemPathTextBox = new System.Windows.Forms.TextBox();
      pemBrowseButton = new System.Windows.Forms.Button();
      pemKeyGroup = new System.Windows.Forms.GroupBox();
      pemKeyTextBox = new System.Windows.Forms.TextBox();
      ppkTab = new System.Windows.Forms.TabPage();
      ppkFileGroup = new System.Windows.Forms.GroupBox();
      ppkPasswordLabel = new System.Windows.Forms.Label();
      this.ppkPasswordTextBox = new System.Windows.Forms.TextBox();
      ppkLocationLabel = new System.Windows.Forms.Label();
      ppkOpenButton = new System.Windows.Forms.Button();
      ppkPathTextBox = new System.Windows.Forms.TextBox();
      this.ppkBrowseButton = new System.Windows.Forms.Button();
      ppkKeyGroup = new System.Windows.Forms.GroupBox();
      ppkKeyTextBox = new System.Windows.Forms.TextBox();
      publicKeyTab = new System.Windows.Forms.TabPage();
      publicKeyDataGroup = new System.Windows.Forms.GroupBox();
      publicKeyDataTextBox = new System.Windows.Forms.TextBox();
      publicKeyGroup = new System.Windows.Forms.GroupBox();
      publicKeyOpenButton = new System.Windows.Forms.Button();
      publicKeyPathTextBox = new System.Windows.Forms.TextBox();
      publicKeyBrowseButton = new System.Windows.Forms.Button();
      sshPublicKeyTab = new System.Windows.Forms.TabPage();
      sshKeyDataGroup = new System.Windows.Forms.GroupBox();
      sshKeyDataTextBox = new System.Windows.Forms.TextBox();
      this.sshKeyGroup = new System.Windows.Forms.GroupBox();
      this.sshOpenButton = new System.Windows.Forms.Button();
      this.sshPathTextBox = new System.Windows.Forms.TextBox();
      this.sshBrowseButton = new System.Windows.Forms.Button();
      mainTabControl.SuspendLayout();
      userStoreTab.SuspendLayout();
      userAccountGroup.SuspendLayout();
      userCertificatesGroup.SuspendLayout();
      userStoreGroup.SuspendLayout();
      systemStoreTab.SuspendLayout();
      systemCertificatesGroup.SuspendLayout();
      this.systemStoreGroup.SuspendLayout();
      pfxTab.SuspendLayout();
      pfxCertificatesGroup.SuspendLayout();
      pfxFileGroup.SuspendLayout();
      this.pemTab.SuspendLayout();
      this.pemFileGroup.SuspendLayout();
      pemKeyGroup.SuspendLayout();
      ppkTab.SuspendLayout();
      ppkFileGroup.SuspendLayout();
      ppkKeyGroup.SuspendLayout();
      publicKeyTab.SuspendLayout();
      publicKeyDataGroup.SuspendLayout();
      publicKeyGroup.SuspendLayout();
      sshPublicKeyTab.SuspendLayout();
      sshKeyDataGroup.SuspendLayout();
      this.SuspendLayout();
      // 
      // cancelButton
      // 
      cancelButton.Anchor = (AnchorStyles)(AnchorStyles.Bottom | AnchorStyles.Right);
      cancelButton.DialogResult = DialogResult.Cancel;
      cancelButton.Location = new System.Drawing.Point(525, 334);
      cancelButton.Name = "cancelButton";
      cancelButton.Size = new System.Drawing.Size(75, 23);
      cancelButton.TabIndex = 6;
      cancelButton.Text = "Cancel";
      // 
      // okButton
      // 
      okButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
      okButton.DialogResult = DialogResult.OK;
      okButton.Location = new System.Drawing.Point(444, 334);
      okButton.Name = "okButton";
      okButton.Size = new System.Drawing.Size(75, 23);
      okButton.TabIndex = 5;
      okButton.Text = "OK";
      okButton.Enabled = false;
      // 
      // clearButton
      // 
      clearButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
      clearButton.Location = new System.Drawing.Point(12, 334);
      clearButton.Name = "clearButton";
      clearButton.Size = new System.Drawing.Size(75, 23);
      clearButton.TabIndex = 6;
      clearButton.Text = "Clear";
      clearButton.Click += new System.EventHandler(this.OnClearClick);
      clearButton.Enabled = false;
      // 
      // mainTabControl
      // 
      mainTabControl.Anchor = (AnchorStyles)AnchorStyles.Top |
                             AnchorStyles.Bottom |
                             AnchorStyles.Left |
                             AnchorStyles.Right;
      mainTabControl.Controls.Add(systemStoreTab);
      mainTabControl.Controls.Add(userStoreTab);
      mainTabControl.Controls.Add(pfxTab);
      mainTabControl.Controls.Add(this.pemTab);
      mainTabControl.Controls.Add(ppkTab);
      mainTabControl.Controls.Add(publicKeyTab);
      mainTabControl.Controls.Add(sshPublicKeyTab);
      mainTabControl.Location = new System.Drawing.Point(12, 12);
      mainTabControl.Name = "mainTabControl";
      mainTabControl.SelectedIndex = 0;
      mainTabControl.Size = new System.Drawing.Size(588, 316);
      mainTabControl.TabIndex = 7;
      mainTabControl.SelectedIndexChanged += new System.EventHandler(this.OnTabChanged);
      // 
      // systemStoreTab
      // 
      systemStoreTab.Controls.Add(systemCertificatesGroup);
      systemStoreTab.Controls.Add(this.systemStoreGroup);
      systemStoreTab.Location = new System.Drawing.Point(4, 22);
      systemStoreTab.Name = "systemStoreTab";
      systemStoreTab.Size = new System.Drawing.Size(580, 290);
      systemStoreTab.TabIndex = 0;
      systemStoreTab.Text = "System Store";
      // 
      // systemCertificatesGroup
      // 
      systemCertificatesGroup.Anchor = (AnchorStyles)AnchorStyles.Top |
                             AnchorStyles.Bottom |
                             AnchorStyles.Left |
                             AnchorStyles.Right;
      systemCertificatesGroup.Controls.Add(this.systemCertificatesList);
      systemCertificatesGroup.Location = new System.Drawing.Point(3, 55);
      systemCertificatesGroup.Name = "systemCertificatesGroup";
      systemCertificatesGroup.Size = new System.Drawing.Size(574, 232);
      systemCertificatesGroup.TabIndex = 1;
      systemCertificatesGroup.TabStop = false;
      systemCertificatesGroup.Text = "Certificates";
      // 
      // systemCertificatesList
      // 
      this.systemCertificatesList.AllowColumnReorder = true;
      this.systemCertificatesList.Anchor = (AnchorStyles) AnchorStyles.Top |
                      AnchorStyles.Bottom |
                      AnchorStyles.Left |
                      AnchorStyles.Right;
      this.systemCertificatesList.Columns.AddRange(
          new ColumnHeader[] {
            systemIssuedToHeader,
            this.systemIssuedByHeader,
            systemExpirationHeader});
      this.systemCertificatesList.Location = new System.Drawing.Point(6, 19);
      this.systemCertificatesList.Name = "systemCertificatesList";
      this.systemCertificatesList.MultiSelect = false;
      this.systemCertificatesList.HideSelection = false;
      this.systemCertificatesList.FullRowSelect = true;
      this.systemCertificatesList.Size = new System.Drawing.Size(562, 207);
      this.systemCertificatesList.TabIndex = 0;
      this.systemCertificatesList.View = System.Windows.Forms.View.Details;
      this.systemCertificatesList.Click += new System.EventHandler(this.OnCertificateListClick);
      // 
      // systemIssuedToHeader
      // 
      systemIssuedToHeader.Text = "Issued To";
      systemIssuedToHeader.Width = 204;
      // 
      // systemIssuedByHeader
      // 
      this.systemIssuedByHeader.Text = "Issued By";
      this.systemIssuedByHeader.Width = 204;
      // 
      // systemExpirationHeader
      // 
      systemExpirationHeader.Text = "Expiration Date";
      systemExpirationHeader.Width = 150;
      // 
      // systemStoreGroup
      // 
      this.systemStoreGroup.Anchor = (AnchorStyles) AnchorStyles.Top |
                      AnchorStyles.Left | AnchorStyles.Right;
      this.systemStoreGroup.Controls.Add(systemStoreComboBox);
      this.systemStoreGroup.Location = new System.Drawing.Point(3, 3);
      this.systemStoreGroup.Name = "systemStoreGroup";
      this.systemStoreGroup.Size = new System.Drawing.Size(574, 46);
      this.systemStoreGroup.TabIndex = 0;
      this.systemStoreGroup.TabStop = false;
      this.systemStoreGroup.Text = "Store";
      // 
      // systemStoreComboBox
      // 
      systemStoreComboBox.Anchor = (AnchorStyles)AnchorStyles.Top |
                             AnchorStyles.Left | AnchorStyles.Right;
      systemStoreComboBox.Location = new System.Drawing.Point(6, 19);
      systemStoreComboBox.Name = "systemStoreComboBox";
      systemStoreComboBox.Size = new System.Drawing.Size(562, 21);
      systemStoreComboBox.TabIndex = 0;
      systemStoreComboBox.SelectedIndexChanged += new System.EventHandler(this.OnSystemStoreChanged);
      //
      // userStoreTab
      // 
      userStoreTab.Controls.Add(userAccountGroup);
      userStoreTab.Controls.Add(userCertificatesGroup);
      userStoreTab.Controls.Add(userStoreGroup);
      userStoreTab.Location = new System.Drawing.Point(4, 22);
      userStoreTab.Name = "userStoreTab";
      userStoreTab.Size = new System.Drawing.Size(580, 290);
      userStoreTab.TabIndex = 1;
      userStoreTab.Text = "User Store";
      // 
      // userAccountGroup
      // 
      userAccountGroup.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Right);
      userAccountGroup.Controls.Add(currentUserLabel);
      userAccountGroup.Controls.Add(this.changeUserButton); 
      userAccountGroup.Location = new System.Drawing.Point(329, 3);
      userAccountGroup.Name = "userAccountGroup";
      userAccountGroup.Size = new System.Drawing.Size(248, 46);
      userAccountGroup.TabIndex = 1;
      userAccountGroup.TabStop = false;
      userAccountGroup.Text = "User Account";
      // 
      // currentUserLabel
      // 
      currentUserLabel.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
      currentUserLabel.Location = new System.Drawing.Point(6, 22);
      currentUserLabel.Name = "currentUserLabel";
      currentUserLabel.Size = new System.Drawing.Size(155, 18);
      currentUserLabel.TabIndex = 0; 
      currentUserLabel.Text = "Current User";
      //
      // changeUserButton
      // 
      this.changeUserButton.Location = new System.Drawing.Point(167, 17);
      this.changeUserButton.Name = "changeUserButton"; 
      this.changeUserButton.Size = new System.Drawing.Size(75, 23);
      this.changeUserButton.TabIndex = 1;
      this.changeUserButton.Text = "Change...";
      this.changeUserButton.Click += new System.EventHandler(this.OnChangeUserClick);
      // 
      // userCertificatesGroup
      // 
      userCertificatesGroup.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
      userCertificatesGroup.Controls.Add(userCertificatesList);
      userCertificatesGroup.Location = new System.Drawing.Point(3, 55);
      userCertificatesGroup.Name = "userCertificatesGroup";
      userCertificatesGroup.Size = new System.Drawing.Size(574, 232);
      userCertificatesGroup.TabIndex = 2;
      userCertificatesGroup.TabStop = false;
      userCertificatesGroup.Text = "Certificates";
      // 
      // userCertificatesList
      // 
      userCertificatesList.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
      userCertificatesList.Columns.AddRange(new ColumnHeader[] { userIssuedToHeader, userIssuedByHeader, userExpirationHeader});
      userCertificatesList.Location = new System.Drawing.Point(6, 19);
      userCertificatesList.Name = "userCertificatesList";
      userCertificatesList.MultiSelect = false;
      userCertificatesList.HideSelection = false;
      userCertificatesList.FullRowSelect = true;
      userCertificatesList.Size = new System.Drawing.Size(562, 207);
      userCertificatesList.TabIndex = 0;
      userCertificatesList.View = System.Windows.Forms.View.Details;
      userCertificatesList.Click += new System.EventHandler(this.OnCertificateListClick);
      // 
      // userIssuedToHeader
      // 
      userIssuedToHeader.Text = "Issued To";
      userIssuedToHeader.Width = 204;
      // 
      // userIssuedByHeader
      // 
      userIssuedByHeader.Text = "Issued By";
      userIssuedByHeader.Width = 204;
      // 
      // userExpirationHeader
      // 
      userExpirationHeader.Text = "Expiration Date";
      userExpirationHeader.Width = 150;
      // 
      // userStoreGroup
      // 
      userStoreGroup.Anchor = (AnchorStyles)AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      userStoreGroup.Controls.Add(userStoreComboBox);
      userStoreGroup.Location = new System.Drawing.Point(3, 3);
      userStoreGroup.Name = "userStoreGroup";
      userStoreGroup.Size = new System.Drawing.Size(320, 46);
      userStoreGroup.TabIndex = 0;
      userStoreGroup.TabStop = false;
      userStoreGroup.Text = "Store";
      // 
      // userStoreComboBox
      // 
      userStoreComboBox.Anchor = (AnchorStyles)(AnchorStyles.Top| AnchorStyles.Left | AnchorStyles.Right);
      userStoreComboBox.Location = new System.Drawing.Point(6, 19);
      userStoreComboBox.Name = "userStoreComboBox";
      userStoreComboBox.Size = new System.Drawing.Size(308, 21);
      userStoreComboBox.TabIndex = 0;
      userStoreComboBox.SelectedIndexChanged += new System.EventHandler(this.OnUserStoreChanged);
      // 
      // pfxTab
      // 
      pfxTab.Controls.Add(pfxCertificatesGroup);
      pfxTab.Controls.Add(pfxFileGroup);
      pfxTab.Location = new System.Drawing.Point(4, 22);
      pfxTab.Name = "pfxTab";
      pfxTab.Size = new System.Drawing.Size(580, 290);
      pfxTab.TabIndex = 2;
      pfxTab.Text = "PFX File";
      // 
      // pfxCertificatesGroup
      // 
      pfxCertificatesGroup.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
      pfxCertificatesGroup.Controls.Add(pfxCertificatesList);
      pfxCertificatesGroup.Location = new System.Drawing.Point(3, 83);
      pfxCertificatesGroup.Name = "pfxCertificatesGroup";
      pfxCertificatesGroup.Size = new System.Drawing.Size(574, 204);
      pfxCertificatesGroup.TabIndex = 1;
      pfxCertificatesGroup.TabStop = false;
      pfxCertificatesGroup.Text = "Certificates";
      // 
      // pfxCertificatesList
      // 
      pfxCertificatesList.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
      pfxCertificatesList.Columns.AddRange(new ColumnHeader[] {pfxIssuedToHeader, pfxIssuedByHeader, pfxExpirationHeader});
      pfxCertificatesList.Location = new System.Drawing.Point(6, 19);
      pfxCertificatesList.Name = "pfxCertificatesList";
      pfxCertificatesList.MultiSelect = false;
      pfxCertificatesList.HideSelection = false;
      pfxCertificatesList.FullRowSelect = true;
      pfxCertificatesList.Size = new System.Drawing.Size(562, 179);
      pfxCertificatesList.TabIndex = 0;
      pfxCertificatesList.View = System.Windows.Forms.View.Details;
      pfxCertificatesList.Click += new System.EventHandler(this.OnCertificateListClick);
      // 
      // pfxIssuedToHeader
      // 
      pfxIssuedToHeader.Text = "Issued To";
      pfxIssuedToHeader.Width = 204;
      // 
      // pfxIssuedByHeader
      // 
      pfxIssuedByHeader.Text = "Issued By";
      pfxIssuedByHeader.Width = 204;
      // 
      // pfxExpirationHeader
      // 
      pfxExpirationHeader.Text = "Expiration Date";
      pfxExpirationHeader.Width = 150;
      // 
      // pfxFileGroup
      // 
      pfxFileGroup.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
      pfxFileGroup.Controls.Add(showPasswordCheckBox);
      pfxFileGroup.Controls.Add(pfxPasswordLabel);
      pfxFileGroup.Controls.Add(pfxPathTextBox);
      pfxFileGroup.Controls.Add(this.pfxPasswordTextBox);
      pfxFileGroup.Controls.Add(pfxOpenButton);
      pfxFileGroup.Controls.Add(pfxLocationLabel);
      pfxFileGroup.Location = new System.Drawing.Point(3, 3);
      pfxFileGroup.Name = "pfxFileGroup";
      pfxFileGroup.Size = new System.Drawing.Size(574, 74);
      pfxFileGroup.TabIndex = 0;
      pfxFileGroup.TabStop = false;
      pfxFileGroup.Text = "PFX File";
      // 
      // showPasswordCheckBox
      // 
      showPasswordCheckBox.AutoSize = true;
      showPasswordCheckBox.Location = new System.Drawing.Point(466, 49);
      showPasswordCheckBox.Name = "showPasswordCheckBox";
      showPasswordCheckBox.Size = new System.Drawing.Size(102, 17);
      showPasswordCheckBox.TabIndex = 5;
      showPasswordCheckBox.Text = "Show Password";
      showPasswordCheckBox.UseVisualStyleBackColor = true;
      showPasswordCheckBox.CheckedChanged += new System.EventHandler(this.OnShowPasswordChanged);
      // 
      // pfxPasswordLabel
      // 
      pfxPasswordLabel.Location = new System.Drawing.Point(6, 50);
      pfxPasswordLabel.Name = "pfxPasswordLabel";
      pfxPasswordLabel.Size = new System.Drawing.Size(120, 13);
      pfxPasswordLabel.TabIndex = 3;
      pfxPasswordLabel.Text = "Password (Optional):";
      // 
      // pfxPathTextBox
      // 
      pfxPathTextBox.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
      pfxPathTextBox.Location = new System.Drawing.Point(132, 18);
      pfxPathTextBox.Name = "pfxPathTextBox";
      pfxPathTextBox.Size = new System.Drawing.Size(328, 20);
      pfxPathTextBox.TabIndex = 1;
      // 
      // pfxPasswordTextBox
      // 
      this.pfxPasswordTextBox.Location = new System.Drawing.Point(132, 47);
      this.pfxPasswordTextBox.Name = "pfxPasswordTextBox";
      this.pfxPasswordTextBox.Size = new System.Drawing.Size(328, 20);
      this.pfxPasswordTextBox.TabIndex = 4;
      this.pfxPasswordTextBox.UseSystemPasswordChar = true;
      // 
      // pfxOpenButton
      // 
      pfxOpenButton.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Right);
      pfxOpenButton.Location = new System.Drawing.Point(466, 16);
      pfxOpenButton.Name = "pfxOpenButton";
      pfxOpenButton.Size = new System.Drawing.Size(75, 23);
      pfxOpenButton.TabIndex = 2;
      pfxOpenButton.Text = "Open";
      pfxOpenButton.Click += new System.EventHandler(this.OnBrowseClick);
      // 
      // pfxLocationLabel
      // 
      pfxLocationLabel.Location = new System.Drawing.Point(6, 21);
      pfxLocationLabel.Name = "pfxLocationLabel";
      pfxLocationLabel.Size = new System.Drawing.Size(120, 13);
      pfxLocationLabel.TabIndex = 0;
      pfxLocationLabel.Text = "PFX File Location:";
      // 
      // pemTab
      // 
      this.pemTab.Controls.Add(this.pemFileGroup);
      this.pemTab.Controls.Add(pemKeyGroup);
      this.pemTab.Location = new System.Drawing.Point(4, 22);
      this.pemTab.Name = "pemTab";
      this.pemTab.Size = new System.Drawing.Size(580, 290);
      this.pemTab.TabIndex = 3;
      this.pemTab.Text = "PEM";
      // 
      // pemFileGroup
      // 
      this.pemFileGroup.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
      this.pemFileGroup.Controls.Add(pemPasswordLabel);
      this.pemFileGroup.Controls.Add(this.pemPasswordTextBox);
      this.pemFileGroup.Controls.Add(this.pemLocationLabel); 
      this.pemFileGroup.Controls.Add(pemOpenButton);
      this.pemFileGroup.Controls.Add(pemPathTextBox);
      this.pemFileGroup.Controls.Add(pemBrowseButton);
      this.pemFileGroup.Location = new System.Drawing.Point(3, 3);
      this.pemFileGroup.Name = "pemFileGroup";
      this.pemFileGroup.Size = new System.Drawing.Size(574, 74);
      this.pemFileGroup.TabIndex = 0;
      this.pemFileGroup.TabStop = false;
      this.pemFileGroup.Text = "PEM File";
      // 
      // pemPasswordLabel
      // 
      pemPasswordLabel.Location = new System.Drawing.Point(6, 50);
      pemPasswordLabel.Name = "pemPasswordLabel";
      pemPasswordLabel.Size = new System.Drawing.Size(120, 13);
      pemPasswordLabel.TabIndex = 3;
      pemPasswordLabel.Text = "Password (Optional):";
      // 
      // pemPasswordTextBox
      // 
      this.pemPasswordTextBox.Location = new System.Drawing.Point(132, 47);
      this.pemPasswordTextBox.Name = "pemPasswordTextBox";
      this.pemPasswordTextBox.Size = new System.Drawing.Size(200, 20);
      this.pemPasswordTextBox.TabIndex = 4;
      this.pemPasswordTextBox.UseSystemPasswordChar = true;
      // 
      // pemLocationLabel 
      // 
      this.pemLocationLabel.Location = new System.Drawing.Point(6, 21);
      this.pemLocationLabel.Name = "pemLocationLabel";
      this.pemLocationLabel.Size = new System.Drawing.Size(120, 13);
      this.pemLocationLabel.TabIndex = 0;
      this.pemLocationLabel.Text = "PEM File Location:";      
      // 
      // pemOpenButton
      // 
      pemOpenButton.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Right);
      pemOpenButton.Location = new System.Drawing.Point(493, 45);
      pemOpenButton.Name = "bPEMOpen";
      pemOpenButton.Size = new System.Drawing.Size(75, 23);
      pemOpenButton.TabIndex = 5;
      pemOpenButton.Text = "Open";
      pemOpenButton.Click += new System.EventHandler(this.OnOpenClick);
      // 
      // pemPathTextBox
      // 
      pemPathTextBox.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Left
           | AnchorStyles.Right);
      pemPathTextBox.Location = new System.Drawing.Point(132, 18);
      pemPathTextBox.Name = "pemPathTextBox";
      pemPathTextBox.Size = new System.Drawing.Size(355, 20);
      pemPathTextBox.TabIndex = 1;
      // 
      // pemBrowseButton
      // 
      pemBrowseButton.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Right);
      pemBrowseButton.Location = new System.Drawing.Point(493, 16);
      pemBrowseButton.Name = "bPEMBrowse";
      pemBrowseButton.Size = new System.Drawing.Size(75, 23);
      pemBrowseButton.TabIndex = 2;
      pemBrowseButton.Text = "Browse...";
      pemBrowseButton.Click += new System.EventHandler(this.OnBrowseClick);
      // 
      // pemKeyGroup
      // 
      pemKeyGroup.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
      pemKeyGroup.Controls.Add(pemKeyTextBox);
      pemKeyGroup.Location = new System.Drawing.Point(3, 83);
      pemKeyGroup.Name = "pemKeyGroup";
      pemKeyGroup.Size = new System.Drawing.Size(574, 204);
      pemKeyGroup.TabIndex = 1;
      pemKeyGroup.TabStop = false;
      pemKeyGroup.Text = "PEM-Encoded Key";
      // 
      // pemKeyTextBox
      // 
      pemKeyTextBox.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
      pemKeyTextBox.Font = new System.Drawing.Font("Courier New", 8.25F);
      pemKeyTextBox.Location = new System.Drawing.Point(6, 19);
      pemKeyTextBox.Multiline = true;
      pemKeyTextBox.Name = "pemKeyTextBox";
      pemKeyTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
      pemKeyTextBox.Size = new System.Drawing.Size(562, 179);
      pemKeyTextBox.TabIndex = 0;
      // 
      // ppkTab
      // 
      ppkTab.Controls.Add(ppkFileGroup);
      ppkTab.Controls.Add(ppkKeyGroup);
      ppkTab.Location = new System.Drawing.Point(4, 22);
      ppkTab.Name = "ppkTab";
      ppkTab.Size = new System.Drawing.Size(580, 290);
      ppkTab.TabIndex = 3;
      ppkTab.Text = "PPK";
      // 
      // ppkFileGroup
      // 
      ppkFileGroup.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
      ppkFileGroup.Controls.Add(ppkPasswordLabel);
      ppkFileGroup.Controls.Add(this.ppkPasswordTextBox); 
      ppkFileGroup.Controls.Add(ppkLocationLabel);
      ppkFileGroup.Controls.Add(ppkOpenButton); 
      ppkFileGroup.Controls.Add(ppkPathTextBox);
      ppkFileGroup.Controls.Add(this.ppkBrowseButton);
      ppkFileGroup.Location = new System.Drawing.Point(3, 3);
      ppkFileGroup.Name = "ppkFileGroup";
      ppkFileGroup.Size = new System.Drawing.Size(574, 74);
      ppkFileGroup.TabIndex = 0;
      ppkFileGroup.TabStop = false;
      ppkFileGroup.Text = "PPK File";
      // 
      // ppkPasswordLabel
      // 
      ppkPasswordLabel.Location = new System.Drawing.Point(6, 50);
      ppkPasswordLabel.Name = "ppkPasswordLabel";
      ppkPasswordLabel.Size = new System.Drawing.Size(120, 13);
      ppkPasswordLabel.TabIndex = 3;
      ppkPasswordLabel.Text = "Password (Optional):";
      // 
      // ppkPasswordTextBox
      // 
      this.ppkPasswordTextBox.Location = new System.Drawing.Point(132, 47);
      this.ppkPasswordTextBox.Name = "ppkPasswordTextBox";
      this.ppkPasswordTextBox.Size = new System.Drawing.Size(200, 20);
      this.ppkPasswordTextBox.TabIndex = 4;
      this.ppkPasswordTextBox.UseSystemPasswordChar = true;
      // 
      // ppkLocationLabel
      // 
      ppkLocationLabel.Location = new System.Drawing.Point(6, 21);
      ppkLocationLabel.Name = "ppkLocationLabel";
      ppkLocationLabel.Size = new System.Drawing.Size(120, 13);
      ppkLocationLabel.TabIndex = 0;
      ppkLocationLabel.Text = "PPK File Location:";
      // 
      // ppkOpenButton
      // 
      ppkOpenButton.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Right); 
      ppkOpenButton.Location = new System.Drawing.Point(493, 45);
      ppkOpenButton.Name = "bPPKOpen";
      ppkOpenButton.Size = new System.Drawing.Size(75, 23);
      ppkOpenButton.TabIndex = 5;
      ppkOpenButton.Text = "Open";
      ppkOpenButton.Click += new System.EventHandler(this.OnOpenClick);
      // 
      // ppkPathTextBox 
      // 
      ppkPathTextBox.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
      ppkPathTextBox.Location = new System.Drawing.Point(132, 18);
      ppkPathTextBox.Name = "ppkPathTextBox";
      ppkPathTextBox.Size = new System.Drawing.Size(355, 20);
      ppkPathTextBox.TabIndex = 1;
      // 
      // ppkBrowseButton
      // 
      this.ppkBrowseButton.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Right);
      this.ppkBrowseButton.Location = new System.Drawing.Point(493, 16);
      this.ppkBrowseButton.Name = "bPPKBrowse";
      this.ppkBrowseButton.Size = new System.Drawing.Size(75, 23);
      this.ppkBrowseButton.TabIndex = 2;
      this.ppkBrowseButton.Text = "Browse...";
      this.ppkBrowseButton.Click += new System.EventHandler(this.OnBrowseClick);
      // 
      // ppkKeyGroup
      // 
      ppkKeyGroup.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
      ppkKeyGroup.Controls.Add(ppkKeyTextBox);
      ppkKeyGroup.Location = new System.Drawing.Point(3, 83);
      ppkKeyGroup.Name = "ppkKeyGroup";
      ppkKeyGroup.Size = new System.Drawing.Size(574, 204);
      ppkKeyGroup.TabIndex = 1;
      ppkKeyGroup.TabStop = false;
      ppkKeyGroup.Text = "PEM-Encoded Key";
      // 
      // ppkKeyTextBox
      // 
      ppkKeyTextBox.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
      ppkKeyTextBox.Font = new System.Drawing.Font("Courier New", 8.25F);
      ppkKeyTextBox.Location = new System.Drawing.Point(6, 19);
      ppkKeyTextBox.Multiline = true;
      ppkKeyTextBox.Name = "ppkKeyTextBox";
      ppkKeyTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
      ppkKeyTextBox.Size = new System.Drawing.Size(562, 179);
      ppkKeyTextBox.TabIndex = 0;
      // 
      // publicKeyTab
      // 
      publicKeyTab.Controls.Add(publicKeyDataGroup);
      publicKeyTab.Controls.Add(publicKeyGroup);
      publicKeyTab.Location = new System.Drawing.Point(4, 22);
      publicKeyTab.Name = "publicKeyTab";
      publicKeyTab.Size = new System.Drawing.Size(580, 290);
      publicKeyTab.TabIndex = 4;
      publicKeyTab.Text = "Public Key / Certificate";
      // 
      // publicKeyDataGroup
      // 
      publicKeyDataGroup.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
      publicKeyDataGroup.Controls.Add(publicKeyDataTextBox);
      publicKeyDataGroup.Location = new System.Drawing.Point(3, 55);
      publicKeyDataGroup.Name = "publicKeyDataGroup";
      publicKeyDataGroup.Size = new System.Drawing.Size(574, 232);
      publicKeyDataGroup.TabIndex = 1;
      publicKeyDataGroup.TabStop = false;
      publicKeyDataGroup.Text = "Public Key Data";
      // 
      // publicKeyDataTextBox
      // 
      publicKeyDataTextBox.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
      publicKeyDataTextBox.Font = new System.Drawing.Font("Courier New", 8.25F,
                                          System.Drawing.FontStyle.Regular,
                                          System.Drawing.GraphicsUnit.Point,
                                          (System.Byte)(0));
      publicKeyDataTextBox.Location = new System.Drawing.Point(6, 19);
      publicKeyDataTextBox.Multiline = true;
      publicKeyDataTextBox.Name = "publicKeyDataTextBox";
      publicKeyDataTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
      publicKeyDataTextBox.Size = new System.Drawing.Size(562, 207);
      publicKeyDataTextBox.TabIndex = 0;
      publicKeyDataTextBox.ModifiedChanged += new System.EventHandler(this.OnPublicKeyDataChanged);
      // 
      // publicKeyGroup
      // 
      publicKeyGroup.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
      publicKeyGroup.Controls.Add(publicKeyOpenButton);
      publicKeyGroup.Controls.Add(publicKeyPathTextBox);
      publicKeyGroup.Controls.Add(publicKeyBrowseButton);
      publicKeyGroup.Location = new System.Drawing.Point(3, 3);
      publicKeyGroup.Name = "publicKeyGroup";
      publicKeyGroup.Size = new System.Drawing.Size(574, 46);
      publicKeyGroup.TabIndex = 0;
      publicKeyGroup.TabStop = false;
      publicKeyGroup.Text = "Public Key";
      // 
      // publicKeyOpenButton
      // 
      publicKeyOpenButton.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Right);
      publicKeyOpenButton.Location = new System.Drawing.Point(493, 17);
      publicKeyOpenButton.Name = "publicKeyOpenButton";
      publicKeyOpenButton.Size = new System.Drawing.Size(75, 23);
      publicKeyOpenButton.TabIndex = 2;
      publicKeyOpenButton.Text = "Open";
      publicKeyOpenButton.Click += new System.EventHandler(this.OnOpenClick);
      // 
      // publicKeyPathTextBox
      // 
      publicKeyPathTextBox.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
      publicKeyPathTextBox.Location = new System.Drawing.Point(6, 19);
      publicKeyPathTextBox.Name = "publicKeyPathTextBox";
      publicKeyPathTextBox.Size = new System.Drawing.Size(400, 20);
      publicKeyPathTextBox.TabIndex = 0;
      // 
      // publicKeyBrowseButton
      // 
      publicKeyBrowseButton.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Right);
      publicKeyBrowseButton.Location = new System.Drawing.Point(412, 17);
      publicKeyBrowseButton.Name = "publicKeyBrowseButton";
      publicKeyBrowseButton.Size = new System.Drawing.Size(75, 23);
      publicKeyBrowseButton.TabIndex = 1;
      publicKeyBrowseButton.Text = "Browse...";
      publicKeyBrowseButton.Click += new System.EventHandler(this.OnBrowseClick);
      // 
      // sshPublicKeyTab
      // 
      sshPublicKeyTab.Controls.Add(this.sshKeyGroup);
      sshPublicKeyTab.Controls.Add(sshKeyDataGroup);
      sshPublicKeyTab.Location = new System.Drawing.Point(4, 22);
      sshPublicKeyTab.Name = "sshPublicKeyTab";
      sshPublicKeyTab.Size = new System.Drawing.Size(580, 290);
      sshPublicKeyTab.TabIndex = 5;
      sshPublicKeyTab.Text = "SSH Public Key";
      // 
      // sshKeyDataGroup
      // 
      sshKeyDataGroup.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
      sshKeyDataGroup.Controls.Add(sshKeyDataTextBox);
      sshKeyDataGroup.Location = new System.Drawing.Point(3, 55);
      sshKeyDataGroup.Name = "sshKeyDataGroup";
      sshKeyDataGroup.Size = new System.Drawing.Size(574, 232);
      sshKeyDataGroup.TabIndex = 1;
      sshKeyDataGroup.TabStop = false;
      sshKeyDataGroup.Text = "SSH Public Key Data";
      // 
      // sshKeyDataTextBox
      // 
      sshKeyDataTextBox.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
      sshKeyDataTextBox.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular,
                                          System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
      sshKeyDataTextBox.Location = new System.Drawing.Point(6, 19);
      sshKeyDataTextBox.Multiline = true;
      sshKeyDataTextBox.Name = "sshKeyDataTextBox";
      sshKeyDataTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
      sshKeyDataTextBox.Size = new System.Drawing.Size(562, 207);
      sshKeyDataTextBox.TabIndex = 0;
      sshKeyDataTextBox.ModifiedChanged += new System.EventHandler(this.OnSshKeyDataChanged);
      // 
      // sshKeyGroup
      // 
      this.sshKeyGroup.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
      this.sshKeyGroup.Controls.Add(this.sshOpenButton);
      this.sshKeyGroup.Controls.Add(this.sshPathTextBox);
      this.sshKeyGroup.Controls.Add(this.sshBrowseButton);
      this.sshKeyGroup.Location = new System.Drawing.Point(3, 3);
      this.sshKeyGroup.Name = "sshKeyGroup";
      this.sshKeyGroup.Size = new System.Drawing.Size(574, 46);
      this.sshKeyGroup.TabIndex = 0;
      this.sshKeyGroup.TabStop = false;
      this.sshKeyGroup.Text = "SSH Public Key";
      // 
      // sshOpenButton
      // 
      this.sshOpenButton.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Right);
      this.sshOpenButton.Location = new System.Drawing.Point(493, 17);
      this.sshOpenButton.Name = "sshOpenButton";
      this.sshOpenButton.Size = new System.Drawing.Size(75, 23);
      this.sshOpenButton.TabIndex = 2;
      this.sshOpenButton.Text = "Open";
      this.sshOpenButton.Click += new System.EventHandler(this.OnOpenClick);
      // 
      // sshPathTextBox
      // 
      this.sshPathTextBox.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
      this.sshPathTextBox.Location = new System.Drawing.Point(6, 19);
      this.sshPathTextBox.Name = "sshPathTextBox";
      this.sshPathTextBox.Size = new System.Drawing.Size(400, 20);
      this.sshPathTextBox.TabIndex = 0;
      // 
      // sshBrowseButton
      // 
      this.sshBrowseButton.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Right);
      this.sshBrowseButton.Location = new System.Drawing.Point(412, 17);
      this.sshBrowseButton.Name = "sshBrowseButton";
      this.sshBrowseButton.Size = new System.Drawing.Size(75, 23);
      this.sshBrowseButton.TabIndex = 1;
      this.sshBrowseButton.Text = "Browse...";
      this.sshBrowseButton.Click += new System.EventHandler(this.OnBrowseClick);
      // 
      // CertificateSelectorForm
      // 
      AcceptButton = okButton;
      CancelButton = cancelButton;
      ClientSize = new System.Drawing.Size(612, 369);
      this.Controls.Add(mainTabControl);
      this.Controls.Add(okButton);
      this.Controls.Add(clearButton);
      this.Controls.Add(cancelButton);
      FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.Name = "CertificateSelectorForm";
      StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "Select a Public Key or Certificate";
      mainTabControl.ResumeLayout(false);
      userStoreTab.ResumeLayout(false);
      userAccountGroup.ResumeLayout(false);
      userCertificatesGroup.ResumeLayout(false);
      userStoreGroup.ResumeLayout(false);
      systemStoreTab.ResumeLayout(false);
      systemCertificatesGroup.ResumeLayout(false);
      this.systemStoreGroup.ResumeLayout(false);
      pfxTab.ResumeLayout(false);
      pfxCertificatesGroup.ResumeLayout(false);
      pfxFileGroup.ResumeLayout(false);
      pfxFileGroup.PerformLayout();
      this.pemTab.ResumeLayout(false);
      this.pemFileGroup.ResumeLayout(false);
      this.pemFileGroup.PerformLayout();
      pemKeyGroup.ResumeLayout(false);
      pemKeyGroup.PerformLayout();
      ppkTab.ResumeLayout(false);
      ppkFileGroup.ResumeLayout(false);
      ppkFileGroup.PerformLayout();
      ppkKeyGroup.ResumeLayout(false);
      ppkKeyGroup.PerformLayout();
      publicKeyTab.ResumeLayout(false);
      publicKeyDataGroup.ResumeLayout(false);
      publicKeyDataGroup.PerformLayout();
      publicKeyGroup.ResumeLayout(false);
      publicKeyGroup.PerformLayout();
      sshPublicKeyTab.ResumeLayout(false);
      sshKeyDataGroup.ResumeLayout(false);
      sshKeyDataGroup.PerformLayout();
      this.sshKeyGroup.ResumeLayout(false);
      this.sshKeyGroup.PerformLayout();
      this.ResumeLayout(false);
    }

    /// <summary>
    /// The list selections and selectedCertificate are cleared and OK is disabled, but the PEM, PPK
    /// and key text boxes keep their contents.
    /// </summary>
    private void OnClearClick(object sender, System.EventArgs e) {
      // clearing the selections of the listviews
      this.systemCertificatesList.SelectedItems.Clear();
      userCertificatesList.SelectedItems.Clear();
      pfxCertificatesList.SelectedItems.Clear();
      selectedCertificate = null;
      clearButton.Enabled = okButton.Enabled = false;
    }

    /// <summary>
    /// selectedCertificate is not cleared here, only OK is disabled. On the two store tabs,
    /// reloading the store names sets the combo box to index 0, which opens the first store and
    /// selects its first row, so OK comes back when that store has certificates; on the other tabs
    /// OK stays off until a file is opened or data is entered.
    /// </summary>
    private void OnTabChanged(object sender, System.EventArgs e) {
      // Skips the store calls while the form is hosted in a designer.
      if (this.DesignMode) {
        return;
      }
      okButton.Enabled = false;
      if (mainTabControl.SelectedTab == systemStoreTab) {
        LoadStoreNames(1, systemStoreComboBox);
      }
      else
      {
        if (mainTabControl.SelectedTab == userStoreTab) {
          LoadUserStores();
        }
      }
    }

    #region Internal

    /// <summary>
    /// The chain, key list and error callbacks do nothing; problems the user sees come from
    /// exceptions caught in the event handlers instead.
    /// </summary>
    void ICertificateSink.FireCertChain(byte[] certEncoded, string certSubject, string certIssuer, string certSerialNumber, int trustStatus, int trustInfo){}
    /// <summary>
    /// Called by certificateStore during ListCertificates() for each certificate. In private key
    /// mode, entries without a private key are dropped here, so they never reach the list views.
    /// </summary>
    void ICertificateSink.FireCertList(byte[] certEncoded, string certSubject, string certIssuer, string certSerialNumber, bool hasPrivateKey) {
      if (!this.privateKeyMode || hasPrivateKey) {
        // Each item records the store's current type, store bytes and password, which
        // SetSelectedCertificate later uses to open the same PFX again.
        certificateItems.Add(new CertificateItem(certificateStore.GetStoreType(), certificateStore.GetStore(), certificateStore.GetPassword(), certSubject));
      }
    }
    void ICertificateSink.FireKeyList(string keyContainer, int keyType, string algId, int keyLen){}
    void ICertificateSink.FireError(int errorCode, string description) {}
    /// <summary>
    /// Called during ListUserStores()/ListSystemStores(). storeNames is only a buffer for
    /// LoadStoreNames, which clears it before and after use.
    /// </summary>
    void ICertificateSink.FireStoreList(string certStore) {
      storeNames.Add(certStore);
    }

    /// <summary>
    /// Returns null after Clear, after the key text is emptied, or when nothing was ever picked.
    /// </summary>
    protected CertificateItem GetSelectedCertificate() { return selectedCertificate; }
    /// <summary>
    /// Works in two passes: first it picks the tab for the item's store type and lets OnTabChanged
    /// reload the stores, then it selects the item again on that tab. A null item opens the system
    /// store tab; a store type that is not listed leaves the tab unchanged and selects nothing.
    /// </summary>
    protected void SetSelectedCertificate(CertificateItem certificate) {
      try {
        if (certificate != null) {
          switch (certificate.GetStoreType()) {
            case 0: mainTabControl.SelectedTab = userStoreTab; break;
            case 1: mainTabControl.SelectedTab = systemStoreTab; break;
            case 2: mainTabControl.SelectedTab = pfxTab; break;
            case 6: mainTabControl.SelectedTab = this.pemTab; break;
            case 14: mainTabControl.SelectedTab = ppkTab; break;
            case 8: mainTabControl.SelectedTab = publicKeyTab; break;
            case 9: mainTabControl.SelectedTab = publicKeyTab; break;
            case 10: mainTabControl.SelectedTab = sshPublicKeyTab; break;
            case 13: mainTabControl.SelectedTab = sshPublicKeyTab; break;
          }
        }
        else {
          mainTabControl.SelectedTab = systemStoreTab;
        }
        // Called directly because setting SelectedTab to the tab already shown raises no
        // SelectedIndexChanged event.
        OnTabChanged(null, null);

        if (certificate != null) {
          switch(certificate.GetStoreType()) {
            case 0: {
              SelectCertificateInList(userCertificatesList, certificate);
              break;
            }
            case 1: {
              SelectCertificateInList(this.systemCertificatesList, certificate);
              break;
            }
            case 2: {
              // A PFX is reopened from its stored path and password, and the item is then matched
              // again by GetSubject() among the reloaded entries.
              pfxPathTextBox.Text = CertificateEncoding.ToText(certificate.GetStore());
              this.pfxPasswordTextBox.Text = certificate.GetPassword();
              // A wrong stored password or a missing file throws here; the catch below reports it
              // and does not prompt again.
              OpenStore(2, pfxPathTextBox.Text, this.pfxPasswordTextBox.Text);
              ListCertificates(pfxCertificatesList);
              SelectCertificateInList(pfxCertificatesList, certificate);
              break;
            }
            case 6: {
              ShowPemKey(certificate);
              break;
            }
            case 14: {
              ShowPpkKey(certificate);
              break;
            }
            case 8: {
              ShowPublicKey(certificate);
              break;
            }
            case 9: {
              ShowPublicKey(certificate);
              break;
            }
            case 10: {
              ShowSshKey(certificate);
              break;
            }
            case 13: {
              ShowSshKey(certificate);
              break;
            }
          }
        }

      }catch (System.Exception exception) {
        // Any failure while reloading is shown and the dialog stays open, keeping whatever tab and
        // selection were reached before the error.
        System.Windows.Forms.MessageBox.Show(this, exception.Message, "Error Reloading Certificate",
                          System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
      }
    }

    private void LoadUserStores() {
      string domain = System.Environment.UserDomainName;
      string user = System.Environment.UserName;
      if (domain.Length > 0) {
        currentUserLabel.Text = domain + "\\" + user;
      }
      else {
        currentUserLabel.Text = user;
      }
      LoadStoreNames(0, userStoreComboBox);
    }

    /// <summary>
    /// The store type is set before listing, so the FireStoreList callbacks are from the right kind
    /// of store. Only 0 (user) and 1 (system) list anything; any other value leaves the combo box
    /// empty.
    /// </summary>
    private void LoadStoreNames(int storeType, System.Windows.Forms.ComboBox comboBox) {
      storeNames.Clear();
      comboBox.Items.Clear();
      certificateStore.SetStoreType(storeType);
      switch(storeType) {
        case 0: {
          certificateStore.ListUserStores();
          break;
        }
        case 1: {
          certificateStore.ListSystemStores();
          break;
        }
      }

      foreach (string name in storeNames) {
        comboBox.Items.Add(name);
      }

      if (comboBox.Items.Count > 0) {
        // The combo box was just cleared to index -1, so setting 0 always raises
        // SelectedIndexChanged, which opens the first store and lists its certificates. When there
        // are no names this is skipped, and the certificate list keeps its old rows.
        comboBox.SelectedIndex = 0;
      }
      storeNames.Clear();
    }

    /// <summary>
    /// The type and password are set before SetStore(), so a store opens with the settings for this
    /// call and not those of an earlier one.
    /// </summary>
    private void OpenStore(int storeType, string store, string password) {
      certificateStore.SetStoreType(storeType);
      certificateStore.SetPassword(password);
      certificateStore.SetStore(CertificateEncoding.ToBytes(store));
    }

    private void OnUserStoreChanged(object sender, System.EventArgs e)
    {
      // Store names are added as strings, so the cast holds; stores are opened with an empty
      // password.
      OpenStore(0, (string)((System.Windows.Forms.ComboBox)sender).SelectedItem, "");
      ListCertificates(userCertificatesList);
    }

    private void OnSystemStoreChanged(object sender, System.EventArgs e)
    {
      OpenStore(1, (string)((System.Windows.Forms.ComboBox)sender).SelectedItem, "");
      ListCertificates(this.systemCertificatesList);
    }

    /// <summary>
    /// certificateItems is filled only by FireCertList callbacks during
    /// certificateStore.ListCertificates(). It is cleared before the call so old entries do not mix
    /// in, and cleared after because each row keeps its own item in Tag. The first row is selected
    /// automatically, which enables OK.
    /// </summary>
    private void ListCertificates(System.Windows.Forms.ListView list) {
      list.Items.Clear();
      list.Focus();
      certificateItems.Clear();
      certificateStore.ListCertificates();

      foreach (CertificateItem certificate in certificateItems) {
        System.Windows.Forms.ListViewItem row = new System.Windows.Forms.ListViewItem();
        row.Text = certificate.GetSubject();
        row.SubItems.Add(certificate.GetIssuer());
        // A date the parser rejects throws here, and the rows added so far stay in the list.
        row.SubItems.Add(FormatExpirationDate(certificate.GetExpirationDate()));
        row.Tag = certificate;
        list.Items.Add(row);
      }
      certificateItems.Clear();

      if (list.Items.Count > 0) {
        // Matching goes by subject, so the first row, and any row with the same subject, is
        // selected and OK is enabled.
        SelectCertificateInList(list, (CertificateItem)list.Items[0].Tag);
      }
    }

    /// <summary>
    /// Handles the mouse Click on any of the three lists. A click with no selected row changes
    /// nothing, so the earlier choice stays.
    /// </summary>
    private void OnCertificateListClick(object sender, System.EventArgs e) {
      System.Windows.Forms.ListView list = sender as System.Windows.Forms.ListView;
      if (!(list == null || list.SelectedItems.Count <= 0)) {
        selectedCertificate = (CertificateItem)list.SelectedItems[0].Tag;
        // Only this handler passes the choice on to certificateStore; selections made in code
        // through SelectCertificateInList do not.
        certificateStore.SetSelectedCertificate(selectedCertificate);
        clearButton.Enabled = okButton.Enabled = true;
      }
    }

    /// <summary>
    /// Items are matched by comparing GetSubject() with CertificateEncoding.SameSubject. When several
    /// rows match, all are selected and the last one becomes selectedCertificate.
    /// </summary>
    private void SelectCertificateInList(System.Windows.Forms.ListView list, CertificateItem certificate) {
      list.SelectedItems.Clear();
      list.Focus();
      foreach (System.Windows.Forms.ListViewItem row in list.Items) {
        CertificateItem listed = (CertificateItem)row.Tag;
        if (CertificateEncoding.SameSubject(certificate.GetSubject(), listed.GetSubject())) {
          row.Selected = true;
          row.Focused = true;
          selectedCertificate = listed;
          clearButton.Enabled = okButton.Enabled = true;
        }
      }
    }

    /// <summary>
    /// Chooses what to do from the sender. Only the PFX button also loads the file, and any other
    /// sender falls through to the PEM browse, whose filter depends on privateKeyMode.
    /// </summary>
    private void OnBrowseClick(object sender, System.EventArgs e) {
      if (sender == pfxOpenButton) {
        if (BrowseForFile(pfxPathTextBox, "PFX Files (*.pfx;*.p12)|*.pfx;*.p12")) {
          try {
            OpenStore(2, pfxPathTextBox.Text, this.pfxPasswordTextBox.Text);
            ListCertificates(pfxCertificatesList);
          }
          catch (System.Exception) {
            // Any failure to open or list the PFX, not only a bad password, leads to the password
            // prompt.
            PromptPfxPassword();
          }
        }
      } else {
        if (sender == publicKeyBrowseButton) {
          BrowseForFile(publicKeyPathTextBox, "Certificate Files (*.cer;*.der)|*.cer;*.der");
        } else {
          if (sender == this.sshBrowseButton) {
            BrowseForFile(this.sshPathTextBox, "SSH Public Key Files (*)|*");
          } else {
            if (sender == this.ppkBrowseButton) {
              BrowseForFile(ppkPathTextBox, "PuTTY Private Key Files (*.ppk)|*.ppk");
            } else {
              if (this.privateKeyMode) {
                BrowseForFile(pemPathTextBox, "Private Key Files (*.pem;*.priv)|*.pem;*.priv");
              } else {
                BrowseForFile(pemPathTextBox, "Public Key Files (*.pem;*.pub)|*.pem;*.pub|Private Key Files (*.priv)|*.priv");
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Shows the prompt again after each failed attempt, with no message, until the PFX opens or
    /// the user cancels.
    /// </summary>
    private void PromptPfxPassword() {
      PasswordPromptDialog dialog = new PasswordPromptDialog();
      bool opened = false;
      do {
        try {
          if (DialogResult.OK == dialog.ShowDialog(this)) {
            OpenStore(2, pfxPathTextBox.Text, dialog.GetPassword());
            ListCertificates(pfxCertificatesList);
            opened = true;
          } else break;
        }
        catch {
          opened = false;
        }
      } while(!opened);
      // Reached with opened true only after OK and a successful listing, so a cancel leaves the
      // password box unchanged.
      if (opened) this.pfxPasswordTextBox.Text = dialog.GetPassword();
      dialog.Dispose();
    }

    /// <summary>
    /// Adds an "All Files" choice, so the "PFX Files (*.pfx;*.p12)|*.pfx;*.p12" filter becomes "PFX
    /// Files (*.pfx;*.p12)|*.pfx;*.p12|All Files (*.*)|*.*". The text box changes, and true is
    /// returned, only when the user confirms with OK.
    /// </summary>
    private bool BrowseForFile(System.Windows.Forms.TextBox textBox, string filter) {
      this.fileOpenDialog.Filter = filter + "|All Files (*.*)|*.*";
      if (this.fileOpenDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
        textBox.Text = this.fileOpenDialog.FileName;
        return true;
      }
      return false;
    }

    /// <summary>
    /// The text from GetEncoded(), when not empty, is appended on its own line below
    /// GetPublicKey().
    /// </summary>
    private void ShowPemKey(CertificateItem certificate) {
      pemPathTextBox.Text = CertificateEncoding.ToText(certificate.GetStore());
      this.pemPasswordTextBox.Text = certificate.GetPassword();
      pemKeyTextBox.Text = certificate.GetPublicKey();
      string encoded = CertificateEncoding.ToText(certificate.GetEncoded());
      if (encoded.Length > 0) {
        pemKeyTextBox.Text += ("\r\n" + encoded);
      }
      selectedCertificate = certificate;
      clearButton.Enabled = okButton.Enabled = true;
    }


    /// <summary>
    /// Same steps as ShowPemKey, applied to the PPK controls.
    /// </summary>
    private void ShowPpkKey(CertificateItem certificate) {
      ppkPathTextBox.Text = CertificateEncoding.ToText(certificate.GetStore());
      this.ppkPasswordTextBox.Text = certificate.GetPassword();
      ppkKeyTextBox.Text = certificate.GetPublicKey();
      string encoded = CertificateEncoding.ToText(certificate.GetEncoded());
      if (encoded.Length > 0) {
        ppkKeyTextBox.Text += ("\r\n" + encoded);
      }
      selectedCertificate = certificate;
      clearButton.Enabled = okButton.Enabled = true;
    }

    /// <summary>
    /// Resetting Modified in ShowPublicKey also raises ModifiedChanged, so the Modified check
    /// limits parsing to user edits. Empty text clears the selection and disables OK.
    /// </summary>
    private void OnPublicKeyDataChanged(object sender, System.EventArgs e) {
      string text;
      if (publicKeyDataTextBox.Modified) {
        try {
          text = publicKeyDataTextBox.Text; 
          if (text.Length == 0) {
            ShowPublicKey(null);
          } else {
            // The pasted text becomes bytes and is parsed by the byte-array constructor; a parse
            // error is shown and the selection is left as it was.
            ShowPublicKey(new CertificateItem(CertificateEncoding.ToBytes(text)));
          }
        }catch (System.Exception exception) {
          System.Windows.Forms.MessageBox.Show(this, exception.Message, "Error Parsing Public Key Data",
                          System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
        }
      }
    }

    /// <summary>
    /// An item whose GetStoreType() is 8 shows its path and GetEncoded() data. Any other item has no
    /// path, and its GetStore() text is shown as the data. Modified is reset so the programmatic Text
    /// change is not parsed as an edit.
    /// </summary>
    private void ShowPublicKey(CertificateItem certificate) {
      if (certificate != null) { 
        if (certificate.GetStoreType() == 8) {
          publicKeyPathTextBox.Text = CertificateEncoding.ToText(certificate.GetStore());
          publicKeyDataTextBox.Text = CertificateEncoding.ToText(certificate.GetEncoded());
        } else {
          publicKeyPathTextBox.Text = "";
          publicKeyDataTextBox.Text = CertificateEncoding.ToText(certificate.GetStore());
        }
        okButton.Enabled = clearButton.Enabled = true;
      }
      else {
        okButton.Enabled = clearButton.Enabled = false;
      }
      publicKeyDataTextBox.Modified = false;
      selectedCertificate = certificate;
    }

    private void OnSshKeyDataChanged(object sender, System.EventArgs e) {
      string text;
      if (sshKeyDataTextBox.Modified) {
        try {
          text = sshKeyDataTextBox.Text;
          if (text.Length == 0) {
            ShowSshKey(null);
          } else {
            // Pasted SSH text is wrapped as store type 10, while keys loaded from a file use type
            // 13; both show on the SSH tab.
            ShowSshKey(new CertificateItem(10, CertificateEncoding.ToBytes(text), "", "*"));
          }
        } catch (System.Exception exception) {
          System.Windows.Forms.MessageBox.Show(this, exception.Message, "Error Parsing SSH Public Key Data",
                    System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
        }
      }
    }

    /// <summary>
    /// Shows the item's encoded data, so a key loaded from a file replaces whatever text was in the
    /// box.
    /// </summary>
    private void ShowSshKey(CertificateItem certificate) {
      if (certificate != null) {
        sshKeyDataTextBox.Text = CertificateEncoding.ToText(certificate.GetEncoded());
        okButton.Enabled = clearButton.Enabled = true;
      }
      else {
        okButton.Enabled = clearButton.Enabled = false;
      }
      sshKeyDataTextBox.Modified = false;
      selectedCertificate = certificate;
    }

    /// <summary>
    /// Builds an item from the path and password boxes of the tab whose Open button was pressed;
    /// errors while building or showing it appear as "Error Opening File".
    /// </summary>
    private void OnOpenClick(object sender, System.EventArgs e) {
      try {
        if (sender == pemOpenButton) {
          // PEM files use store type 6, which SetSelectedCertificate maps back to this tab.
          ShowPemKey(new CertificateItem(6, pemPathTextBox.Text, this.pemPasswordTextBox.Text, "*"));
          return;
        }

        if (sender == ppkOpenButton) {
          ShowPpkKey(new CertificateItem(14, ppkPathTextBox.Text, this.ppkPasswordTextBox.Text, "*"));
          return;
        }

        if (sender == publicKeyOpenButton) {
          // The path-only constructor decides the store type, and ShowPublicKey checks whether it
          // came back as 8.
          ShowPublicKey(new CertificateItem(publicKeyPathTextBox.Text));
          return;
        }

        if (sender == this.sshOpenButton) {
          // SSH key files use store type 13 and no password.
          ShowSshKey(new CertificateItem(13, this.sshPathTextBox.Text, "", "*"));
          return;
        }


      } catch (System.Exception exception) {
        System.Windows.Forms.MessageBox.Show(this, exception.Message, "Error Opening File",
                          System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
      }
    }

    /// <summary>
    /// On failure, userIdentity.Undo() is called before the error is shown.
    /// </summary>
    private void OnChangeUserClick(object sender, System.EventArgs e) {
      try {
        // The using block disposes the dialog even when impersonation throws.
        using (UserChangeDialog dialog = new UserChangeDialog()) {
          dialog.SetResourceManager(this.GetResourceManager());
          if (dialog.ShowDialog(this) == System.Windows.Forms.DialogResult.OK) {
            // The user stores are listed again after impersonating, so the combo box and label
            // follow the new account.
            userIdentity.Impersonate(dialog.GetAccount(), dialog.GetPassword());
            LoadUserStores();
          }
        }
      } catch (System.Exception exception) {
        userIdentity.Undo();
        System.Windows.Forms.MessageBox.Show(this, exception.Message, "Failed User Change",
                          System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
      }
    }

    /// <summary>
    /// Only the PFX password box is unmasked; the PEM and PPK password boxes stay masked.
    /// </summary>
    private void OnShowPasswordChanged(object sender, System.EventArgs e) {
      if (sender == this.showPasswordCheckBox) {
        this.pfxPasswordTextBox.UseSystemPasswordChar = !showPasswordCheckBox.Checked;
      }
    }
    #endregion

    #region ResourceMgr
    /// <summary>
    /// This is the resource manager that OnChangeUserClick passes to UserChangeDialog.
    /// </summary>
    public System.Resources.ResourceManager GetResourceManager() { return resourceManager; }
    #endregion
  }
}
