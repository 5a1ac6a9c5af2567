/*
 * JSON-serialisable catalogue tree for JsonUtility: BookData holds BookTao entries, which hold
 * BookCe, then BookKe, then BookNei, each with a Name and an isbought string.
 */
using System;
using UnityEngine;

[Serializable]
public class BookData
{

    public string[] Intro;
    public BookTao[] Content;
}



[Serializable]
public class BookTao
{
    public string Name;
    public BookCe[] Content;
    public string isbought;
}
[Serializable]
public class BookCe
{
    public string Name;
    public BookKe[] Content;
    public string isbought;
}

[Serializable]
public class BookKe
{
    public string Name;
    public BookNei[] Content;
    public string isbought;
}
[Serializable]
public class BookNei
{
    public string Name;
    public string isbought;
}
