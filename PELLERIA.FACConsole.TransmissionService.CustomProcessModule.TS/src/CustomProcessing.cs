/*
 * Gives the custom processing hooks empty bodies, so each pre- and post-processing call, whether
 * general, SFTP, SSMTP or HTTPS, returns at once and leaves its arguments untouched. A private
 * helper checks an integer against a fixed set of six values.
 */
using Interfaces = PELLERIA.FACConsole.TransmissionService.CustomProcessModule.TS.Interfaces;

namespace PELLERIA.FACConsole.TransmissionService.CustomProcessModule.TS
{
    public class CustomProcessing : Interfaces.ICustomProcessing
    {
        public CustomProcessing()
		{
		}

        public void PreProcessing(object emailServer, object param2)
        {
        }
        public void PostProcessing(object param1, object param2)
        {    
        }

        public void SFTPPreProcessing(object param1, object param2)
        {
        }

        public void SFTPPostProcessing(object param1, object param2)
        {
        }

        public void SSMTPPreProcessing(object param1, object param2)
        {
        }

        public void SSMTPPostProcessing(object param1, object param2)
        {
        }

        public void HTTPSPreProcessing(object response, object transmissionID)
        {
        }

        public void HTTPSPostProcessing(object responseObj, object transmissionID)
        {
           
        }
        
		/// <summary>
		/// True only for the six listed cases; every other value, zero and negatives included,
		/// reaches the default branch and gives false.
		/// </summary>
		private bool IsRecognizedStatusCode(int status) {
			
				switch (status)
				{
					case 7:
					case 8:
					case 24:
					case 27:
					case 53:
					case 62:
								return true;

					default:
						return false;
				}		
			}

	}

}
