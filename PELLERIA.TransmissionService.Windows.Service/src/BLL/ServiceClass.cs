using System;
using System.ComponentModel;
using System.Configuration;
using System.IO;
using System.Net;
using System.Net.Mail;
using System.Threading;
using Microsoft.Practices.EnterpriseLibrary.Logging;
using PELLERIA.FACConsole.TransmissionService.CustomProcessModule.TS.Interfaces;
using Renci.SshNet;

namespace PELLERIA.TransmissionService.BLL.TS
{
    /// <summary>
    /// The service's job: every pass sends each document of the outbox to the destination, through
    /// the configured custom processing module's hooks, and deletes it once sent.
    /// </summary>
    public class ServiceClass
    {
        private readonly string _outboxFolder;
        private readonly string _destination;
        private readonly ICustomProcessing _customProcessing;
        private readonly int _pollingInterval;

        /// <summary>
        /// Reads the settings from appSettings; a missing or bad one throws, which fails the start.
        /// </summary>
        public ServiceClass()
        {
            _outboxFolder = Setting("OutboxFolder");
            _destination = Setting("Destination");
            _customProcessing = (ICustomProcessing)Activator.CreateInstance(Type.GetType(Setting("CustomProcessing"), true));
            _pollingInterval = int.Parse(Setting("PollingInterval"));
        }

        private static string Setting(string name)
        {
            string value = ConfigurationManager.AppSettings[name];
            if (String.IsNullOrEmpty(value))
                throw new ConfigurationErrorsException("The setting " + name + " is missing.");
            return value;
        }

        /// <summary>
        /// Runs on the service's BackgroundWorker until it is cancelled. A failed delivery is logged
        /// and its document stays for the next pass; any other failure ends the job.
        /// </summary>
        public void Process(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = (BackgroundWorker)sender;
            while (!worker.CancellationPending)
            {
                foreach (string document in Directory.GetFiles(_outboxFolder))
                {
                    if (worker.CancellationPending)
                        break;
                    try
                    {
                        Transmit(document);
                        File.Delete(document);
                    }
                    catch (Exception ex)
                    {
                        Logger.Write("Unable to transmit " + document + ":\n\n" + ex.ToString(), "Error");
                    }
                }
                for (int waited = 0; waited < _pollingInterval * 10 && !worker.CancellationPending; waited++)
                    Thread.Sleep(100);
            }
            e.Cancel = true;
        }

        /// <summary>
        /// Sends one document by the kind of delivery that the destination names: mailto: (SMTP,
        /// secure when the mail settings enable SSL), sftp:// or else HTTP(S), each through the
        /// module's hook pair for it.
        /// </summary>
        private void Transmit(string document)
        {
            string transmissionID = Path.GetFileName(document);
            if (_destination.StartsWith("mailto:", StringComparison.OrdinalIgnoreCase))
            {
                using (SmtpClient client = new SmtpClient())
                using (MailMessage message = new MailMessage())
                {
                    message.To.Add(_destination.Substring("mailto:".Length));
                    message.Subject = transmissionID;
                    // Mono sends no mail with attachments and a null body.
                    message.Body = "";
                    message.Attachments.Add(new Attachment(document));
                    bool secure = client.EnableSsl;
                    if (secure) _customProcessing.SSMTPPreProcessing(client, message);
                    else _customProcessing.PreProcessing(client, message);
                    client.Send(message);
                    if (secure) _customProcessing.SSMTPPostProcessing(client, message);
                    else _customProcessing.PostProcessing(client, message);
                }
            }
            else if (_destination.StartsWith("sftp:", StringComparison.OrdinalIgnoreCase))
            {
                Uri destination = new Uri(_destination);
                string[] user = destination.UserInfo.Split(new char[] { ':' }, 2);
                using (SftpClient client = new SftpClient(destination.Host, destination.Port > 0 ? destination.Port : 22,
                    Uri.UnescapeDataString(user[0]), Uri.UnescapeDataString(user[1])))
                {
                    client.Connect();
                    string remotePath = Uri.UnescapeDataString(destination.AbsolutePath).TrimEnd('/') + "/" + transmissionID;
                    _customProcessing.SFTPPreProcessing(client, remotePath);
                    using (FileStream stream = File.OpenRead(document))
                        client.UploadFile(stream, remotePath);
                    _customProcessing.SFTPPostProcessing(client, remotePath);
                }
            }
            else
            {
                using (WebClient client = new WebClient())
                {
                    byte[] response = client.UploadFile(_destination, document);
                    _customProcessing.HTTPSPreProcessing(response, transmissionID);
                    _customProcessing.HTTPSPostProcessing(response, transmissionID);
                }
            }
        }
    }
}
