/*
 * Data shapes for a server file-info reply and for the resource records kept in
 * BookShow.Instance.ldm.
 */
using System;
using System.Collections.Generic;

public class DownloadMessage
{
    public string Size;
    public string Verify;
    public string Suffix;
}

[Serializable]
public class LocationDownloadMessage
{
    public List<LDM> ldm;
}

[Serializable]
public class LDM
{
    public string name;
    public long size;
    public string index;
    public string taoName;
    public string MD5_;
}
