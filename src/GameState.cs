/*
 * Keeps a single instance that survives scene loads and records whether the letter has been
 * placed; any later duplicate destroys itself in Awake.
 */
using UnityEngine;

public class GameState : MonoBehaviour
{
    public static GameState I { get; private set; }

    public bool LetterPlaced { get; private set; }

    private void Awake()
    {
        if (I != null) { Destroy(gameObject); return; }
        I = this;
        DontDestroyOnLoad(gameObject);
    }

    public void SetLetterPlaced() => LetterPlaced = true;
}
