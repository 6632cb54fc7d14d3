using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CdTurnout;

namespace ExampleHost
{
    /// <summary>
    /// Answers the plug-in's dialog from typed input, as a user would at the screen: "control=value"
    /// chooses a combo item or fills a text box, a button's name clicks it; the end of input cancels.
    /// Message boxes are written out and closed.
    /// </summary>
    public static class DialogDriver
    {
        public static List<string> Messages = new List<string>();
        [ThreadStatic] static Timer timer;
        static bool answering;
        static Form shown;
        static List<Form> closed = new List<Form>();

        public static void Start()
        {
            if (timer != null) return;
            timer = new Timer { Interval = 20 };
            timer.Tick += Tick;
            timer.Start();
        }

        static void Tick(object sender, EventArgs e)
        {
            // A closed message box is disposed here: under Mono its finalizer would touch its owner's freed font.
            closed.Where(f => !f.Visible).ToList().ForEach(f => { f.Dispose(); closed.Remove(f); });
            List<Form> forms = Application.OpenForms.Cast<Form>().Where(f => f.Visible).ToList();
            Form box = forms.FirstOrDefault(f => !(f is FormTurnout));
            if (box != null)
            {
                closed.Add(box);
                FieldInfo text = box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                Messages.Add(text == null ? box.Text : (string)text.GetValue(box));
                Console.WriteLine("[message] " + Messages.Last());
                box.Close();
                return;
            }
            FormTurnout form = forms.OfType<FormTurnout>().FirstOrDefault();
            if (form == null || answering) return;
            // Answered outside the tick, so that the tick can close a message box that the answer opens.
            answering = true;
            form.BeginInvoke((Action)(() =>
            {
                try
                {
                    if (form != shown) Show(shown = form);
                    else Answer(form, Console.In.ReadLine());
                }
                // What the dialog's handlers throw is written out, and the dialog goes on.
                catch (Exception ex) { Console.WriteLine("[error] " + ex.GetType().Name + ": " + ex.Message); }
                answering = false;
            }));
        }

        static void Answer(Form form, string line)
        {
            if (line == null)
            {
                form.Close();
                return;
            }
            line = line.Trim();
            int eq = line.IndexOf('=');
            string value = line.Substring(eq + 1);
            Control c = line.Length == 0 ? null : form.Controls.Find(eq < 0 ? line : line.Substring(0, eq), true).FirstOrDefault();
            if (c is Button) ((Button)c).PerformClick();
            else if (c is ComboBox) ((ComboBox)c).SelectedIndex = ((ComboBox)c).Items.IndexOf(value);
            else if (c != null) c.Text = value;
            if (form.Visible && form.DialogResult == DialogResult.None) Show(form);
        }

        static void Show(Form form)
        {
            string[] names = { "l_trac", "tb_prog", "tb_velp", "tb_nome", "cb_cat", "cb_tipo", "cb_lato", "cb_dir", "cb_model", "l_info" };
            Console.WriteLine("[dialog] " + form.Text + " | " + string.Join(" | ", names.Select(n => n + ": " + form.Controls.Find(n, true)[0].Text.Trim().Replace("\n", "; ")))
                + " | preview: " + (((PictureBox)form.Controls.Find("pbox", true)[0]).Image == null ? "none" : "shown"));
        }
    }
}
