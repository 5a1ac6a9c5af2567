/*
 * Fades groups of materials by stepping their _AlphaScale float. Select and Select2 go from 1 to
 * 0, and SelectShow goes from 0 to 1. Each takes a string "index|time|loss" naming the group in
 * model, the seconds between steps and the amount per step. Stop cancels the two fade-outs by
 * name.
 */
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
        // StopCoroutine with a name only stops coroutines that were started with that same name.
        StopCoroutine("Select");

        StopCoroutine("Select2");
    }

    public IEnumerator Select(string value) 
    {
        int index = int.Parse(value.Split('|')[0]);

        float time = float.Parse(value.Split('|')[1]);

        float loss = float.Parse(value.Split('|')[2]);

        float alpha = 1;

        // The clamp makes alpha hit exactly 0 so the loop ends; with "2|0.1|0.25" alpha goes 0.75,
        // 0.5, 0.25, 0 over about 0.4 seconds. loss must be positive or the loop never finishes.
        while (alpha != 0)
        {
            yield return new WaitForSeconds(time);

            alpha -= loss;

            for (int i = 0; i < model[index].Length; i++)
            {
                if (alpha < 0)
                {
                    alpha = 0;
                }

                // The value is set on the materials held in model, so every renderer using them
                // fades together.
                model[index][i].SetFloat("_AlphaScale", alpha);
            }
        }
    }


    public IEnumerator Select2(string value)
    {
        int index = int.Parse(value.Split('|')[0]);

        float time = float.Parse(value.Split('|')[1]);

        float loss = float.Parse(value.Split('|')[2]);

        float alpha = 1;

        while (alpha != 0)
        {
            yield return new WaitForSeconds(time);

            alpha -= loss;

            for (int j = 0; j < model[index].Length; j++)
            {
                if (alpha < 0)
                {
                    alpha = 0;
                }

                model[index][j].SetFloat("_AlphaScale", alpha);
            }

        }
    }


    public IEnumerator SelectShow(string value)
    {
        int index = int.Parse(value.Split('|')[0]);

        float time = float.Parse(value.Split('|')[1]);

        float loss = float.Parse(value.Split('|')[2]);

        float alpha = 0;

        // Same stepping upward; the clamp at 1 makes alpha equal 1 exactly, which ends the loop.
        while (alpha != 1)
        {
            yield return new WaitForSeconds(time);

            alpha += loss;

            for (int i = 0; i < model[index].Length; i++)
            {
                if (alpha >= 1)
                {
                    alpha = 1;
                }

                model[index][i].SetFloat("_AlphaScale", alpha);
            }
        }
    }
}
