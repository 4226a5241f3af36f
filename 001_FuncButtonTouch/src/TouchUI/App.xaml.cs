namespace TouchUI
{
    using System.Windows;
    using System.Windows.Markup;

    /// <summary>
    /// Interaction logic for App.xaml 
    /// </summary>
    public partial class App : FuncButtonTouch.App
    {
    }
}
