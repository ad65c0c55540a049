/*
 * Builds the settings screen in code: two drop-down lists are preselected from the PreferencesData
 * singleton, and a Done button copies both selections back to it and closes the form. Only the
 * Done handler writes the settings, so closing the form any other way leaves them unchanged.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace GalleDor
{
    /// <summary>
    /// Settings screen for the map language and the map type. Done keeps the choice in
    /// PreferencesData and closes the screen.
    /// </summary>
    public class PreferencesForm : System.Windows.Forms.Form
    {
        private HomeForm mMainForm;
        private System.Windows.Forms.ComboBox LanguageComboBox;
        private System.Windows.Forms.ComboBox MapTypeComboBox;
        private System.Windows.Forms.Button DoneButton;

        public PreferencesForm(HomeForm mainForm)
        {
            mMainForm = mainForm;
            PreferencesData preferences = PreferencesData.getInstance();

            LanguageComboBox = new System.Windows.Forms.ComboBox();
            // DropDownList allows no typed text, so SelectedItem can only be one of the listed
            // strings, or null when nothing is selected.
            LanguageComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            LanguageComboBox.Items.AddRange(new object[] { "Hebrew", "English" });
            // A MapLanguage that is null or not in the list leaves nothing selected, and Done then
            // stores null.
            LanguageComboBox.SelectedItem = preferences.MapLanguage;
            LanguageComboBox.Location = new System.Drawing.Point(20, 40);
            LanguageComboBox.Size = new System.Drawing.Size(200, 22);

            MapTypeComboBox = new System.Windows.Forms.ComboBox();
            MapTypeComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            // The list shows the same MapTypes array that getNextMapType cycles through, so the
            // screen and the cycling offer the same three types.
            MapTypeComboBox.Items.AddRange(PreferencesData.MapTypes);
            // As with the language, a stored type that is not in the array leaves the list without
            // a selection.
            MapTypeComboBox.SelectedItem = preferences.MapType;
            MapTypeComboBox.Location = new System.Drawing.Point(20, 100);
            MapTypeComboBox.Size = new System.Drawing.Size(200, 22);

            DoneButton = new System.Windows.Forms.Button();
            DoneButton.Text = "Done";
            DoneButton.Location = new System.Drawing.Point(80, 160);
            DoneButton.Size = new System.Drawing.Size(80, 30);
            DoneButton.Click += new System.EventHandler(this.DoneButton_Click);

            this.ClientSize = new System.Drawing.Size(240, 320);
            this.Controls.Add(LanguageComboBox);
            this.Controls.Add(MapTypeComboBox);
            this.Controls.Add(DoneButton);
            this.Text = "Settings";
        }

        private void DoneButton_Click(object sender, EventArgs e)
        {
            PreferencesData preferences = PreferencesData.getInstance();
            // Every item is a string, so the cast cannot fail, and an empty selection is stored as
            // null.
            preferences.MapLanguage = (string)LanguageComboBox.SelectedItem;
            preferences.MapType = (string)MapTypeComboBox.SelectedItem;
            // Close runs only after both values are stored, so the settings are in place as soon
            // as the form is gone.
            Close();
        }
    }
}
