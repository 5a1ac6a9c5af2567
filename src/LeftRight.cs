/*
 * Scrolls this object left by one unit per physics step and moves it back to posS when it comes
 * within 10 units of posE, so it loops without end.
 */
using UnityEngine;

public class LeftRight : MonoBehaviour
{
    public GameObject posS;
    public GameObject posE;

    private void OnEnable()
    {
    }

    private void Start()
    {
    }

    private void Update()
    {
    }

    private void FixedUpdate()
    {
        transform.position -= new Vector3(1f, 0f, 0f);
        if (Vector3.Distance(transform.position, posE.transform.position) < 10f)
        {
            transform.position = posS.transform.position;
        }
    }
}
