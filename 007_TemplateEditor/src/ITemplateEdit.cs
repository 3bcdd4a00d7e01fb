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

namespace TemplateEditor
{
    /// <summary>
    /// COM event interface of TemplateEdit; it raises no events.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.GuidAttribute("7B3E2C91-4D5A-4F60-8B17-2C9E0A1D3F45")]
    [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIDispatch)]
    public interface ITemplateEdit_Events
    {
    }
}
