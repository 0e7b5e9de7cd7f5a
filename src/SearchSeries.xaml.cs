/*
 * Dialog for editing a series name before a search. The constructor fills the text box and keeps
 * Search disabled until the text is edited. Search stores the text in seriesName and closes with a
 * true result. Cancel closes with false, and the replace button turns dots into spaces.
 */
using System.Windows;
using System.Windows.Controls;

namespace TVScout
{
    /// <summary>
    /// Interaction logic for SearchSeries.xaml
    /// </summary>
    public partial class SearchSeries
    {
        /// <summary>
        /// Stays empty unless Search is clicked, so callers should read it only after a true dialog
        /// result.
        /// </summary>
        public string seriesName = "";
        public SearchSeries(string SearchName)
        {
            InitializeComponent();

            txtSeries.Text = SearchName;
            // Disabled after filling the text, because that assignment can raise TextChanged,
            // which would enable the button.
            btnSearch.IsEnabled = false;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e) { DialogResult = false; }

        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            seriesName = txtSeries.Text;
            DialogResult = true;
        }

        private void txtSeries_TextChanged(object sender, TextChangedEventArgs e) { btnSearch.IsEnabled = true; }

        private void btnSearchSeriesReplace_Click(object sender, RoutedEventArgs e) { txtSeries.Text = Replace(txtSeries.Text, ".", " "); }

        private static string Replace(string oText, string oFind, string oReplace)
        {
            var intIndex = oText.IndexOf(oFind);
            var result = "";

            // Each pass appends the text before the match plus the replacement, then cuts past the
            // match; "a.b.c" becomes "a b" plus the leftover "c".
            while (intIndex != -1)
            {
                result = result + oText.Substring(0, intIndex) + oReplace;
                oText = oText.Substring(intIndex + oFind.Length);
                intIndex = oText.IndexOf(oFind);
            }

            if (oText.Length > 0) result += oText;
            return result;
        }
    }
}
