using UnityEngine;

public class EnableScript_distance : MonoBehaviour
{
    private void OnEnable()
    {
        GetComponent<CameraTween_distance>().enabled = true;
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
