/*
 * Drives the certificate selector form end to end as xUnit facts. It reaches the form's private
 * controls by reflection and answers its modal dialogs from a polling timer. A static constructor
 * first builds a certificate, its key in several encodings, a PFX and an SSH key in a fresh
 * temporary folder using command-line tools, so every test reads the same files. Each test opens a
 * Selector, fills path boxes or pastes text, clicks an Open button, then checks the lists, text
 * boxes, OK and Clear buttons and the chosen CertificateItem. A modal handler must be registered
 * with OnModal before the action that shows the dialog, because that action blocks until the
 * dialog closes.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using CertificateSelector;
using Xunit;

public class CertificateSelectorTests
{
    /// <summary>The caller's way in: a subclass reaches the selector's protected choice.</summary>
    internal class Selector : CertificateSelectorForm
    {
        /// <summary>
        /// Show runs at once so the form is visible and its Load handling has finished before any
        /// test touches a control.
        /// </summary>
        public Selector(bool privateKeyOnly = false) : base(privateKeyOnly) { Show(); }
        /// <summary>
        /// Reads and writes the form's protected selection. The tests show that it reads null after
        /// Clear or an emptied paste, and that setting it switches tab, reopens a file and selects
        /// the matching row.
        /// </summary>
        public CertificateItem Choice { get { return GetSelectedCertificate(); } set { SetSelectedCertificate(value); } }
        /// <summary>
        /// The field is looked up on CertificateSelectorForm, not on this subclass, because a base
        /// class's private fields are not found through the derived type. An unknown name makes
        /// GetField return null, and GetValue then throws.
        /// </summary>
        public T Get<T>(string field) { return (T)typeof(CertificateSelectorForm).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(this); }
        /// <summary>
        /// Returns each row's first-column text in list order, which for the certificate lists is
        /// the subject.
        /// </summary>
        public string[] Rows(string list) { return Get<ListView>(list).Items.Cast<ListViewItem>().Select(row => row.Text).ToArray(); }
        /// <summary>
        /// The tab is selected first so the button on it is shown. PerformClick raises nothing for
        /// a button that cannot be selected.
        /// </summary>
        public void Click(string tab, string button) { Get<TabControl>("mainTabControl").SelectedTab = Get<TabPage>(tab); Get<Button>(button).PerformClick(); }
        /// <summary>
        /// Multiline text boxes hold CRLF line ends, while the tool-written files compared against
        /// them use LF, so the CRs are dropped before comparing.
        /// </summary>
        public string Shown(string box) { return Get<TextBox>(box).Text.Replace("\r", ""); }
        /// <summary>Types or pastes into a box as a user does, which marks it modified.</summary>
        public void Paste(string box, string text) { Get<TextBox>(box).Text = text; Get<TextBox>(box).Modified = true; }
    }

    /// <summary>Made once with openssl, puttygen and ssh-keygen: a certificate, its key in several forms and a PFX.</summary>
    internal static readonly string Folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
    /// <summary>
    /// Must equal the -subj given to openssl in the static constructor; the certificate lists show
    /// exactly this text.
    /// </summary>
    const string Subject = "CN=Selector Test";
    static readonly string Pfx = Path.Combine(Folder, "test.pfx");

    /// <summary>
    /// Runs once before the first test. Each tool must exit with 0 or the whole class fails. The
    /// order matters: key.pem and cert.pem from the first command feed every later openssl and
    /// puttygen step.
    /// </summary>
    static CertificateSelectorTests()
    {
        // -nodes leaves key.pem unencrypted so later commands read it without a pass phrase.
        Run("openssl", "req -x509 -newkey rsa:2048 -nodes -keyout key.pem -out cert.pem -days 30 -subj \"/CN=Selector Test\"");
        // -legacy makes openssl use its older PKCS#12 algorithms for the PFX.
        Run("openssl", "pkcs12 -export -legacy -in cert.pem -inkey key.pem -out test.pfx -passout pass:secret");
        // public.pem is the expected text for the PEM, PPK and public key tabs.
        Run("openssl", "pkey -in key.pem -pubout -out public.pem");
        // encrypted.pem is the PKCS#8 form under a pass phrase, which the PEM tab must be given to
        // open the file.
        Run("openssl", "pkcs8 -topk8 -in key.pem -out encrypted.pem -passout pass:pempass");
        // The traditional PKCS#1 form is what puttygen reads next and what the key-and-cert test
        // concatenates.
        Run("openssl", "rsa -in key.pem -traditional -out traditional.pem");
        // A DER copy, which the public key tab is expected to show as the same PEM text as
        // cert.pem.
        Run("openssl", "x509 -in cert.pem -outform DER -out cert.cer");
        Run("puttygen", "traditional.pem -o key.ppk");
        // Writes ssh_key and ssh_key.pub; only the .pub line is used by the SSH tab test.
        Run("ssh-keygen", "-q -t ed25519 -N \"\" -f ssh_key");
    }

    static string Read(string name) { return File.ReadAllText(Path.Combine(Folder, name)); }

    /// <summary>
    /// UseShellExecute is false, so the program is found on PATH and started directly in Folder,
    /// where the relative output names land. Each call waits for the program to exit and asserts
    /// exit code 0.
    /// </summary>
    internal static void Run(string program, string arguments)
    {
        Process process = Process.Start(new ProcessStartInfo(program, arguments) { UseShellExecute = false, WorkingDirectory = Folder });
        process.WaitForExit();
        Assert.Equal(0, process.ExitCode);
    }

    /// <summary>The title of the message box that the action brings up, which is then closed.</summary>
    static string MessageOf(Action action)
    {
        string title = null;
        // The handler is registered before the action runs because the action does not return
        // while the message box is open. The box's Text is its title.
        OnModal(message => { title = message.Text; message.Close(); });
        action();
        return title;
    }

    /// <summary>Handles the next modal window (a dialog or a message box) once it is shown.</summary>
    internal static void OnModal(Action<Form> handle)
    {
        // A Windows Forms timer ticks on the UI thread, and a modal dialog's own message loop
        // keeps it ticking, so it can act while the test's call is blocked.
        Timer timer = new Timer { Interval = 100 };
        timer.Tick += (sender, e) =>
        {
            // The selector itself is shown modelessly, so only a dialog or message box matches.
            Form modal = Application.OpenForms.Cast<Form>().FirstOrDefault(form => form.Modal && form.Visible);
            if (modal == null) return;
            // Stopping before handle lets the handler register another OnModal for a follow-up
            // window without this timer firing again.
            timer.Stop();
            handle(modal);
        };
        timer.Start();
    }

    /// <summary>Runs the action with the test certificate in the current user's "My" store.</summary>
    static void InMyStore(Action<X509Certificate2> action)
    {
        X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
        // ReadWrite is needed for the Add and the later Remove.
        store.Open(OpenFlags.ReadWrite);
        // Loaded from cert.pem, so the stored certificate has no private key. The private key mode
        // test relies on this.
        X509Certificate2 certificate = new X509Certificate2(Path.Combine(Folder, "cert.pem"));
        store.Add(certificate);
        try
        {
            action(certificate);
        }
        finally
        {
            // Removal sits in finally so the certificate does not stay in the user's store when an
            // assertion fails.
            store.Remove(certificate);
            store.Close();
        }
    }

    [Fact]
    public void UserStoreOpensOnMyAndRestoresTheChosenCertificate()
    {
        InMyStore(certificate =>
        {
            using (Selector selector = new Selector())
            {
                // The label shows which account's stores are listed.
                Assert.Contains(Environment.UserName, selector.Get<Label>("currentUserLabel").Text);
                Assert.Contains(Subject, selector.Rows("userCertificatesList"));
                // A CertificateItem with store type 0 and the store name "My" as bytes. Setting it
                // must select the matching row and enable OK.
                selector.Choice = new CertificateItem(0, CertificateEncoding.ToBytes("My"), "", Subject);
                Assert.True(selector.Get<ListView>("userCertificatesList").Items.Cast<ListViewItem>().Single(row => row.Text == Subject).Selected);
                Assert.True(selector.Get<Button>("okButton").Enabled);
                // The chosen item's encoded bytes must parse back to the very certificate added to
                // the store.
                Assert.Equal(certificate.Thumbprint, new X509Certificate2(selector.Choice.GetEncoded()).Thumbprint);
            }
        });
    }

    [Fact]
    public void SystemStoreTabListsTheMachineStores()
    {
        using (Selector selector = new Selector())
        {
            // The tab is selected before its combo box is read.
            selector.Get<TabControl>("mainTabControl").SelectedTab = selector.Get<TabPage>("systemStoreTab");
            object[] stores = selector.Get<ComboBox>("systemStoreComboBox").Items.Cast<object>().ToArray();
            Assert.Contains("Root", stores);
            Assert.Contains("CA", stores);
        }
    }

    [Fact]
    public void PfxOpenAsksForThePasswordUntilTheFileOpensAndShowPasswordUnmasksIt()
    {
        using (Selector selector = new Selector())
        {
            // The first answer is refused, so the prompt must come back for the second.
            string[] passwords = { "wrong", "secret" };
            int asked = 0;
            Action<Form> answer = null;
            // Fills the prompt's single text box. While answers remain, it registers itself again
            // before confirming, because setting DialogResult closes this prompt and the selector
            // then shows the next one.
            answer = prompt =>
            {
                prompt.Controls.OfType<TextBox>().Single().Text = passwords[asked++];
                if (asked < passwords.Length) OnModal(answer);
                prompt.DialogResult = DialogResult.OK;
            };
            OnModal(dialog =>
            {
                // The file dialog's name box is the combo box still without text; it gets the PFX
                // path.
                dialog.Controls.OfType<ComboBox>().First(box => box.Text == "").Text = Pfx;
                OnModal(answer);
                dialog.Controls.OfType<Button>().First(button => button.Text == "Open").PerformClick();
            });
            // Returns only after the file dialog and both password prompts have been handled.
            selector.Click("pfxTab", "pfxOpenButton");
            // Two prompts prove the wrong password was asked for again rather than accepted.
            Assert.Equal(2, asked);
            Assert.Equal(new[] { Subject }, selector.Rows("pfxCertificatesList"));
            // The accepted password stays in the form's box.
            Assert.Equal("secret", selector.Get<TextBox>("pfxPasswordTextBox").Text);
            selector.Get<CheckBox>("showPasswordCheckBox").Checked = true;
            Assert.False(selector.Get<TextBox>("pfxPasswordTextBox").UseSystemPasswordChar);
        }
    }

    [Fact]
    public void RestoringAPfxEntryReopensAndSelectsItAndClearEmptiesTheSelection()
    {
        using (Selector selector = new Selector())
        {
            // Store type 2 with the PFX path as bytes and its password. Restoring it must open the
            // file on the PFX tab without any dialog.
            selector.Choice = new CertificateItem(2, CertificateEncoding.ToBytes(Pfx), "secret", Subject);
            Assert.Same(selector.Get<TabPage>("pfxTab"), selector.Get<TabControl>("mainTabControl").SelectedTab);
            Assert.Equal(Pfx, selector.Get<TextBox>("pfxPathTextBox").Text);
            Assert.Equal(new[] { Subject }, selector.Rows("pfxCertificatesList"));
            Assert.Equal(Subject, selector.Choice.GetSubject());
            Assert.True(selector.Get<Button>("okButton").Enabled);

            // Clear must empty both the choice and the list selection, and then disable itself.
            selector.Get<Button>("clearButton").PerformClick();
            Assert.Null(selector.Choice);
            Assert.Empty(selector.Get<ListView>("pfxCertificatesList").SelectedItems);
            Assert.False(selector.Get<Button>("clearButton").Enabled);
        }
    }

    [Fact]
    public void PrivateKeyModeListsOnlyEntriesWithAPrivateKey()
    {
        using (Selector selector = new Selector(true))
        {
            // Private key mode changes the title and removes the public key tab.
            Assert.Equal("Select a Private Key", selector.Text);
            Assert.DoesNotContain(selector.Get<TabPage>("publicKeyTab"), selector.Get<TabControl>("mainTabControl").TabPages.Cast<TabPage>());
            selector.Choice = new CertificateItem(2, CertificateEncoding.ToBytes(Pfx), "secret", Subject);
            // The PFX entry carries its key, so it still lists.
            Assert.Equal(new[] { Subject }, selector.Rows("pfxCertificatesList"));
        }
        InMyStore(certificate =>
        {
            using (Selector selector = new Selector(true))
            {
                // Reselecting My refills the list. The store copy was loaded from cert.pem without
                // a key, so the list stays empty.
                selector.Get<ComboBox>("userStoreComboBox").SelectedItem = "My";
                Assert.Empty(selector.Rows("userCertificatesList"));
            }
        });
    }

    [Fact]
    public void ChangingToAnUnknownUserShowsTheFailureAndKeepsTheUser()
    {
        using (Selector selector = new Selector())
        {
            string user = selector.Get<Label>("currentUserLabel").Text;
            string failure = null;
            OnModal(dialog =>
            {
                ((TextBox)dialog.Controls.Cast<Control>().First(control => control is TextBox)).Text = "no-such-user-here";
                // The failure message box appears after this dialog closes, so its handler is
                // queued before confirming.
                OnModal(message => { failure = message.Text; message.Close(); });
                dialog.DialogResult = DialogResult.OK;
            });
            selector.Get<Button>("changeUserButton").PerformClick();
            Assert.Equal("Failed User Change", failure);
            // A failed change keeps the earlier account on the label.
            Assert.Equal(user, selector.Get<Label>("currentUserLabel").Text);
        }
    }

    [Fact]
    public void RegexPatternMatchesWithItsModifiersAndReplaces()
    {
        // With modifier 2, ^b$ matches b on the second line; with modifier 3 it does not.
        Assert.True(new RegexPattern("^b$", 2).IsMatch("a\nb"));
        Assert.False(new RegexPattern("^b$", 3).IsMatch("a\nb"));
        // With modifier 5, the dot matches the newline and B matches b.
        Assert.True(new RegexPattern("a.B", 5).IsMatch("a\nb"));
        // Without modifiers, B does not match lowercase b.
        Assert.False(new RegexPattern("B").Matches("abc").HasMatches());
        // Every match is replaced, and $1 takes the first group: 1 becomes <1> and 22 becomes
        // <22>.
        Assert.Equal("x<1>y<22>", RegexPattern.Replace("x1y22", "(\\d+)", "<$1>"));
        // With no match, the input comes back unchanged.
        Assert.Equal("xyz", RegexPattern.Replace("xyz", "\\d", "-"));
    }

    [Fact]
    public void SafeFileWriterCreatesAppendsAndReportsErrorsAsIOException()
    {
        string path = Path.Combine(Folder, "written.txt");
        using (SafeFileWriter writer = new SafeFileWriter(path)) writer.Write("old");
        // Without the append flag the file is rewritten, so "old" is lost.
        using (SafeFileWriter writer = new SafeFileWriter(path)) writer.Write("first");
        using (SafeFileWriter writer = new SafeFileWriter(path, true))
        {
            writer.Write(" second");
            // A second appending writer on the open file throws IOException under the default
            // sharing.
            Assert.Throws<IOException>(() => new SafeFileWriter(path, true));
        }
        Assert.Equal("first second", File.ReadAllText(path));
        // With FileShare.ReadWrite given to both, two writers can hold the file at once.
        using (new SafeFileWriter(path, true, FileShare.ReadWrite)) using (new SafeFileWriter(path, true, FileShare.ReadWrite)) { }
        Exception error = Assert.Throws<IOException>(() => new SafeFileWriter(Path.Combine(Folder, "missing", "x.txt")));
        // The underlying failure stays available as the inner exception.
        Assert.IsType<DirectoryNotFoundException>(error.InnerException);
    }

    [Fact]
    public void PemTabShowsThePublicKeyOfAnEncryptedKeyAndRefusesAWrongPassword()
    {
        using (Selector selector = new Selector())
        {
            selector.Get<TextBox>("pemPathTextBox").Text = Path.Combine(Folder, "encrypted.pem");
            selector.Get<TextBox>("pemPasswordTextBox").Text = "pempass";
            selector.Click("pemTab", "pemOpenButton");
            Assert.Equal(Read("public.pem"), selector.Shown("pemKeyTextBox"));
            // An opened key reports store type 6.
            Assert.Equal(6, selector.Choice.GetStoreType());

            selector.Get<TextBox>("pemPasswordTextBox").Text = "wrong";
            // The same file with a wrong password shows a message box with this title.
            Assert.Equal("Error Opening File", MessageOf(() => selector.Click("pemTab", "pemOpenButton")));
        }
    }

    [Fact]
    public void PemFileWithACertificateShowsItBelowTheKey()
    {
        string path = Path.Combine(Folder, "key-and-cert.pem");
        // A traditional key followed by a certificate in one file.
        File.WriteAllText(path, Read("traditional.pem") + Read("cert.pem"));
        using (Selector selector = new Selector())
        {
            selector.Get<TextBox>("pemPathTextBox").Text = path;
            selector.Click("pemTab", "pemOpenButton");
            // The derived public key comes first, then an empty line, then the certificate
            // unchanged; the subject is taken from that certificate.
            Assert.Equal(Read("public.pem") + "\n" + Read("cert.pem"), selector.Shown("pemKeyTextBox"));
            Assert.Equal(Subject, selector.Choice.GetSubject());
        }
    }

    [Fact]
    public void PpkTabShowsThePublicKeyAndRefusesOtherFiles()
    {
        using (Selector selector = new Selector())
        {
            selector.Get<TextBox>("ppkPathTextBox").Text = Path.Combine(Folder, "key.ppk");
            selector.Click("ppkTab", "ppkOpenButton");
            Assert.Equal(Read("public.pem"), selector.Shown("ppkKeyTextBox"));

            // A PEM public key is refused by the PPK tab.
            selector.Get<TextBox>("ppkPathTextBox").Text = Path.Combine(Folder, "public.pem");
            Assert.Equal("Error Opening File", MessageOf(() => selector.Click("ppkTab", "ppkOpenButton")));
        }
    }

    [Fact]
    public void PublicKeyTabOpensACertificateAndParsesPastedData()
    {
        using (Selector selector = new Selector())
        {
            string path = Path.Combine(Folder, "cert.cer");
            selector.Get<TextBox>("publicKeyPathTextBox").Text = path;
            selector.Click("publicKeyTab", "publicKeyOpenButton");
            // Opening leaves the path in place and shows the DER certificate as PEM text.
            Assert.Equal(path, selector.Shown("publicKeyPathTextBox"));
            Assert.Equal(Read("cert.pem"), selector.Shown("publicKeyDataTextBox"));
            Assert.Equal(Subject, selector.Choice.GetSubject());

            // Paste marks the box modified, and this parses the text at once: a PEM public key
            // gives store type 9 and enables OK.
            selector.Paste("publicKeyDataTextBox", Read("public.pem"));
            Assert.Equal(9, selector.Choice.GetStoreType());
            Assert.True(selector.Get<Button>("okButton").Enabled);
            // Emptying the box clears the choice without any message.
            selector.Paste("publicKeyDataTextBox", "");
            Assert.Null(selector.Choice);
            // Text that parses as no key shows this message and disables OK.
            Assert.Equal("Error Parsing Public Key Data", MessageOf(() => selector.Paste("publicKeyDataTextBox", "no key here")));
            Assert.False(selector.Get<Button>("okButton").Enabled);
        }
    }

    [Fact]
    public void SshTabOpensAKeyFileAndParsesPastedKeys()
    {
        using (Selector selector = new Selector())
        {
            // The file's trailing newline is trimmed, to match what the box shows.
            string line = Read("ssh_key.pub").Trim();
            selector.Get<TextBox>("sshPathTextBox").Text = Path.Combine(Folder, "ssh_key.pub");
            selector.Click("sshPublicKeyTab", "sshOpenButton");
            Assert.Equal(line, selector.Shown("sshKeyDataTextBox"));

            selector.Paste("sshKeyDataTextBox", line);
            // A valid pasted SSH line gives store type 10.
            Assert.Equal(10, selector.Choice.GetStoreType());
            Assert.True(selector.Get<Button>("okButton").Enabled);
            selector.Paste("sshKeyDataTextBox", "");
            Assert.Null(selector.Choice);
            // The key type is readable, but the base64 body is too short to parse, so the error
            // message appears.
            Assert.Equal("Error Parsing SSH Public Key Data", MessageOf(() => selector.Paste("sshKeyDataTextBox", "ssh-rsa AAAAAAAA")));
            Assert.False(selector.Get<Button>("okButton").Enabled);
        }
    }
}
