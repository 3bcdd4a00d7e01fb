/*
 * COM-visible contract: callers set the three string properties, call Open, then read the editor's
 * result through RetString.
 */
namespace TemplateEditor
{
    [System.Runtime.InteropServices.ComVisible(true)]

    [System.Runtime.InteropServices.GuidAttribute("54A01000-9379-4EF6-8AE8-B98915516F3B")]
    public interface ITemplateEdit
    {

        bool Open();

        string ebayuser { set; get; }

        string title { set; get; }

        string hyrekauser { set; get; }

        string RetString();
    }
}
