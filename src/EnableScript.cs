using UnityEngine;

public class EnableScript : MonoBehaviour
{
    private void OnEnable()
    {
        GetComponent<CameraTween>().enabled = true;
    }
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
