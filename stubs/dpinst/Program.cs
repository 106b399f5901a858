// Stand-in for Microsoft's DPInst (Driver Package Installer), a Windows program that can't be had here.
// It installs the driver packages (*.inf) in its own folder by copying them into DriverStore under
// the current directory, and exits with DPInst's code, whose low byte is the number installed.
using System;
using System.IO;
using System.Reflection;

namespace dpinst
{
    static class Program
    {
        static int Main()
        {
            // Started by a Windows path, the stand-in may see '\' in its own location.
            string self = Assembly.GetEntryAssembly().Location.Replace('\\', Path.DirectorySeparatorChar);
            string store = Directory.CreateDirectory("DriverStore").FullName;
            int installed = 0;
            foreach (string inf in Directory.GetFiles(Path.GetDirectoryName(self), "*.inf"))
            {
                File.Copy(inf, Path.Combine(store, Path.GetFileName(inf)), true);
                installed++;
            }
            Console.WriteLine("Installed " + installed + " driver package(s).");
            // Bare count; real DPInst also packs failure and reboot bits.
            return installed;
        }
    }
}
