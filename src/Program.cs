using System;
using System.Windows.Forms;
using System.Reflection;
using Kjs.AppLife.Update.Controller;

namespace ChainedUpdater
{
    static class Program
    {
        public static Version Version
        {
            get
            {
                return Assembly.GetEntryAssembly().GetName().Version;
            }
        }

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            UpdateController controller = new UpdateController();
            try
            {
                controller.ApplicationId = new Guid("00000000-0000-0000-0000-000000000000");
                controller.UpdateLocation = "http://updates.example/Updates/ChainedUpdater/";
                controller.PublicKeyToken = "<RSAKeyValue><Modulus>maJEIh1NTRWAV20kilKnlbjWXunEvmUiSB6h4C3KOJSM3fN2Rp97PBxRjfAZe5EVaGadeIFp0HqenfS9HiwSoBL3N/Eir0Q4N0s3izOkmZu2knlDRweSLRyuGxnvfkFE6lswLVzDR2uaIyxyBliPb7LEDmnlzAVwdjoD8Il6wKs=</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";

                //Use this assembly's version number for comparison.
                controller.UseHostAssemblyVersion = false;
                // The entry assembly's version is what the server's update sequence is compared
                // against.
                controller.Version = Version;

                if (controller.IsFirstRun)
                {
                    try
                    {
                        // Only checked on the first run after an update is installed, so each
                        // update in the sequence leads to at most one check for the next.
                        if (controller.CheckForUpdate())
                        {
                            // The update found is downloaded, then applied, and the program
                            // restarts into it.
                            controller.DownloadUpdate();
                            if (controller.CurrentUpdate.IsDownloaded)
                            {
                                controller.ApplyUpdate(ApplyUpdateOptions.NoAskApplyAndRestart);
                            }
                        }
                    }
                    catch (InvalidOperationException)
                    {
                        //Let this silently fail, maybe there is no connection.
                    }
                    catch (DownloadException)
                    {
                        //Let this silently fail, maybe there is no connection.
                    }
                    catch (ValidationException)
                    {
                        //Let this silently fail, something bad happened.
                    }
                }
            }
            finally
            {
                // Disposed before the main window opens, so the controller is released for the
                // whole life of the form.
                controller?.Dispose();
            }
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // Reached when no update was applied, including after any of the ignored exceptions.
            Application.Run(new Form1());
        }
    }
}
