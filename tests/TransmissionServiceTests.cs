/*
 * Exercises the transmission service's polling job and its service wrapper on Mono against local
 * HTTP and SMTP listeners, an SFTP account and a recording processing module. Each test rewrites
 * the host's config file with Configure, pointing outbox, destination, polling interval and SMTP
 * settings at its own fixtures. It then runs ServiceClass.Process on a BackgroundWorker or starts
 * ServiceMain. WaitFor then polls until files leave the outbox, deliveries arrive, hooks are
 * recorded or an error appears in the captured Trace log. The tests share the config file,
 * RecordingModule.Calls, Trace listeners and a lock file in the temp folder, so parallel runs are
 * off and the constructor and Dispose reset this state around each test.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Configuration;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using PELLERIA.FACConsole.TransmissionService.CustomProcessModule.TS.Interfaces;
using PELLERIA.TransmissionService.BLL.TS;
using PELLERIA.TransmissionService.Windows.Service;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Configure names this type's assembly-qualified name in CustomProcessing. Each hook records its
/// name, the type name of param1 and param2 as text, for example "HTTPSPre Byte[] a.txt".
/// </summary>
public class RecordingModule : ICustomProcessing
{
    /// <summary>
    /// Static, so entries reach the tests whichever instance receives the hooks. It is locked
    /// because the hooks run on the worker thread.
    /// </summary>
    public static readonly List<string> Calls = new List<string>();
    void Add(string hook, object param1, object param2) { lock (Calls) Calls.Add(hook + " " + param1.GetType().Name + " " + param2); }
    public void PreProcessing(object param1, object param2) { Add("Pre", param1, param2); }
    public void PostProcessing(object param1, object param2) { Add("Post", param1, param2); }
    public void HTTPSPreProcessing(object param1, object param2) { Add("HTTPSPre", param1, param2); }
    public void HTTPSPostProcessing(object param1, object param2) { Add("HTTPSPost", param1, param2); }
    public void SFTPPreProcessing(object param1, object param2) { Add("SFTPPre", param1, param2); }
    public void SFTPPostProcessing(object param1, object param2) { Add("SFTPPost", param1, param2); }
    public void SSMTPPreProcessing(object param1, object param2) { Add("SSMTPPre", param1, param2); }
    public void SSMTPPostProcessing(object param1, object param2) { Add("SSMTPPost", param1, param2); }
}

public class TransmissionServiceTests : IDisposable
{
    class Service : ServiceMain
    {
        /// <summary>
        /// Exposes the protected service start and stop to the tests.
        /// </summary>
        public void Begin() { OnStart(new string[0]); }
        public void End() { OnStop(); }
    }

    /// <summary>Where the ServiceController stand-in finds the service's process id.</summary>
    static readonly string LockFile = Path.Combine(Path.GetTempPath(), "TransmissionService.lock");
    /// <summary>
    /// A fresh, unique outbox per test, since xUnit builds a new instance for each test.
    /// </summary>
    readonly string outbox = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
    readonly List<string> log = new List<string>();
    readonly TraceListener listener;

    public TransmissionServiceTests()
    {
        Directory.CreateDirectory(outbox);
        RecordingModule.Calls.Clear();
        listener = new LogListener(log);
        Trace.Listeners.Add(listener);
    }

    /// <summary>
    /// Undoes the constructor and deletes the lock file that some tests write; File.Delete does not
    /// throw when the file is absent.
    /// </summary>
    public void Dispose()
    {
        Trace.Listeners.Remove(listener);
        if (Directory.Exists(outbox)) Directory.Delete(outbox, true);
        File.Delete(LockFile);
    }

    class LogListener : TraceListener
    {
        readonly List<string> lines;
        public LogListener(List<string> lines) { this.lines = lines; }
        /// <summary>
        /// WriteLine is routed here, so each trace message is one entry. The lock matches the one
        /// WaitForError takes while reading.
        /// </summary>
        public override void Write(string message) { lock (lines) lines.Add(message); }
        public override void WriteLine(string message) { Write(message); }
    }

    /// <summary>Rewrites the test host's config file, as a service's App.config would hold it.</summary>
    internal static void Configure(string outbox, string destination, string interval = "1", int smtpPort = 25, bool ssl = false, string file = null)
    {
        // Edits the service exe's own config file when one is given, otherwise the test host's.
        Configuration config = ConfigurationManager.OpenMappedExeConfiguration(
            new ExeConfigurationFileMap { ExeConfigFilename = file ?? AppDomain.CurrentDomain.SetupInformation.ConfigurationFile }, ConfigurationUserLevel.None);
        // Key and value pairs, which is why the loop steps by two.
        string[] settings = { "OutboxFolder", outbox, "Destination", destination, "CustomProcessing", typeof(RecordingModule).AssemblyQualifiedName, "PollingInterval", interval };
        for (int i = 0; i < settings.Length; i += 2)
        {
            // Removing first leaves one value per key across repeated runs.
            config.AppSettings.Settings.Remove(settings[i]);
            config.AppSettings.Settings.Add(settings[i], settings[i + 1]);
        }
        SmtpSection smtp = (SmtpSection)config.GetSection("system.net/mailSettings/smtp");
        smtp.From = "service@localhost";
        smtp.Network.Host = "127.0.0.1";
        smtp.Network.Port = smtpPort;
        smtp.Network.EnableSsl = ssl;
        config.Save();
        // Mono's RefreshSection does nothing: drop the configuration it keeps, so it reads the file again.
        object system = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
        system.GetType().GetField("cfg", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(system, null);
    }

    /// <summary>
    /// Polls up to 300 times, 100 ms apart, which is about 30 seconds. The final assert turns a
    /// timeout into a test failure.
    /// </summary>
    internal static void WaitFor(Func<bool> condition)
    {
        for (int i = 0; i < 300 && !condition(); i++) Thread.Sleep(100);
        Assert.True(condition());
    }

    void WaitForError(string document)
    {
        // Matches a log line that starts with "Error" and names the document or exception.
        WaitFor(() => { lock (log) return log.Exists(line => line.StartsWith("Error") && line.Contains(document)); });
    }

    internal static int FreePort()
    {
        // Port 0 lets the system pick a free loopback port, which is read and then released. Tests
        // use it both to host a server and, left unopened, as a refused destination.
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    static string Serve(List<string> received)
    {
        string prefix = "http://127.0.0.1:" + FreePort() + "/";
        HttpListener http = new HttpListener();
        http.Prefixes.Add(prefix);
        http.Start();
        // The background thread keeps each request body and answers with an empty response. As a
        // background thread it does not keep the test process alive.
        new Thread(() =>
        {
            while (true)
            {
                HttpListenerContext context = http.GetContext();
                using (StreamReader reader = new StreamReader(context.Request.InputStream)) lock (received) received.Add(reader.ReadToEnd());
                context.Response.Close();
            }
        }) { IsBackground = true }.Start();
        return prefix;
    }

    /// <summary>Runs the job on its own worker; returns the worker and the completion slot.</summary>
    internal static RunWorkerCompletedEventArgs[] RunJob(out BackgroundWorker worker)
    {
        // A one-element array lets the completion handler publish its result to the caller.
        RunWorkerCompletedEventArgs[] done = new RunWorkerCompletedEventArgs[1];
        // Cancellation support is required for the CancelAsync calls that end each job.
        worker = new BackgroundWorker { WorkerSupportsCancellation = true };
        worker.DoWork += new ServiceClass().Process;
        worker.RunWorkerCompleted += (s, e) => done[0] = e;
        worker.RunWorkerAsync();
        return done;
    }

    [Fact]
    public void JobPostsEachDocumentRemovesItCallsTheHooksAndEndsWhenCancelled()
    {
        List<string> received = new List<string>();
        Configure(outbox, Serve(received));
        File.WriteAllText(Path.Combine(outbox, "a.txt"), "first document");
        File.WriteAllText(Path.Combine(outbox, "b.txt"), "second document");
        BackgroundWorker worker;
        RunWorkerCompletedEventArgs[] done = RunJob(out worker);

        // Four calls are the pre and post hooks for each of the two documents.
        WaitFor(() => Directory.GetFiles(outbox).Length == 0 && RecordingModule.Calls.Count == 4);
        Assert.Contains(received, body => body.Contains("filename=\"a.txt\"") && body.Contains("first document"));
        Assert.Contains(received, body => body.Contains("second document"));
        Assert.Contains("HTTPSPre Byte[] a.txt", RecordingModule.Calls);
        Assert.Contains("HTTPSPost Byte[] b.txt", RecordingModule.Calls);

        worker.CancelAsync();
        WaitFor(() => done[0] != null);
        // Cancelling makes the job finish with Cancelled set.
        Assert.True(done[0].Cancelled);
    }

    [Fact]
    public void RefusedDeliveryIsLoggedAndTheDocumentStays()
    {
        Configure(outbox, "http://127.0.0.1:" + FreePort() + "/");
        File.WriteAllText(Path.Combine(outbox, "a.txt"), "document");
        BackgroundWorker worker;
        RunWorkerCompletedEventArgs[] done = RunJob(out worker);

        // Nothing listens on that port, so the post is refused.
        WaitForError("a.txt");
        Assert.True(File.Exists(Path.Combine(outbox, "a.txt")));
        // No hooks are recorded for the refused document.
        Assert.Empty(RecordingModule.Calls);
        worker.CancelAsync();
        WaitFor(() => done[0] != null);
    }

    /// <summary>
    /// The service stops itself through ServiceController, which signals the process named in its
    /// lock file: a stand-in process shows that the signal was sent.
    /// </summary>
    static Process LockedService()
    {
        // sleep lives for 60 seconds unless signalled, so an earlier exit shows the service
        // stopped it. Its id goes into the lock file the service reads.
        Process process = Process.Start("sleep", "60");
        File.WriteAllText(LockFile, process.Id.ToString());
        return process;
    }

    [Fact]
    public void OnStartRunsTheJobAndOnStopCancelsItThenTheServiceStopsItself()
    {
        List<string> received = new List<string>();
        Configure(outbox, Serve(received));
        File.WriteAllText(Path.Combine(outbox, "a.txt"), "document");
        Process locked = LockedService();
        Service service = new Service();

        service.Begin();
        WaitFor(() => received.Count == 1 && !File.Exists(Path.Combine(outbox, "a.txt")));
        // The process must still run while the job is working.
        Assert.False(locked.HasExited);
        service.End();
        WaitFor(() => locked.HasExited);
    }

    [Fact]
    public void MissingOutboxEndsTheJobAndStopsTheServiceWithTheReasonLogged()
    {
        // The outbox folder does not exist.
        Configure(Path.Combine(outbox, "missing"), "http://127.0.0.1:1/");
        Process locked = LockedService();

        new Service().Begin();
        // The job ends by itself and the service then stops, with no call to End.
        WaitFor(() => locked.HasExited);
        WaitForError("DirectoryNotFoundException");
    }

    static bool MonoServiceRuns(string pid)
    {
        // Reads the process's command line from /proc; an empty id counts as not running.
        string commandLine = "/proc/" + pid + "/cmdline";
        return pid.Length > 0 && File.Exists(commandLine) && File.ReadAllText(commandLine).Contains("mono-service");
    }

    /// <summary>Mono's Install and Uninstall do nothing: its installutil raises the events around them itself.</summary>
    class Installing : ProjectInstaller
    {
        /// <summary>
        /// Raises the before and after events around the action, sharing one state table as an
        /// installer run would.
        /// </summary>
        public void Run(bool install)
        {
            Hashtable state = new Hashtable();
            if (install) { OnBeforeInstall(state); Install(state); OnAfterInstall(state); }
            else { OnBeforeUninstall(state); Uninstall(state); OnAfterUninstall(state); }
        }
    }

    /// <summary>The service exe's ServiceController starts mono-service on install and stops it on uninstall.</summary>
    [Fact]
    public void InstallStartsTheServiceAndUninstallStopsIt()
    {
        // Written to the service exe's own config file.
        Configure(outbox, "http://127.0.0.1:1/", "60", file: typeof(ServiceMain).Assembly.Location + ".config");
        // Starts empty so the finally block does nothing if no lock file ever appeared.
        string pid = "";
        try
        {
            new Installing().Run(true);
            // The assignment inside the condition keeps the last id read for the uninstall check
            // and the cleanup.
            WaitFor(() => MonoServiceRuns(pid = File.Exists(LockFile) ? File.ReadAllText(LockFile).Trim() : ""));
            new Installing().Run(false);
            WaitFor(() => !MonoServiceRuns(pid));
        }
        finally
        {
            // Kills a service left running after a failure.
            if (MonoServiceRuns(pid)) Process.Start("kill", "-KILL " + pid).WaitForExit();
        }
    }

    [Fact]
    public void StartFailureIsLoggedAndFailsTheStart()
    {
        // A polling interval that is not a number.
        Configure(outbox, "http://127.0.0.1:1/", "soon");

        // The start fails with the parsing exception, which is also logged.
        Assert.Throws<FormatException>(() => new Service().Begin());
        Assert.Contains(log, line => line.StartsWith("Error") && line.Contains("Unable to start the service") && line.Contains("FormatException"));
    }

    /// <summary>A plain SMTP listener on 127.0.0.1 that keeps each mail's data; it offers no STARTTLS.</summary>
    static int SmtpServer(List<string> received)
    {
        TcpListener server = new TcpListener(IPAddress.Loopback, 0);
        server.Start();
        new Thread(() =>
        {
            while (true)
                using (TcpClient client = server.AcceptTcpClient())
                {
                    StreamReader reader = new StreamReader(client.GetStream());
                    StreamWriter writer = new StreamWriter(client.GetStream()) { AutoFlush = true, NewLine = "\r\n" };
                    // Greeting line sent before the client's first command.
                    writer.WriteLine("220 localhost");
                    string line, data = null;
                    while ((line = reader.ReadLine()) != null && !line.StartsWith("QUIT"))
                    {
                        if (data == null)
                        {
                            // Outside a message, every command gets 250, except DATA, which gets
                            // 354 and starts collecting text.
                            data = line.StartsWith("DATA") ? "" : null;
                            writer.WriteLine(data == null ? "250 OK" : "354 Go ahead");
                        }
                        else if (line == ".")
                        {
                            lock (received) received.Add(data);
                            data = null;
                            writer.WriteLine("250 OK");
                        }
                        else data += line + "\n";
                    }
                    writer.WriteLine("221 Bye");
                }
        }) { IsBackground = true }.Start();
        return ((IPEndPoint)server.LocalEndpoint).Port;
    }

    [Fact]
    public void MailCarriesTheDocumentAsAnAttachment()
    {
        List<string> received = new List<string>();
        Configure(outbox, "mailto:archive@localhost", smtpPort: SmtpServer(received));
        File.WriteAllText(Path.Combine(outbox, "a.txt"), "mailed document");
        BackgroundWorker worker;
        RunWorkerCompletedEventArgs[] done = RunJob(out worker);

        // One document gives one pre and one post hook.
        WaitFor(() => Directory.GetFiles(outbox).Length == 0 && RecordingModule.Calls.Count == 2);
        worker.CancelAsync();
        string mail = Assert.Single(received);
        Assert.Contains("Subject: a.txt", mail);
        Assert.Contains("archive@localhost", mail);
        Assert.Contains("name=a.txt", mail);
        Assert.Contains(Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes("mailed document")), mail);
        // Plain SMTP calls the generic hooks, with param2 printed as the MailMessage type name.
        Assert.Equal(new[] { "Pre SmtpClient System.Net.Mail.MailMessage", "Post SmtpClient System.Net.Mail.MailMessage" }, RecordingModule.Calls);
        WaitFor(() => done[0] != null);
    }

    [Fact]
    public void SecureMailToAPlainServerIsLoggedAndTheDocumentStays()
    {
        List<string> received = new List<string>();
        // SSL is requested from a server that offers no STARTTLS.
        Configure(outbox, "mailto:archive@localhost", smtpPort: SmtpServer(received), ssl: true);
        File.WriteAllText(Path.Combine(outbox, "a.txt"), "document");
        BackgroundWorker worker;
        RunWorkerCompletedEventArgs[] done = RunJob(out worker);

        WaitForError("a.txt");
        worker.CancelAsync();
        Assert.True(File.Exists(Path.Combine(outbox, "a.txt")));
        Assert.Empty(received);
        // Only the secure pre hook runs before sending fails; no post hook follows.
        Assert.Equal(new[] { "SSMTPPre SmtpClient System.Net.Mail.MailMessage" }, RecordingModule.Calls);
        WaitFor(() => done[0] != null);
    }

    /// <summary>build.sh starts sshd on 127.0.0.1 and hands its test account on in SFTP_DESTINATION.</summary>
    [Fact]
    public void SftpUploadsTheDocumentIntoTheFolder()
    {
        string destination = Environment.GetEnvironmentVariable("SFTP_DESTINATION");
        Assert.NotNull(destination);
        string name = Guid.NewGuid().ToString("N") + ".txt";
        // The upload lands in the URI's path on the same machine, so the test reads it straight
        // from the local file system.
        string remotePath = new Uri(destination).AbsolutePath + "/" + name;
        Configure(outbox, destination);
        File.WriteAllText(Path.Combine(outbox, name), "uploaded document");
        BackgroundWorker worker;
        RunWorkerCompletedEventArgs[] done = RunJob(out worker);

        WaitFor(() => Directory.GetFiles(outbox).Length == 0 && RecordingModule.Calls.Count == 2);
        worker.CancelAsync();
        Assert.Equal("uploaded document", File.ReadAllText(remotePath));
        // The SFTP hooks receive the client and the full remote path.
        Assert.Equal(new[] { "SFTPPre SftpClient " + remotePath, "SFTPPost SftpClient " + remotePath }, RecordingModule.Calls);
        File.Delete(remotePath);
        WaitFor(() => done[0] != null);
    }
}
