/*
 * Defines three integer constants, LOGIN_IP, WWW_IP and NAME, numbered 0 to 2.
 */
using UnityEngine;

public static class ServersKey
{
    public const int LOGIN_IP = 0;
    public const int WWW_IP = 1;
    public const int NAME = 2;
    
}
