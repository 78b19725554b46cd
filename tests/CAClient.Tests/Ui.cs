using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DevExpress.XtraBars.Ribbon;

namespace CAClient.Tests
{
    /// <summary>Drives forms on the test's thread: pumps messages, finds controls, clicks ribbon buttons.</summary>
    public static class Ui
    {
        /// <summary>
        /// Pumps messages on the calling thread until the condition holds, and throws
        /// TimeoutException after the limit (30 s by default). A condition that is already true
        /// returns without pumping.
        /// </summary>
        public static void Pump(Func<bool> condition, int timeoutMilliseconds = 30000)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.ElapsedMilliseconds > timeoutMilliseconds) throw new TimeoutException("The form did not reach the expected state.");
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        public static T Find<T>(Control parent, string name) where T : Control
        {
            // Searches the whole control tree; the name must be unique there.
            return (T)parent.Controls.Find(name, true).Single();
        }

        public static void ClickRibbon(Form form, string caption)
        {
            // The ribbon used here is a ToolStrip; the caption must match exactly one button.
            var ribbon = (ToolStrip)form.Controls.OfType<RibbonControl>().Single();
            ribbon.Items.OfType<ToolStripButton>().Single(x => x.Text == caption).PerformClick();
        }

        public static void CallHandler(object form, string name, params object[] args)
        {
            // Only private instance methods are looked up; a public or static one is not found.
            form.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, args);
        }
    }

    /// <summary>
    /// While alive, answers every message box that opens (Yes when Confirm says so, else No or OK) and
    /// records its text; other dialogs are handed to OnForm.
    /// </summary>
    public sealed class Dialogs : IDisposable
    {
        /// <summary>
        /// A Windows Forms timer ticks only while messages are pumped, either by Pump or by the
        /// modal loop of a shown dialog.
        /// </summary>
        private readonly System.Windows.Forms.Timer _timer = new System.Windows.Forms.Timer { Interval = 50 };
        /// <summary>
        /// A box stays open until its modal loop sees DialogResult; this set keeps it from being
        /// recorded twice.
        /// </summary>
        private readonly HashSet<Form> _answered = new HashSet<Form>();

        public Dialogs()
        {
            _timer.Tick += (s, e) => Answer();
            _timer.Start();
        }

        public List<string> Messages { get; } = new List<string>();
        public Func<string, bool> Confirm { get; set; } = text => false;
        public Action<Form> OnForm { get; set; } = form => { };

        private void Answer()
        {
            // Copied first, since answering closes forms and changes OpenForms.
            foreach (var form in Application.OpenForms.Cast<Form>().Where(x => x.Visible).ToList())
            {
                Type type = form.GetType();
                // Message boxes are recognised by their type name and read through the private
                // fields of that form.
                if (type.Name != "MessageBoxForm")
                {
                    OnForm(form);
                }
                else if (_answered.Add(form))
                {
                    string text = (string)type.GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
                    var buttons = (MessageBoxButtons)type.GetField("msgbox_buttons", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
                    Messages.Add(text);
                    form.DialogResult = buttons == MessageBoxButtons.OK ? DialogResult.OK : Confirm(text) ? DialogResult.Yes : DialogResult.No;
                }
            }
        }

        public void Dispose()
        {
            _timer.Dispose();
        }
    }
}
