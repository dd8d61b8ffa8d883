using System.Windows;

namespace norleRex
{
    public partial class App : Application
    {
    }
}
