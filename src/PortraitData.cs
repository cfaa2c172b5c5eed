/*
 * Serializable response shape holding an account and its avatar, plus an error id and message
 * struct.
 */
using System;

[Serializable]
public class PortraitData
{
    public DataObj data;

    [Serializable]
    public class DataObj
    {
        public string account;
        public string avatar;
    }

    [Serializable]
    public struct ErrorInfo
    {
        public int errorid;
        public string error;
    }
}
