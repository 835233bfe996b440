/*
 * Resolves types and static methods by name from the loaded assembly named "Assembly-CSharp", and
 * can create an instance of a resolved type. Each lookup returns null when the assembly or type
 * isn't found.
 */
using System;
using System.Reflection;


public class ReflectManager
{
    private static Assembly findAsm = null;
    /// <summary>
    /// Caches the match in findAsm; if no assembly matches, findAsm stays null and every later call
    /// scans the domain again.
    /// </summary>
    private static Assembly FindAssembly()
    {
        if (findAsm != null)
            return findAsm;

        Assembly[] domainAssemblies = AppDomain.CurrentDomain.GetAssemblies();

        foreach(Assembly ass in domainAssemblies)
        {
            var name = ass.GetName();
            if(name.Name ==  "Assembly-CSharp")
            {
                findAsm = ass;
                break;
            }
        }

        return findAsm;
    }

    public static MethodInfo FindStaticFuncByName(string funcName)
    {
        // Expects "TypeName.MethodName"; only the first two dot-separated parts are used.
        string[] sSpt = funcName.Split('.');
        Assembly asm = FindAssembly();
        if (asm == null) return null;

        Type t = asm.GetType(sSpt[0]);
        if (t == null) return null;

        return t.GetMethod(sSpt[1]);
    }

    public static Type GetTypeByName(string className)
    {
        var assembly = FindAssembly();
        if(assembly != null)
        {
            Type t = assembly.GetType(className);
            if (t != null)
            {
                return t;
            }
        }
        return null;
    }

    public static object CreateObject(string str)
    { 
        Type t = GetTypeByName(str);
        if (t != null)
        {
            // Uses the type's public parameterless constructor.
            return Activator.CreateInstance(t);
        }

        return null;
    }
}
