/*
 * A dialog that lists TheTVDB search results, binding the XmlNode list directly and preselecting
 * the first row. Select parses the chosen node's <id> into selectedSeries and closes with true,
 * while Cancel closes with false.
 */
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using System.Xml.XPath;

namespace TVScout
{
	/// <summary>
	/// Interaction logic for SelectSeries.xaml
	/// </summary>

	public partial class SelectSeries : Window
    {
        /// <summary>
        /// Keeps 0 unless Select is clicked.
        /// </summary>
        public int selectedSeries = 0;

        public SelectSeries(XmlNodeList nodelist)
        {
            this.InitializeComponent();
                            
            lstSeries.ItemsSource = nodelist;
            if(nodelist.Count > 0)
            lstSeries.SelectedIndex = 0;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void btnSelect_Click(object sender, RoutedEventArgs e)
        {
            selectedSeries = int.Parse(((XmlNode)lstSeries.SelectedItem)["id"].InnerText);
            // Setting DialogResult closes the window, and ShowDialog returns this value.
            this.DialogResult = true;
        }

        private void lstSeries_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Enables Select only while a row is chosen; ctrl-click can clear the selection.
            btnSelect.IsEnabled = lstSeries.SelectedIndex > -1;
        }
    }
}
