using UnityEngine;

public class SliderScript : MonoBehaviour
{
    /// <summary>
    /// The names double as the save keys of the sliders' values.
    /// </summary>
    public enum ESliderType
    {
        SoundSlider
    }
}
