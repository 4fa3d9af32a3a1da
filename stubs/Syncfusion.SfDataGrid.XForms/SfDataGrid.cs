// Stand-in for Syncfusion's SfDataGrid (Syncfusion.SfDataGrid.XForms): columns, rows and taps as state; it draws nothing.
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Syncfusion.SfDataGrid.XForms
{
    public enum GridLinesVisibility { None, Horizontal, Vertical, Both }
    public enum ColumnSizer { None, Star }
    public enum SelectionMode { None, Single, Multiple }
    public enum AutoGenerateColumnsMode { None, Fill }

    [ContentProperty(nameof(Columns))]
    public class SfDataGrid : View
    {
        static BindableProperty Create<T>(string name, T defaultValue = default) =>
            BindableProperty.Create(name, typeof(T), typeof(SfDataGrid), defaultValue);

        public static readonly BindableProperty AutoGenerateColumnsProperty = Create(nameof(AutoGenerateColumns), true);
        public static readonly BindableProperty AutoGenerateColumnsModeProperty = Create(nameof(AutoGenerateColumnsMode), AutoGenerateColumnsMode.None);
        public static readonly BindableProperty ColumnSizerProperty = Create(nameof(ColumnSizer), ColumnSizer.None);
        public static readonly BindableProperty FrozenColumnsCountProperty = Create(nameof(FrozenColumnsCount), 0);
        public static readonly BindableProperty FrozenRowsCountProperty = Create(nameof(FrozenRowsCount), 0);
        public static readonly BindableProperty ItemsSourceProperty = Create<IEnumerable>(nameof(ItemsSource));
        public static readonly BindableProperty GridStyleProperty = Create<DataGridStyle>(nameof(GridStyle));
        public static readonly BindableProperty SelectionModeProperty = Create(nameof(SelectionMode), SelectionMode.None);
        public static readonly BindableProperty IsDynamicItemsSourceProperty = Create(nameof(IsDynamicItemsSource), false);
        public static readonly BindableProperty GroupHeaderTemplateProperty = Create<DataTemplate>(nameof(GroupHeaderTemplate));

        public bool AutoGenerateColumns { get => (bool)GetValue(AutoGenerateColumnsProperty); set => SetValue(AutoGenerateColumnsProperty, value); }
        public AutoGenerateColumnsMode AutoGenerateColumnsMode { get => (AutoGenerateColumnsMode)GetValue(AutoGenerateColumnsModeProperty); set => SetValue(AutoGenerateColumnsModeProperty, value); }
        public ColumnSizer ColumnSizer { get => (ColumnSizer)GetValue(ColumnSizerProperty); set => SetValue(ColumnSizerProperty, value); }
        public int FrozenColumnsCount { get => (int)GetValue(FrozenColumnsCountProperty); set => SetValue(FrozenColumnsCountProperty, value); }
        public int FrozenRowsCount { get => (int)GetValue(FrozenRowsCountProperty); set => SetValue(FrozenRowsCountProperty, value); }
        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataGridStyle GridStyle { get => (DataGridStyle)GetValue(GridStyleProperty); set => SetValue(GridStyleProperty, value); }
        public SelectionMode SelectionMode { get => (SelectionMode)GetValue(SelectionModeProperty); set => SetValue(SelectionModeProperty, value); }
        public bool IsDynamicItemsSource { get => (bool)GetValue(IsDynamicItemsSourceProperty); set => SetValue(IsDynamicItemsSourceProperty, value); }
        public DataTemplate GroupHeaderTemplate { get => (DataTemplate)GetValue(GroupHeaderTemplateProperty); set => SetValue(GroupHeaderTemplateProperty, value); }

        public ObservableCollection<GridTextColumn> Columns { get; } = new ObservableCollection<GridTextColumn>();

        public event EventHandler<GridTappedEventArgs> GridTapped;

        /// <summary>Stand-in only: a tap on a cell. Row 0 is the header row; rows 1..n are the items; columns are 0-based.</summary>
        public void TapCell(int rowIndex, int columnIndex) =>
            GridTapped?.Invoke(this, new GridTappedEventArgs(RowItem(rowIndex), new RowColumnIndex(rowIndex, columnIndex)));

        /// <summary>Stand-in only: the text the cell would show.</summary>
        public string GetCellText(int rowIndex, int columnIndex)
        {
            var column = Columns[columnIndex];
#pragma warning disable CS0612 // IDataTemplate is how XamlC builds templates; CreateContent throws on an empty one.
            // The header text comes from running the template's loader directly and taking a
            // Label's Text, or else the MappingName, whereas SfDataGrid renders HeaderTemplate as
            // a view in the header cell.
            if (rowIndex == 0)
                return (column.HeaderTemplate as IDataTemplate)?.LoadTemplate?.Invoke() is Label label ? label.Text : column.MappingName;
#pragma warning restore CS0612
            var item = RowItem(rowIndex);
            // A MappingName with no matching public property, or a property holding null, gives
            // null here.
            return item.GetType().GetProperty(column.MappingName)?.GetValue(item)?.ToString();
        }

        /// <summary>
        /// Row n is simply item n−1 of ItemsSource, so row 3 gives the third item, and no grouping
        /// or sorting view shifts the mapping as it can in SfDataGrid; a row past the end throws
        /// from ElementAt, and a null ItemsSource throws from Cast.
        /// </summary>
        object RowItem(int rowIndex) => rowIndex == 0 ? null : ItemsSource.Cast<object>().ElementAt(rowIndex - 1);
    }

    public class GridTextColumn : BindableObject
    {
        static BindableProperty Create<T>(string name, T defaultValue = default) =>
            BindableProperty.Create(name, typeof(T), typeof(GridTextColumn), defaultValue);

        public static readonly BindableProperty MappingNameProperty = Create<string>(nameof(MappingName));
        public static readonly BindableProperty HeaderFontAttributeProperty = Create(nameof(HeaderFontAttribute), FontAttributes.None);
        public static readonly BindableProperty LineBreakModeProperty = Create(nameof(LineBreakMode), LineBreakMode.NoWrap);
        public static readonly BindableProperty HeaderTemplateProperty = Create<DataTemplate>(nameof(HeaderTemplate));

        public string MappingName { get => (string)GetValue(MappingNameProperty); set => SetValue(MappingNameProperty, value); }
        public FontAttributes HeaderFontAttribute { get => (FontAttributes)GetValue(HeaderFontAttributeProperty); set => SetValue(HeaderFontAttributeProperty, value); }
        public LineBreakMode LineBreakMode { get => (LineBreakMode)GetValue(LineBreakModeProperty); set => SetValue(LineBreakModeProperty, value); }
        public DataTemplate HeaderTemplate { get => (DataTemplate)GetValue(HeaderTemplateProperty); set => SetValue(HeaderTemplateProperty, value); }
    }

    public class DataGridStyle
    {
        public Color AlternatingRowColor { get; set; }
        public Color HeaderBackgroundColor { get; set; }
        public GridLinesVisibility GridLinesVisibility { get; set; }
    }

    public class DefaultStyle : DataGridStyle { }

    public class GridTappedEventArgs : EventArgs
    {
        public GridTappedEventArgs(object rowData, RowColumnIndex rowColumnIndex) { RowData = rowData; RowColumnIndex = rowColumnIndex; }
        public object RowData { get; }
        public RowColumnIndex RowColumnIndex { get; }
    }

    public struct RowColumnIndex
    {
        public RowColumnIndex(int rowIndex, int columnIndex) { RowIndex = rowIndex; ColumnIndex = columnIndex; }
        public int RowIndex { get; }
        public int ColumnIndex { get; }
        public bool IsEmpty => RowIndex < 0 || ColumnIndex < 0;
    }
}
