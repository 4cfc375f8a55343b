using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace GibbsCAMSpaceClaimPlugIn.Tests
{
    /// <summary>
    /// Records the error messages the plug-in shows while an action runs (DisplayErrorMessage traces
    /// each before its dialog) and closes each dialog as it opens.
    /// </summary>
    class ShownErrors : TraceListener
    {
        readonly List<string> messages = new List<string>();

        public static List<string> While(Action action)
        {
            var shown = new ShownErrors();
            Trace.Listeners.Add(shown);
            var closer = new Timer { Interval = 100 };
            closer.Tick += (sender, e) => { foreach (Form form in Application.OpenForms.Cast<Form>().ToList()) form.Close(); };
            closer.Start();
            try
            {
                action();
            }
            finally
            {
                closer.Dispose();
                Trace.Listeners.Remove(shown);
            }
            return shown.messages;
        }

        public override void Write(string message) { }

        public override void WriteLine(string message)
        {
            messages.Add(message);
        }
    }
}
