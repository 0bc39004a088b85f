// Stand-in for the point-of-sale host program's plug-in API, which can't be had here. It holds only
// the members that the plug-in calls, kept plainly in memory, and what the host's side needs to drive
// them: the registered documents-screen buttons and the printing of a document's invoice.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Resto.Front.Api.Data.Cheques;
using Resto.Front.Api.Data.Documents;
using Resto.Front.Api.UI;

namespace Resto.Front.Api
{
    public interface IFrontPlugin
    {
    }

    public interface ILog
    {
        void Info(string message);
        void InfoFormat(string format, params object[] args);
        void Error(string message, Exception exception);
    }

    public static class PluginContext
    {
        public static ILog Log { get; } = new ConsoleLog();
        public static Operations Operations { get; } = new Operations();
        public static Notifications Notifications { get; } = new Notifications();
        public static Integration Integration { get; } = new Integration();
    }

    internal class ConsoleLog : ILog
    {
        public void Info(string message) => Console.WriteLine("INFO  " + message);
        public void InfoFormat(string format, params object[] args) => Info(string.Format(format, args));
        public void Error(string message, Exception exception) => Console.WriteLine("ERROR " + message + " " + exception);
    }

    /// <summary>
    /// What plug-ins registered, each kept until the IDisposable handed back for it is disposed.
    /// </summary>
    public class Registrations<T>
    {
        private readonly List<T> items = new List<T>();

        public IReadOnlyList<T> Items => items.ToList();

        public IDisposable Add(T item)
        {
            items.Add(item);
            return new Release(() => items.Remove(item));
        }

        private class Release : IDisposable
        {
            private readonly Action release;

            public Release(Action release) => this.release = release;

            public void Dispose() => release();
        }
    }

    public class DocumentsScreenButton
    {
        public DocumentsScreenButton(string caption, Action<(IDocument document, IViewManager viewManager)> callback, string iconData)
        {
            Caption = caption;
            Callback = callback;
            IconData = iconData;
        }

        public string Caption { get; }
        public Action<(IDocument document, IViewManager viewManager)> Callback { get; }
        public string IconData { get; }
    }

    public class Operations
    {
        public Registrations<DocumentsScreenButton> DocumentsScreenButtons { get; } = new Registrations<DocumentsScreenButton>();

        public IDisposable AddButtonToDocumentsScreen(string caption, Action<(IDocument document, IViewManager viewManager)> callback, string iconData)
            => DocumentsScreenButtons.Add(new DocumentsScreenButton(caption, callback, iconData));
    }

    public class Notifications
    {
        public InvoicePrinting DocumentInvoicePrinting { get; } = new InvoicePrinting();
    }

    public class InvoicePrinting
    {
        public Registrations<Func<IDocument, ChequeExtensions>> Subscribers { get; } = new Registrations<Func<IDocument, ChequeExtensions>>();

        public IDisposable Subscribe(Func<IDocument, ChequeExtensions> subscriber) => Subscribers.Add(subscriber);

        /// <summary>
        /// The host's side: prints the document's invoice, handing the document to every subscriber
        /// and giving back what each returned.
        /// </summary>
        public IReadOnlyList<ChequeExtensions> Print(IDocument document)
            => Subscribers.Items.Select(subscriber => subscriber(document)).ToList();
    }

    public class Integration
    {
        /// <summary>
        /// The environment variable that names the data folder; without it, a folder under the temp
        /// folder is used.
        /// </summary>
        public const string DataFolderVariable = "HOST_DATA_FOLDER";

        public string GetDataStorageDirectoryPath()
            => Environment.GetEnvironmentVariable(DataFolderVariable) ?? Path.Combine(Path.GetTempPath(), "host-data");
    }
}

namespace Resto.Front.Api.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public class PluginLicenseModuleIdAttribute : Attribute
    {
        public PluginLicenseModuleIdAttribute(int moduleId)
        {
        }
    }
}

namespace Resto.Front.Api.Data.Documents
{
    public interface IDocument
    {
        Guid Id { get; }
    }

    /// <summary>
    /// A document of the host's side, whose invoice can be printed.
    /// </summary>
    public class Document : IDocument
    {
        public Guid Id { get; } = Guid.NewGuid();
    }
}

namespace Resto.Front.Api.Data.Cheques
{
    public class ChequeExtensions
    {
        public XElement AfterHeader { get; set; }
    }
}

namespace Resto.Front.Api.UI
{
    public interface IViewManager
    {
        void ChangeProgressBarMessage(string message);
    }
}
