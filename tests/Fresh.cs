using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.Loader;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A new start of the game: the named static method of a test class runs in its own load
/// context, so the game's and the engine's static state begin anew, with the working directory
/// (where PlayerPrefs.json is kept) given or new.
/// </summary>
public static class Fresh
{
    sealed class Context : AssemblyLoadContext
    {
        readonly string dir = Path.GetDirectoryName(typeof(Fresh).Assembly.Location);

        public Context() : base(true) { }

        protected override Assembly Load(AssemblyName name)
        {
            string file = Path.Combine(dir, name.Name + ".dll");
            return name.Name is "Tests" or "Example" or "Game" or "Stubs" ? LoadFromAssemblyPath(file) : null;
        }
    }

    public static string NewDirectory()
    {
        return Directory.CreateTempSubdirectory("game").FullName;
    }

    public static void Run(Type testClass, string method, string workDir = null, string culture = "en-US")
    {
        string oldDir = Environment.CurrentDirectory;
        CultureInfo oldCulture = CultureInfo.CurrentUICulture;
        TextWriter oldOut = Console.Out;
        Context context = new Context();
        try
        {
            Environment.CurrentDirectory = workDir ?? NewDirectory();
            CultureInfo.CurrentUICulture = new CultureInfo(culture);
            Type type = context.LoadFromAssemblyPath(typeof(Fresh).Assembly.Location).GetType(testClass.FullName);
            type.GetMethod(method, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Invoke(null, null);
        }
        catch (TargetInvocationException e)
        {
            ExceptionDispatchInfo.Capture(e.InnerException).Throw();
        }
        finally
        {
            Console.SetOut(oldOut);
            SynchronizationContext.SetSynchronizationContext(null);
            CultureInfo.CurrentUICulture = oldCulture;
            Environment.CurrentDirectory = oldDir;
            context.Unload();
        }
    }
}
