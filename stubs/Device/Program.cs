// The device: starts the app as Android does and takes one command a line from standard input,
// printing the screen after each (see README).
using System;
using System.IO;

namespace Device
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var home = Environment.GetEnvironmentVariable("DEVICE_HOME") ?? Path.Combine(Path.GetTempPath(), "branding-device");
            var phone = new Phone(home);
            Console.Write(phone.Start());
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (line.Trim() == "quit")
                    break;
                if (line.Trim().Length == 0)
                    continue;
                Console.WriteLine("> " + line.Trim());
                Console.Write(phone.Run(line));
            }
            return 0;
        }
    }
}
