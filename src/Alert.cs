/*
 * Drives one shared alert canvas with three alternative backgrounds. Each Show variant switches
 * off the other two backgrounds, shows its own with the message and enables the canvas. HideAlert
 * only disables the canvas, so the last background shown stays active for the next time. Other
 * scripts reach the component through instance.
 */
using UnityEngine;
using UnityEngine.UI;

public class Alert : MonoBehaviour {
    public static Alert instance;                //其它脚本引用
    public Button Yes;                                 //提示面板的确认按钮
    public Button Yes_No;
    public UnityEngine.Events.UnityAction ClickYes;    //声明一个事件，方便在弹出窗调用的时候赋值，点击确定按钮后进行不同的操作
    public GameObject bg_C;
    public GameObject bg;
    public GameObject bg_C2;
    public Canvas AlertCanvas;                         //弹出窗
    public Text AlertText;                             //弹出窗的提示内容
    public Text AlertText2;
    public Text AlertText_C2;
    // Use this for initialization
    void Awake () {
        // Set in Awake, so callers need this object to have woken first; a later Awake from
        // another Alert replaces the reference.
        instance = this;
        if (AlertCanvas == null) {
            // Falls back to a Canvas on the same object when none is assigned in the inspector.
            AlertCanvas = GetComponent<Canvas>();
        }
    }

    /// <summary>
    /// 显示提示框，并显示提示内容
    /// </summary>
    /// <param name="msg"></param>
    public void ShowAlert(string msg) {
        bg.SetActive(false);//请检查网络弹框
        bg_C2.SetActive(false);
        bg_C.SetActive(true);
        AlertText.text = msg;
        AlertCanvas.enabled = true;
    }

    public void ShowAlert(string msg,string two)
    {
        bg_C.SetActive(false);
        bg.SetActive(false);
        bg_C2.SetActive(true);
        AlertText_C2.text = msg;
        AlertCanvas.enabled = true;
    }

    public void ShowAlert2(string msg)
    {
        bg_C.SetActive(false);
        bg_C2.SetActive(false);
        bg.SetActive(true);
        AlertText2.text = msg;
        AlertCanvas.enabled = true;
    }

    public void ConnectWIFIFunction() {
        
    }

    /// <summary>
    /// 关闭弹出窗
    /// </summary>
    public void HideAlert() {
        AlertCanvas.enabled = false;
    }
}
