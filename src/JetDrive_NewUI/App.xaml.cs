using System.Windows;

namespace JetDrive_NewUI
{
    public partial class App : Application
    {
    }
}
