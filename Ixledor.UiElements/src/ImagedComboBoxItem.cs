/*
 * Adds nothing to IconComboItem; it is the item type that ImagedComboBox.SelectedItem casts to.
 */
using Ixledor.UiElements.vbAccelerator.Components.Controls;

namespace Ixledor.UiElements
{
    public class ImagedComboBoxItem : IconComboItem
    {
    }
}
