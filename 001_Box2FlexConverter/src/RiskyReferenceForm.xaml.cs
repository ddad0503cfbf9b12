/*
 * Shows the given RiskyReference list in a list view and, when the user picks an entry that has
 * analysis text, reveals a splitter and a text area showing that text.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Box2FlexConverter
{
    /// <summary>
    /// Interaction logic for RiskyReferenceForm.xaml
    /// </summary>
    public partial class RiskyReferenceForm : Window
    {
        public RiskyReferenceForm(List<RiskyReference> allrefs)
        {
            InitializeComponent();
            listViewMessageWindow.ItemsSource = allrefs;
        }

        private void listViewMessageWindow_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Text is cleared on each selection change, but visibility is only ever switched on,
            // so once shown the panel stays visible, and stays empty for entries without analysis.
            lblAnalysis.Text = string.Empty;
            if(listViewMessageWindow.SelectedItem != null && listViewMessageWindow.SelectedItem is RiskyReference)
            {
                RiskyReference riskyReference = listViewMessageWindow.SelectedItem as RiskyReference;
                if (!string.IsNullOrEmpty(riskyReference.Analysis))
                {
                    splitter.Visibility = Visibility.Visible;
                    lblAnalysis.Visibility = Visibility.Visible;
                    lblAnalysis.Text = riskyReference.Analysis;
                    
                }
                
            }
        }
    }
}
