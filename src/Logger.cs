/*
 * Writes log lines prefixed with the type name; DisplayObj also adds the object's name in
 * brackets. StringExtensions.Fmt formats both the prefix and the message.
 */
using UnityEngine;

public static class Logger
{
    public static void DisplayObj<T>(T script, string message, params object[] args)
        where T: MonoBehaviour
    {
        string prefix = StringExtensions.Fmt("{0}[{1}]: ", typeof(T).Name, script.name);
        
        Debug.Log(prefix + StringExtensions.Fmt(message, args), script);
    }
    
    public static void DispalyCls<T>(string message, params object[] args)               
    {
        string prefix = StringExtensions.Fmt("{0}", typeof(T).Name);
        
        Debug.Log(prefix + StringExtensions.Fmt(message, args));
    }
}
