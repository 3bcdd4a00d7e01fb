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
