/*
 * Lists customers in a grid and can export them to a text file in two columns, name and tax
 * number. The export pads each name with spaces counted in Encoding.Default bytes, the same
 * encoding the file is written in. The second column therefore lines up by byte width rather than
 * by character count.
 */
using DalmeVel.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace DalmeVel.UI.Views.MessageWindow
{
    /// <summary>
    /// MessageWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MessageWindow : Window
    {
        internal MessageWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The list given here becomes the grid's source, and the export reads it back by casting
        /// to List&lt;Customer&gt;.
        /// </summary>
        internal MessageWindow(List<Customer> customers)
        {
            InitializeComponent();
            this.dataGridCustomer.ItemsSource = customers;
            Icon = new BitmapImage(new Uri("pack://application:,,,/sap_ico.ico", UriKind.Absolute));
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Canvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void btnCloseDown_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void btnExport_Click(object sender, RoutedEventArgs e)
        {
            var list = this.dataGridCustomer.ItemsSource as List<Customer>;
            // This guard protects the Max call below, which would throw on an empty list.
            if (list == null || list.Count == 0) return;
            var dialog = new Microsoft.Win32.SaveFileDialog();
            dialog.Title = "Save text Files";
            dialog.DefaultExt = "txt";
            dialog.Filter = "txt files (*.txt)|*.txt";
            dialog.FilterIndex = 1;
            dialog.FileName = "未匹配客户信息" + DateTime.Now.ToString("yyyyMMdd");
            dialog.RestoreDirectory = true;
            if (dialog.ShowDialog() == true)
            {
                // The StreamWriter wraps this stream, so disposing the writer at the end of the
                // using block also closes the file.
                System.IO.FileStream fs = new System.IO.FileStream(dialog.FileName, System.IO.FileMode.Create);
                List<int> customerNameLenList = new List<int>();
                int max = 5;
                using (System.IO.StreamWriter sw = new System.IO.StreamWriter(fs, Encoding.Default))
                {
                    for (int i = 0; i < list.Count; i++)
                    {
                        customerNameLenList.Add(Encoding.Default.GetByteCount(list[i].name));
                    }
                    // Column width is the longest name's byte count plus 5. For example, if the
                    // longest name is 10 bytes, max is 15; a 6-byte name then gets 9 pad spaces
                    // and five more, so every tax number starts at byte 20 of its line.
                    max += customerNameLenList.Max();
                    sw.Write("客户名称");
                    for (int k = 0; k < max - 3; k++)
                        sw.Write(" ");
                    sw.WriteLine("纳税人识别号");
                    for (int i = 0; i < list.Count; i++)
                    {
                        sw.Write(list[i].name);
                        for (int k = 0; k < (max - Encoding.Default.GetByteCount(list[i].name)); k++)
                            sw.Write(" ");
                        sw.Write("     ");
                        sw.WriteLine(list[i].gsswdjNo);
                    }
                }
            }
        }
    }
}
