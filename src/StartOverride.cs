using UnityEngine;

public class StartOverride : MonoBehaviour
{

    public ConnectWIFI cw;

    private void OnEnable()
    {
        cw.OverrideLoginCheck();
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
