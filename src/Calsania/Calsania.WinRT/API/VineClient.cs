using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Storage;
using Windows.UI.Xaml.Media.Imaging;
using Calsania.WinRT.API.Models;
using Calsania.WinRT.Helpers;
using Newtonsoft.Json;

namespace Calsania.WinRT.API
{
    public partial class VineClient
    {

    }
}
