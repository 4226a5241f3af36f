using System.Windows;

namespace MCUInterface
{
    /// <summary>
    /// Modal message that tells whether the setup completed or failed.
    /// </summary>
    public partial class PopupDialog : Window
    {
        public PopupDialog(bool success)
        {
            InitializeComponent();
            MessageText.Text = success ? "Setup completed." : "Setup failed.";
        }

        private void OKBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
