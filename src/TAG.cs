/*
 * Holds shared string tags such as LOCAL and CLOUD, plus TypeConfig.TypeSpan, a constant 100.
 */
using System;
using UnityEngine;

public class TAG{
    public static string LOCAL = "local";
    public static string CLOUD = "cloud";
    public static string INDOWN = "indown";
    public static string PENDINGDOWN = "penginddown";
    public static string INUPDATE = "inupdate";
    public static string INZIP = "inzip";
    public static string PENDINGZIP = "pengindzip";
}


public class TypeConfig
{
    public const UInt16 TypeSpan = 100;
}
