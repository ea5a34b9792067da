// Stand-in for the program that the launcher starts, which is not part of this project. Its
// assembly name is the one that UtilitySingle.GetStartExe accepts. It prints its own full path
// and the arguments that it received, and exits 0.
using System;
using System.Reflection;

namespace Welbeno
{
    static class Program
    {
        static void Main(string[] args)
        {
            Console.WriteLine("Welbeno stand-in: " + Assembly.GetEntryAssembly().Location + " args: [" + string.Join(" ", args) + "]");
        }
    }
}
