/*
 * Declares eight void hooks, a pre- and post-processing pair for the general case and for HTTPS,
 * SFTP and SSMTP; every hook takes two untyped objects, leaving any typing of them to
 * implementers.
 */
using System;

namespace PELLERIA.FACConsole.TransmissionService.CustomProcessModule.TS.Interfaces
{
    public interface ICustomProcessing
    {
        void PreProcessing(Object param1, Object param2);
        void PostProcessing(Object param1, Object param2);
        void HTTPSPreProcessing(Object param1, Object param2);
        void HTTPSPostProcessing(Object param1, Object param2);
        void SFTPPreProcessing(Object param1, Object param2);
        void SFTPPostProcessing(Object param1, Object param2);
        void SSMTPPreProcessing(Object param1, Object param2); 
        void SSMTPPostProcessing(Object param1, Object param2);
    }
}
