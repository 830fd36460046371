// Does the diagnostics host's part for the collectors and no more: it loads each collector
// assembly beside it (or the ones named on the command line), creates every class that has a
// public string DoWork() and prints the report under a heading that names the class.
using System;
using System.IO;
using System.Reflection;

namespace Collectors
{
    static class Program
    {
        static void Main(string[] args)
        {
            string[] files = args.Length > 0 ? args : Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll");
            Array.Sort(files);
            foreach (string file in files)
            {
                foreach (Type type in Assembly.LoadFrom(file).GetTypes())
                {
                    MethodInfo doWork = type.GetMethod("DoWork", Type.EmptyTypes);
                    if (doWork == null || doWork.ReturnType != typeof(string) || type.IsAbstract)
                        continue;

                    Console.WriteLine("===== " + type.FullName + " =====");
                    try
                    {
                        // The collector classes need not be public, so they are created as a
                        // host that loads collectors does.
                        Console.WriteLine(doWork.Invoke(Activator.CreateInstance(type, true), null));
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("Collector failed: " + (e.InnerException ?? e).Message);
                    }
                }
            }
        }
    }
}
