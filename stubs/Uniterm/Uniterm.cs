// Stand-in for the Uniterm in-game console asset (see README): it keeps the commands and console
// variables registered with it, runs a typed line, and prints what it logs to standard output.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;

public class Uniterm : MonoBehaviour
{
    private static readonly Dictionary<string, MethodInfo> commands = new Dictionary<string, MethodInfo>(StringComparer.OrdinalIgnoreCase);
    private static readonly Dictionary<string, MemberInfo> conVars = new Dictionary<string, MemberInfo>(StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// A static method; its parameters are filled from the typed words, and a non-void result is logged.
    /// </summary>
    public static void RegisterCommand(string Name, MethodInfo Method)
    {
        commands[Name] = Method;
    }

    /// <summary>
    /// A static field or property; typed alone it is read, typed with a value it is set.
    /// </summary>
    public static void RegisterConVar(string Name, MemberInfo Member)
    {
        conVars[Name] = Member;
    }

    public void LogMessage(LogType Type, string Text)
    {
        Log(Type == LogType.Log ? Text : Type + ": " + Text);
    }

    private static void Log(string Text)
    {
        Console.WriteLine(Text);
    }

    /// <summary>
    /// Runs one typed line and returns what it logged.
    /// </summary>
    public static string Execute(string Line)
    {
        string[] words = Line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
            return string.Empty;
        string result;
        try
        {
            if (commands.TryGetValue(words[0], out MethodInfo method))
                result = RunCommand(method, words);
            else if (conVars.TryGetValue(words[0], out MemberInfo member))
                result = RunConVar(member, words);
            else
                result = "Unknown command: " + words[0];
        }
        catch (Exception e)
        {
            result = words[0] + " failed: " + (e.InnerException ?? e).Message;
        }
        Log(result);
        return result;
    }

    private static string RunCommand(MethodInfo Method, string[] Words)
    {
        ParameterInfo[] parameters = Method.GetParameters();
        object[] args = new object[parameters.Length];
        for (int i = 0; i < parameters.Length; i++)
        {
            if (i + 1 < Words.Length)
                args[i] = i == parameters.Length - 1 && parameters[i].ParameterType == typeof(string)
                    ? string.Join(" ", Words, i + 1, Words.Length - i - 1)
                    : Convert.ChangeType(Words[i + 1], parameters[i].ParameterType, CultureInfo.InvariantCulture);
            else if (parameters[i].HasDefaultValue)
                args[i] = parameters[i].DefaultValue;
            else
                return "Usage: " + Words[0] + " needs " + parameters.Length + " argument(s)";
        }
        object result = Method.Invoke(null, args);
        return result == null ? Words[0] : result.ToString();
    }

    private static string RunConVar(MemberInfo Member, string[] Words)
    {
        FieldInfo field = Member as FieldInfo;
        PropertyInfo property = Member as PropertyInfo;
        Type type = field != null ? field.FieldType : property.PropertyType;
        if (Words.Length > 1)
        {
            object value = Convert.ChangeType(Words[1], type, CultureInfo.InvariantCulture);
            if (field != null)
                field.SetValue(null, value);
            else
                property.SetValue(null, value);
        }
        object current = field != null ? field.GetValue(null) : property.GetValue(null);
        return Words[0] + " = " + current;
    }
}
