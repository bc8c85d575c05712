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
        public Selector(bool privateKeyOnly = false) : base(privateKeyOnly) { Show(); }
        public CertificateItem Choice { get { return GetSelectedCertificate(); } set { SetSelectedCertificate(value); } }
        public T Get<T>(string field) { return (T)typeof(CertificateSelectorForm).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(this); }
        public string[] Rows(string list) { return Get<ListView>(list).Items.Cast<ListViewItem>().Select(row => row.Text).ToArray(); }
    }

    /// <summary>Made once with openssl: a certificate, its key and a PFX holding both.</summary>
    internal static readonly string Folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
    const string Subject = "CN=Selector Test";
    static readonly string Pfx = Path.Combine(Folder, "test.pfx");

    static CertificateSelectorTests()
    {
        Run("openssl", "req -x509 -newkey rsa:2048 -nodes -keyout key.pem -out cert.pem -days 30 -subj \"/CN=Selector Test\"");
        Run("openssl", "pkcs12 -export -legacy -in cert.pem -inkey key.pem -out test.pfx -passout pass:secret");
    }

    internal static void Run(string program, string arguments)
    {
        Process process = Process.Start(new ProcessStartInfo(program, arguments) { UseShellExecute = false, WorkingDirectory = Folder });
        process.WaitForExit();
        Assert.Equal(0, process.ExitCode);
    }

    /// <summary>Handles the next modal window (a dialog or a message box) once it is shown.</summary>
    internal static void OnModal(Action<Form> handle)
    {
        Timer timer = new Timer { Interval = 100 };
        timer.Tick += (sender, e) =>
        {
            Form modal = Application.OpenForms.Cast<Form>().FirstOrDefault(form => form.Modal && form.Visible);
            if (modal == null) return;
            timer.Stop();
            handle(modal);
        };
        timer.Start();
    }

    [Fact]
    public void UserStoreListsTheCertificatesOfTheChosenStore()
    {
        X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
        store.Open(OpenFlags.ReadWrite);
        X509Certificate2 certificate = new X509Certificate2(Path.Combine(Folder, "cert.pem"));
        store.Add(certificate);
        try
        {
            using (Selector selector = new Selector())
            {
                Assert.Contains(Environment.UserName, selector.Get<Label>("currentUserLabel").Text);
                selector.Get<ComboBox>("userStoreComboBox").SelectedItem = "My";
                Assert.Contains(Subject, selector.Rows("userCertificatesList"));
                Assert.True(selector.Get<ListView>("userCertificatesList").Items[0].Selected);
                Assert.True(selector.Get<Button>("okButton").Enabled);
                Assert.Equal(certificate.Thumbprint, new X509Certificate2(selector.Choice.K()).Thumbprint);
            }
        }
        finally
        {
            store.Remove(certificate);
            store.Close();
        }
    }

    [Fact]
    public void SystemStoreTabListsTheMachineStores()
    {
        using (Selector selector = new Selector())
        {
            selector.Get<TabControl>("mainTabControl").SelectedTab = selector.Get<TabPage>("systemStoreTab");
            object[] stores = selector.Get<ComboBox>("systemStoreComboBox").Items.Cast<object>().ToArray();
            Assert.Contains("Root", stores);
            Assert.Contains("CA", stores);
        }
    }

    [Fact]
    public void PfxOpenAsksForThePasswordUntilTheFileOpens()
    {
        using (Selector selector = new Selector())
        {
            string[] passwords = { "wrong", "secret" };
            int asked = 0;
            Action<Form> answer = null;
            answer = prompt =>
            {
                prompt.Controls.OfType<TextBox>().Single().Text = passwords[asked++];
                if (asked < passwords.Length) OnModal(answer);
                prompt.DialogResult = DialogResult.OK;
            };
            OnModal(dialog =>
            {
                dialog.Controls.OfType<ComboBox>().First(box => box.Text == "").Text = Pfx;
                OnModal(answer);
                dialog.Controls.OfType<Button>().First(button => button.Text == "Open").PerformClick();
            });
            selector.Get<TabControl>("mainTabControl").SelectedTab = selector.Get<TabPage>("pfxTab");
            selector.Get<Button>("pfxOpenButton").PerformClick();
            Assert.Equal(2, asked);
            Assert.Equal(new[] { Subject }, selector.Rows("pfxCertificatesList"));
            Assert.Equal("secret", selector.Get<TextBox>("pfxPasswordTextBox").Text);
        }
    }

    [Fact]
    public void RestoringAPfxEntryReopensAndSelectsItAndClearEmptiesTheSelection()
    {
        using (Selector selector = new Selector())
        {
            selector.Choice = new CertificateItem(2, CertificateEncoding.wp(Pfx), "secret", Subject);
            Assert.Same(selector.Get<TabPage>("pfxTab"), selector.Get<TabControl>("mainTabControl").SelectedTab);
            Assert.Equal(Pfx, selector.Get<TextBox>("pfxPathTextBox").Text);
            Assert.Equal(new[] { Subject }, selector.Rows("pfxCertificatesList"));
            Assert.Equal(Subject, selector.Choice.cj());
            Assert.True(selector.Get<Button>("okButton").Enabled);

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
            Assert.Equal("Select a Private Key", selector.Text);
            Assert.DoesNotContain(selector.Get<TabPage>("publicKeyTab"), selector.Get<TabControl>("mainTabControl").TabPages.Cast<TabPage>());
            selector.Choice = new CertificateItem(2, CertificateEncoding.wp(Pfx), "secret", Subject);
            Assert.Equal(new[] { Subject }, selector.Rows("pfxCertificatesList"));
        }
        X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
        store.Open(OpenFlags.ReadWrite);
        X509Certificate2 certificate = new X509Certificate2(Path.Combine(Folder, "cert.pem"));
        store.Add(certificate);
        try
        {
            using (Selector selector = new Selector(true))
            {
                selector.Get<ComboBox>("userStoreComboBox").SelectedItem = "My";
                Assert.Empty(selector.Rows("userCertificatesList"));
            }
        }
        finally
        {
            store.Remove(certificate);
            store.Close();
        }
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
                OnModal(message => { failure = message.Text; message.Close(); });
                dialog.DialogResult = DialogResult.OK;
            });
            selector.Get<Button>("changeUserButton").PerformClick();
            Assert.Equal("Failed User Change", failure);
            Assert.Equal(user, selector.Get<Label>("currentUserLabel").Text);
        }
    }

    [Fact]
    public void RegexPatternMatchesWithItsModifiersAndReplaces()
    {
        Assert.True(new RegexPattern("^b$", 2).IsMatch("a\nb"));
        Assert.False(new RegexPattern("^b$", 3).IsMatch("a\nb"));
        Assert.True(new RegexPattern("a.B", 5).IsMatch("a\nb"));
        Assert.False(new RegexPattern("B").Matches("abc").u());
        Assert.Equal("x<1>y<22>", RegexPattern.Replace("x1y22", "(\\d+)", "<$1>"));
        Assert.Equal("xyz", RegexPattern.Replace("xyz", "\\d", "-"));
    }

    [Fact]
    public void SafeFileWriterCreatesAppendsAndReportsErrorsAsIOException()
    {
        string path = Path.Combine(Folder, "written.txt");
        using (SafeFileWriter writer = new SafeFileWriter(path)) writer.Write("old");
        using (SafeFileWriter writer = new SafeFileWriter(path)) writer.Write("first");
        using (SafeFileWriter writer = new SafeFileWriter(path, true))
        {
            writer.Write(" second");
            Assert.Throws<IOException>(() => new SafeFileWriter(path, true));
        }
        Assert.Equal("first second", File.ReadAllText(path));
        using (new SafeFileWriter(path, true, FileShare.ReadWrite)) using (new SafeFileWriter(path, true, FileShare.ReadWrite)) { }
        Exception error = Assert.Throws<IOException>(() => new SafeFileWriter(Path.Combine(Folder, "missing", "x.txt")));
        Assert.IsType<DirectoryNotFoundException>(error.InnerException);
    }
}
