using System.Windows.Forms;

namespace ChainedUpdater
{
    // The main window; its title tells which version runs.
    public class Form1 : Form
    {
        public Form1()
        {
            Text = "ChainedUpdater " + Program.Version;
        }
    }
}
