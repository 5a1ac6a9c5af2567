/*
 * Bobs this object by one unit per physics step, starting upward, while Move flips the direction
 * every second by restarting itself. OnDisable stops the coroutine and restores the position that
 * OnEnable saved.
 */
using System.Collections;
using UnityEngine;

public class UpDown : MonoBehaviour
{
    private bool movingDown;
    private Vector3 pos;

    private void OnEnable()
    {
        movingDown = false;
        pos = transform.position;
        StartCoroutine(Move());
    }

    private void Start()
    {
    }

    private void Update()
    {
    }

    private void FixedUpdate()
    {
        if (movingDown)
        {
            transform.position -= new Vector3(0f, 1f, 0f);
            return;
        }
        transform.position += new Vector3(0f, 1f, 0f);
    }

    private void OnDisable()
    {
        transform.position = pos;
        StopAllCoroutines();
    }

    private IEnumerator Move()
    {
        yield return new WaitForSeconds(1f);
        movingDown = !movingDown;
        StartCoroutine(Move());
    }
}
