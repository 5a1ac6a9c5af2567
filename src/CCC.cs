using UnityEngine;
using UnityEngine.UI;

public class CCC : MonoBehaviour
{
    public string str;

    private void OnEnable()
    {
      BuyThis.Instance.BuyFunc(str);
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
