using System;
using System.IO;
using Resto.Front.Api;
using Xunit;

// Storage and the chosen pair are process-wide, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Resto.Front.Api.CarsInfoPlugin.Tests
{
    /// <summary>
    /// Points the stand-in host's data folder at a new folder before Storage is first used; every
    /// test class reads Path in its constructor.
    /// </summary>
    internal static class TestDataFolder
    {
        internal static readonly string Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "cars-info-tests-" + Guid.NewGuid());

        static TestDataFolder()
        {
            Environment.SetEnvironmentVariable(Integration.DataFolderVariable, Path);
        }
    }
}
