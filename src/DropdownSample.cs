/*
 * When the button is clicked, writes both dropdowns' selected indices into the text, or an error
 * message when the placeholder dropdown's value is not above -1.
 */
using TMPro;
using UnityEngine;

public class DropdownSample : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI text;
    [SerializeField] private TMP_Dropdown dropdownWithoutPlaceholder;
    [SerializeField] private TMP_Dropdown dropdownWithPlaceholder;

    public void OnButtonClick()
    {
        // You can use dropdown.value or dropdown.options[dropdown.value].text
        text.text = dropdownWithPlaceholder.value > -1 ? "Selected values:\n" + dropdownWithoutPlaceholder.value + " - "  + dropdownWithPlaceholder.value : "Error: Please make a selection";
    }
}
