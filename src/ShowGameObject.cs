/*
 * Acts as a ten-second timeout. Enabling shows G and starts Overtime. If this object is still
 * active when the wait ends, it hides G and itself, sets the PlayerPrefs key 成功登录 to 否, shows L
 * and raises a network alert. Disabling the object earlier stops the coroutine.
 */
using UnityEngine;
using System.Collections;

public class ShowGameObject : MonoBehaviour {

    public GameObject G;
    private Coroutine overtime;
    public GameObject L;

    void OnEnable()
    {
        G.gameObject.SetActive(true);
        overtime= StartCoroutine(Overtime());
       
    }

    
    void Start () {
        
    }
	
	// Update is called once per frame
	void Update () {
	    
	}

    IEnumerator Overtime()
    {
        yield return new WaitForSeconds(10);
        if (gameObject.activeSelf)
        {
            G.SetActive(false);
            gameObject.SetActive(false);
            PlayerPrefs.SetString("成功登录","否");
            L.SetActive(true);
            Alert.instance.ShowAlert2("请检查网络");
        }
    }
    void OnDisable()
    {
        if (overtime != null)
        {
            StopCoroutine(overtime);
        }
     
    }

}
