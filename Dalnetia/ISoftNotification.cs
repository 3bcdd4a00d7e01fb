/*
 * COM contract configured through read/write properties for text, anchor, margin, icon, fade,
 * opacity, colors, size and AutoClose. Its single action is Show.
 */
using System;

namespace Dalnetia
{
    [System.Runtime.InteropServices.Guid("167ac9c0-13ef-4342-a258-7d5cf446eb05")]
    [System.Runtime.InteropServices.ComVisible(true)]
    public interface ISoftNotification
    {
        String Heading { get; set; }
        String Message { get; set; }
        String DisplayAnchor { get; set; }
        int DisplayMargin { get; set; }
        String DisplayIcon { get; set; }

        bool FadeEffekt { get; set; }
        int FadeSpeed { get; set; }

        double maxOpacity { get; set; }

        string BackgroundColor { get; set; }
        string TextColor { get; set; }

        string HeadingBackgroundColor { get; set; }
        string HeadingTextColor { get; set; }
        int AutoClose { get; set; }
        int Width { get; set; }
        int Height { get; set; }

        /// <summary>
        /// Show takes no arguments, so anything it uses must come from the properties set
        /// beforehand.
        /// </summary>
        void Show();
    }
}
