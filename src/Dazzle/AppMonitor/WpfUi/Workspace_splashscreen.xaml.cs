using static Dazzle.DB.Tracer;
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace Dazzle.AppMonitor.WpfUi
{
    /// <summary>
    /// This class contains the custom behaviour for the Wpf Window that informs the user to upgrade to Workspace for Windows.
    /// </summary>
    public partial class Workspace_splashscreen : Window
    {
        // Creating a new instance of this splashscreen and reading is respective text values.
        public Workspace_splashscreen()
        {
            this.InitializeComponent();
            Label.Text = AMResource.Label;
            Label.FontSize = 24;
            this.Description.Text = AMResource.Description;
            // This sets the window-wide size that the description and buttons inherit; the heading
            // keeps its own size of 24.
            this.FontSize = 16;
            this.got_it.Content = AMResource.got_it;
            this.learn_more.Content = AMResource.learn_more;
            // Called after InitializeComponent so that the named buttons already exist.
            this.configure_button();
            this.load_splashscreen_img();
        }

        // Method to load the splashscreen image from the executable's directory.
        private void load_splashscreen_img()
        {
            try
            {

                // The image is looked up next to the running executable's file rather than the
                // working directory, so it is found wherever the program is started from.
                System.Diagnostics.Process currentProcess = System.Diagnostics.Process.GetCurrentProcess();
                string execPath = Path.GetDirectoryName(currentProcess.MainModule.FileName);

                this.receiver_icon.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(Path.Combine(execPath, "Splashscreen.png")));
            }
            catch (Exception e)
            {
                // Any failure here, such as a missing file or an unreadable main module, is only
                // traced; the window still opens, just without the image.
                Dazzle.DB.Tracer.Misc.Trace("Error finding image source for splashscreen. Image will not be displayed" + e);
                this.receiver_icon.Source = null;
            }
        }
        

        // Method to configure height of got_it and learn_more button
        private void configure_button()
        {
            this.got_it.Height = 36;
            this.learn_more.Height = 36;
        }

        // Handler for onclick of 'got_it' button
        private void got_it_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        // Handler for onclick of 'learn_more' button
        private void learn_more_Click(object sender, RoutedEventArgs e)
        {
            // Opens the page in the default browser; the window stays open.
            Process.Start("https://www.vendor.example/products/workspace-app/download-workspace-app.html");
        }
    }
}
