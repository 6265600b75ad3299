using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Ixledor.Tests
{
    /// <summary>
    /// Points the program's per-user folders (Ixledor.Library.Directories) at a folder of this test
    /// run, so tests neither read nor change the user's settings.
    /// </summary>
    internal static class TestSandbox
    {
        public static readonly string Root = Path.Combine(Path.GetTempPath(), "ixledor-tests-" + System.Diagnostics.Process.GetCurrentProcess().Id);

        public static void Enter()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Root, "config"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Root, "data"));
        }
    }
}
