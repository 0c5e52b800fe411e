using System;
using UnityEngine;

public class FlowerInventory : MonoBehaviour
{
    [Header("Settings")]
    public int maxFlowers = 5;
    
    public float healAmount = 25f; // Amount to heal per flower used

    public int CurrentFlowers { get; private set; }

    public event Action OnFlowersChanged;

    private PlayerHealth _playerHealth;

    private void Awake()
    {
        _playerHealth = GetComponent<PlayerHealth>();
        
        // Load saved flower count
        if (GameStateManager.Instance != null)
        {
            CurrentFlowers = GameStateManager.Instance.SavedFlowers;
        }
    }
    
    private void Start()
    {
        // Fire the event on Start so the UI can catch the initial loaded value
        OnFlowersChanged?.Invoke();
    }

    /// <summary>Called by FlowerPickup when the player walks over a flower.</summary>
    public bool TryPickup()
    {
        if (CurrentFlowers >= maxFlowers)
            return false; // Inventory is full

        CurrentFlowers++;
        SaveState();
        OnFlowersChanged?.Invoke();
        return true;
    }

    /// <summary>
    /// Consumes one flower and heals the player.
    /// </summary>
    public void UseFlower()
    {
        if (CurrentFlowers <= 0)
            return; // No flowers to use

        CurrentFlowers--;
        _playerHealth?.Heal(healAmount);
        SaveState();
        OnFlowersChanged?.Invoke();
    }
    
    private void SaveState()
    {
        if (GameStateManager.Instance != null)
        {
            GameStateManager.Instance.SavedFlowers = CurrentFlowers;
        }
    }
}
