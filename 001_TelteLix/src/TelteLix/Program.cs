/*
 * Starts the application. It creates the settings and session manager, makes sure the per-user
 * data folder exists, and loads config.xml from that folder. It then builds the main form, applies
 * the saved log visibility and window state, and runs the message loop. The three static fields
 * give the rest of the program access to these shared objects once Main has set them.
 */
using System;
using System.Windows.Forms;
using System.IO;


namespace TelteLix
{
    static class Program
    {

        public static SessionManager AppSessionManager;
        public static VALDANIXForm CurrentForm;
        public static Settings CurrentSettings;
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            CurrentSettings = new Settings();
            AppSessionManager = new SessionManager();
            // Both branches make sure the subfolder exists before loadFromXMLFile reads from it.
            // The else branch covers a parent folder that exists without its subfolder.
            if (!Directory.Exists(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\OBSARIA"))
            {
                Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\OBSARIA");
                Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\OBSARIA\\MyStarNetwork Demo");
            }
            else if (!Directory.Exists(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\OBSARIA\\MyStarNetwork Demo"))
            {
                Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\OBSARIA\\MyStarNetwork Demo");
            }
            CurrentSettings.loadFromXMLFile(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\OBSARIA\\MyStarNetwork Demo\\config.xml");          
            CurrentForm = new VALDANIXForm();
            CurrentForm.Focus();
            CurrentForm.setShowLog(CurrentSettings.showLog);
            // Saved value 0 means maximised, 1 minimised and 2 normal. Any other value leaves the
            // form's default state.
            switch (CurrentSettings.windowState){
                case 0:
                    CurrentForm.WindowState = FormWindowState.Maximized;
                    break;
                case 1:
                    CurrentForm.WindowState = FormWindowState.Minimized;
                    break;
                case 2:
                    CurrentForm.WindowState = FormWindowState.Normal;
                    break;
            }
            // An exception escaping the message loop is shown before Main ends, so its cause is
            // not lost.
            try
            {
                Application.Run(CurrentForm);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString(), "TelteLix");
                return;
            }
            

        }
    }
}
