/*
 * Replaces this object's SpriteRenderer sprite with russianLogo when the system language is
 * Russian.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocalizeImage : MonoBehaviour
{
    [SerializeField]
    Sprite russianLogo;

    private void Awake()
    {
        if (Singleton<LocalizationController>.Instance.SystemLang == "Russian")
        {
            GetComponent<SpriteRenderer>().sprite = russianLogo;
        }
    }
}
