/*
 * Reports failed assertions to the game's log and, when an NUnit framework assembly is already
 * loaded the first time the class is used, also passes every call on to NUnit's Assert.That
 * through reflection. The static constructor scans the loaded assemblies once and caches the
 * method and a reusable argument array, so That does no lookup per call.
 */
using System;
using System.Diagnostics;
using System.Reflection;

using Debug=UnityEngine.Debug;

/// <summary>
/// Shim around NUnit's Assert class.
/// </summary>
public class Assert
{
    private static bool            _hasNunit;
    private static MethodInfo      _thatMethodInfo;
    private static Assembly        _nUnitAssembly;
    private static object[]        _nUnitThatParameters;

    static Assert()
    {
        _hasNunit = hasNunitAssembly();

        if(_hasNunit)
        {
            var nunitType = _nUnitAssembly.GetType("NUnit.Framework.Assert");
            _thatMethodInfo = nunitType.GetMethod("That", new Type[] { typeof(bool), typeof(string), typeof(object[]) });
            _nUnitThatParameters = new object[3];
        }
    }

    private static bool hasNunitAssembly()
    {
        var foundIt = false;
        foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
        {
            // Matches the lowercased full name by prefix, and the first such assembly wins.
            if (asm.FullName.ToLowerInvariant().StartsWith("nunit.framework"))
            {
                _nUnitAssembly = asm;
                foundIt = true;
                break;
            }
        }

        return foundIt;
    }

    /// <summary>
    /// Passing conditions still reach NUnit, while the message is only formatted for the log when
    /// the condition fails.
    /// </summary>
    public static void That(bool condition, string messageFmt, params object[] args)
    {
        if(!condition)
        {
            Log.Error(typeof(Assert), string.Format(messageFmt, args));
        }

        if(_hasNunit)
        {
            _nUnitThatParameters[0] = condition;
            _nUnitThatParameters[1] = messageFmt;
            _nUnitThatParameters[2] = args;

            _thatMethodInfo.Invoke(null, _nUnitThatParameters);
        }
    }
}
