/*
 * A COM-visible WPF control that edits the column layout of a named grid stored in an XML file.
 * Open loads the columns into the LayoutData collection, shows the control's content in a modal
 * window and returns true only when Save closed it. Rows are reordered by drag and drop or by the
 * up and down buttons, both moving items inside LayoutData, which the grid displays. The rowIndex
 * field is shared between drag start, drop and the buttons. Reset reloads a "Standard" layout into
 * the grid without saving.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Dalnetia
{
    /// <summary>
    /// Interaction logic for SpaltenEdit.xaml
    /// </summary>
    /// 

    [ComVisible(true),
    Guid("C07EB651-A677-4706-9431-3121D3E7C492"),
    ClassInterface(ClassInterfaceType.None),
    ComSourceInterfaces(typeof(ISpaltenEdit_Events))]

    public partial class SpaltenEdit : UserControl, ISpaltenEdit
    {
        #region dragdrop
        /// <summary>
        /// Lets the row hit test take either MouseButtonEventArgs.GetPosition or
        /// DragEventArgs.GetPosition.
        /// </summary>
        public delegate Point GetPosition(IInputElement element);
        /// <summary>
        /// Index of the row being dragged or last moved; -1 means none. Drop reads the value set by
        /// mouse-down.
        /// </summary>
        int rowIndex = -1;
        #endregion dragdrop
        /// <summary>
        /// Choices for the font-style combo box; the empty first entry means no style.
        /// </summary>
        public ObservableCollection<string> MyFontStyle = new ObservableCollection<string>() {  "", "bold", "italic", "underline", "bold+italic" };
        /// <summary>
        /// Set to true only by Save; returned by Open after the dialog closes.
        /// </summary>
        private bool retValue;
        private string xmlFile { get; set; }
        private string grdName { get; set; }
        private string Fontsize { get; set; }
        private string Grdtype { get; set; }
        /// <summary>
        /// The column list that the XAML declares as the resource LayoutData.
        /// </summary>
        private ColumnCollection LayoutData => (ColumnCollection)Resources["LayoutData"];
        public SpaltenEdit()
        {
            this.InitializeComponent();
            DgSpedit.PreviewMouseLeftButtonDown += dgspedit_PreviewMouseLeftButtonDown;
            DgSpedit.Drop += dgspedit_Drop;
        }
        #region dragdrop
        private void dgspedit_Drop(object sender, DragEventArgs e)
        {
            // A drop without a drag that started on a row is ignored.
            if (rowIndex < 0)
                return;
            int index = this.GetCurrentRowIndex(new GetPosition(e.GetPosition));
            if (index < 0)
                return;
            // Dropping a row onto itself changes nothing. Remove-then-insert places the item at
            // the target index: with [A,B,C,D], dragging B (1) onto D (3) gives [A,C,D,B], and
            // dragging D (3) onto B (1) gives [A,D,B,C].
            if (index == this.rowIndex)
                return;
            ColumnCollection tmplist = LayoutData;
            Column tmp = tmplist[rowIndex];
            tmplist.RemoveAt(rowIndex);
            tmplist.Insert(index, tmp);
        }

        private void dgspedit_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var sc = e.Source;
            // A drag starts only when the grid's current column is not at display position 0 or 5;
            // clicks counted there leave rowIndex unchanged.
            if ((((DataGrid)sc).CurrentColumn != null) && (((DataGrid)sc).CurrentColumn.DisplayIndex != 0) && (((DataGrid)sc).CurrentColumn.DisplayIndex != 5))
            {
                this.rowIndex = this.GetCurrentRowIndex(new GetPosition(e.GetPosition));
                if (this.rowIndex < 0)
                    return;
                this.DgSpedit.SelectedIndex = this.rowIndex;
                var item = DgSpedit.Items[this.rowIndex] as Column;
                if (item != null)
                {
                    DragDropEffects effect = DragDropEffects.Move;
                    // DoDragDrop blocks until the drag ends, so the Drop handler runs meanwhile
                    // and still sees this rowIndex.
                    if (DragDrop.DoDragDrop(this.DgSpedit, item, effect) != DragDropEffects.None)
                    {
                        this.DgSpedit.SelectedItem = item;
                    }
                }
            }
        }

        /// <summary>
        /// Compares the pointer position relative to the row with the row's bounds in its own
        /// coordinates.
        /// </summary>
        private bool GetMouseTargetRow(Visual theTarget, GetPosition position)
        {
            if (theTarget != null)
            {
                Rect rect = VisualTreeHelper.GetDescendantBounds(theTarget);
                Point point = position((IInputElement)theTarget);
                return rect.Contains(point);
            }
            return false;
        }

        private int GetCurrentRowIndex(GetPosition pos)
        {
            int curIndex = -1;
            // The first row whose bounds contain the pointer wins; -1 is returned when none does.
            for (int i = 0; i < DgSpedit.Items.Count; ++i)
            {
                DataGridRow itm = this.GetRowItem(i);
                if (GetMouseTargetRow(itm, pos))
                {
                    curIndex = i;
                    break;
                }
            }
            return curIndex;
        }

        private DataGridRow GetRowItem(int index)
        {
            // Before containers are generated, every row reads as null. Rows without a container,
            // such as virtualized ones, also give null and never match.
            if (DgSpedit.ItemContainerGenerator.Status != System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
                return null;
            return DgSpedit.ItemContainerGenerator.ContainerFromIndex(index) as DataGridRow;
        }
        #endregion dragdrop
        
        public bool Open(string par, string grdname)
        {
            xmlFile = par;
            grdName = grdname;
            this.Fontsize = "";
            // Each session starts unsaved.
            this.retValue = false;
            // Loaded first, because font size, indicator and grid type below are read from the
            // loaded collection.
            LayoutData.GetColumns(xmlFile, grdName);
            Window view = new Window();
            view.Title = "Spalten anpassen - " + grdName;
            // The control's content, not the control itself, is hosted in the window; named
            // elements such as DgSpedit still refer to that content.
            view.Content = this.Content;
            view.ResizeMode = System.Windows.ResizeMode.NoResize;
            view.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            view.Width = 714;
            view.Height = 600;
            fontsize.Text = LayoutData.FntSize;
            indicator.IsChecked = LayoutData.Indicator;
            this.Grdtype = LayoutData.GridType;
            this.gridfontstyle.ItemsSource = this.MyFontStyle;
            DgSpedit.ItemsSource = LayoutData;
            var assembly = Assembly.GetExecutingAssembly();
            #region prints
            System.IO.Stream bmpStream = assembly.GetManifestResourceStream("Dalnetia.Resources.accept.png");               
            if (bmpStream != null)
            {
                BitmapImage bmp = new BitmapImage();
                bmp.BeginInit();
                bmp.StreamSource = bmpStream;
                bmp.EndInit();
                this.bild2.Source = bmp;
            }
            #endregion prints
            #region buttons
            BitmapImage bmpdown = new BitmapImage();
            bmpdown.BeginInit();
            bmpdown.StreamSource = assembly.GetManifestResourceStream("Dalnetia.Resources.move_down.png");              
            bmpdown.EndInit();
            this.bild0.Source = bmpdown;
            BitmapImage bmpup = new BitmapImage();
            bmpup.BeginInit();
            bmpup.StreamSource = assembly.GetManifestResourceStream("Dalnetia.Resources.move_up.png");                
            bmpup.EndInit();
            this.bild1.Source = bmpup;
            #endregion

            // Blocks until the window closes; retValue stays false unless Save ran.
            view.ShowDialog();
            return this.retValue;
        }

        private void ButtonSave_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The file is written before the window lookup, so it is saved even if closing fails
            // and Open then returns false.
            LayoutData.SaveColumns(xmlFile, grdName, fontsize.Text, indicator.IsChecked, Grdtype);
            Button button = sender as Button;
            if (button == null)
                return;
            Window view = Window.GetWindow(button);
            if (view == null)
                return;
            retValue = true;
            view.Close();
        }

        private void ButtonNext_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The buttons move the selected row, not the dragged one, and ignore moves past either
            // end.
            this.rowIndex = this.DgSpedit.SelectedIndex;
            if (this.rowIndex < 0)
                return;
            if (this.rowIndex == (this.DgSpedit.Items.Count - 1))
                return;
            ColumnCollection tmplist = LayoutData;
            Column tmp = tmplist[this.rowIndex];
            tmplist.RemoveAt(this.rowIndex);
            // For example, the selected row at 2 of 5 moves to 3 and the selection follows it, so
            // repeated clicks keep moving the same column.
            tmplist.Insert(this.rowIndex + 1, tmp);
            this.DgSpedit.SelectedIndex = this.rowIndex + 1;
        }

        private void ButtonPrev_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.rowIndex = this.DgSpedit.SelectedIndex;
            if (this.rowIndex < 0)
                return;
            if (this.rowIndex == 0)
                return;
            ColumnCollection tmplist = LayoutData;
            Column tmp = tmplist[this.rowIndex];
            tmplist.RemoveAt(this.rowIndex);
            tmplist.Insert(this.rowIndex - 1, tmp);
            this.DgSpedit.SelectedIndex = this.rowIndex - 1;
        }
        /// <summary>
        /// Reloads the "Standard" layout from a file of the same name under
        /// CommonApplicationData\Dalnetia II\local. Only the grid contents change; nothing is saved
        /// until Save is clicked.
        /// </summary>
        private void ButtonReset_Click(object sender, RoutedEventArgs e)
        {
            // The original path is restored after loading so that Save still writes to the
            // editor's own file and grid name, not "Standard".
            string xml = xmlFile;
            string fileName = new System.IO.FileInfo(xmlFile).Name;
            string mypath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData);
            string productdir = mypath + "\\Dalnetia II\\local\\";
            string redefinitionFile = Path.Combine(productdir, fileName);
            if (!File.Exists(redefinitionFile))
            {
                MessageBox.Show("Datei mit Definition existert nicht", "Achtung");
                return;
            }
            // Only Yes reloads; No and Cancel both leave the grid unchanged.
            if (MessageBox.Show("Wollen Sie diese Einstellungen zurücksetzen", "", MessageBoxButton.YesNoCancel, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                xmlFile = redefinitionFile;
                LayoutData.GetColumns(xmlFile, "Standard");
                xmlFile = xml;
            }
        }
    }

}
