/*
 * Forwards the panel's two button choices to whichever crystal last called SetCrystal; before any
 * such call, both buttons do nothing.
 */
using UnityEngine;

public class AbilityCrystalUI : MonoBehaviour
{
    private AbilityCrystal _crystal;

    public void SetCrystal(AbilityCrystal crystal)
    {
        _crystal = crystal;
    }

    public void ChooseDoubleJump()
    {
        _crystal?.ChooseDoubleJump();
    }

    public void ChooseSpeedBoost()
    {
        _crystal?.ChooseSpeedBoost();
    }
}
