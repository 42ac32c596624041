/*
 * Marks its game object to survive scene loads as soon as it wakes.
 */
using UnityEngine;

public class FBManager : MonoBehaviour
{
    private void Awake()
    {
        DontDestroyOnLoad(this.gameObject);
    }
}
