/*
 * Hides this object 1.5 seconds after Start by calling Invoke with the method name.
 */
using UnityEngine;

public class Wait : MonoBehaviour
{
    private void Start()
    {
        Invoke("loading", 1.5f);
    }

    private void Update()
    {
    }

    private void loading()
    {
        gameObject.SetActive(false);
    }
}
