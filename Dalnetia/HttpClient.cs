using System;

namespace Dalnetia
{
    /// <summary>
    /// Downloads files for the other parts (eBay's GetWebFile).
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class HttpClient
    {
        /// <summary>
        /// Saves what url answers under filePath; returns "OK", or the error's message when the
        /// download failed.
        /// </summary>
        public string DownloadFile(string url, string filePath)
        {
            try
            {
                using (var client = new WebClientEx() { Timeout = 60000 })
                {
                    client.DownloadFile(url, filePath);
                }
                return "OK";
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }
    }
}
