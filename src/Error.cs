using UnityEngine;
using System;

/// <summary>
/// All variants log through Debug.LogError, so they show as errors in the console rather than plain
/// logs.
/// </summary>
public static class Error
{
    private const string errorPrefix = "ERROR: ";

    /// <summary>
    /// Displays the message if check is true.
    /// </summary>
    /// <param name="check">A <see cref="System.Boolean"/></param>
    /// <param name="message">A <see cref="System.String"/></param>
    /// <param name="args">A <see cref="System.Object[]"/></param>
    /// <returns>
    /// A <see cref="System.Boolean"/>
    /// </returns>
    public static bool Display(bool check, string message, params System.Object[] args)
    {
        // Returns the check so callers can log and branch in one expression, e.g. if
        // (Error.Display(x == null, ...)) return.
        if (check)
            Debug.LogError(errorPrefix + string.Format(message, args));

        return check;
    }

    // Display function
    /// <summary>
    /// Display the specified message and args.
    /// </summary>
    /// <param name="message">A <see cref="System.String"/></param>
    /// <param name="args">A <see cref="System.Object[]"/></param>
    public static void Display(string message, params System.Object[] args)
    {
        Debug.LogError(errorPrefix + string.Format(message, args));
    }

    /// <summary>
    /// Displays the error with the class-name prefix.
    /// </summary>
    /// <param name="message">Message.</param>
    /// <param name="args">Arguments.</param>
    /// <typeparam name="T">Class Name.</typeparam>
    public static void DisplayCls<T>(string message, params System.Object[] args)
    {
        String typeName = (typeof(T)).Name;
        string prefix = string.Format("ERROR IN {0}: ", typeName);

        Debug.LogError(prefix + string.Format(message, args));
    }

    /// <summary>
    /// Displays a fatal error.
    /// </summary>
    /// <param name="message">Message.</param>
    /// <param name="args">Arguments.</param>
    public static void DisplayFatal(string message, params System.Object[] args)
    {
        Debug.LogError("FATAL ERROR: " + string.Format(message, args));
    }

    /// <summary>
    /// Displays the error with the current class, and game-object prefixs
    /// </summary>
    /// <typeparam name="T">The class with the error</typeparam>
    /// <param name="script">The instance of the class</param>
    public static void DisplayObj<T>(T script, string message, params System.Object[] args)
        where T : MonoBehaviour
    {
        String typeName = (typeof(T)).Name;
        string prefix = string.Format("ERROR IN {0}[{1}]: ", typeName, script.name);

        // Passing the script as context lets the console select its object when the log entry is
        // clicked.
        Debug.LogError(prefix + string.Format(message, args), script);
    }
}
