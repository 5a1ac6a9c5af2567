/*
 * Runs a one-shot camera transition each time the component is enabled. With maxSpeed set, camera1
 * snaps straight to point and IsEnd is not armed; otherwise IsEnd lets Update run. Update either
 * moves camera1 toward point at speed units per second, or, when IsOrthogonality is set, shrinks
 * (IsBig) or grows camera2's orthographic size toward value. Reaching the target clears IsEnd and
 * disables the component, so enabling it again restarts the transition.
 */
using UnityEngine;

public class CameraTween : MonoBehaviour
{
    public bool IsOrthogonality;//是否正交

    public Vector3 point;

    public float value;

    public bool IsBig;

    public GameObject camera1;

    public GameObject camera2;

    public bool IsEnd;

    public float speed;

    public bool maxSpeed;

    private void OnEnable()
    {
        if (maxSpeed)
        {
            camera1.transform.position = point;
        }
        else
        {
            IsEnd = true;
        }
    }

    void Start()
    {

    }

    void Update()
    {
        if (IsEnd)
        {
            if (!IsOrthogonality)
            {
                camera1.transform.position = Vector3.MoveTowards(camera1.transform.position, point, speed * Time.deltaTime);
                // MoveTowards never overshoots point, so the last steps always bring the distance
                // under the 0.1-unit threshold.
                if (Vector3.Distance(camera1.transform.position, point) < 0.1)
                {
                    IsEnd = false;
                    enabled = false;
                }
            }
            else
            {
                if (IsBig)
                {
                    if (camera2.GetComponent<Camera>().orthographicSize > value)
                    {
                        // The size changes at a fixed 0.1 per second, whatever speed is set to, so
                        // going from 5 to 4 takes about 10 seconds. The last step may pass value
                        // slightly.
                        camera2.GetComponent<Camera>().orthographicSize -= 0.1f * Time.deltaTime;
                    }
                    else
                    {
                        IsEnd = false;
                        enabled = false;
                    }
                }
                else
                {
                    if (camera2.GetComponent<Camera>().orthographicSize < value)
                    {
                        camera2.GetComponent<Camera>().orthographicSize += 0.1f * Time.deltaTime;
                    }
                    else
                    {
                        IsEnd = false;
                        enabled = false;
                    }
                }
            }
        }
    }
}
