using UnityEngine;
using UnityEngine.UI;

public class OptionHandler : MonoBehaviour
{
    public Slider slider;
    
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void handleAudio()
    {
        // Slider value sets the global volume, which spans 0 to 1.
        AudioListener.volume = slider.value;
    }
}
