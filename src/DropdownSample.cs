/*
 * Writes both dropdowns' selected indices into the text on button click, or an error when the
 * placeholder dropdown has no selection.
 */
using UnityEngine;
using TMPro;

public class DropdownSample : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI text;
    [SerializeField] private TMP_Dropdown dropdownWithoutPlaceholder, dropdownWithPlaceholder;

    public void OnButtonClick()
    {
        // Only the placeholder dropdown is checked; a value of -1 means no option is chosen.
        text.text = dropdownWithPlaceholder.value > -1 ? "Selected values:\n" + dropdownWithoutPlaceholder.value + " - " + dropdownWithPlaceholder.value : "Error: Please make a selection";
    }
}
