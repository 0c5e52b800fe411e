/*
 * Sets the AudioSource volume on this object directly from the slider's value whenever the slider
 * changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class SimpleVolume : MonoBehaviour
{
    public Slider slider;
    AudioSource audioSource;

    void Start()
    {
        audioSource = GetComponent<AudioSource>();

        slider.onValueChanged.AddListener(ChangeVolume);
    }

    public void ChangeVolume(float value)
    {
        audioSource.volume = value;
    }
}
