/*
 * Removes its own GameObject 1.2 seconds after Start, using a delayed coroutine.
 */
using UnityEngine;
public class FuseLight : MonoBehaviour {
    void Start()
    {
        StartCoroutine(WaitToDestroy());
    }

    System.Collections.IEnumerator WaitToDestroy()
    {
        yield return new WaitForSeconds(1.2f);
        Destroy(gameObject);
    }

}
