using System.Collections.Generic;
using UnityEngine;

// Auto-play, while its GameObject is active: when nobody has touched the screen for idleDelay
// seconds of play, it taps a random tappable animal of the level as a finger would.
public class IdlePlay : MonoBehaviour
{
    [SerializeField]
    private float idleDelay = 8f;

    private float idleTime;

    // The "AUTOPLAY" option the options popup saves.
    void Awake()
    {
        if (PlayerPrefs.GetInt("AUTOPLAY", 1) == 0)
            gameObject.SetActive(false);
    }

    void OnEnable()
    {
        idleTime = 0f;
    }

    void Update()
    {
        if (Input.touchCount > 0 || Singleton<GameController>.Instance.gameState != GameController.GameState.GAME_PLAY)
        {
            idleTime = 0f;
            return;
        }

        idleTime += Time.deltaTime;
        if (idleTime < idleDelay)
            return;
        idleTime = 0f;

        List<Animal> animals = new List<Animal>();
        foreach (Animal animal in FindObjectsOfType<Animal>())
        {
            if (animal.IsTappable && animal.gameObject.activeInHierarchy)
                animals.Add(animal);
        }

        if (animals.Count > 0)
        {
            Animal animal = animals[Random.Range(0, animals.Count)];
            Singleton<TapController>.Instance.TapAnimal(animal);
            animal.EndAction();
        }
    }
}
