/*
 * On wake, sets the game camera's background to this scene's configured colour.
 */
using UnityEngine;

public class MainMenuScene : MonoBehaviour 
{
    [SerializeField]
    private Color backgroundColor;

    void Awake()
    {
         GameController.Instance.SetCameraBackground(backgroundColor);
    }
	 
}
