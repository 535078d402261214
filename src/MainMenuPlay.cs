/*
 * After delaySpawnAnims seconds, instantiates each prefab in menuaAnims as a child of this object.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenuPlay : MonoBehaviour
{
	[SerializeField]
	private GameObject[] menuaAnims;
	[SerializeField]
	private float delaySpawnAnims;

    void Awake()
    {
		Invoke( "Spawn", delaySpawnAnims );
    }

    void Spawn()
    {
		foreach( GameObject go in menuaAnims )
		{
			GameObject menuAnim = Instantiate( go );
			// Passing false keeps each prefab's local layout under the new parent.
			menuAnim.transform.SetParent( this.transform, false );
		}
    }
}
