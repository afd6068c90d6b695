// Stand-in for the phone: starts the app as the Android head project would, shows the screen as text and reads the finger's
// commands from standard input (see Phone.Commands).
using System;

namespace SollaRia.Host
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            using (var phone = Phone.Start())
            {
                if (Syncfusion.Licensing.SyncfusionLicenseProvider.Refused)
                    Console.WriteLine("Syncfusion licence refused: the controls run unlicensed.");
                Console.WriteLine(phone.Show());
                string line;
                while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
                    Console.WriteLine(phone.Do(line));
            }
        }
    }
}
