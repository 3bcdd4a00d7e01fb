// The host's part for TemplateEditor: open the editor with a title, read back what it made.
LoadAssembly(Environment.GetEnvironmentVariable("ROOT") + "/TemplateEditor/bin/Debug/net48/TemplateEditor.dll");
using TemplateEditor;
var t = new TemplateEdit();
t.ebayuser = "schuh & mehr";
t.hyrekauser = "Eva Beispiel";
t.title = "Wanderschuh Alpin Gr. 42";
Console.WriteLine("Open: " + t.Open());
Console.WriteLine("RetString: " + t.RetString());
