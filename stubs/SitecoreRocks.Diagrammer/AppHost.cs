// Stand-in for the Sitecore Rocks application host: tool windows, the output pane and the status bar.
using System;
using System.Windows.Forms;
using Sitecore.Rocks.Data;

namespace Sitecore.AppHost
{
    public static class Windows
    {
        public static void OpenToolWindow(Control control, string title)
        {
            var window = new Form();
            window.Text = title;
            window.Size = new System.Drawing.Size(1000, 700);
            control.Dock = DockStyle.Fill;
            window.Controls.Add(control);
            window.Show();
        }

        public static void OpenTemplateDesigner(ItemUri itemUri)
        {
            Output.Write("Template designer: " + itemUri);
        }
    }

    public static class Output
    {
        public static void Write(string text)
        {
            Console.Out.WriteLine(text);
        }
    }

    public static class Statusbar
    {
        static string text;

        public static void SetText(string text)
        {
            Statusbar.text = text;
        }
    }
}
