/*
 * Sets _AlphaScale to 1 on every material in model after calling Stop; showModel, which runs each
 * time the object is enabled, does this only when at least one UI object is active, while Deng
 * does it unconditionally.
 */
using UnityEngine;
using Sirenix.OdinInspector;

public class ShowModel_XiaoYang : SerializedMonoBehaviour
{


    public HideModel_XiaoYang hm;
    public Material[][] model;
    public GameObject[] UI;
    private void OnEnable()
    {
        showModel();
    }
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
    public void showModel()
    {
        bool tipUI=false;
        for (int i = 0; i < UI.Length; i++)
        {
            if (UI[i].activeSelf)
            {
                tipUI = true;
            }
        }
        // With no active UI object it returns before Stop is called and leaves the materials
        // unchanged.
        if (!tipUI)
        {
            return;
        }
        hm.Stop();
        for (int i = 0; i < model.Length; i++)
        {
            for (int j = 0; j < model[i].Length; j++)
            {
                model[i][j].SetFloat("_AlphaScale", 1);
            }
        }
    }
    public void Deng()
    {
        hm.Stop();
        for (int i = 0; i < model.Length; i++)
        {
            for (int j = 0; j < model[i].Length; j++)
            {
                model[i][j].SetFloat("_AlphaScale", 1);
            }
        }
    }
}
