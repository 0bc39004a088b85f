// The start: an example that does the host program's part through the stand-in in stubs/. It loads
// the plug-in, prints a document's invoice and unloads the plug-in. It does not press the button,
// which opens the WPF window: that runs only inside the real host on Windows.
using System;
using System.IO;
using Resto.Front.Api;
using Resto.Front.Api.Data.Documents;

namespace ExampleHost
{
    internal static class Program
    {
        /// <summary>
        /// The first argument, if any, is the host's data folder; else the stand-in's setting holds.
        /// </summary>
        private static void Main(string[] args)
        {
            if (args.Length > 0)
            {
                Environment.SetEnvironmentVariable(Integration.DataFolderVariable, Path.GetFullPath(args[0]));
            }

            var plugin = new Resto.Front.Api.CarsInfoPlugin.CarsInfoPlugin();
            foreach (var button in PluginContext.Operations.DocumentsScreenButtons.Items)
            {
                Console.WriteLine($"Documents screen button: \"{button.Caption}\"");
            }

            var document = new Document();
            Console.WriteLine($"Printing the invoice of document {document.Id}");
            foreach (var extensions in PluginContext.Notifications.DocumentInvoicePrinting.Print(document))
            {
                Console.WriteLine("After the header:");
                Console.WriteLine(extensions.AfterHeader);
            }

            plugin.Dispose();
            Console.WriteLine($"Plug-in disposed: {PluginContext.Operations.DocumentsScreenButtons.Items.Count} buttons, "
                + $"{PluginContext.Notifications.DocumentInvoicePrinting.Subscribers.Items.Count} invoice subscribers left");
        }
    }
}
