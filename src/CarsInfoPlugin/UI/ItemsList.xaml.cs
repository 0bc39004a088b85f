/*
 * Code-behind of the window where the user manages and picks one transport and one driver. Each
 * list is driven by its own ItemsListEventHandler, built in the constructor from the named
 * controls of one panel and a Storage loader. The click and selection handlers here just forward
 * to it, passing the factories and loaders that convert between entities and text fields. The OK
 * button is enabled only while both lists have a selection, and pressing it copies both selections
 * into PluginStartWindowHelpers, where the invoice printing hook reads them.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Resto.Front.Api.CarsInfoPlugin.DataStorage;
using Resto.Front.Api.CarsInfoPlugin.Helpers;
using Resto.Front.Api.TalnotixFiscalDriverPlugin.Helpers;

namespace Resto.Front.Api.CarsInfoPlugin.UI
{
    public partial class ItemsList : Window
    {
        private const string DriverGridName = "gr_DriverData";
        private const string TransportGridName = "gr_TransportData";

        #region Transport Events

        private ItemsListEventHandler<TransportEntity> TransportEventHandler { get; }

        #endregion

        #region Driver Events

        private ItemsListEventHandler<DriverEntity> DriverEventHandler { get; }

        #endregion

        /// <summary>
        /// Recomputed on every selection change in either list, since each change may add or remove
        /// one of the two required selections.
        /// </summary>
        private bool IsOkButtonEnabled =>
            TransportEventHandler.SelectedItem != null && DriverEventHandler.SelectedItem != null;

        #region GUI Event

        private void Btn_OkWindow_Click(object sender, RoutedEventArgs e)
        {
            // These static properties are how the choice leaves the window; closing with the close
            // button leaves them as they were.
            PluginStartWindowHelpers.SelectedTransport = TransportEventHandler.SelectedItem;
            PluginStartWindowHelpers.SelectedDriver = DriverEventHandler.SelectedItem;
            Close();
        }

        private void Btn_CloseWindow_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Each handler gets its OnWindowLoaded call once the controls exist, before keyboard focus
        /// is moved to the window.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            TransportEventHandler.OnWindowLoaded();
            DriverEventHandler.OnWindowLoaded();

            Focus();
        }

        private void Btn_CancelTransport_Click(object sender, RoutedEventArgs e)
        {
            TransportEventHandler.OnBtnCancelClick();
        }

        private void Btn_CancelDriver_Click(object sender, RoutedEventArgs e)
        {
            DriverEventHandler.OnBtnCancelClick();
        }

        private void Btn_AddTransport_Click(object sender, RoutedEventArgs e)
        {
            TransportEventHandler.OnBtnAddClick();
        }

        private void Btn_SaveTransport_Click(object sender, RoutedEventArgs e)
        {
            // ConstructTransportEntity is passed as the factory that turns the id, brand and
            // registration text into a TransportEntity.
            TransportEventHandler.OnBtnSaveClick(ConstructTransportEntity);
        }

        private void Lb_TransportList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            TransportEventHandler.OnListSelectionChanged();
            btn_OkWindow.IsEnabled = IsOkButtonEnabled;
        }

        private void Btn_EditTransport_Click(object sender, RoutedEventArgs e)
        {
            // LoadTransportData goes the other way, splitting the selected entity into the id,
            // brand and registration strings.
            TransportEventHandler.OnBtnEditClick(LoadTransportData);
        }

        private void Btn_DeleteTransport_Click(object sender, RoutedEventArgs e)
        {
            TransportEventHandler.OnBtnDeleteClick();
        }

        private void Btn_AddDriver_Click(object sender, RoutedEventArgs e)
        {
            DriverEventHandler.OnBtnAddClick();
        }

        private void Btn_EditDriver_Click(object sender, RoutedEventArgs e)
        {
            DriverEventHandler.OnBtnEditClick(LoadDriverData);
        }

        private void Btn_deleteDriver_Click(object sender, RoutedEventArgs e)
        {
            DriverEventHandler.OnBtnDeleteClick();
        }

        private void Btn_SaveDriver_Click(object sender, RoutedEventArgs e)
        {
            DriverEventHandler.OnBtnSaveClick(ConstructDriverEntity);
        }

        private void Lb_DriverList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            DriverEventHandler.OnListSelectionChanged();
            btn_OkWindow.IsEnabled = IsOkButtonEnabled;
        }

        #endregion

        #region GUI Elements

        private Grid TransportGrid => ElementByName<Grid>(TransportGridName);

        private ListBox TransportList => ElementByName<ListBox>(nameof(lb_TransportList));

        private Label TransportItemId => ElementByName<Label>(nameof(lb_TransportItemId));

        private TextBox TransportBrand => ElementByName<TextBox>(nameof(tb_Brand));

        private TextBox TransportId => ElementByName<TextBox>(nameof(tb_TransportId));

        private Button btnAddTransport => ElementByName<Button>(nameof(btn_AddTransport));

        private Button btnEditTransport => ElementByName<Button>(nameof(btn_EditTransport));

        private Button btnDeleteTransport => ElementByName<Button>(nameof(btn_DeleteTransport));

        private Grid DriverGrid => ElementByName<Grid>(DriverGridName);

        private ListBox DriverList => ElementByName<ListBox>(nameof(lb_DriverList));

        /// <summary>
        /// Looks the element up by name in the window's name scope on each access; the as cast
        /// yields null when nothing has that name or it is of another type.
        /// </summary>
        private T ElementByName<T>(string name) where T : class
        {
            return FindName(name) as T;
        }

        #endregion

        #region Constructors

        public ItemsList()
        {
            // Must run first: it assigns the named control fields handed to both handlers below,
            // which would otherwise still be null.
            InitializeComponent();

            // The two text boxes are brand and registration number, in the same order as
            // ConstructTransportEntity's parameters and LoadTransportData's tuple.
            TransportEventHandler = new ItemsListEventHandler<TransportEntity>(
                gr_TransportData,
                lb_TransportList,
                lb_TransportItemId,
                tb_Brand,
                tb_TransportId,
                btn_AddTransport,
                btn_EditTransport,
                btn_DeleteTransport,
                Storage.Instance.GetTransportsList);


            // For drivers the two text boxes are first name and last name, matching the order used
            // by ConstructDriverEntity and LoadDriverData.
            DriverEventHandler = new ItemsListEventHandler<DriverEntity>(
                gr_DriverData,
                lb_DriverList,
                lb_DriverItemId,
                tb_DriverFirstName,
                tb_DriverLastName,
                btn_AddDriver,
                btn_EditDriver,
                btn_deleteDriver,
                Storage.Instance.GetDriversList);
        }

        #endregion

        #region Database

        /// <summary>
        /// A null id leaves Id unset; any other string is parsed by the Guid constructor, which
        /// throws FormatException when it is not a GUID.
        /// </summary>
        private TransportEntity ConstructTransportEntity(string id, string brand, string registrationId)
        {
            var result = new TransportEntity
            {
                Brand = brand,
                RegistrationId = registrationId
            };

            if (id != null)
                result.Id = new Guid(id);

            return result;
        }

        private DriverEntity ConstructDriverEntity(string id, string firstName, string lastName)
        {
            var result = new DriverEntity
            {
                FirstName = firstName,
                LastName = lastName,
            };

            if (id != null)
                result.Id = new Guid(id);

            return result;
        }

        #endregion

        #region Services

        public (string id, string brand, string registrationId) LoadTransportData(TransportEntity transport)
        {
            // A missing Id becomes an empty string here, while LoadDriverData returns null for the
            // same case.
            return (transport.Id?.ToString() ?? string.Empty, transport.Brand, transport.RegistrationId);
        }

        public (string id, string firstName, string lastName) LoadDriverData(DriverEntity driver)
        {
            return (driver.Id?.ToString(), driver.FirstName, driver.LastName);
        }
        #endregion
    }
}
