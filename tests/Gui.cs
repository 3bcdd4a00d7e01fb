using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace Backend.Tests
{
    /// <summary>Plays the user at the screen: pumps the message loop and closes message boxes.</summary>
    public static class Gui
    {
        /// <summary>Runs action; each message box it opens is closed after half a second. Returns their texts.</summary>
        public static List<string> ClosingMessageBoxes(Action action)
        {
            var texts = new List<string>();
            using (var timer = new System.Windows.Forms.Timer { Interval = 500 })
            {
                timer.Tick += (s, e) =>
                {
                    foreach (var box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
                    {
                        texts.Add((string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box));
                        box.Close();
                    }
                };
                timer.Start();
                action();
            }
            return texts;
        }

        /// <summary>Pumps the message loop until done() or the seconds have passed; returns done().</summary>
        public static bool PumpUntil(Func<bool> done, int seconds)
        {
            var end = DateTime.Now.AddSeconds(seconds);
            while (!done() && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            return done();
        }
    }
}
