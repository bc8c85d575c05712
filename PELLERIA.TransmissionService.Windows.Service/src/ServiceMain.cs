/*
 * Runs the service's work on a background thread. OnStart lowers the process to Idle priority and
 * hands ServiceClass.Process to a BackgroundWorker as its work handler. OnStop only asks that
 * worker to cancel. When the work ends, WorkerCompleted asks the service control manager to stop
 * this service, which in turn calls OnStop.
 */
using System;
using System.ServiceProcess;
using System.ComponentModel;
using System.Diagnostics;
using Microsoft.Practices.EnterpriseLibrary.Logging;
using PELLERIA.TransmissionService.BLL.TS;

namespace PELLERIA.TransmissionService.Windows.Service
{
    public class ServiceMain : ServiceBase
    {
        #region Private Fields

        private ServiceController _serviceController;
        private ServiceClass _serviceClass = null;
        private BackgroundWorker _backgroundWorker = null;
        private IContainer components = null;
        #endregion
        #region Initialization

        public ServiceMain()
        {
            InitializeComponent();
        }

        #endregion
        #region ServiceBase Methods
        
        protected override void OnStart(string[] args)
        {
            try
            {
                Process currentProcess = Process.GetCurrentProcess();
                // At Idle priority the process runs only when no higher-priority work wants the
                // CPU.
                currentProcess.PriorityClass = ProcessPriorityClass.Idle;

                _serviceClass = new ServiceClass();

                _backgroundWorker = new BackgroundWorker();
                _backgroundWorker.WorkerSupportsCancellation = true;
                // CancelAsync in OnStop only sets CancellationPending, so Process ends early only
                // if it checks that flag.
                _backgroundWorker.DoWork += new DoWorkEventHandler(_serviceClass.Process);
                // An exception thrown by Process is caught by the worker and handed to
                // WorkerCompleted in eventArgs.Error, instead of ending the process.
                _backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(WorkerCompleted);
                _backgroundWorker.RunWorkerAsync();
            }
            catch (Exception ex)
            {
                Logger.Write("Unable to start the service for the following reason:\n\n" + ex.ToString(), "Error");
                // Cancels a worker that had already started before the failure. The rethrow below
                // then lets ServiceBase report the start as failed.
                OnStop();

                _serviceClass = null;
                _backgroundWorker = null;
                throw;
            }
        }

        protected override void OnStop()
        {
            try
            {
                // The IsBusy check skips the cancel request when the worker has already finished.
                try { if (_backgroundWorker != null)if(_backgroundWorker.IsBusy)_backgroundWorker.CancelAsync(); }
                catch (Exception ex) { Logger.Write("An error occured while stopping the service:\n\n" + ex.ToString(), "Error"); }
            }
            finally
            {
                // Runs even if the cancel request threw. Clearing the fields does not stop a
                // worker that is still running.
                _serviceClass = null;
                _backgroundWorker = null;
            }
        }
        /// <summary>
        /// Runs when the job ends for any reason, including cancellation or an exception, and stops
        /// the service; an exception that ended it is logged first.
        /// </summary>
        private void WorkerCompleted(object obj, RunWorkerCompletedEventArgs eventArgs)
        {
        if (eventArgs.Error != null)
            Logger.Write("The service stopped for the following reason:\n\n" + eventArgs.Error.ToString(), "Error");
        // The controller is created without a name in InitializeComponent, so it gets this
        // service's name here, just before use.
        _serviceController.ServiceName = ServiceName;
        _serviceController.Stop();
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            _serviceController = new ServiceController();
            ServiceName = "TransmissionService";
        }
    }
}
