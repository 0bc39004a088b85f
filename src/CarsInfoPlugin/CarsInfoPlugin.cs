/*
 * Plugin entry point that adds a button to the documents screen and hooks invoice printing. The
 * button opens a modal window where the user picks a transport and a driver, and the choice is
 * left in static properties of PluginStartWindowHelpers. When an invoice prints, the hook looks
 * for a stored link between the document and a transport and driver. If there is none, it takes
 * the pending selection and stores it as the link, then adds both to the cheque header and clears
 * the selection. Registrations go on a stack and are undone in Dispose.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Remoting;
using System.Xml.Linq;
using Resto.Front.Api.Attributes;
using Resto.Front.Api.CarsInfoPlugin.DataStorage;
using Resto.Front.Api.CarsInfoPlugin.Properties;
using Resto.Front.Api.CarsInfoPlugin.UI;
using Resto.Front.Api.Data.Cheques;
using Resto.Front.Api.Data.Documents;
using Resto.Front.Api.TalnotixFiscalDriverPlugin.Helpers;
using Resto.Front.Api.UI;

namespace Resto.Front.Api.CarsInfoPlugin
{
    [PluginLicenseModuleId(21065901)]
    public class CarsInfoPlugin : IFrontPlugin, System.IDisposable
    {
        
        /// <summary>
        /// Holds each registration made in the constructor; Dispose pops them, so they are released
        /// in reverse order of creation.
        /// </summary>
        private readonly Stack<System.IDisposable> _disposables = new Stack<System.IDisposable>();


        public CarsInfoPlugin()
        {

            _disposables.Push(
                PluginContext.Operations.AddButtonToDocumentsScreen(
                    Resources.CarsInfoButtonCaption,
                    CarsInfoButtonCallback,
                    Resources.IconData));
          
            _disposables.Push(
                PluginContext.Notifications.DocumentInvoicePrinting.Subscribe(TransportTextAddition));
        }

        private ChequeExtensions TransportTextAddition(IDocument document)
        {
            // A stored link wins over whatever is currently selected, so reprinting a document
            // shows the same transport and driver as its first printing.
            var transportMatch = Storage.Instance.GetDocumentLinks(document.Id);
            
            TransportEntity transportEntity;
            DriverEntity driverEntity;
            
            if (transportMatch != null)
            {
                transportEntity = Storage.Instance.GetTransport(transportMatch.TransportData);
                driverEntity = Storage.Instance.GetDriver(transportMatch.DriverData);
            }
            else
            {
                transportEntity = PluginStartWindowHelpers.SelectedTransport;
                driverEntity = PluginStartWindowHelpers.SelectedDriver;

                // The link is saved only when both were chosen; otherwise the header is printed
                // without storing anything for this document.
                if (transportEntity != null && driverEntity != null)
                {
                    Storage.Instance.InsertOrUpdate(new DocumentTransportDataEntity
                    {
                        Id = document.Id,
                        DriverData = driverEntity.Id.Value,
                        TransportData = transportEntity.Id.Value
                    });
                }
            }

            // The null-conditional operators leave the brand and registration lines with an empty
            // value when no transport was found or selected.
            var ext = new ChequeExtensions
            {
                AfterHeader = new XElement("doc",
                    new XElement("left", $"{Resources.TransportBrandLabel}: {transportEntity?.Brand}"),
                    new XElement("left", $"{Resources.TransportRegistrationIdLabel}: {transportEntity?.RegistrationId}"),
                    new XElement("left", $"{Resources.DriverLabel}: {driverEntity}")
                )
            };
            

            // Clearing here means a selection serves one printing only; a later document without a
            // stored link does not pick it up.
            PluginStartWindowHelpers.SelectedTransport = null;
            PluginStartWindowHelpers.SelectedDriver = null;
            
            return ext;
        }

        private void CarsInfoButtonCallback((IDocument document, IViewManager viewManager) obj)
        {
            obj.viewManager.ChangeProgressBarMessage("Reading cars and drivers info...");
            PluginStartWindowHelpers.StartWindow();
        }
        public void Dispose()
        {
            while (_disposables.Any())
            {
                var disposable = _disposables.Pop();
                // A RemotingException from one registration is swallowed so the remaining ones
                // still get disposed.
                try
                {
                    disposable.Dispose();
                }
                catch (RemotingException)
                {
                }
            }
        }

    }
}
