/*
 * Holds the version record that PKUpdate reads from the server response.
 */
using System;
using UnityEngine;

[Serializable]
public class PKVersion {
    public string version;
    public string miniVer;
    public string link;
    public string nowDate;
    public int nextUpdateDate;
    public string rep;
}
