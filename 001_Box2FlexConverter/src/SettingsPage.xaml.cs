/*
 * Lets the user view and edit the conversion options held in the shared AppSettings.Settings
 * object. When the window finishes loading, LoadSettings copies every option into a matching check
 * box, radio button or text box. Accept copies the controls back, parses the three numeric text
 * boxes, flags the reference dimensions as changed and closes. Cancel closes without writing
 * anything back, while Reset writes the defaults into the shared settings at once and reloads the
 * controls from them.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Box2FlexConverter
{
    /// <summary>
    /// Interaction logic for SettingsPage.xaml
    /// </summary>
    public partial class SettingsPage : Window
    {
        public SettingsPage()
        {
            InitializeComponent();
            // Filling the controls is deferred to the Loaded event, so the values are read from
            // the settings when the window appears rather than at construction.
            this.Loaded += SettingsPage_Loaded;
        }

        void SettingsPage_Loaded(object sender, RoutedEventArgs e)
        {
            LoadSettings();
        }

        /// <summary>
        /// Pushes each setting into its control. Every control ends with a definite true or false,
        /// which btnAccept_Click relies on when it reads IsChecked.Value.
        /// </summary>
        private void LoadSettings()
        {
            chkbx_searchReferencesInKLFiles.IsChecked = AppSettings.Settings.searchReferencesInKLFiles;
            chkbx_convertApplicationOnFail.IsChecked = AppSettings.Settings.convertApplicationEvenWhenFailed;


            // All four form-type buttons are cleared first, so if the stored FormType matches none
            // of the four branches below, no button stays checked from an earlier load, for
            // example after Reset.
            this.rbtnFormType_Auto.IsChecked = false;
            this.rbtnFormType_Flex.IsChecked = false;
            this.rbtnFormType_FlexScroll.IsChecked = false;
            this.rbtnFormType_Form.IsChecked = false;

            if (AppSettings.Settings.FormConvertionType == FormType.Auto)
            {
                this.rbtnFormType_Auto.IsChecked = true;
            }
            else if (AppSettings.Settings.FormConvertionType == FormType.FLex_FreeForm)
            {
                this.rbtnFormType_Flex.IsChecked = true;
            }
            else if (AppSettings.Settings.FormConvertionType == FormType.FLex_VerticalForm)
            {
                this.rbtnFormType_FlexScroll.IsChecked = true;
            }
            else if (AppSettings.Settings.FormConvertionType == FormType.Form)
            {
                this.rbtnFormType_Form.IsChecked = true;
            }

            // Same pattern for the three box-type buttons: clear all, then check the one matching
            // BoxConvertionType.
            this.rbtnBoxType_Auto.IsChecked = false;
            this.rbtnBoxType_FreeFlex.IsChecked = false;
            this.rbtnBoxType_HVFlex.IsChecked = false;

            if (AppSettings.Settings.BoxConvertionType == BoxType.Auto)
            {
                this.rbtnBoxType_Auto.IsChecked = true;
            }
            else if (AppSettings.Settings.BoxConvertionType == BoxType.EachBoxAsFreeFormFlex)
            {
                this.rbtnBoxType_FreeFlex.IsChecked = true;
            }
            else if (AppSettings.Settings.BoxConvertionType == BoxType.EachBoxAsHVFlex)
            {
                this.rbtnBoxType_HVFlex.IsChecked = true;
            }

            // Both unit buttons are driven by one boolean, so exactly one of them is checked: true
            // selects percentages, false selects DP.
            this.rbtnUnitType_Percent.IsChecked = AppSettings.Settings.convert2Percentages;
            this.rbtnUnitType_DP.IsChecked = !AppSettings.Settings.convert2Percentages;


            // Likewise, the height option is one boolean split over two buttons: true means
            // preferred height, false means a DP height.
            this.rbt_SetHeightToPreferred.IsChecked = AppSettings.Settings.setChildHeightToPreferred;
            this.rbt_SetHeightToDP.IsChecked = !AppSettings.Settings.setChildHeightToPreferred;

            this.chkbx_respectBoxLayout.IsChecked = AppSettings.Settings.respectBoxLayout;
            this.chkbx_RemoveBoxes.IsChecked = AppSettings.Settings.removeUnnecessaryBoxes;
            this.chkbx_resetMargin.IsChecked = AppSettings.Settings.resetMargin;
            this.chkbx_resetPadding.IsChecked = AppSettings.Settings.resetPadding;

            
            this.chkbx_setSizeIfPaddingIsPercent.IsChecked = AppSettings.Settings.setSizeIfPaddingIsPercent;
            this.chkbx_setPositionInCtor.IsChecked = AppSettings.Settings.setPositionInCtor;
            this.chkbx_setSizeInCtor.IsChecked = AppSettings.Settings.setSizeInCtor;
            this.chkbx_setSize.IsChecked = AppSettings.Settings.setSize;
            this.chkbx_segUITemplateAsFlex.IsChecked = AppSettings.Settings.segUITemplateAsFlex;
            this.chkbx_tabTemplateAsFlex.IsChecked = AppSettings.Settings.tabTemplateAsFlex;
            this.chkbx_headerTemplateAsFlex.IsChecked = AppSettings.Settings.headerTemplateAsFlex;
            this.chkbx_footerTemplateAsFlex.IsChecked = AppSettings.Settings.footerTemplateAsFlex;
            this.chkbx_popupTemplateAsFlex.IsChecked = AppSettings.Settings.popupTemplateAsFlex;
            this.chkbx_mapBoxClick2FlexTap.IsChecked = AppSettings.Settings.mapBoxClick2FlexTap;

            // Numbers are shown with ToString, which uses the current culture; btnAccept_Click
            // parses them back with Double.TryParse under the same culture.
            this.tbxReferenceHeight.Text = AppSettings.Settings.referenceHeight.ToString();
            this.tbxReferenceWidth.Text = AppSettings.Settings.referenceWidth.ToString();

            this.tbxDifferenceThreshold.Text = AppSettings.Settings.differenceThresholdValue.ToString();

            this.chkbx_adherePercentageStrictly.IsChecked = AppSettings.Settings.adherePercentageStrictly;

            this.chkbx_marginsIncludedInWidgetContainerWeight.IsChecked = AppSettings.Settings.marginsIncludedInWidgetContainerWeight;

            this.chkbx_applyMarginPaddingInBCGMode.IsChecked = AppSettings.Settings.applyMarginPaddingInBCGMode;

            this.chkbx_boxAsAutogrowFlex.IsChecked = AppSettings.Settings.boxAsAutoGrowFlex;
            this.chkbx_segUIAsAutogrowSegUI.IsChecked = AppSettings.Settings.segUIAsAutoGrowSegUI;
        }

        /// <summary>
        /// Writes the controls back into AppSettings.Settings in place. Check boxes and radio
        /// buttons are copied directly, then the three numeric boxes are parsed one by one.
        /// </summary>
        private void btnAccept_Click(object sender, RoutedEventArgs e)
        {
            // If none of the four form-type buttons is checked, FormConvertionType keeps its
            // previous value.
            if (this.rbtnFormType_Auto.IsChecked.Value)
            {
                AppSettings.Settings.FormConvertionType = FormType.Auto;
            }
            else if(this.rbtnFormType_Flex.IsChecked.Value)
            {
                AppSettings.Settings.FormConvertionType = FormType.FLex_FreeForm;
            }
            else if (this.rbtnFormType_FlexScroll.IsChecked.Value)
            {
                AppSettings.Settings.FormConvertionType = FormType.FLex_VerticalForm;
            }
            else if (this.rbtnFormType_Form.IsChecked.Value)
            {
                AppSettings.Settings.FormConvertionType = FormType.Form;
            }

            // Same for box type: with no button checked, BoxConvertionType is left unchanged.
            if (this.rbtnBoxType_Auto.IsChecked.Value)
            {
                AppSettings.Settings.BoxConvertionType = BoxType.Auto;
            }
            else if (this.rbtnBoxType_FreeFlex.IsChecked.Value)
            {
                AppSettings.Settings.BoxConvertionType = BoxType.EachBoxAsFreeFormFlex;
            }
            else if (this.rbtnBoxType_HVFlex.IsChecked.Value)
            {
                AppSettings.Settings.BoxConvertionType = BoxType.EachBoxAsHVFlex;
            }
            // The remaining options are plain booleans copied one to one from their check boxes or
            // radio buttons.
            AppSettings.Settings.searchReferencesInKLFiles = this.chkbx_searchReferencesInKLFiles.IsChecked.Value;

            AppSettings.Settings.adherePercentageStrictly = this.chkbx_adherePercentageStrictly.IsChecked.Value;
            AppSettings.Settings.marginsIncludedInWidgetContainerWeight = this.chkbx_marginsIncludedInWidgetContainerWeight.IsChecked.Value;
            AppSettings.Settings.applyMarginPaddingInBCGMode = this.chkbx_applyMarginPaddingInBCGMode.IsChecked.Value;

            AppSettings.Settings.respectBoxLayout = this.chkbx_respectBoxLayout.IsChecked.Value;
            AppSettings.Settings.convertApplicationEvenWhenFailed = this.chkbx_convertApplicationOnFail.IsChecked.Value;
            AppSettings.Settings.removeUnnecessaryBoxes = this.chkbx_RemoveBoxes.IsChecked.Value;
            AppSettings.Settings.convert2Percentages = this.rbtnUnitType_Percent.IsChecked.Value;
            AppSettings.Settings.setChildHeightToPreferred = this.rbt_SetHeightToPreferred.IsChecked.Value;
            AppSettings.Settings.resetMargin = this.chkbx_resetMargin.IsChecked.Value;
            AppSettings.Settings.resetPadding = this.chkbx_resetPadding.IsChecked.Value;
            AppSettings.Settings.setSizeIfPaddingIsPercent = this.chkbx_setSizeIfPaddingIsPercent.IsChecked.Value;
            AppSettings.Settings.setPositionInCtor = this.chkbx_setPositionInCtor.IsChecked.Value;
            AppSettings.Settings.setSizeInCtor = this.chkbx_setSizeInCtor.IsChecked.Value;
            AppSettings.Settings.setSize = this.chkbx_setSize.IsChecked.Value;
            AppSettings.Settings.segUITemplateAsFlex = this.chkbx_segUITemplateAsFlex.IsChecked.Value;
            AppSettings.Settings.tabTemplateAsFlex = this.chkbx_tabTemplateAsFlex.IsChecked.Value;
            AppSettings.Settings.headerTemplateAsFlex = this.chkbx_headerTemplateAsFlex.IsChecked.Value;
            AppSettings.Settings.footerTemplateAsFlex = this.chkbx_footerTemplateAsFlex.IsChecked.Value;
            AppSettings.Settings.popupTemplateAsFlex = this.chkbx_popupTemplateAsFlex.IsChecked.Value;
            AppSettings.Settings.mapBoxClick2FlexTap = this.chkbx_mapBoxClick2FlexTap.IsChecked.Value;

            AppSettings.Settings.boxAsAutoGrowFlex = this.chkbx_boxAsAutogrowFlex.IsChecked.Value;

            AppSettings.Settings.segUIAsAutoGrowSegUI = this.chkbx_segUIAsAutogrowSegUI.IsChecked.Value;

            try
            {
                // TryParse always overwrites its out argument, setting it to 0 on failure, so the
                // 4.0 seed is lost and the else branch assigns it again.
                double dif = 4.0;
                // On a parse failure, such as the text "abc", the stored threshold is left as it
                // was and the text box is reset to 4 for display only, even though the window
                // closes right after.
                if (Double.TryParse(this.tbxDifferenceThreshold.Text, out dif))
                {
                    AppSettings.Settings.differenceThresholdValue = dif;
                }
                else
                {
                    dif = 4.0;
                    tbxDifferenceThreshold.Text = dif.ToString();
                }
            }
            catch(Exception)
            {
            }

            try
            {
                // Same scheme for the reference width: a valid number is stored, otherwise the
                // setting is kept and the box shows 480.
                double width = 480.0;
                if (Double.TryParse(this.tbxReferenceWidth.Text, out width))
                {
                    AppSettings.Settings.referenceWidth = width;
                }
                else
                {
                    width = 480.0;
                    tbxReferenceWidth.Text = width.ToString();
                }
            }
            catch (Exception)
            {
            }

            try
            {
                // And for the reference height, with 800 shown on a parse failure.
                double height = 800.0;
                if (Double.TryParse(this.tbxReferenceHeight.Text, out height))
                {
                    AppSettings.Settings.referenceHeight = height;
                }
                else
                {
                    height = 800.0;
                    tbxReferenceHeight.Text = height.ToString();
                }
            }
            catch (Exception)
            {
            }

            // Raised on every accept, whether or not the width or height text parsed or differs
            // from the stored value.
            AppSettings.Settings.referenceDimsChanged = true;

            
            this.Close();
        }

        /// <summary>
        /// Closes without writing to the settings; any edits to the controls are lost because
        /// LoadSettings refills them the next time the page loads.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// SetDefaults changes the shared settings immediately, and LoadSettings then shows those
        /// defaults; a later Cancel does not bring back the earlier values.
        /// </summary>
        private void btnReset_Click(object sender, RoutedEventArgs e)
        {
            AppSettings.Settings.SetDefaults();
            LoadSettings();
        }

        
    }
}
