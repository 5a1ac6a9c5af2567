using System.Collections;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;

public class HideModel_XiaoYang: SerializedMonoBehaviour
{
    public Material[][] model;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void Stop()
    {
        StopCoroutine("Select");

        StopCoroutine("Select2");
    }

    public IEnumerator Select(string value) 
    {
        int index = int.Parse(value.Split('|')[0]);

        float time = float.Parse(value.Split('|')[1]);

        float loss = float.Parse(value.Split('|')[2]);

        float num = 1;

        while (num != 0)
        {
            yield return new WaitForSeconds(time);

            num -= loss;

            for (int i = 0; i < model[index].Length; i++)
            {
                if (num < 0)
                {
                    num = 0;
                }

                model[index][i].SetFloat("_AlphaScale", num);
            }
        }
    }


    public IEnumerator Select2(string value)
    {
        int index = int.Parse(value.Split('|')[0]);

        float time = float.Parse(value.Split('|')[1]);

        float loss = float.Parse(value.Split('|')[2]);

        float num = 1;

        while (num != 0)
        {
            yield return new WaitForSeconds(time);

            num -= loss;

            for (int j = 0; j < model[index].Length; j++)
            {
                if (num < 0)
                {
                    num = 0;
                }

                model[index][j].SetFloat("_AlphaScale", num);
            }

        }
    }


    public IEnumerator SelectShow(string value)
    {
        int index = int.Parse(value.Split('|')[0]);

        float time = float.Parse(value.Split('|')[1]);

        float loss = float.Parse(value.Split('|')[2]);

        float num = 0;

        while (num != 1)
        {
            yield return new WaitForSeconds(time);

            num += loss;

            for (int i = 0; i < model[index].Length; i++)
            {
                if (num >= 1)
                {
                    num = 1;
                }

                model[index][i].SetFloat("_AlphaScale", num);
            }
        }
    }
}
