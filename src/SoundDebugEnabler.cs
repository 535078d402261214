using UnityEngine;

// Marks the debug sound buttons, which GameMenu.ReloadAllSounds locks while sounds reload.
public class SoundDebugEnabler : MonoBehaviour
{
}
