/*
 * Holds one price string, parsed from a price reply by JsonUtility.
 */
using System;
using UnityEngine;

[Serializable]
public class PriceData
{
    public string Price;
}
