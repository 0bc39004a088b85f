/*
 * Drives a generic list editor for one entity type: a list box, a detail grid with an Id label and
 * two text boxes, and add, edit and delete buttons. The window passes in its controls and an item
 * getter, then forwards its events to the On methods. Add and Edit show the grid and lock the list
 * and buttons. Save builds an entity from the grid through a caller-supplied factory, writes it
 * through Storage.Instance and reloads; Delete soft-deletes the selected item and reloads. Each
 * reload sorts by type-specific fields and restores the selection from PluginStartWindowHelpers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Resto.Front.Api.CarsInfoPlugin.DataStorage;
using Resto.Front.Api.TalnotixFiscalDriverPlugin.Helpers;

namespace Resto.Front.Api.CarsInfoPlugin.Helpers
{
internal class ItemsListEventHandler<T> where T : PluginEntity
{
    private Grid InfoGrid { get; }

    private ListBox ItemsList { get; }

    private Label ItemIdLabel { get; }

    private TextBox FirstTextBox { get; }

    private TextBox SecondTextBox { get; }

    private Button BtnAdd { get; }

    private Button BtnEdit { get; }

    private Button BtnDelete { get; }

    /// <summary>
    /// Called on window load and after each save or delete; UpdateItemsList enumerates its result
    /// more than once.
    /// </summary>
    private Func<IEnumerable<T>> StorageCollectionGetter { get; }

    /// <summary>
    /// Null when nothing is selected; the cast fails if the list holds anything other than T.
    /// </summary>
    public T SelectedItem => (T)ItemsList.SelectedItem;

    public ItemsListEventHandler(Grid infoGrid, ListBox itemsList, Label itemIdLabel, TextBox firstTextBox, TextBox secondTextBox, Button btnAdd,
        Button btnEdit, Button btnDelete, Func<IEnumerable<T>> storageCollectionGetter)
    {
        InfoGrid = infoGrid;
        ItemsList = itemsList;
        ItemIdLabel = itemIdLabel;
        FirstTextBox = firstTextBox;
        SecondTextBox = secondTextBox;
        BtnAdd = btnAdd;
        BtnEdit = btnEdit;
        BtnDelete = btnDelete;
        StorageCollectionGetter = storageCollectionGetter;
    }

    public void OnBtnCancelClick()
    {
        CollapseInfoGrid();
        DeactivateEdit();
    }

    public void OnBtnAddClick()
    {
        ShowInfoGrid();
        ActivateEdit();
    }

    /// <summary>
    /// The factory receives the Id label text (null when empty) and then the two text box values,
    /// and returns the entity to store.
    /// </summary>
    public void OnBtnSaveClick(Func<string, string, string, T> entityConstruction)
    {
        SaveOrUpdateEntity(entityConstruction);
        CollapseInfoGrid();
        DeactivateEdit();
        UpdateItemsList(StorageCollectionGetter());
    }

    public void OnWindowLoaded()
    {
        UpdateItemsList(StorageCollectionGetter());
    }

    public void OnListSelectionChanged()
    {
        SetControlButtonsState();
    }

    /// <summary>
    /// The callback maps the selected item to the Id label text and the two field values shown in
    /// the grid.
    /// </summary>
    public void OnBtnEditClick(Func<T, (string idLabelData, string firstField, string secondField)> dataLoading)
    {
        ShowInfoGrid(SelectedItem, dataLoading);
        ActivateEdit();
    }

    /// <summary>
    /// Soft delete: the item keeps its row with IsDeleted set. With no selection, SelectedItem is
    /// null, which matches no case in Storage's dispatcher, so it throws NotSupportedException.
    /// </summary>
    public void OnBtnDeleteClick()
    {
        MarkEntityAsDeleted(SelectedItem);
        CollapseInfoGrid();
        DeactivateEdit();
        UpdateItemsList(StorageCollectionGetter());
    }

    /// <summary>
    /// Locks every control that could change the selection or start another action while the grid
    /// is open.
    /// </summary>
    private void ActivateEdit()
    {
        BtnAdd.IsEnabled = false;
        BtnEdit.IsEnabled = false;
        BtnDelete.IsEnabled = false;
        ItemsList.IsEnabled = false;
    }

    /// <summary>
    /// Edit and Delete come back only if an item is still selected.
    /// </summary>
    private void DeactivateEdit()
    {
        BtnAdd.IsEnabled = true;
        SetControlButtonsState();
        ItemsList.IsEnabled = true;
    }

    private void SetControlButtonsState()
    {
        BtnEdit.IsEnabled = BtnDelete.IsEnabled = ItemsList.SelectedItem != null;
    }

    private void CollapseInfoGrid()
    {
        InfoGrid.Visibility = Visibility.Collapsed;
    }

    /// <summary>
    /// With no item the grid is cleared for a new entry. Otherwise the callback fills it from
    /// SelectedItem; without a callback the fields keep their previous text.
    /// </summary>
    private void ShowInfoGrid(PluginEntity item = null, Func<T, (string idLabelData, string firstField, string secondField)> dataLoading = null)
    {
        InfoGrid.Visibility = Visibility.Visible;

        if (item == null)
        {
            ClearGrid();
            return;
        }
        (string, string, string)? loadingResult = dataLoading?.Invoke(SelectedItem);
        if (loadingResult != null)
        {
            LoadData(loadingResult.Value.Item1, loadingResult.Value.Item2, loadingResult.Value.Item3);
        }
    }

    private void ClearGrid()
    {
        ItemIdLabel.Content = string.Empty;
        FirstTextBox.Text = string.Empty;
        SecondTextBox.Text = string.Empty;
    }

    private void LoadData(string idLabelData, string firstField, string secondField)
    {
        ItemIdLabel.Content = idLabelData;
        FirstTextBox.Text = firstField;
        SecondTextBox.Text = secondField;
    }

    /// <summary>
    /// Rebuilds the list from scratch. Sorting and selection run only when there is at least one
    /// item, and they use the first item only to tell the entity type.
    /// </summary>
    private void UpdateItemsList(IEnumerable<T> items)
    {
        ItemsList.Items.Clear();

        foreach (var item in items)
        {
            ItemsList.Items.Add(item);
        }

        if (ItemsList.Items.Count > 0)
        {
            SortItemsCollection(items.FirstOrDefault());
            SetItemSelectionIndex(items.FirstOrDefault());
        }
    }

    /// <summary>
    /// Sort keys are property names that the collection view reads, and nameof keeps them tied to
    /// the entity properties. Transports sort by RegistrationId then Brand, drivers by FirstName
    /// then LastName.
    /// </summary>
    private void SortItemsCollection(T entity)
    {
        ItemsList.Items.SortDescriptions.Clear();

        switch (entity)
        {
            case TransportEntity _:
                ItemsList.Items.SortDescriptions.Add(new SortDescription(nameof(TransportEntity.RegistrationId), ListSortDirection.Ascending));
                ItemsList.Items.SortDescriptions.Add(new SortDescription(nameof(TransportEntity.Brand), ListSortDirection.Ascending));
                break;
            case DriverEntity _:
                ItemsList.Items.SortDescriptions.Add(new SortDescription(nameof(DriverEntity.FirstName), ListSortDirection.Ascending));
                ItemsList.Items.SortDescriptions.Add(new SortDescription(nameof(DriverEntity.LastName), ListSortDirection.Ascending));
                break;
            default:
                throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Restores the selection from the shared selected transport or driver. IndexOf can match a
    /// copy from another load through the Id-based Equals, and -1 when the item is absent clears
    /// the selection.
    /// </summary>
    private void SetItemSelectionIndex(T entity)
    {
        switch (entity)
        {
            case TransportEntity _:
                ItemsList.SelectedIndex = ItemsList.Items.IndexOf(PluginStartWindowHelpers.SelectedTransport);
                break;
            case DriverEntity _:
                ItemsList.SelectedIndex = ItemsList.Items.IndexOf(PluginStartWindowHelpers.SelectedDriver);
                break;
            default:
                throw new NotSupportedException();
        }
    }

    /// <summary>
    /// An empty or missing label means a new item, and the factory then gets null rather than an
    /// empty string. Example: with an empty label, a factory that leaves Id null leads to an insert
    /// with a new Guid; with a label holding a stored Id, that row is updated.
    /// </summary>
    private void SaveOrUpdateEntity(Func<string, string, string, T> entityConstruction)
    {
        string idLabelData = !string.IsNullOrEmpty(ItemIdLabel.Content?.ToString()) ? ItemIdLabel.Content.ToString() : null;
        T entity = entityConstruction(idLabelData, FirstTextBox.Text, SecondTextBox.Text);

        Storage.Instance.InsertOrUpdate(entity);
    }

    private void DeleteEntity(T entity)
    {
        Storage.Instance.Delete(entity);
    }

    private void MarkEntityAsDeleted(T entity)
    {
        Storage.Instance.MarkAsDeleted(entity);
    }
}
}
