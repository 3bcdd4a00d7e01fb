/*
 * Opens a template editor page in a Chrome app window through Selenium, types in the title and
 * waits until the page puts text into its Output element. COM callers set the three name
 * properties, call Open, then read that text with RetString.
 */
using OpenQA.Selenium;
using OpenQA.Selenium.Chrome;
using System;

namespace TemplateEditor
{
    [System.Runtime.InteropServices.ComVisible(true)]

    [System.Runtime.InteropServices.GuidAttribute("E5A77766-124D-46FF-B969-557673F8E123")]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [System.Runtime.InteropServices.ComSourceInterfaces(typeof(ITemplateEdit_Events))]
    public class TemplateEdit : ITemplateEdit
    {

        public string ebayuser { get; set; }

        public string title { get; set; }

        public string hyrekauser { set; get; }

        private string _retString;
        public TemplateEdit() { }

        public string RetString()
        {
            return this._retString;
        }

        public bool Open()
        {
            var chromeOptions = new ChromeOptions();
            // The editor's address comes from the setting TemplateEditorUrl. Escaping keeps spaces
            // or '&' in either name from breaking the query string; a null name is sent as an empty
            // value.
            chromeOptions.AddArgument("--app=" + Properties.Settings.Default.TemplateEditorUrl + "?ident=" + Uri.EscapeDataString(this.ebayuser ?? "") + "&user=" + Uri.EscapeDataString(this.hyrekauser ?? ""));
            chromeOptions.AddArgument("--window-size=1620,780");

            var chromeService = ChromeDriverService.CreateDefaultService();
            // Hides the driver's console window and its startup diagnostics.
            chromeService.SuppressInitialDiagnosticInformation = true;
            chromeService.HideCommandPromptWindow = true;

            IWebDriver driver = new ChromeDriver(chromeService, chromeOptions);

            IWebElement outputdiv = null;

            try
            {
                // The page's Artikelname field receives the title before the wait begins.
                driver.FindElement(By.Name("Artikelname")).SendKeys(this.title);

                // Checks once a second until Output holds non-empty text; a missing element is
                // looked up again at once.
                while (true)
                {

                    try
                    {
                        outputdiv = driver.FindElement(By.Id("Output"));
                        if (outputdiv != null && outputdiv.Text != "") break;
                        System.Threading.Thread.Sleep(1000);
                    }
                    catch (NoSuchElementException)
                    {
                    }
                }


            }
            catch (Exception)
            {
                // Any other exception, also a missing title field or title, ends the wait.
                this._retString = "";
            }

            try
            {
                // outputdiv is null when the wait ended before Output was found; otherwise its
                // text is read again, and an exception here also yields an empty result.
                if (outputdiv != null)
                {
                    this._retString = outputdiv.Text;
                }
                else
                {
                    this._retString = "";
                }

            }
            catch
            {

                this._retString = "";
            }

            // Shuts down the browser and driver once the result is stored.
            driver.Quit();


            // Whenever Open returns, it returns true; only an empty RetString shows that no text
            // was captured.
            return true;




        }
    }
}
