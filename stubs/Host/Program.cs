// Stand-in for the phone: starts Xamarin.Forms the way the Android head project would.
namespace SollaRia.Host
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            Xamarin.Forms.Forms.Init();
        }
    }
}
