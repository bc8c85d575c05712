// Stand-in for System.ServiceProcess.ServiceController, whose Mono build throws
// NotImplementedException on Linux. Compiled into the service exe, where it wins over the
// framework's class. A service here is a mono-service process whose pid stands in the lock file
// named after the service: Start launches mono-service on this assembly with that lock file, Stop
// sends the process SIGTERM, which mono-service turns into OnStop.
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace System.ServiceProcess
{
    public class ServiceController : System.ComponentModel.Component
    {
        public ServiceController()
        {
        }

        public ServiceController(string name)
        {
            ServiceName = name;
        }

        public string ServiceName { get; set; }

        private string LockFile
        {
            get { return Path.Combine(Path.GetTempPath(), ServiceName + ".lock"); }
        }

        public void Start()
        {
            Run("mono-service", "-l:" + LockFile + " \"" + Assembly.GetExecutingAssembly().Location + "\"");
        }

        public void Stop()
        {
            string pid = File.Exists(LockFile) ? File.ReadAllText(LockFile).Trim() : "";
            if (pid.Length == 0 || Run("kill", "-TERM " + pid) != 0)
                throw new InvalidOperationException("Service " + ServiceName + " was not found running.");
        }

        private static int Run(string fileName, string arguments)
        {
            ProcessStartInfo info = new ProcessStartInfo(fileName, arguments);
            info.UseShellExecute = false;
            info.RedirectStandardError = true;
            using (Process process = Process.Start(info))
            {
                process.WaitForExit();
                return process.ExitCode;
            }
        }
    }
}
