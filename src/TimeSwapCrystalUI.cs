/*
 * Passes a UI call to grant a time swap on to the crystal given by SetCrystal, and does nothing
 * until one is set.
 */
using UnityEngine;

public class TimeSwapCrystalUI : MonoBehaviour
{
    private TimeSwapCrystal _crystal;

    public void SetCrystal(TimeSwapCrystal crystal)
    {
        _crystal = crystal;
    }

    public void GrantTimeSwap()
    {
        _crystal?.GrantTimeSwap();
    }
}
