using System.Configuration;
using TemplateEditor;
using Xunit;

namespace Backend.Tests
{
    public class TemplateEditorTests : IClassFixture<StandInFixture>
    {
        private readonly StandInFixture standIn;

        public TemplateEditorTests(StandInFixture standIn)
        {
            this.standIn = standIn;
        }

        [Fact]
        public void Open_types_the_title_and_RetString_returns_the_template()
        {
            // The host's setting TemplateEditorUrl, pointed at the stand-in's page
            var settings = (ApplicationSettingsBase)typeof(TemplateEdit).Assembly.GetType("TemplateEditor.Properties.Settings").GetProperty("Default").GetValue(null);
            // The Settings object is reached through its static Default property, and the change
            // holds for the whole test process.
            settings["TemplateEditorUrl"] = standIn.Url("templates/template-editor.php");
            var t = new TemplateEdit { ebayuser = "schuh & mehr", hyrekauser = "Eva B.", title = "Wanderschuh 42" };
            Assert.True(t.Open());
            // ebayuser and hyrekauser come back as data-ident and data-user, and the title as the
            // h1 text, with the ampersand left unescaped.
            Assert.Equal("<div class=\"template\" data-ident=\"schuh & mehr\" data-user=\"Eva B.\"><h1>Wanderschuh 42</h1></div>", t.RetString());
            // Without a title nothing is typed: the result is empty and the browser is closed.
            var drivers = System.Diagnostics.Process.GetProcessesByName("chromedriver").Length;
            var untitled = new TemplateEdit { ebayuser = "schuh & mehr", hyrekauser = "Eva B." };
            // Open reports success even when there is no title.
            Assert.True(untitled.Open());
            Assert.Equal("", untitled.RetString());
            Assert.Equal(drivers, System.Diagnostics.Process.GetProcessesByName("chromedriver").Length);
        }
    }
}
