using System;
using System.Reflection;

namespace CAClient
{
    /// <summary>
    /// Name, version, description and copyright of the program, from its assembly attributes.
    /// </summary>
    public partial class AboutForm : DevExpress.XtraEditors.XtraForm
    {
        public AboutForm()
        {
            InitializeComponent();
            var assembly = Assembly.GetExecutingAssembly();
            string title = assembly.GetCustomAttribute<AssemblyTitleAttribute>()?.Title;
            // Without a title attribute the title is null, so the caption shows the prefix alone.
            Text = "О программе " + title;
            TitleLabel.Text = title;
            // The version has four parts, taken from the assembly name.
            VersionLabel.Text = "Версия " + assembly.GetName().Version;
            DescriptionLabel.Text = assembly.GetCustomAttribute<AssemblyDescriptionAttribute>()?.Description;
            CopyrightLabel.Text = assembly.GetCustomAttribute<AssemblyCopyrightAttribute>()?.Copyright;
            IconOptions.Icon = Properties.Resources.AppIcon;
        }
    }
}
