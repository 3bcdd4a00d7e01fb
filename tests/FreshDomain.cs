using System;

namespace Backend.Tests
{
    /// <summary>
    /// Runs a test that reads the host's settings in a new AppDomain: once Mono's System.Web has been used in a
    /// domain (HttpUtility, by the parts), it takes the settings over and the configuration file is no longer read.
    /// </summary>
    public static class FreshDomain
    {
        public static void Run(CrossAppDomainDelegate body, string configurationFile = null, string data = null)
        {
            var setup = new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = configurationFile ?? AppDomain.CurrentDomain.SetupInformation.ConfigurationFile };
            var domain = AppDomain.CreateDomain("test", null, setup);
            domain.SetData("data", data);
            try
            {
                domain.DoCallBack(body);
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        /// <summary>The data handed to the test's domain.</summary>
        public static string Data => (string)AppDomain.CurrentDomain.GetData("data");
    }
}
