/*
 * Reads the channel catalog JSON file named by the first argument and prints each channel. It then
 * prints every public property of the launcher settings read from the optional second file.
 */
using System;
using System.IO;
using System.Reflection;
using System.Web.Script.Serialization;

namespace ObdaraLauncher.Example
{
    internal static class Program
    {
        private static void Main(string[] args)
        {
            JavaScriptSerializer json = new JavaScriptSerializer();
            ChannelCatalog catalog = json.Deserialize<ChannelCatalog>(File.ReadAllText(args[0]));
            foreach (ChannelDefinition channel in catalog.channels)
                Console.WriteLine(channel);

            // Without a second argument the settings keep their constructor defaults.
            LauncherSettings settings = args.Length > 1 ? json.Deserialize<LauncherSettings>(File.ReadAllText(args[1])) : new LauncherSettings();
            foreach (PropertyInfo property in typeof(LauncherSettings).GetProperties())
                Console.WriteLine(property.Name + " = " + property.GetValue(settings));
        }
    }
}
