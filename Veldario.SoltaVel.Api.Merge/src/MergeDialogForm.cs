/*
 * Builds a fixed-size dialog with one radio button for each version the caller says exists, and
 * keeps each button paired with its value. The constructor adds the choices in a fixed order
 * (branch, origin, remote) and checks the first one added. SelectedItem reads the pick back from
 * whichever button is checked, so after OK it gives that version's value unless the user picked
 * another.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Veldario.SoltaVel.Api.Merge
{
    /// <summary>
    /// Asks the user which version of a conflicting value to keep: shows the versions that exist
    /// (branch, origin, remote); SelectedItem is the picked version's value.
    /// </summary>
    public class MergeDialogForm : Form
    {
        /// <summary>
        /// Pairs each radio button with the value it stands for, in the order added; SelectedItem
        /// scans this list in that order.
        /// </summary>
        private readonly List<KeyValuePair<RadioButton, object>> choices = new List<KeyValuePair<RadioButton, object>>();

        public MergeDialogForm(bool hasBranch, object branch, bool hasOrigin, object origin, bool hasRemote, object remote)
        {
            Text = "Конфликт изменений";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MinimizeBox = MaximizeBox = false;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;

            var panel = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true, Padding = new Padding(10) };
            panel.Controls.Add(new Label { Text = "Выберите версию:", AutoSize = true });
            if (hasBranch) AddChoice(panel, "Моя версия: ", branch);
            if (hasOrigin) AddChoice(panel, "Исходная версия: ", origin);
            if (hasRemote) AddChoice(panel, "Версия с сервера: ", remote);
            // Checks the first added version so the dialog never opens with nothing picked; if all
            // three flags are false the list stays empty and SelectedItem returns null.
            if (choices.Count > 0) choices[0].Key.Checked = true;

            // Clicking this button closes the dialog with OK, and setting it as AcceptButton lets
            // Enter do the same.
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            panel.Controls.Add(ok);
            AcceptButton = ok;
            Controls.Add(panel);
        }

        public object SelectedItem
        {
            get
            {
                foreach (var choice in choices)
                {
                    if (choice.Key.Checked) return choice.Value;
                }
                // Reached when no choice exists or none is checked; a picked version whose value
                // is null also yields null.
                return null;
            }
        }

        private void AddChoice(Control panel, string caption, object value)
        {
            // The caption ends in the value's ToString text, or a fixed placeholder when the value
            // is null; the raw value is what gets stored for SelectedItem.
            var radio = new RadioButton { Text = caption + (value == null ? "(пусто)" : value.ToString()), AutoSize = true };
            choices.Add(new KeyValuePair<RadioButton, object>(radio, value));
            panel.Controls.Add(radio);
        }
    }
}
