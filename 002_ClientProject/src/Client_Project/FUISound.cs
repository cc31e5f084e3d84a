/*
 * Stores an object's click sound name, defaulting to SOUND.BUTTON_CLICK.
 */
using UnityEngine;

public class FUISound : MonoBehaviour {
    public string BtnClickSound = SOUND.BUTTON_CLICK;
}
